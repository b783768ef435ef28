/*
 * Saves and loads SPIF programs, each a header plus conditions and rewards, with reward scale
 * steps under each reward. Each read or write opens its own SQLExecute connection from
 * ConnectionHelpers for that one operation. A full save runs SaveSPIF, then the header, then each
 * condition with its criteria-specific details, then each reward with its scale steps. Most
 * methods catch their own exceptions, log them through ErrorHandler and return null or false, so
 * callers detect failure from null results or shortened lists rather than from exceptions. Audit
 * fields (create, last-update user and date, company) are stamped on each record just before it is
 * upserted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Spif;
using Binarytree.Data;
using System.Drawing.Printing;
using System.Globalization;
using SELMELIN.Data.Entity;

namespace SELMELIN.Data
{
    public partial class SPIFundsManager
    {
        private ApplicationDbContext db { get; set; }
        public SPIFundsManager(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
        }

        /// <summary>
        /// Static, so it can be called without a manager instance. Returns every
        /// spif_condition_item row for the given condition id, or null after logging if the query
        /// throws.
        /// </summary>
        public static List<SPIFConditionItem> GetSpifConditionItemCodesBySpifConditionID(int id)
        {
            try
            {
                List<SPIFConditionItem> items = null;
                using (var exe = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    string sql = $"select * from spif_condition_item where spif_condition_id = {id}";
                    items = exe.Query<SPIFConditionItem>(sql);
                }

                return items;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:{:GetMasterList", "");
                return null;
            }
        }

        public List<Generic_DropdownList> GetSPIFCountry()
        {
            try
            {
                // The company filter comes from the logged-in user in CurrentProfile, not from a
                // parameter, so this only works inside a request with a logged-in profile. Rows
                // map id to value and country to text for a dropdown.
                string sql = string.Format("Select id as value, country as text from spif_country where company_id={0};", CurrentProfile.LoginUser.company);
                using (var exe = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return exe.Query<Generic_DropdownList>(sql);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:GetSPIFCountry", "");
                return null;
            }
        }

        #region Create/Edit

        /// <summary>
        /// Save order matters: the header is saved first, then conditions, then rewards, and each
        /// step runs on its own connection. Rows written before a later failure therefore stay
        /// written even though the method returns null. Any failure is turned into a named
        /// exception so one catch block logs it with the spif id.
        /// </summary>
        public SPIFund SaveSPIF(SPIFund spif, int personID, int companyID, bool publish = false)
        {
            try
            {
                // Publishing sets the status to Pending and stamps the release date before the
                // header save, so both values are written with the header.
                if (publish)
                {
                    spif.Header.status = (int)Enums.SpifStatus.Pending;
                    spif.Header.release_date = DateTime.Now;
                }

                SPIFHeader savedHeader = this.SaveSPIFHeader(spif.Header, personID, companyID);

                
                if (savedHeader != null)
                {
                    // Runs only after the header save returned a record. Conditions and rewards
                    // below are saved from spif's own lists, not from savedHeader.
                    spif.prepareDetails();

                    List<SPIFCondition> savedConditions = this.SaveSPIFConditions(spif.Conditions, personID, companyID);
                    
                    // SaveSPIFConditions drops failed conditions instead of returning null, so a
                    // shorter list means a failure. Example: 3 conditions with 1 failing gives a
                    // Count of 2, which throws SPIFConditionsSaveFailed, and the method returns
                    // null. A null result from SaveSPIFConditions also reaches the catch block,
                    // through the Count access.
                    if (savedConditions.Count == spif.Conditions.Count)
                    {
                        List<SPIFReward> savedRewards = this.SaveSPIFRewards(spif.Rewards, personID, companyID);
                        
                        // Rewards are checked differently from conditions: failed rewards stay in
                        // the list as null entries, so the check looks for null rather than
                        // comparing counts.
                        if (savedRewards != null && !savedRewards.Contains(null))
                        {
                            return new SPIFund(savedHeader, savedConditions, savedRewards);
                        }
                        else
                            throw new Exception("SPIFRewardsSaveFailed");
                    }
                    else
                        throw new Exception("SPIFConditionsSaveFailed");
                }
                else
                    throw new Exception("SPIFHeaderSaveFailed");
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:SaveSPIF", "SpifID: " + spif.Header.spif_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// spif_id 0 marks a new header, and only then are the creation fields set. Company and
        /// last-update fields are overwritten on every save. Returns whatever UpSert returns, or
        /// null after logging.
        /// </summary>
        public SPIFHeader SaveSPIFHeader(SPIFHeader Header, int personID, int companyID)
        {
            try
            {
                if(Header.spif_id == 0)
                {
                    Header.create_date = DateTime.Now;
                    Header.create_user = personID;
                }

                Header.company_id = companyID;
                Header.last_update = DateTime.Now;
                Header.last_user = personID;

                using (var exe = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return exe.UpSert<SPIFHeader>(Header);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:SaveSPIFHeader", "SpifID: " + Header.spif_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Each SaveSPIFCondition call catches its own errors and returns null on failure; those
        /// nulls are skipped here. A null input gives an empty list, and null comes back only if
        /// something outside the per-condition calls throws.
        /// </summary>
        public List<SPIFCondition> SaveSPIFConditions(List<SPIFCondition> conditions, int personID, int companyID)
        {
            try
            {
                List<SPIFCondition> savedConditions = new List<SPIFCondition>();
                if(conditions != null)
                {
                    foreach(var condition in conditions)
                    {
                        SPIFCondition savedCondition = this.SaveSPIFCondition(condition, personID, companyID);
                        if(savedCondition != null)
                        {
                            savedConditions.Add(savedCondition);
                        }
                    }
                }
                return savedConditions;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:SaveSPIFConditions", "");
                return null;
            }
        }

        /// <summary>
        /// Syncs the spif_transaction_type log rows for one spif and company with a comma-separated
        /// id list. Example: existing ids {1,2} and input "2,3" update 2, insert 3 and delete 1. A
        /// null input deletes every existing row. Errors are logged only, and the void return gives
        /// the caller no sign of failure.
        /// </summary>
        public void SaveSPIFEligibleTransactionTypeLog(string eligible_transaction_type, int spifID, int companyID)
        {
            try
            {
                List<SpifTransactionTypeLog> existingLogs = new List<SpifTransactionTypeLog>();
                using (var exe = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    existingLogs =
                        exe.Select<SpifTransactionTypeLog>(new Binarytree.Data.Extenders.QueryExtender()
                        {
                            Where = " company_id = " + companyID + " and spif_id = " + spifID
                        })
                    ;
                }

                if (eligible_transaction_type != null)
                {
                    // All tokens are parsed before any write, so a bad token fails early. Example:
                    // "" or "1,,2" makes int.Parse throw FormatException, and the catch leaves the
                    // existing rows untouched.
                    var transTypeIDs = eligible_transaction_type.Split(',').Select(int.Parse).ToList();
                    var newLogs = new List<SpifTransactionTypeLog>();
                    foreach (var transTypeID in transTypeIDs)
                    {
                        newLogs.Add(new SpifTransactionTypeLog()
                        {
                            transaction_type_id = transTypeID
                        });
                    }

                    // The three sets are matched only on transaction_type_id. Update and delete
                    // take their rows from existingLogs, so those records keep their stored keys;
                    // insert takes its rows from newLogs, which carry only the type id so far.
                    var recordsToUpdate = existingLogs.Where(es => newLogs.Any(ns => ns.transaction_type_id == es.transaction_type_id)).ToList();
                    var recordsToInsert = newLogs.Where(ns => !existingLogs.Any(es => es.transaction_type_id == ns.transaction_type_id)).ToList();
                    var recordsToDelete = existingLogs.Where(es => !newLogs.Any(ns => ns.transaction_type_id == es.transaction_type_id)).ToList();


                    using (var exe = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        foreach (var record in recordsToUpdate)
                        {
                            // Updated rows only get new last-update values. Their company, spif
                            // and create fields stay as read. The user comes from CurrentProfile,
                            // not from a parameter.
                            record.last_update = System.DateTime.Now;
                            record.last_user = CurrentProfile.LoginUser.person_id;
                            exe.UpSert<SpifTransactionTypeLog>(record);
                        }
                        foreach (var record in recordsToInsert)
                        {
                            // New rows get their company and spif ids here, because newLogs
                            // entries were built with only transaction_type_id.
                            record.company_id = companyID;
                            record.spif_id = spifID;
                            record.last_update = System.DateTime.Now;
                            record.last_user = CurrentProfile.LoginUser.person_id;
                            record.create_user = CurrentProfile.LoginUser.person_id;
                            record.create_date = System.DateTime.Now;
                            exe.Insert<SpifTransactionTypeLog>(record);
                        }
                        foreach (var record in recordsToDelete)
                        {
                            exe.Delete<SpifTransactionTypeLog>(record);
                        }
                    }
                }
                else
                {
                    // A null list means no eligible types remain, so every row read above is
                    // deleted.
                    using (var exe = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        foreach (var record in existingLogs)
                        {
                            exe.Delete<SpifTransactionTypeLog>(record);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:UserEdiSaveShifts", "");
            }
        }

        /// <summary>
        /// A spif_condition_id below 1 marks a new condition, so creation fields are set only then.
        /// A null from UpSert skips the detail saves and is returned as is, and SaveSPIFConditions
        /// then drops it.
        /// </summary>
        public SPIFCondition SaveSPIFCondition(SPIFCondition condition, int personID, int companyID)
        {
            try
            {
                if(condition.spif_condition_id < 1)
                {
                    condition.create_date = System.DateTime.Now;
                    condition.create_user = personID;
                }

                condition.last_user = personID;
                condition.last_update = System.DateTime.Now;
                condition.company_id = companyID;

                using (var exe = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    condition = exe.UpSert<SPIFCondition>(condition);
                }

                if (condition != null)
                {
                    // The saved spif and condition ids are copied onto both parameter objects
                    // before the dispatch, so the detail rows link to this condition. Both
                    // SalesCriteriaParams and ScorecardCriteriaParams must be non-null whatever
                    // the criteria type, or these lines throw and the method returns null.
                    condition.SalesCriteriaParams.spif_id = condition.spif_id;
                    condition.SalesCriteriaParams.spif_condition_id = condition.spif_condition_id;

                    condition.ScorecardCriteriaParams.spif_id = condition.spif_id;
                    condition.ScorecardCriteriaParams.spif_condition_id = condition.spif_condition_id;

                    // The detail savers' return values are discarded. A detail failure is logged
                    // inside the saver, but this method still returns the saved condition, so
                    // SaveSPIF counts it as a success.
                    switch (condition.criteria_type)
                    {
                        case (int)Enums.SPIFConditionCriteria.BasicSales:
                            this.SaveBasicSalesConditionDetails(condition);
                            break;
                        case (int)Enums.SPIFConditionCriteria.Scorecard:
                            this.SaveScorecardConditionDetails(condition);
                            break;
                        default:
                            //leave it already saved into spif_condition table
                            break;
                    }
                }

                return condition;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:SaveSPIFCondition", "ConditionID: " + condition.spif_condition_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// The sales parameters are upserted first and the result written back onto the condition.
        /// The three item-update steps then run on that updated condition, in the order main items,
        /// excluded items, bundle items. The exclusion-level update runs last.
        /// </summary>
        private SPIFCondition SaveBasicSalesConditionDetails(SPIFCondition condition)
        {
            try
            {
                using (var executor = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    condition.SalesCriteriaParams = executor.UpSert<SalesConditionDetails>(condition.SalesCriteriaParams);
                }


                // Prepare conditions
                UpdateConditionMainItemsDetails(condition);

                UpdateConditionExcludeItemsDetails(condition);

                UpdateConditionBundleItemDetails(condition);

                #region v1.42.0.17 Edit - New columns in wizard for SPIF (Apply Exclusions / % Allowed)
                // Only rows with is_excluded=0 for this spif and condition get the level and
                // percentage. InvariantCulture keeps a dot as the decimal separator whatever the
                // server culture. Example: 12.5 is written as "12.5", not "12,5", which would
                // split into two SQL values.
                string spIfCondItemExcludeSql = string.Format("update spif_condition_item_exclude set level_of_exclusion={0},allowed_pct={1} WHERE spif_id={2} AND spif_condition_id={3} AND is_excluded=0;", 
                                condition.SalesCriteriaParams.excludedExclusionLevel,
                                condition.SalesCriteriaParams.excludedAllowedPct.ToString(CultureInfo.InvariantCulture),
                                condition.spif_id,
                                condition.spif_condition_id);
                using (var executor = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The UPDATE is sent through Query, and its result is ignored.
                    executor.Query<ConditionItemDTO>(spIfCondItemExcludeSql);
                }
                #endregion v1.42.0.17 Edit - New columns in wizard for SPIF (Apply Exclusions / % Allowed)

                return condition;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:SaveBasicSalesCondition", "ConditionID: " + condition.spif_condition_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// The ScorecardCriteriaParams null check only matters when this is called directly.
        /// SaveSPIFCondition has already dereferenced it. An sc_detail_id of 0 marks a new detail
        /// row, which takes its company and create user from the condition. create_user on the
        /// condition is freshly set only when the condition itself was new.
        /// </summary>
        private SPIFCondition SaveScorecardConditionDetails(SPIFCondition condition)
        {
            try
            {
                if (condition.ScorecardCriteriaParams == null)
                {
                    throw new System.ArgumentNullException("ScorecardCriteriaParams is null");
                }

                if(condition.ScorecardCriteriaParams.sc_detail_id == 0)
                {
                    condition.ScorecardCriteriaParams.company_id = condition.company_id;
                    condition.ScorecardCriteriaParams.create_date = System.DateTime.Now;
                    condition.ScorecardCriteriaParams.create_user = condition.create_user;
                }

                condition.ScorecardCriteriaParams.last_update = System.DateTime.Now;
                condition.ScorecardCriteriaParams.last_user = condition.last_user;

                using (var executor = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    condition.ScorecardCriteriaParams = executor.UpSert<ScorecardConditionDetails>(condition.ScorecardCriteriaParams);
                }

                // After the save, the period's description is looked up for display. It stays null
                // through FirstOrDefault if no fiscal period row matches. A null result from
                // UpSert makes this line throw, so the method returns null.
                if (condition.ScorecardCriteriaParams.selected_period_id > 0)
                {
                    string SQL_Query = string.Format("select description from company_fiscal_periods where period_id = {0};", condition.ScorecardCriteriaParams.selected_period_id);
                    using(var executor = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                    {
                        condition.ScorecardCriteriaParams.selectedPeriodDescription = executor.Query<string>(SQL_Query).FirstOrDefault();
                    }
                }

                return condition;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:SaveScorecardConditionDetails", "ConditionID: " + condition.spif_condition_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// A null input gives an empty list. The method returns null only if the loop itself
        /// throws, since each SaveSPIFReward catches its own errors.
        /// </summary>
        public List<SPIFReward> SaveSPIFRewards(List<SPIFReward> rewards, int personID, int companyID)
        {
            try
            {
                List<SPIFReward> savedRewards = new List<SPIFReward>();
                if(rewards != null)
                {
                    foreach(var reward in rewards)
                    {
                        // A failed reward save adds null to the list instead of skipping it, so
                        // the list count always matches the input. SaveSPIF checks for null
                        // entries, so a single failed reward stops the overall save.
                        savedRewards.Add(this.SaveSPIFReward(reward, personID, companyID));
                    }
                }

                return savedRewards;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:SaveSPIFRewards", "");
                return null;
            }
        }

        public SPIFReward SaveSPIFReward(SPIFReward reward, int personID, int companyID)
        {
            try
            {
                // A spif_reward_id below 1 marks a new reward, so creation fields are set only
                // then. If UpSert returns null, the scale-step block is skipped and null is
                // returned.
                if(reward.spif_reward_id < 1)
                {
                    reward.create_date = System.DateTime.Now;
                    reward.create_user = personID;
                }

                reward.last_user = personID;
                reward.last_update = System.DateTime.Now;
                reward.company_id = companyID;
                using (var exe = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    reward = exe.UpSert<SPIFReward>(reward);
                }

                if (reward != null && reward.ScaleSteps != null && reward.ScaleSteps.Count > 0)
                {
                    List<SPIFRewardScale> savedScales = new List<SPIFRewardScale>();
                    // Each step is stamped with the saved reward's id, so steps of a new reward
                    // link to the id it just received. Steps flagged is_deleted are deleted, and
                    // the result of that delete is ignored. Other steps are upserted, and a failed
                    // upsert adds null to savedScales.
                    reward.ScaleSteps.ForEach(sc =>
                    {
                        sc.spif_reward_id = reward.spif_reward_id;
                        if (!sc.is_deleted)
                            savedScales.Add(this.SaveSPIFRewardScale(sc, personID, companyID));
                        else
                            this.DeleteSPIFRewardScale(sc);
                    });

                    // A null entry from a failed scale save makes this lambda throw. The reward
                    // then returns null, which makes SaveSPIF fail with SPIFRewardsSaveFailed.
                    reward.ScaleSteps = savedScales.FindAll(sc => !sc.is_deleted); // Remove the Scale steps that were marked for deletion from the return list
                }

                return reward;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:SaveSPIFReward", "RewardID: " + reward.spif_reward_id.ToString());
                return null;
            }
        }

        public SPIFRewardScale SaveSPIFRewardScale(SPIFRewardScale scale, int personID, int companyID)
        {
            try
            {
                // A table_id below 1 marks a new scale step, so creation fields are set only then.
                // Returns the UpSert result, or null after logging.
                if(scale.table_id < 1)
                {
                    scale.create_date = System.DateTime.Now;
                    scale.create_user = personID;
                }

                scale.last_user = personID;
                scale.last_update = System.DateTime.Now;
                scale.company_id = companyID;

                using (var exe = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return exe.UpSert<SPIFRewardScale>(scale);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:SaveSPIFRewardScale", "ScaleID: " + scale.table_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns Delete's own result, or false if it throws. SaveSPIFReward ignores this value.
        /// </summary>
        public bool DeleteSPIFRewardScale(SPIFRewardScale scale)
        {
            try
            {
                using (var exe = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return exe.Delete<SPIFRewardScale>(scale);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:DeleteSPIFRewardScale", "ScaleID: " + scale.table_id.ToString());
                return false;
            }
        }

        #endregion Save

        #region Copy SPIF
        /// <summary>
        /// The database function spif_create_draft_from_existing creates the draft copy and returns
        /// its new id. If it returns no row, FirstOrDefault gives 0 and GetSPIF is called with 0.
        /// companyID is used only to reload the copy, not to create it.
        /// </summary>
        public SPIFund CopySpif(int spifID, int companyID, int person_id)
        {
            try
            {
                int newSpifId;
                using (var exe = new SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    string sql = string.Format("select * from spif_create_draft_from_existing({0},{1})", spifID, person_id);
                    newSpifId = exe.Query<int>(sql).FirstOrDefault();
                }
                return this.GetSPIF(newSpifId, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:CopySpif", "SpifID: " + spifID.ToString() + " | CompanyID:" + companyID.ToString());
                return null;
            }
        }
        #endregion
        #region Read Full
        /// <summary>
        /// Builds the aggregate from three separate reads and has no catch of its own. pagedDetails
        /// is passed only to the condition read.
        /// </summary>
        public SPIFund GetSPIF(int spifID, int companyID, bool pagedDetails = false)
        {
            SPIFHeader header = this.GetSPIFHeader(spifID, companyID);
            List<SPIFCondition> conditions = this.GetSPIFConditions(spifID, companyID, pagedDetails);
            List<SPIFReward> rewards = this.GetSPIFRewards(spifID, companyID);
            return new SPIFund(header, conditions, rewards);
        }
        #endregion Read Full
    }
}

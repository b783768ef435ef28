/*
 * Handles wallet entries for Dapper: CRUD SQL on mywallet_entries, an upsert that stamps audit
 * fields before choosing Insert or Update, and a soft delete. It also has lookups for one entry,
 * the person targets of an entry, and reward types and reward type groups. The last two are
 * reshaped into value/text dropdown items. The two single-entry lookups catch every exception, log
 * it through ErrorHandler and return null.
 */
using BTInfra.Data.Dapper;
using Dapper;
using RestSharp.Extensions;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;
using SELMELIN.POCOs.MyWallet.Walletentries;
using SELMELIN.POCOs.MyWallet.RewardTransaction;
using System;
using System.Collections.Generic;
using System.Linq;


namespace SELMELIN.Data.Repositories.Classes.MyWallet.Mywalletentries
{
    public class EntriesRepository : DapperRepository<Entries>
    {
        public EntriesRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public EntriesRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // Reads the table directly with no is_deleted condition, so soft-deleted entries
                // stay visible unless the substituted where clause excludes them.
                return @"SELECT	* FROM mywallet_entries {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mywallet_entries {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // source_id is always written as the fixed literal, whatever the data holds.
                // create_date and last_update come from now(). The RETURNING list leaves out the
                // validity dates and source_id, so the returned object lacks them.
                return @"INSERT INTO mywallet_entries(action_id,rewardtype_group_id,rewardtype_id,amount,reward_valid_from,reward_valid_to,create_date,create_user,last_update,last_user,company_id,is_deleted,status_id,source_id)
						VALUES (:action_id,:rewardtype_group_id,:rewardtype_id,:amount,:reward_valid_from,:reward_valid_to,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:status_id,'1')
                        RETURNING id,action_id,rewardtype_group_id,rewardtype_id,amount,create_date,create_user,last_update,last_user,company_id,status_id,is_deleted;";
            }
        }


        public override string updateSql
        {
            get
            {
                // Only the listed columns change, and last_update, last_user, company and audit
                // creation fields are not written. RETURNING leaves out status_id and the validity
                // dates.
                return @"UPDATE mywallet_entries 
                            SET rewardtype_group_id=:rewardtype_group_id, rewardtype_id=:rewardtype_id,amount =:amount ,action_id =:action_id,reward_valid_to =:reward_valid_to, reward_valid_from =:reward_valid_from, status_id =:status_id
                         WHERE id=:id
                            RETURNING id,action_id,rewardtype_group_id,rewardtype_id,amount,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mywallet_entries WHERE id=:id;";
            }
        }

        /// <summary>
        /// Inserts or updates the Entries
        /// </summary>
        /// <param name="data"></param>
        /// <param name="personID"></param>
        /// <returns>The Entries</returns>
        public Entries_Detail UpsertEntries(Entries_Detail data, int personID, int companyID)
        {
            Entries returnData = new Entries();

            // An id of 0 means a new entry, which gets company, creator, editor and
            // is_deleted=false stamped on the caller's object. Any other id is updated by id, and
            // companyID is not used.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;

                var insertData = new Entries(data);
                returnData = Insert(insertData);
            }
            else
            {
                // updateSql writes neither last_update nor last_user, so these two stamps do not
                // reach the stored row.
                data.last_update = DateTime.Now;
                data.last_user = personID;

                var updateData = new Entries(data);
                returnData = Update(updateData);
            }
            return new Entries_Detail(returnData);
        }

        /// <summary>
        /// Soft deletes a single entry by its id and returns the input id, and 0 skips the query.
        /// AccountRepository.DeleteTarget flags the accounts linked to the same entry id.
        /// </summary>
        public int DeleteEntries(int id)
        {
            var SQLstr = string.Empty;
            if (id != 0)
            {
                SQLstr = string.Format(@"UPDATE mywallet_entries SET is_deleted = true WHERE id = {0};", id);

                this.ExecuteQuery(SQLstr);
            }

            return id;
        }


        /// <summary>
        /// Get Entries by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns>Entries</returns>

        public Entries_Detail GetEntries(int id, int companyID)
        {
            try
            {
                Entries_Detail data = new Entries_Detail();

                // A non-positive id returns an empty Entries_Detail rather than null. A positive
                // id with no matching row returns FirstOrDefault's default.
                if (id > 0)
                {

                    string SQLstr = @"SELECT c.* FROM mywallet_entries c WHERE id = " + id;
                    data = this.QueryContext<Entries_Detail>(SQLstr).FirstOrDefault();

                }
                return data;
            }
            catch (Exception ex)
            {
                // Any failure is logged with its message and the id, and the caller gets null
                // instead of an exception.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:SmartControlRuleRepository:GetRule", "id: " + id);
                return null;
            }
        }

        public List<EnteriesTarget_Detail> GetTargets(int id, int companyID)
        {
            try
            {
                List<EnteriesTarget_Detail> data = new List<EnteriesTarget_Detail>();
                
                // Callers can get three results: an empty list for id <= 0, the matched rows, or
                // null when an exception was logged.
                if (id > 0)
                {

                    // The inner join keeps only targets whose target_id matches a person_id and
                    // adds that person's username as person_name. Rows flagged is_deleted are
                    // excluded.
                    string SQLstr = @"select mywallet_entries_targets.id, mywallet_entries_targets.mywallet_entries_id, mywallet_entries_targets.create_date, mywallet_entries_targets.create_user, mywallet_entries_targets.last_update, mywallet_entries_targets.last_user, mywallet_entries_targets.company_id,  mywallet_entries_targets.type, mywallet_entries_targets.target_id, person.username as person_name From mywallet_entries_targets join person  on person.person_id = mywallet_entries_targets.target_id WHERE mywallet_entries_targets.mywallet_entries_id = " + id + " and is_deleted = false";
                
                    data = this.QueryContext<EnteriesTarget_Detail>(SQLstr).ToList();
                    
                }
                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:SmartControlRuleRepository:GetRule", "id: " + id);
                return null;
            }
        }

        public List<Generic_DropdownList> GetRewardTypeList(int company_id)
        {
            List<Generic_DropdownList> ruletypes = new List<Generic_DropdownList>();

            // Only non-deleted reward types of the given company are listed. Each one becomes a
            // dropdown item with id as value and title as text, and no rows gives an empty list.
            string SQLstr = @"SELECT id,title FROM mywallet_reward_type WHERE company_id = " + company_id + " and is_deleted = false;";
            List<RewardTypeDetail> data = this.QueryContext<RewardTypeDetail>(SQLstr).ToList();

            foreach (RewardTypeDetail item in data)
            {

                ruletypes.Add(new Generic_DropdownList()
                {
                    value = item.id,
                    text = item.title
                });
            }


            return ruletypes;
        }

        public List<Generic_DropdownList> GetRewardTypeGroupList(int company_id)
        {
            List<Generic_DropdownList> ruletypes = new List<Generic_DropdownList>();

            // Same shaping as GetRewardTypeList but for reward type groups: non-deleted rows of
            // the company become id/title dropdown items.
            string SQLstr = @"SELECT id,title FROM mywallet_reward_type_group WHERE company_id = " + company_id + " and is_deleted = false;";
            List<RewardType_Group_Detail> data = this.QueryContext<RewardType_Group_Detail>(SQLstr).ToList();

            foreach (RewardType_Group_Detail item in data)
            {

                ruletypes.Add(new Generic_DropdownList()
                {
                    value = item.id,
                    text = item.title
                });
            }


            return ruletypes;
        }
    }
}

/*
 * Exposes CAT settings to callers by wrapping a set of repositories, most methods passing one call
 * through, logging any exception through ErrorHandler and returning null, 0 or false instead. The
 * class keeps no state besides those repositories and connection details; they are built from
 * connection strings or passed in, depending on the constructor. SearchCAT turns a PagingQuery
 * into a company-scoped, paged query with a page count. GetCAT loads a setting with its ordered
 * levels and flow rules. CopyCAT uses the same loads to clone a setting: it saves the setting,
 * then its levels, the questions and choice points under them, the starting level and the flow
 * rules, in that order.
 */
using System;
using System.Collections.Generic;
using SELMELIN.Data.Repositories.Classes;
using BTInfra;
using BTInfra.Data;
using System.Linq;
using SELMELIN.POCOs;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs.CAT;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.CAT
{
    public class CATSettingService
    {
        /// <summary>
        /// Connection string and provider for the main database; only the string-based constructors
        /// set them, and they are used there to build the repositories.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        /// <summary>
        /// Set only by the four-argument constructor, from the separate files connection; the other
        /// two constructors leave it unset.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        /// <summary>
        /// Each repository below is built with "id" as its third argument in both string-based
        /// constructors.
        /// </summary>
        private CATSettingRepository catSettingRepo { get; set; }
        private CATSettingLevelRepository catSettingLevelRepo { get; set; }
        private CATFlowRuleRepository catFlowRuleRepo { get; set; }
        private CATLevelRepository catLevelRepo { get; set; }
        private CATFlowRuleConditionRepository catflowruleconditionservice { get; set; }
        private CATLevelQuestionRepository cATLevelQuestionRepository { get; set; }
        private CATLevelQuestionChoiceRepository cATLevelQuestionChoiceRepository { get; set; }
        /// <summary>
        /// Builds every repository on the main connection, and builds the notification service on
        /// the second connection pair.
        /// </summary>
        public CATSettingService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            catSettingRepo = new CATSettingRepository(dbconnstr, dbprovider, "id");
            catSettingLevelRepo = new CATSettingLevelRepository(dbconnstr, dbprovider, "id");
            catFlowRuleRepo = new CATFlowRuleRepository(dbconnstr, dbprovider, "id");
            catLevelRepo = new CATLevelRepository(dbconnstr, dbprovider, "id");
            catflowruleconditionservice = new CATFlowRuleConditionRepository(dbconnstr, dbprovider, "id");
            cATLevelQuestionRepository = new CATLevelQuestionRepository(dbconnstr, dbprovider, "id");
            cATLevelQuestionChoiceRepository= new CATLevelQuestionChoiceRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        /// <summary>
        /// Same repositories as the four-argument constructor, but notificationsSrv is not created.
        /// </summary>
        public CATSettingService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            catSettingRepo = new CATSettingRepository(dbconnstr, dbprovider, "id");
            catSettingLevelRepo = new CATSettingLevelRepository(dbconnstr, dbprovider, "id");
            catFlowRuleRepo = new CATFlowRuleRepository(dbconnstr, dbprovider, "id");
            catLevelRepo = new CATLevelRepository(dbconnstr, dbprovider, "id");
            catflowruleconditionservice = new CATFlowRuleConditionRepository(dbconnstr, dbprovider, "id");
            cATLevelQuestionRepository = new CATLevelQuestionRepository(dbconnstr, dbprovider, "id");
            cATLevelQuestionChoiceRepository = new CATLevelQuestionChoiceRepository(dbconnstr, dbprovider, "id");
        }
        /// <summary>
        /// Takes ready-made repositories, so dbconnstr, dbprovider and notificationsSrv stay unset.
        /// </summary>
        public CATSettingService(CATSettingRepository catRepo, CATSettingLevelRepository catSettingLevelRepo, CATFlowRuleRepository catFlowRuleRepo, CATLevelRepository catLevelRepo, CATFlowRuleConditionRepository catflowruleconditionservice, CATLevelQuestionRepository cATLevelQuestionRepository, CATLevelQuestionChoiceRepository cATLevelQuestionChoiceRepository)
        {
            catSettingRepo = catRepo;
            this.catSettingLevelRepo = catSettingLevelRepo;
            this.catFlowRuleRepo = catFlowRuleRepo;
            this.catLevelRepo = catLevelRepo;
            this.catflowruleconditionservice = catflowruleconditionservice;
            this.cATLevelQuestionRepository = cATLevelQuestionRepository;
            this.cATLevelQuestionChoiceRepository = cATLevelQuestionChoiceRepository;
        }

        /// <summary>
        /// Delegates the insert or update to the repository; on any exception the error is logged
        /// with the company id and null is returned, so callers must treat null as failure.
        /// </summary>
        public CATSettingDetail UpsertCAT(CATSettingDetail data, int personID, int companyID)
        {
            try
            {
                return catSettingRepo.UpsertCAT(data, personID, companyID);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATService:UpsertCAT", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// Returns the repository's count or id on success and 0 after a logged exception, so 0
        /// also marks failure.
        /// </summary>
        public int DeleteCAT(int CATId)
        {
            try
            {
                return catSettingRepo.DeleteCAT(CATId);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATService:DeleteCAT", "ID : " + CATId);
                return 0;
            }
        }
        /// <summary>
        /// Same pattern as DeleteCAT: the repository result on success, 0 after logging on failure.
        /// </summary>
        public int DeleteQuestionImage(int Id)
        {
            try
            {
                return catSettingRepo.DeleteQuestionImage(Id);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATService:DeleteQuestionImage", "ID : " + Id);
                return 0;
            }
        }
        /// <summary>
        /// Returns the repository list, or null after logging if the query throws.
        /// </summary>
        public List<Generic_DropdownList> GetDifficultyLevelList(int company_id)
        {
            try
            {
                return catSettingRepo.GetDifficultyLevelList(company_id);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATService:GetDifficultyLevelList", "Company ID : " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Finds settings whose title matches exactly, ignoring soft-deleted rows.
        /// </summary>
        public List<CATSetting> IsExist_List(string title)
        {
            try
            {
                // A null title is treated as empty, and each single quote is doubled so the value
                // stays within the SQL string literal; for example O'Neil becomes 'O''Neil'.
                return catSettingRepo.GetData("title = '" + (title ?? string.Empty).Replace("'", "''") + "' and Is_Deleted = false ", null).ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATService:IsExist_List", "");
                return null;
            }

        }
        /// <summary>
        /// Returns the repository's reference-code setting, or null after logging on failure;
        /// CopyCAT makes the same repository call without this wrapper.
        /// </summary>
        public CATSetting Get_Reference_Code()
        {
            try
            {
                return catSettingRepo.Get_Reference_Code();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATService:Get_Reference_Code", "");
                return null;
            }
        }
        /// <summary>
        /// Passes the CAT id through as a string and returns the repository's string, or null after
        /// a logged exception.
        /// </summary>
        public string UpdateCodeGenerationSetting_SeqNo(string CATId)
        {
            try
            {
                return catSettingRepo.UpdateCodeGenerationSetting_SeqNo(CATId);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATService:UpdateCodeGenerationSetting_SeqNo", "ID : " + CATId);
                return null;
            }
        }
        /// <summary>
        /// Nothing here catches exceptions, so a non-numeric pageIndex or pageSize makes
        /// Int32.Parse throw to the caller.
        /// </summary>
        public object SearchCAT(PagingQuery Paging, int companyID)
        {
            string filterAndWhere = string.Empty;
            dynamic filter = new System.Dynamic.ExpandoObject();
            // These two filters are appended to the caller's own filter list, so the PagingQuery
            // passed in comes back changed and every search is limited to the company's rows that
            // are not deleted.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            var TotalCount = 0;
            dynamic _result;

            // orderByDesc is true when sortOrder is empty or exactly "DESC"; any other value,
            // including lower-case "desc", sorts ascending.
            PagingParams<string> PagingParams = new PagingParams<string>()
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new System.Collections.Generic.List<string> { Paging.SortFieldOr("id") }, //only column name allowed here, not tablename.columnname (avoid injection attack)
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };

            if (Paging.filter.Count > 0)
            {

                // Fills filter and filterAndWhere from the paging filters; the same pair drives
                // both the data query and the count so they match.
                CATFilterAndWhere.FiltersAndWhere(ref filter, ref filterAndWhere, Paging);
                _result = catSettingRepo.GetData(filter, filterAndWhere, pagingParams: PagingParams);
                TotalCount = catSettingRepo.GetTotalCount(filter, filterAndWhere, pagingParams: PagingParams);
            }
            else
            {
                TotalCount = catSettingRepo.GetTotalCount((string)null, PagingParams);
                _result = catSettingRepo.GetData((string)null, PagingParams).ToList();
            }
            // total is the page count by ceiling division: 45 records with pageSize 10 give (45 +
            // 9) / 10 = 5 pages, and records carries the raw 45.
            return new
            {
                total = (TotalCount + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize),
                records = TotalCount,
                data = _result
            };
        }
        /// <summary>
        /// For queid of 0 or less, no query runs and an empty CATSettingDetail is returned.
        /// </summary>
        public CATSettingDetail GetCAT(int queid, int companyID)
        {
            try
            {
                CATSettingDetail result = new CATSettingDetail();
                if (queid > 0)
                {
                    // If no row comes back, setting the child lists throws; the catch logs it and
                    // returns null.
                    result = catSettingRepo.GetData(queid, companyID);

                    // Levels are sorted by the csl.order column and flow rules by display_order,
                    // both ascending.
                    result.cat_setting_level = catSettingLevelRepo.GetAll(queid, "csl.order", "ASC");
                    result.cat_flow_rule = catFlowRuleRepo.SearchCATFlowRule(queid, "display_order", "ASC");

                }
                return result;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATService:GetCAT", "queid: " + queid);
                return null;
            }
        }
        /// <summary>
        /// Returns the repository's attempt count for this setting, company and person, or 0 after
        /// a logged exception.
        /// </summary>
        public int GetDatanoofattempt(int queid, int companyID,int personid)
        {
            try
            {
                return catSettingRepo.GetDatanoofattempt(queid, companyID, personid);

              

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATService:GetCAT", "queid: " + queid);
                return 0;
            }
        }




        /// <summary>
        /// Returns the repository list, or null after logging on failure.
        /// </summary>
        public List<Generic_DropdownList> GetCATList(int company_id)
        {
            try
            {
                return catSettingRepo.GetCATList(company_id);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATService:GetCATList", "Company ID : " + company_id);
                return null;
            }
        }
        /// <summary>
        /// Passes both ids to the repository and returns its list, or null after logging on
        /// failure.
        /// </summary>
        public List<CATSetting>  Get_CAT_List_UserWise(int id,int storeid)
        {
            try
            {
                return catSettingRepo.Get_CAT_List_UserWise(id, storeid);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATService:Get_CAT_List_UserWise", "");
                return null;
            }
        }



        /// <summary>
        /// No try/catch here, so any repository error ends the copy part way through and throws to
        /// the caller, leaving the rows already saved in place.
        /// </summary>
        public CATSettingDetail CopyCAT(int catid, int companyID)
        {
            // The logged-in person id is used for the setting upserts; the level, question, choice
            // and flow-rule upserts instead take person and company from CurrentProfile.LoginUser,
            // not from companyID.
            int personID = Convert.ToInt32(CurrentProfile.LoginUser.person_id);
            #region 
            CATSettingDetail result = new CATSettingDetail();
            // When catid is positive but no setting is found, result becomes null and the method
            // returns null; when catid is 0 or less, the empty detail goes on to be saved.
            if (catid > 0)
            {
                result = catSettingRepo.GetData(catid, companyID);
                if (result != null)
                {
                    result.title = "Copy Of " + result.title;
                    result.cat_setting_level = catSettingLevelRepo.GetAll(catid, "csl.order", "ASC");
                    result.cat_flow_rule = catFlowRuleRepo.SearchCATFlowRule(catid, "display_order", "ASC");

                    // Resetting id to 0 makes the first UpsertCAT create a new setting instead of
                    // updating the source.
                    result.id = 0;
                }

            }
            #endregion
            if (result != null)
            {
                CATSettingDetail details = new CATSettingDetail();
                CATSetting f = catSettingRepo.Get_Reference_Code();
                if (f != null && f.cat_code_prefix != string.Empty)
                {
                    result.code = "AutoGenerated";
                    result.auto_generate_code = f.cat_code_prefix + f.cat_last_seq_no;
                }
                // details holds the saved copy, and its id is the parent id used for every level
                // and flow rule below.
                details = catSettingRepo.UpsertCAT(result, personID, companyID);

                #region CAT level

                if (result.cat_setting_level.Count > 0)
                {
                    for (int i = 0; i < result.cat_setting_level.Count; i++)
                    {
                        CATSettingLevelDetail settinglevel = result.cat_setting_level[i];
                        // The source level id is read here, before the entry's id is reset to 0,
                        // because the question lookup further down needs the source id.
                        int level_id = result.cat_setting_level[i].id;
                        settinglevel.cat_setting_id = details.id;
                        settinglevel.id = 0;
                        settinglevel.cat_level_id = settinglevel.cat_level_id;
                        CATLevelDetail level = new CATLevelDetail();
                        level.title = result.cat_setting_level[i].title;
                        level.description = result.cat_setting_level[i].description;
                        level.difficulty_level = result.cat_setting_level[i].difficulty_level;
                        level.weight = result.cat_setting_level[i].weight;
                        level.active = result.cat_setting_level[i].active;
                        level.id = result.cat_setting_level[i].id;
                        // The level is upserted with its existing id, and the setting level is
                        // saved only when this returns non-null.
                        level = catLevelRepo.UpsertCATLevel(level, CurrentProfile.LoginUser.person_id, CurrentProfile.LoginUser.company);
                        if (level != null)
                        {
                            if (result.cat_setting_level[i].cat_level_id == 0)
                            {
                                result.cat_setting_level[i].cat_level_id = level.id;
                            }
                            settinglevel = catSettingLevelRepo.UpsertCATSettingLevel(settinglevel, CurrentProfile.LoginUser.person_id, CurrentProfile.LoginUser.company);
                        }



                        // Questions are read by the source setting level id, and each one is
                        // linked to the id of the newly saved setting level.
                        List<CATQuestionDto> CATQuestionDtolist = new List<CATQuestionDto>();
                        CATQuestionDtolist = cATLevelQuestionRepository.Select_Question_For_Copy(level_id);
                        if (CATQuestionDtolist.Count > 0)
                        {
                            for (int j = 0; j < CATQuestionDtolist.Count; j++)
                            {
                                CATLevelQuestionDetail details1 = new CATLevelQuestionDetail();
                                details1.cat_question_id = CATQuestionDtolist[j].cat_question_id;
                                // This takes settinglevel.id from the setting-level upsert result
                                // when the level upsert returned non-null.
                                details1.cat_setting_level_id = settinglevel.id;
                                CATLevelQuestionDetail id = new CATLevelQuestionDetail();
                                id = cATLevelQuestionRepository.UpsertCATLevelQuestion(details1, CurrentProfile.LoginUser.person_id, CurrentProfile.LoginUser.company);
                                #region CATLevelQuestionChoice
                                List<CATLevelQuestionChoiceDTO> details_default = new List<CATLevelQuestionChoiceDTO>();
                                // Reads the choice points for the question, keyed by the source
                                // level-question id. Each point is then written again against the new
                                // level-question id.
                                details_default = cATLevelQuestionChoiceRepository.GetCATLevelQuestionChoices(CATQuestionDtolist[j].cat_question_id, CATQuestionDtolist[j].cat_level_question_id, "choice_id", "ASC", CurrentProfile.LoginUser.person_id, CurrentProfile.LoginUser.company);
                                #endregion
                                // Each choice keeps its choice id and point but is attached to the
                                // new level-question id returned above.
                                if (details_default.Count > 0)
                                {
                                    for (int k = 0; k < details_default.Count; k++)
                                    {
                                        CATLevelQuestionChoiceDetail details2 = new CATLevelQuestionChoiceDetail();
                                        details2.cat_level_question_id = id.id;
                                        details2.cat_question_choice_id = details_default[k].choice_id;
                                        details2.point = details_default[k].point;
                                        cATLevelQuestionChoiceRepository.UpsertCATLevelQuestionChoice(details2, CurrentProfile.LoginUser.person_id, CurrentProfile.LoginUser.company);
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion
                #region cat starting level
                // The starting level is set only after the levels are saved, because it must point
                // to a setting-level row under the new setting.
                CATSettingLevel startlevel = new CATSettingLevel();
                // Looks up the setting-level row under the copy that matches the source starting
                // level; if none is found, the source value is kept.
                startlevel = catSettingRepo.GetCATStartingLevelID(details.id, details.starting_level);
                if (startlevel != null)
                {
                    details.starting_level = startlevel.id;
                }

                // A second upsert stores the remapped starting level on the copy.
                details = catSettingRepo.UpsertCAT(details, personID, companyID);
                #endregion
                #region CAT Flow Rule + Data
                // Flow rules come last so each rule's level can be remapped to a setting level
                // under the copy, in the same way as the starting level.
                if (result.cat_flow_rule.Count > 0)
                {
                    for (int i = 0; i < result.cat_flow_rule.Count; i++)
                    {
                        CATSettingLevel catsettinglevelid = new CATSettingLevel();
                        CATFlowRuleDetail catflow = result.cat_flow_rule[i];
                        // With id 0 and the new setting id, each rule is inserted as a new row for
                        // the copy.
                        catflow.id = 0;
                        catflow.cat_setting_id = details.id;
                        catsettinglevelid = catSettingRepo.GetCATStartingLevelID(details.id, result.cat_flow_rule[i].level);
                        if (catsettinglevelid != null)
                        {
                            catflow.level = catsettinglevelid.id;
                        }
                        catflow = catFlowRuleRepo.UpsertCATFlowRule(catflow, CurrentProfile.LoginUser.person_id, CurrentProfile.LoginUser.company);
                    }
                }
                #endregion
                // Returns the setting as saved by the second upsert; the saved levels and flow
                // rules are not put back into this object.
                return details;

            }
            return null;
        }


        /// <summary>
        /// Like GetCAT, but it loads only the setting row, without levels or flow rules, and
        /// returns an empty detail for ids of 0 or less.
        /// </summary>
        public CATSettingDetail GetCatSettingDetail(int cat_setting_id,int companyID)
        {
            try
            {
                CATSettingDetail result = new CATSettingDetail();
                if (cat_setting_id > 0)
                {
                    result = catSettingRepo.GetData(cat_setting_id, companyID);

                   

                }
                return result;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATSettingService:GetCatSettingDetail", "cat_setting_id: " + cat_setting_id);
                return null;
            }
        }
        /// <summary>
        /// Returns the repository's boolean for the question id; any exception gives false and,
        /// unlike the other methods, nothing is logged.
        /// </summary>
        public bool Getcombination_score(int questionid)
        {
            try
            {
                 CATSettingDetail response = new CATSettingDetail();
                return catSettingRepo.GetData(questionid);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

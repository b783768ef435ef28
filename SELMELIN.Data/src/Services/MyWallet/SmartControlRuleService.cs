/*
 * Serves smart control rules through four repositories: rules, approval statuses, approval status
 * targets and conditions. Upsert, delete, the title lookup and the two reward dropdown lists pass
 * straight through to the rule repository. Each of them logs any exception through ErrorHandler
 * and returns null or 0. GetRule assembles one detail object by loading the rule and then
 * attaching approval statuses, targets and conditions from the other three repositories for the
 * same id and company. The paged search has no catch. It adds company and not-deleted filters to
 * the caller's query, builds a where clause and reads one page plus a total count from the rule
 * repository.
 */
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs.CAT;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using SELMELIN.POCOs.MyWallet;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MyWallet
{
    public class SmartControlRuleService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private SmartControlRuleRepository smartcontrolruleRepo { get; set; }
        private SmartControlRuleApprovalStatusRepository approvalstatusRepo { get; set; }
        private SmartControlRuleApprovalStatusTargetsRepository targetRepo { get; set; }
        private SmartControlRuleConditionsRepository conditionRepo { get; set; }

        /// <summary>
        /// Builds all four repositories on the same connection string and provider. Only this
        /// overload also creates a NotificationService, from the second pair.
        /// </summary>
        public SmartControlRuleService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;

            smartcontrolruleRepo = new SmartControlRuleRepository(dbconnstr, dbprovider, "id");
            approvalstatusRepo = new SmartControlRuleApprovalStatusRepository(dbconnstr, dbprovider, "id");
            targetRepo = new SmartControlRuleApprovalStatusTargetsRepository(dbconnstr, dbprovider, "id");
            conditionRepo = new SmartControlRuleConditionsRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public SmartControlRuleService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;

            smartcontrolruleRepo = new SmartControlRuleRepository(dbconnstr, dbprovider, "id");
            approvalstatusRepo = new SmartControlRuleApprovalStatusRepository(dbconnstr, dbprovider, "id");
            targetRepo = new SmartControlRuleApprovalStatusTargetsRepository(dbconnstr, dbprovider, "id");
            conditionRepo = new SmartControlRuleConditionsRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes ready repositories, so dbconnstr, dbprovider and notificationsSrv stay null.
        /// </summary>
        public SmartControlRuleService(SmartControlRuleRepository questionGroupRepo, SmartControlRuleApprovalStatusRepository approvalstatusRepo, SmartControlRuleApprovalStatusTargetsRepository targetRepo, SmartControlRuleConditionsRepository conditionRepo)
        {
            smartcontrolruleRepo = questionGroupRepo;
            this.approvalstatusRepo = approvalstatusRepo;
            this.targetRepo = targetRepo;
            this.conditionRepo = conditionRepo;
        }
        #region Upsert
        public SmartControlRulesDetail UpsertSmartControlRule(SmartControlRulesDetail data, int personID, int companyID)
        {
            try
            {
                return smartcontrolruleRepo.UpsertSmartControlRule(data,personID, companyID);
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into a null result, so callers must check for
                // null.
                ErrorHandler.ErrorLog(ex.Message, "Data: SmartControlRuleService:UpsertSmartControlRule", "Company ID |" + companyID);
                return null;
            }
        }

        #endregion

        #region Delete

        public int DeleteSmartControlRule(int id)
        {
            try
            {
                return smartcontrolruleRepo.DeleteSmartControlRule(id);
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as 0.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services: SmartControlRuleService:DeleteSmartControlRule", "question Group ID : " + id);
                return 0;
            }
        }
        #endregion

        public List<SmartControlRules> IsExist_List(string title)
        {
            try
            {
                // The title is sent as the @title parameter rather than spliced into the SQL text.
                // The where clause has no company_id term and skips deleted rows. A null
                // pagingParams asks for no paging. An empty list means no match, while null means
                // the query failed.
                dynamic param = new ExpandoObject();
                param.title = title;
                IEnumerable<SmartControlRules> rules = smartcontrolruleRepo.GetData(param, "title = @title and is_deleted = false ", pagingParams: null);
                return rules.ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services: SmartControlRuleService:IsExist_List", "");
                return null;
            }
        }

        #region Search
        public dynamic SearchSmartControlRules(PagingQuery Paging, int companyID)
        {
            var whereString = string.Empty;
            dynamic data = 0;
            dynamic dy = new ExpandoObject();
            int total = 0;

            // These filters are added to the caller's own PagingQuery, so reusing it for another
            // search adds them again.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals"));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals"));
            // int.Parse throws on a non-numeric page index or size, and nothing here catches it.
            // Sorting is descending for a null, empty or exact "DESC" sortOrder and ascending for
            // anything else.
            var pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("id") },
                orderByDesc = (((string.IsNullOrEmpty(Paging.sortOrder)) ? 1 : (Paging.sortOrder == "DESC" ? 1 : 0)) == 0) ? false : true
            };

            if (Paging.filter.Count > 0)
            {

                // Fills whereString and its parameter object dy from the filters. Both repository
                // calls then use the same pair, so the page and the total agree.
                CATFilterAndWhere.FiltersAndWhere(ref dy, ref whereString, Paging);

                data = smartcontrolruleRepo.GetData(dy, whereString, pagingParams: pagingParams);
                total = smartcontrolruleRepo.GetTotalCount(dy, whereString, pagingParams: pagingParams);
            }
            else
            {
                total = smartcontrolruleRepo.GetTotalCount(null, pagingParams);
                data = smartcontrolruleRepo.GetData(null, pagingParams).ToList();
            }

            // Ceiling division: a total of 41 with pageSize 10 gives (41 + 9) / 10 = 5 pages. A
            // pageSize of 0 throws here.
            var pageCount = (total + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
            return new { pageCount = pageCount, total_count = total, data };
        }

        #endregion


        public SmartControlRulesDetail GetRule(int id, int companyID)
        {
            try
            {
                // This empty object is overwritten when id > 0. A zero or negative id returns null
                // without touching any repository.
                var retData = new SmartControlRulesDetail { };
                if (id > 0)
                {
                    // If this returns null, the next assignment throws NullReferenceException, and
                    // the catch turns it into a logged null result.
                    retData = smartcontrolruleRepo.GetRule(id, companyID);
                    // Approval statuses, targets and conditions are each looked up by the same
                    // rule id and company.
                    retData.approvalstatus = approvalstatusRepo.GetTargets(id, companyID);
                    retData.target = targetRepo.GetTargets(id, companyID);
                    retData.conditions = conditionRepo.GetConditions(id, companyID);
                    // Temp_conditions is filled by its own repository call rather than by
                    // assigning the conditions list.
                    retData.Temp_conditions = conditionRepo.GetConditions(id, companyID);
                    return retData;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.SmartControlRuleService:QuestionService:GetRule", "queid: " + id);
                return null;
            }
        }

        /// <summary>
        /// Get Multi Select Drop down Rewards List for Scorecards
        /// </summary>
        /// <param name="company_id">Company ID</param>
        /// <returns>list of Generic_DropdownList</returns>
        public List<POCOs.Generic_DropdownList> GetRewardListForScorecards(int company_id)
        {
            try
            {
                // On failure this logs and returns null, not an empty list.
                return smartcontrolruleRepo.GetRewardListForScorecards(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SmartControlRuleService:GetRewardListForScorecards", "Company ID : " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Get Multi Select Drop down Rewards List for Tasks
        /// </summary>
        /// <param name="company_id">Company ID</param>
        /// <returns>list of Generic_DropdownList</returns>
        public List<POCOs.Generic_DropdownList> GetRewardListForTasks(int company_id)
        {
            try
            {
                // On failure this logs and returns null, not an empty list.
                return smartcontrolruleRepo.GetRewardListForTasks(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SmartControlRuleService:GetRewardListForTasks", "Company ID : " + company_id);
                return null;
            }
        }
    }
}

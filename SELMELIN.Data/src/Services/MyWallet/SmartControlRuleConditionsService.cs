/*
 * Wraps the smart control rule conditions repository with an upsert, a delete and a paged search.
 * Upsert and delete catch every exception, log it through ErrorHandler and return null or 0
 * instead of rethrowing. The search has no catch. It appends company and not-deleted filters to
 * the caller's PagingQuery and turns the filters into a where string and parameter object through
 * CATFilterAndWhere. It then asks the conditions repository for one page and for the matching
 * total count.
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
    public class SmartControlRuleConditionsService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private SmartControlRuleConditionsRepository smartcontrolruleconditionsRepo { get; set; }

        /// <summary>
        /// Only this constructor creates a NotificationService, from the second connection string
        /// and provider. The two-argument constructor leaves notificationsSrv null.
        /// </summary>
        public SmartControlRuleConditionsService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;

            smartcontrolruleconditionsRepo = new SmartControlRuleConditionsRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public SmartControlRuleConditionsService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;

            smartcontrolruleconditionsRepo = new SmartControlRuleConditionsRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes a ready repository, so dbconnstr, dbprovider and notificationsSrv all stay null.
        /// </summary>
        public SmartControlRuleConditionsService(SmartControlRuleConditionsRepository questionGroupRepo)
        {
            smartcontrolruleconditionsRepo = questionGroupRepo;
        }
        #region Upsert
        public SmartControlRulesConditionsDetail UpsertSmartControlRuleConditions(SmartControlRulesConditionsDetail data, int personID, int companyID)
        {
            try
            {
                return smartcontrolruleconditionsRepo.UpsertSmartControlRuleConditions(data,personID, companyID);
            }
            catch (Exception ex)
            {
                // Any repository exception becomes a null result after logging, so callers must
                // check for null rather than catch.
                ErrorHandler.ErrorLog(ex.Message, "Data: SmartControlRuleConditionsService:UpsertSmartControlRule", "Company ID |" + companyID);
                return null;
            }
        }

        #endregion

        #region Delete

        public int DeleteSmartControlRuleConditions(int id)
        {
            try
            {
                return smartcontrolruleconditionsRepo.DeleteSmartControlRuleConditions(id);
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as 0.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services: SmartControlRuleConditionsService:DeleteSmartControlRule", "question Group ID : " + id);
                return 0;
            }
        }
        #endregion

        #region Search
        public dynamic SearchSmartControlRules(PagingQuery Paging, int companyID)
        {
            var whereString = string.Empty;
            dynamic data = 0;
            dynamic dy = new ExpandoObject();
            int total = 0;

            // These filters are added to the caller's own list, so a PagingQuery reused for a
            // second search carries them twice.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals"));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals"));
            // pageIndex and pageSize are parsed with int.Parse, which throws on non-numeric text,
            // and this method does not catch it. Sorting is descending when sortOrder is null,
            // empty or exactly "DESC". Any other value, including lowercase "desc", sorts
            // ascending.
            var pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("id") },
                orderByDesc = (((string.IsNullOrEmpty(Paging.sortOrder)) ? 1 : (Paging.sortOrder == "DESC" ? 1 : 0)) == 0) ? false : true
            };

            if (Paging.filter.Count > 0)
            {

                // Builds the where clause and its parameter object from Paging's filters and
                // writes them back through the ref arguments. The same pair is then given to both
                // repository calls, so the page and the count cover the same rows.
                CATFilterAndWhere.FiltersAndWhere(ref dy, ref whereString, Paging);

                data = smartcontrolruleconditionsRepo.GetData(dy, whereString, pagingParams: pagingParams);
                total = smartcontrolruleconditionsRepo.GetTotalCount(dy, whereString, pagingParams: pagingParams);
            }
            else
            {
                total = smartcontrolruleconditionsRepo.GetTotalCount(null, pagingParams);
                data = smartcontrolruleconditionsRepo.GetData(null, pagingParams).ToList();
            }

            // Ceiling division: a total of 45 with pageSize 20 gives (45 + 19) / 20 = 3 pages. A
            // pageSize of 0 throws here.
            var pageCount = (total + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
            return new { pageCount = pageCount, total_count = total, data };
        }

        #endregion
    }



}

/*
 * Provides upsert and delete of smart control rule approval status records through one repository
 * without passing on exceptions, with null or 0 standing for failure. The repository is either
 * built from a connection string and provider or passed in ready; only the four-argument
 * constructor also creates a notification service. The paged search limits the caller's query to
 * one company and to rows not marked deleted. It then returns one page of rows together with the
 * total row count and the number of pages.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MyWallet
{
    public class SmartControlRuleApprovalStatusService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        /// <summary>
        /// Assigned only by the four-argument constructor; null otherwise.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private SELMELIN.Data.Repositories.Classes.CAT.SmartControlRuleApprovalStatusRepository smartcontrolruleapprovalstatusRepo
        {
            get;
            set;
        }
        #region [CONSTRUCTORS]
        /// <summary>
        /// Constructor
        /// </summary>
        public SmartControlRuleApprovalStatusService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.smartcontrolruleapprovalstatusRepo = new SmartControlRuleApprovalStatusRepository(this.dbconnstr , this.dbprovider , "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public SmartControlRuleApprovalStatusService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.smartcontrolruleapprovalstatusRepo = new SmartControlRuleApprovalStatusRepository(this.dbconnstr, this.dbprovider, "id");
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SmartControlRuleApprovalStatusService(SELMELIN.Data.Repositories.Classes.CAT.SmartControlRuleApprovalStatusRepository questionGroupRepo)
        {
            // With an injected repository the connection string and provider fields are never set.
            this.smartcontrolruleapprovalstatusRepo = questionGroupRepo;
        }
        #endregion

        #region [CRUD FUNCTIONS]
        /// <summary>
        /// Returns the repository's result, or null after logging the exception message with the
        /// company ID; the caller never sees the exception.
        /// </summary>
        public SmartControlRulesApprovalDetail UpsertSmartControlRuleApprovalStatus(SmartControlRulesApprovalDetail data, int personID , int companyID)
        {
            try
            {
                return this.smartcontrolruleapprovalstatusRepo.UpsertSmartControlRuleApprovalStatus(data, personID, companyID);
            }
            catch (System.Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data: SmartControlRuleApprovalStatusService:UpsertSmartControlRuleConditions", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// Yields whatever integer the repository returns, or 0 when it throws, so 0 can also mean
        /// the delete failed.
        /// </summary>
        public int DeleteSmartControlRuleApprovalStatus(int id)
        {
            try
            {
                return this.smartcontrolruleapprovalstatusRepo.DeleteSmartControlRuleApprovalStatus(id);
            }
            catch (System.Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services: SmartControlRuleApprovalStatusService:DeleteSmartControlRuleConditions", "ID : " + id);
                return 0;
            }
        }
        #endregion

        /// <summary>
        /// Not wrapped in try/catch: non-numeric pageIndex or pageSize values throw FormatException
        /// from Int32.Parse, and a pageSize of 0 throws when the page count is divided.
        /// </summary>
        public dynamic SearchSmartControlRulesApprovalStatus(PagingQuery Paging, int companyID)
        {
            string filters = string.Empty;
            dynamic list = 0;

            dynamic expando = new ExpandoObject();
            int count = 0;

            // These filters go into the caller's own list, so the same PagingQuery passed twice
            // carries them twice.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // Ordering uses the requested sort field or id. An absent sortOrder, or exactly DESC,
            // sorts descending; anything else sorts ascending.
            PagingParams<string> pagingParams = new PagingParams<string>()
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? true : (Paging.sortOrder == "DESC" ? true : false))
            };
            if (Paging.filter.Count > 0)
            {

                // Builds the filter string and fills the expando from the nodes; the page query
                // and the count both use this pair.
                CATFilterAndWhere.FiltersAndWhere(ref expando, ref filters, Paging);

                list = this.smartcontrolruleapprovalstatusRepo.GetData(expando, filters, pagingParams: pagingParams);
                count = this.smartcontrolruleapprovalstatusRepo.GetTotalCount(expando, filters, pagingParams: pagingParams);
            }
            else
            {
                count = this.smartcontrolruleapprovalstatusRepo.GetTotalCount(null, pagingParams);
                list = this.smartcontrolruleapprovalstatusRepo.GetData(null, pagingParams).ToList();
            }

            // The page count rounds up: 21 rows with pageSize 20 give (21 + 20 - 1) / 20 = 2.
            return new
            {
                totalPages = ((count + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize)),
                totalElements = count,
                data = list
            };
        }
    }
}

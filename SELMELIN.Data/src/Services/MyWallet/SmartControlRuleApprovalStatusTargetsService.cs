/*
 * Manages smart control rule target records through one repository. Upsert and delete log any
 * exception and return null or 0, and the paged search adds company and not-deleted filters before
 * fetching. Two further calls fetch targets for a username and type, or search them with paging,
 * and pass straight to the repository without a catch, so their exceptions reach the caller.
 * Constructors either build the repository from connection settings or accept a ready one, and
 * only the four-argument constructor creates a notification service.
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
    public class SmartControlRuleApprovalStatusTargetsService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        /// <summary>
        /// Only the four-argument constructor fills this in.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private SELMELIN.Data.Repositories.Classes.CAT.SmartControlRuleApprovalStatusTargetsRepository targetRepo
        {
            get;
            set;
        }
        #region [CONSTRUCTORS]
        /// <summary>
        /// Constructor
        /// </summary>
        public SmartControlRuleApprovalStatusTargetsService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.targetRepo = new SmartControlRuleApprovalStatusTargetsRepository(this.dbconnstr, this.dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public SmartControlRuleApprovalStatusTargetsService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.targetRepo = new SmartControlRuleApprovalStatusTargetsRepository(this.dbconnstr, this.dbprovider, "id");
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SmartControlRuleApprovalStatusTargetsService(SELMELIN.Data.Repositories.Classes.CAT.SmartControlRuleApprovalStatusTargetsRepository questionGroupRepo)
        {
            // Only the repository is kept here; the connection string and provider fields stay
            // null.
            this.targetRepo = questionGroupRepo;
        }
        #endregion

        #region [CRUD FUNCTIONS]
        /// <summary>
        /// Passes the record, person and company to the repository. On any exception it logs the
        /// message with the company ID and returns null.
        /// </summary>
        public SmartControlRulesTargetsDetail UpsertSmartControlRuleTargets(SmartControlRulesTargetsDetail data, int personID, int companyID)
        {
            try
            {
                return this.targetRepo.UpsertSmartControlRuleTargets(data, personID, companyID);
            }
            catch (System.Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data: SmartControlRuleApprovalStatusTargetsService:UpsertSmartControlRuleTargets", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// Returns the repository's integer, or 0 after logging a failure, so 0 does not by itself
        /// show that the delete ran.
        /// </summary>
        public int DeleteSmartControlRuleTargets(int id)
        {
            try
            {
                return this.targetRepo.DeleteSmartControlRuleTargets(id);
            }
            catch (System.Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services: SmartControlRuleApprovalStatusTargetsService:DeleteSmartControlRuleTargets", "ID : " + id);
                return 0;
            }
        }
        #endregion

        
        /// <summary>
        /// Throws to the caller if pageIndex or pageSize is not a whole number, or if pageSize is
        /// 0, because nothing here catches.
        /// </summary>
        public dynamic SearchSmartControlRules(PagingQuery Paging, int companyID)
        {
            string filters = string.Empty;
            dynamic list = 0;

            dynamic expando = new ExpandoObject();
            int count = 0;

            // Adds to the caller's filter list in place, so reusing one PagingQuery across calls
            // stacks duplicate company and deleted filters.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // Sorts by the requested field, or id by default. It sorts descending unless sortOrder
            // is set to something other than exactly DESC.
            PagingParams<string> pagingParams = new PagingParams<string>()
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? true : (Paging.sortOrder == "DESC" ? true : false))
            };
            if (Paging.filter.Count > 0)
            {

                // The filter string and expando produced here drive both the page fetch and the
                // total count.
                CATFilterAndWhere.FiltersAndWhere(ref expando, ref filters, Paging);

                list = this.targetRepo.GetData(expando, filters, pagingParams: pagingParams);
                count = this.targetRepo.GetTotalCount(expando, filters, pagingParams: pagingParams);
            }
            else
            {
                count = this.targetRepo.GetTotalCount(null, pagingParams);
                list = this.targetRepo.GetData(null, pagingParams).ToList();
            }

            // The division rounds up to whole pages: 50 rows at pageSize 25 give (50 + 25 - 1) /
            // 25 = 2, and 51 rows give 3.
            return new
            {
                totalPages = ((count + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize)),
                totalElements = count,
                data = list
            };
        }

        /// <summary>
        /// No error handling here, unlike the methods above: repository exceptions propagate to the
        /// caller.
        /// </summary>
        public List<SmartControlRulesTargetsDetail> GetTargets(string username, int type)
        {
            return this.targetRepo.GetTargets(username, type);
        }

        /// <summary>
        /// The PagingQuery goes to the repository unchanged; this method adds no company or deleted
        /// filter, unlike SearchSmartControlRules.
        /// </summary>
        public dynamic SearchTargets(string username, int type, PagingQuery PagingRequest)
        {
            return this.targetRepo.SearchTargets(username, type, PagingRequest);
        }
    }
}

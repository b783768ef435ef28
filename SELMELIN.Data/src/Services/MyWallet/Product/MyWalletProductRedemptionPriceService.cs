/*
 * Wraps a repository of product redemption pricing details with an upsert, a delete by id and a
 * paged search. The upsert and delete pass straight to the repository and turn exceptions into a
 * logged null or 0. The search adds company and not-deleted filters to the caller's paging request
 * and converts its text paging fields into repository paging parameters. It builds a parameter
 * object and condition text from the filters. It returns the matching page together with the total
 * item and page counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.MyWallet.Product;
using SELMELIN.Data.Repositories.Classes.MyWallet.Product;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MyWallet.Product
{
    public class MyWalletProductRedemptionPriceService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }

        private MyWalletProductRedemptionPriceRepository redemptionPriceRepo { get; set; }
        public MyWalletProductRedemptionPriceService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.redemptionPriceRepo = new MyWalletProductRedemptionPriceRepository(this.dbconnstr, this.dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MyWalletProductRedemptionPriceService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.redemptionPriceRepo = new MyWalletProductRedemptionPriceRepository(this.dbconnstr, this.dbprovider, "id");
        }

        /// <summary>
        /// Uses the given repository as is; the connection fields stay unset with this overload.
        /// </summary>
        public MyWalletProductRedemptionPriceService(MyWalletProductRedemptionPriceRepository questionGroupRepo)
        {
            this.redemptionPriceRepo = questionGroupRepo;
        }

        #region DML
        public MyWalletProductRedemptionPricingDetail UpsertSmartControlRuleConditions(MyWalletProductRedemptionPricingDetail data, int personID, int companyID)
        {
            try
            {
                return this.redemptionPriceRepo.UpsertSmartControlRuleConditions(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data: SmartControlRuleConditionsService:UpsertSmartControlRule", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns the repository's result for the delete, or 0 when it throws.
        /// </summary>
        public Int32 DeleteSmartControlRuleConditions(Int32 id)
        {
            try
            {
                return this.redemptionPriceRepo.DeleteSmartControlRuleConditions(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services: SmartControlRuleConditionsService:DeleteSmartControlRule", "question Group ID : " + id);
                return 0;
            }
        }
        /// <summary>
        /// Appends two filter nodes to Paging.filter, so the caller's request object changes, and
        /// reusing it adds them again. pageIndex and pageSize must parse as integers or Int32.Parse
        /// throws, and this method has no catch.
        /// </summary>
        public dynamic SearchSmartControlRules(PagingQuery Paging, int companyID)
        {
            string SQL = string.Empty;
            dynamic result = 0;
            dynamic expando = new System.Dynamic.ExpandoObject();
            int totalCount = 0;
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // Sorting is descending when sortOrder is empty or exactly "DESC". Any other text,
            // including "desc", sorts ascending.
            var pagingParams = new BTInfra.Data.PagingParams<string>()
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { ResolveSortColumn(Paging.sortField) },
                orderByDesc = String.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };
            if (Paging.filter.Count > 0)
            {
                // Fills expando with filter parameter values and SQL with the matching condition
                // text, both passed by ref. The same pair then drives both the page query and the
                // count.
                CAT.CATFilterAndWhere.FiltersAndWhere(ref expando, ref SQL, Paging);
                result = this.redemptionPriceRepo.GetData(expando, SQL, pagingParams: pagingParams);
                totalCount = redemptionPriceRepo.GetTotalCount(expando, SQL, pagingParams: pagingParams);
            }
            else
            {
                totalCount = redemptionPriceRepo.GetTotalCount(null, pagingParams);
                result = this.redemptionPriceRepo.GetData(null, pagingParams).ToList();
            }
            // TotalPages is a ceiling division: 45 items with page size 10 give (45 + 9) / 10 = 5.
            // The anonymous result is returned as dynamic.
            return new { TotalPages = (totalCount + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize), TotalItems = totalCount, Data = result };
        }

        /// <summary>
        /// Matches a client sort field against the properties of
        /// MyWalletProductRedemptionPricingDetail, ignoring case, and returns the property's own
        /// spelling. An empty or unmatched field falls back to "id", so only property names reach
        /// the order-by list.
        /// </summary>
        private static string ResolveSortColumn(string sortField)
        {
            if (String.IsNullOrEmpty(sortField))
            {
                return "id";
            }
            var property = typeof(MyWalletProductRedemptionPricingDetail).GetProperties()
                .FirstOrDefault(p => String.Equals(p.Name, sortField, StringComparison.OrdinalIgnoreCase));
            return property != null ? property.Name : "id";
        }
        #endregion
    }
}

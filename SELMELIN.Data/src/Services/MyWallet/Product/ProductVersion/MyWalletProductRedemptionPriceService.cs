/*
 * Stores, deletes and searches product redemption-pricing records. The upsert and delete methods
 * pass straight to the repository; any exception is logged and becomes null or 0. The search
 * method adds company and not-deleted filters to the caller's paging request and turns its page
 * and sort settings into repository parameters. It then fetches one page and the total count with
 * the same filters and wraps them with a page count. The search has no try/catch, so parse
 * failures and repository exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data.Services.CAT;
using SELMELIN.Utilities;
using SELMELIN.Data.Repositories.Classes.MyWallet.Product.ProductVersion;
using SELMELIN.POCOs.MyWallet.Product.ProductVersion;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MyWallet.Product.ProductVersion
{
    public class MyWalletProductRedemptionPriceService
    {

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private MyWalletProductRedemptionPriceRepository redemptionPriceRepo { get; set; }

        #region API Services
        /// <summary>
        /// Also builds a notification service from the second connection string and provider, which
        /// the two-string constructor does not.
        /// </summary>
        public MyWalletProductRedemptionPriceService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            redemptionPriceRepo = new MyWalletProductRedemptionPriceRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        #endregion

        #region Consutructors

        public MyWalletProductRedemptionPriceService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            redemptionPriceRepo = new MyWalletProductRedemptionPriceRepository(dbconnstr, dbprovider, "id");

        }
        /// <summary>
        /// Uses the given redemption-price repository; the connection fields stay unset.
        /// </summary>
        public MyWalletProductRedemptionPriceService(MyWalletProductRedemptionPriceRepository questionGroupRepo)
        {
            this.redemptionPriceRepo = questionGroupRepo;
        }

        #endregion

        #region API Methods
        #region Save SmartControlRuleConditions
        /// <summary>
        /// Returns the record the repository gives back from the upsert, or null after logging an
        /// exception.
        /// </summary>
        public MyWalletProductRedemptionPricingDetail UpsertSmartControlRuleConditions(MyWalletProductRedemptionPricingDetail data, int personID, int companyID)
        {
            try
            {
                return redemptionPriceRepo.UpsertSmartControlRuleConditions(data, personID, companyID);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data: SmartControlRuleConditionsService:UpsertSmartControlRule", "Company ID |" + companyID);
                return null;
            }
        }
        #endregion

        #region Delete SmartControlRuleConditions
        /// <summary>
        /// Returns the repository's integer result for deleting the record with this id, or 0 after
        /// logging an exception.
        /// </summary>
        public int DeleteSmartControlRuleConditions(int id)
        {
            try
            {
                return redemptionPriceRepo.DeleteSmartControlRuleConditions(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services: SmartControlRuleConditionsService:DeleteSmartControlRule", "question Group ID : " + id);
                return 0;
            }
        }
        #endregion

        #region Filter SmartControlRuleses


        /// <summary>
        /// Paging must carry numeric pageIndex and pageSize strings and a non-null filter list.
        /// </summary>
        public object SearchSmartControlRules(PagingQuery Paging, int companyID)
        {
            string where = string.Empty;
            dynamic data = 0;
            dynamic Filters = new System.Dynamic.ExpandoObject();
            // totalResults feeds the returned totalPages, a ceiling division by pageSize: 45
            // results at pageSize 20 give (45+19)/20 = 3 pages, and 0 results give 0.
            int totalResults = 0;

            // These filters go into the caller's own list, so reusing the same PagingQuery for a
            // second search adds the company and is_deleted filters a second time.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // int.Parse throws on a non-numeric pageIndex or pageSize. orderByDesc is true when
            // sortOrder is null, empty or exactly "DESC"; any other value, including "desc" or
            // "ASC", gives ascending order.
            PagingParams<string> Parameters = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("id") },
                orderByDesc = ((!String.IsNullOrEmpty(Paging.sortOrder) ? Paging.sortOrder == "DESC" ? true : false : true))
            };

            if (Paging.filter.Count > 0)
            {
                // Fills Filters and where from the paging filters; the data query and the count
                // then use the same pair, so the total matches the rows being paged.
                CATFilterAndWhere.FiltersAndWhere(ref Filters, ref where, Paging);
                data = redemptionPriceRepo.GetData(Filters, where, pagingParams: Parameters);
                totalResults = redemptionPriceRepo.GetTotalCount(Filters, where, pagingParams: Parameters);
            }
            else
            {
                totalResults = redemptionPriceRepo.GetTotalCount(null, Parameters);
                // Runs when no filters are present: it counts and fetches using only the paging
                // parameters.
                data = redemptionPriceRepo.GetData(null, Parameters).ToList();
            }

          
            // Returns Kendo Structure with the Object containing the Data
            return new
            {
                totalPages = (totalResults + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                totalResults = totalResults,
                data = data
            };
        }
        #endregion
        #endregion
    }
}

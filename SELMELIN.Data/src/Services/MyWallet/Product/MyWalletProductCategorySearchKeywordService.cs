/*
 * Keeps the search keywords of one product category of one company in line with a list sent by the
 * caller. The service holds a keyword repository built from a connection string and provider. Its
 * one method loads the current rows and compares them by keyword id with the request. It then
 * restamps, inserts and deletes rows through the repository and reads the stored keyword texts
 * back as its result. Any exception is logged and returned as null.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.MyWallet.Product;
using SELMELIN.POCOs.MyWallet.Product;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Services.MyWallet.Product
{
    public class MyWalletProductCategorySearchKeywordService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }

        private MyWalletProductCategorySearchKeywordRepository productCategorySearchKeywordRepo { get; set; }
        /// <summary>
        /// Builds the keyword repository from the main connection and a notification service from
        /// the separate files connection. The two-argument overload below skips the notification
        /// service, and the repository overload sets only the repository, so the other fields stay
        /// null there.
        /// </summary>
        public MyWalletProductCategorySearchKeywordService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.productCategorySearchKeywordRepo = new MyWalletProductCategorySearchKeywordRepository(this.dbconnstr, this.dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public MyWalletProductCategorySearchKeywordService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.productCategorySearchKeywordRepo = new MyWalletProductCategorySearchKeywordRepository(this.dbconnstr, this.dbprovider, "id");
        }
        public MyWalletProductCategorySearchKeywordService(MyWalletProductCategorySearchKeywordRepository productCategorySearchKeywordRepo)
        {
            this.productCategorySearchKeywordRepo = productCategorySearchKeywordRepo;
        }
      
        #region DML
        /// <summary>
        /// Every incoming item with a non-zero id counts as a keyword id to keep on the category.
        /// The result comes from a fresh read after the writes, not from the input list, and is
        /// null when any step throws.
        /// </summary>
        public List<MyWalletProductCategorySearchKeywordVM> SaveProductCategorySearchKeywords(List<MyWalletProductCategorySearchKeywordVM> searchKeywords, int productCategoryID, int personID, int companyID)
        {
            try
            {
                var existingSearchKeywords  = new List<MyWalletProductCategorySearchKeyword>();
                existingSearchKeywords = productCategorySearchKeywordRepo.GetExistingProductCategorySearchKeywords(companyID, productCategoryID);
                if (existingSearchKeywords != null)
                {
                    // Zero marks an item without a stored keyword id, so only non-zero ids take
                    // part in the comparison below.
                    List<int> searchKeywordIDs = searchKeywords.Where(x => x.id != 0).Select(x => x.id).ToList();
                    List<string> searchKeywordLabels = searchKeywords.Where(x => x.id == 0).Select(x => x.label).ToList();
                    var newSearchKeywords = new List<MyWalletProductCategorySearchKeyword>();
                    foreach (var searchKeywordID in searchKeywordIDs)
                    {
                        newSearchKeywords.Add(new MyWalletProductCategorySearchKeyword { search_keyword_id = searchKeywordID });
                    }
                    // Three-way compare by search_keyword_id: existing {3, 4} and requested {4, 9}
                    // give 4 to restamp, 9 to insert and 3 to delete. Each test is a linear Any,
                    // so the cost grows with existing times requested.
                    var updatedSearchKeywords = existingSearchKeywords.Where(ea => newSearchKeywords.Any(na => na.search_keyword_id == ea.search_keyword_id)).ToList();
                    var customSearchKeywordInserts = newSearchKeywords.Where(na => !existingSearchKeywords.Any(ea => ea.search_keyword_id == na.search_keyword_id)).ToList();
                    var searchKeywordToDelete = existingSearchKeywords.Where(ea => !newSearchKeywords.Any(na => na.search_keyword_id == ea.search_keyword_id)).ToList();

                    foreach (var searchKeyword in updatedSearchKeywords)
                    {
                        // Kept rows only get their audit stamp renewed. The stamp user comes from
                        // the logged-in profile, while personID and companyID are what the
                        // repository call receives.
                        searchKeyword.last_update = DateTime.Now;
                        searchKeyword.last_user = CurrentProfile.LoginUser.person_id;
                        this.productCategorySearchKeywordRepo.UpsertProductCategorySearchKeyword(searchKeyword, personID, companyID);
                    }
                    foreach (var newSearchKeyword in customSearchKeywordInserts)
                    {
                        // New rows are built from the id alone, so category, company and both
                        // create and update audit fields must be set before the upsert.
                        newSearchKeyword.product_category_id = productCategoryID;
                        newSearchKeyword.company_id = companyID;
                        newSearchKeyword.last_update = DateTime.Now;
                        newSearchKeyword.last_user = CurrentProfile.LoginUser.person_id;
                        newSearchKeyword.create_user = CurrentProfile.LoginUser.person_id;
                        newSearchKeyword.create_date = DateTime.Now;
                        this.productCategorySearchKeywordRepo.UpsertProductCategorySearchKeyword(newSearchKeyword, personID, companyID);
                    }
                    foreach (var searchKeyword in searchKeywordToDelete)
                    {
                        // Rows missing from the request are deleted one by one, so a request with
                        // no non-zero ids empties the category.
                        this.productCategorySearchKeywordRepo.Delete(searchKeyword);
                    }
                }
                else
                {
                    foreach (var keyword in existingSearchKeywords)
                    {
                        this.productCategorySearchKeywordRepo.Delete(keyword);
                    }
                }
                // Reading back from storage lets the caller see the state after all writes rather
                // than its own input.
                return this.productCategorySearchKeywordRepo.GetExistingSearchKeywordTexts(companyID, productCategoryID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletProductCategorySearchKeywordService:SaveProductCategorySearchKeywords", "Company ID: " + companyID + " Product Category ID: "  + productCategoryID);
                return null;
            }
        }
        #endregion
    }
}

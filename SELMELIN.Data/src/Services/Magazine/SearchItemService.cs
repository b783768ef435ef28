/*
 * Thin service over the search item repository that saves, deletes and lists search items. The
 * upsert and the delete catch exceptions, log them and return null or an empty array. The list
 * call lets exceptions propagate. The constructors follow the same three forms as the other
 * magazine services.
 */
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.POCOs.Magazine;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;

namespace SELMELIN.Data.Services.Magazine
{
    public class SearchItemService
    {
        private SearchItemRepository searchItemRepo;

        private string dbconnstr { get; set; }

        private string dbprovider { get; set; }

        /// <summary>
        /// Set only by the four-argument constructor; null otherwise.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        //Connection String Constructor
        public SearchItemService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;

            this.searchItemRepo = new SearchItemRepository(dbconnstr, dbprovider, "id");

            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);

        }

        public SearchItemService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;

            this.searchItemRepo = new SearchItemRepository(dbconnstr, dbprovider, "id");
        }

        //Used only for Mocking
        public SearchItemService(SearchItemRepository searchItemRepo)

        {
            // Connection fields and notificationsSrv stay null with this constructor.
            this.searchItemRepo = searchItemRepo;
        }

        //------------ Service Methods ---------//

        public SearchItemDetail UpsertSearchItem(SearchItemDetail data, int personID, int companyID)
        {
            try
            {
                // Returns the repository's result, or null after a logged error.
                return searchItemRepo.UpsertSearchItem(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchItemService:UpsertSearchItem", "Company ID |" + companyID);
                return null;
            }
        }


        public int[] DeleteSearchItem(int[] itemIds)
        {
            try
            {
                // Returns the ids the repository reports.
                return searchItemRepo.DeleteSearchItem(itemIds);
            }
            catch (Exception ex)
            {
                // The log lists the ids joined by commas, or an empty string when the array is
                // null.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:SearchItemService:DeleteSearchItem", "Search Item ID : " + (itemIds != null ? string.Join(",", itemIds) : ""));
                // An empty array, not null, signals failure, so callers can iterate the result
                // without a null check.
                return new int[0];
            }
        }

        public List<SearchItemDTO> GetSearchItems(int categoryId)
        {
            // No try/catch, so repository errors reach the caller.
            return searchItemRepo.GetSearchItems(categoryId);
        }
    }
}

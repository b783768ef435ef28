/*
 * Forwards a keyword search for one company to SearchKeywordRepository and returns its matches as
 * a sequence of objects. The repository is built from the main connection string and provider, or
 * handed in whole by the test constructor. A failing lookup is logged with the terms and becomes
 * null, so callers must tell null from an empty result. No state is shared between calls beyond
 * the repository held in the field.
 */
using SELMELIN.Data.Repositories.Classes.Magazine;
using System;
using System.Collections.Generic;
using SynoTo.Data;
using SELMELIN.Data;
using SELMELIN.POCOs.Magazine;
using SELMELIN.Utilities;
using System.Web;
using System.Net.Mail;
using SELMELIN.POCOs;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.Data.Repositories.Classes;

namespace SELMELIN.Data.Services.Magazine
{
    /// <summary>
    /// Looks up search keywords matching entered terms for one company.
    /// </summary>
    public class SearchKeywordService
    {

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private SearchKeywordRepository searchKeywordRepo { get; set; }

        //Connection String Constructor
        public SearchKeywordService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            // The third argument names the key column, "id", as in the other services.
            this.searchKeywordRepo = new SearchKeywordRepository(dbconnstr, dbprovider, "id");
            // Only this constructor sets notificationsSrv.
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public SearchKeywordService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.searchKeywordRepo = new SearchKeywordRepository(dbconnstr, dbprovider, "id");
        }
        //Used only for Mocking
        public SearchKeywordService(SearchKeywordRepository searchKeywordRepo)
        {
            // Only the repository is set; the connection fields and notificationsSrv stay null.
            this.searchKeywordRepo = searchKeywordRepo;
        }

        //------------ Service Methods ---------//

        public IEnumerable<object> SearchedTerms(string terms, int companyID)
        {
            try
            {
                return searchKeywordRepo.SearchedTerms(terms, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchKeywordService:SearchedTerms", "Search Terms : " + terms);
                // Null rather than an empty sequence; enumerating it directly throws.
                return null;
            }
        }
    }
}

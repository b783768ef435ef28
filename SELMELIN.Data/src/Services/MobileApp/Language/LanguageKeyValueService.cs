/*
 * Serves language key-value translations by wrapping LanguageKeyValueRepository: a single record
 * lookup, an insert-or-update, and a paged search limited to one company. The constructors differ
 * only in how the repository is obtained: it is either built from a connection string and provider
 * with "id" as its key column, or passed in ready-made. The lookup and the upsert catch any
 * exception, log it through ErrorHandler and return null. The search has no catch, so parse and
 * repository errors reach the caller.
 */
using BTInfra.Data;
using Microsoft.Win32.TaskScheduler;
using RestSharp;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.Data.Repositories.Classes.MobileApp.Language;
using SELMELIN.POCOs.MobileApp.Language;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs;
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MobileApp.Language
{
    /// <summary>
    /// Service layer for Language Key Repository
    /// </summary>
    public class LanguageKeyValueService
    {
       
        /// <summary>
        /// Set only by the string-based constructors; the constructor that takes repositories
        /// leaves both of these null.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private LanguageKeyValueRepository languageKeyValueRepo { get; set; }
        /// <summary>
        /// Assigned only by the four-argument constructor, from the separate files connection
        /// string and provider; the other constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        public LanguageKeyValueService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;          
            languageKeyValueRepo = new LanguageKeyValueRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public LanguageKeyValueService(string dbConnString,  string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;            
            languageKeyValueRepo = new LanguageKeyValueRepository(dbconnstr, dbprovider, "id");
        }
        public LanguageKeyValueService(LanguageStaticTextRepository languageStaticTextRepo, LanguageKeyValueRepository languageKeyValueRepo)
        {
            this.languageKeyValueRepo = languageKeyValueRepo;
        }

        #region get methods
        /// <summary>
        /// This function will gather Language Key Value Details
        /// </summary>
        /// <param name="translationID">Language Translation ID</param>
        /// <param name="companyID">Company ID</param>
        /// <returns>POCO Class</returns>
        public LanguageKeyValueDetail GetLanguageKeyValue(int translationID, int companyID)
        {
            try
            {
                LanguageKeyValueDetail getReturnObj = new LanguageKeyValueDetail();

                // A non-positive ID means there is no saved translation, so the repository is not
                // queried and a blank detail comes back with is_used set to true. An ID of 5
                // instead returns whatever the repository holds for ID 5 in that company.
                if (translationID > 0)
                {
                    getReturnObj = languageKeyValueRepo.GetLanguageKeyValue(translationID, companyID);
                }
                else
                {
                    getReturnObj.is_used = true;
                }
                return getReturnObj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:LanguageKeyValueService:GetLanguageKeyValue", "Translation ID: " + translationID);
                // Null signals a logged failure, which callers can tell apart from the blank
                // object returned for IDs of zero or below.
                return null;
            }
        }


        #endregion


        #region upsert methods
        /// <summary>
        /// A function to gather to Insert or update Language Key Value details
        /// </summary>
        /// <param name="data"></param>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public LanguageKeyValueDetail UpsertLanguageKeyValue(LanguageKeyValueDetail data, int personID, int companyID)
        {
            try
            {
                return languageKeyValueRepo.UpserLanguageKeyValue(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:LanguageKeyValueService:UpsertLanguageKeyValue", "Company ID |" + companyID.ToString());
                return null;
            }
        }
        #endregion

        #region Search methods
        /// <summary>
        /// A function to gather to search the languages details
        /// </summary>
        /// <param name="Paging"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public object SearchMobileTranslation(PagingQuery Paging, int companyID)
        {
            string where = string.Empty;
            dynamic getResults = 0;
            dynamic filterObject = new ExpandoObject();
            var getPageCount = 0;
            // These nodes are appended to the caller's own Paging.filter list. Each search is
            // therefore limited to this company and to rows whose is_deleted is false, and the
            // caller's object still holds the nodes afterwards.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // int.Parse throws on a missing or non-numeric pageIndex or pageSize. A null or empty
            // sortOrder, or exactly "DESC", sorts descending; any other text, including "desc",
            // sorts ascending.
            PagingParams<string> pagingParams = new PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = !string.IsNullOrEmpty(Paging.sortOrder) ? (Paging.sortOrder == "DESC" ? true : false) : true,
            };

            if (Paging.filter.Count > 0)
            {
                // Fills filterObject and where from Paging through the ref parameters. The same
                // pair feeds both GetData and GetTotalCount, so the count describes the same rows.
                CATFilterAndWhere.FiltersAndWhere(ref filterObject, ref where, Paging);

                getResults = languageKeyValueRepo.GetData(filters: filterObject, where: where, pagingParams: pagingParams);

                getPageCount = languageKeyValueRepo.GetTotalCount(filters: filterObject, where: where, pagingParams: pagingParams);
            }
            else
            {

                getPageCount = languageKeyValueRepo.GetTotalCount(null, pagingParams: pagingParams);

                getResults = languageKeyValueRepo.GetData(null, pagingParams: pagingParams).ToList();
            }

            return new
            {
                totalPages = (getPageCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                totalRows = getPageCount,
                results = getResults,
            };
        }
        #endregion

    }
}

/*
 * Reads, saves and pages through mobile-app static text keys, together with the per-key
 * translation values stored beside them, scoped by company ID. A read fetches the key record first
 * and only then attaches its value rows. The combined save writes each value row under the
 * parent's id and then reloads the rows from the repository. The get and upsert methods log
 * exceptions through ErrorHandler and return null instead of throwing. The search adds company and
 * not-deleted filters to the caller's PagingQuery, then asks the repository for one page and a
 * total count.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.MobileApp.Language;
using SELMELIN.POCOs.MobileApp.Language;
using SELMELIN.Data.Services.CAT;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MobileApp.Language
{
    public class LanguageStaticTextService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private LanguageStaticTextRepository languageStaticTextRepo { get; set; }
        private LanguageKeyValueRepository languageKeyValueRepo { get; set; }
        /// <summary>
        /// Set only by the four-argument constructor; the other two constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        public LanguageStaticTextService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.languageStaticTextRepo = new LanguageStaticTextRepository(this.dbconnstr, this.dbprovider, "id");
            this.languageKeyValueRepo = new LanguageKeyValueRepository(this.dbconnstr, this.dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public LanguageStaticTextService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.languageStaticTextRepo = new LanguageStaticTextRepository(this.dbconnstr, this.dbprovider, "id");
            this.languageKeyValueRepo = new LanguageKeyValueRepository(this.dbconnstr, this.dbprovider, "id");
        }
        /// <summary>
        /// Takes ready-made repositories; connection string, provider and notification service all
        /// stay null here.
        /// </summary>
        public LanguageStaticTextService(LanguageStaticTextRepository languageStaticTextRepo, LanguageKeyValueRepository languageKeyValueRepo)
        {
            this.languageStaticTextRepo = languageStaticTextRepo;
            this.languageKeyValueRepo = languageKeyValueRepo;
        }

        /// <summary>
        /// A keyID of 0 or below returns an empty detail rather than null; a missing record or an
        /// exception returns null.
        /// </summary>
        public LanguageStaticTextDetail GetLanguageStaticText(int keyID, int companyID)
        {
            try
            {
                LanguageStaticTextDetail data = new LanguageStaticTextDetail();
                if (keyID > 0)
                {
                    data = this.languageStaticTextRepo.GetLanguageStaticText(keyID, companyID);
                    if (data != null)
                    {
                        // Value rows are loaded only once the key record exists, using the same
                        // keyID and companyID.
                        data.LanguageDetail = languageKeyValueRepo.GetLanguageKeyValuesByKeyId(keyID, companyID);
                    }
                }
                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:LanguageStaticTextService:GetLanguageStaticText", "Key ID: " + keyID + "");
                return null;
            }
        }
        /// <summary>
        /// Passes data straight to the repository; the companion method below handles the
        /// LanguageDetail rows itself.
        /// </summary>
        public LanguageStaticTextDetail UpsertLanguageStaticText(LanguageStaticTextDetail data, int personID, int companyID)
        {
            try
            {
                return languageStaticTextRepo.UpserLanguageStaticText(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:LanguageStaticTextService:UpsertLanguageStaticText", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// Does not save the parent record, so data.id must already identify it, for example from
        /// an earlier UpsertLanguageStaticText call. A null data or an empty LanguageDetail returns
        /// data unchanged.
        /// </summary>
        public LanguageStaticTextDetail UpsertLanguageStaticTextWithKeyValue(LanguageStaticTextDetail data, int personID, int companyID)
        {
            try
            {
                if (data != null && data.LanguageDetail != null && data.LanguageDetail.Count() > 0)
                {
                    foreach (LanguageKeyValueDetail keyValue in data.LanguageDetail)
                    {
                        // Each value's foreign key is overwritten with data.id, so callers need
                        // not set it on the child rows.
                        keyValue.mobile_app_language_static_text_id = data.id;
                        this.languageKeyValueRepo.UpserLanguageKeyValue(keyValue, personID, companyID);
                    }
                    // Replaces the caller's list with the rows read back from the repository.
                    data.LanguageDetail = languageKeyValueRepo.GetLanguageKeyValuesByKeyId(data.id, companyID);
                }
                return data;
            }
            catch (Exception ex)
            {
                // Uses the same location label as UpsertLanguageStaticText, so log entries from
                // the two methods look alike.
                ErrorHandler.ErrorLog(ex.Message, "Data:LanguageStaticTextService:UpsertLanguageStaticText", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// Has no try/catch, so parse and repository errors reach the caller. Paging.filter is
        /// modified in place, so reusing one PagingQuery adds the two filters again.
        /// </summary>
        public object SearchMobileTranslation(PagingQuery Paging, int companyID)
        {
            string whereClause = string.Empty;
            Object data = 0;
            dynamic filterObject = new ExpandoObject();
            int totalCount = 0;
            Paging.filter.Add(new FilterNode(companyID + "", "company_id", "equals", ""));

            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // pageIndex and pageSize are parsed from strings and throw on non-numeric text.
            // orderByDesc is true for an empty sortOrder or exactly "DESC"; "ASC" or "desc" give
            // ascending.
            PagingParams<string> pagingParams = new PagingParams<string>()
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? 1 : Paging.sortOrder == "DESC" ? 1 : 0) != 0,
            };

            if (Paging.filter.Count > 0)
            {
                // FiltersAndWhere fills filterObject and whereClause by ref from Paging, and both
                // calls below receive the same pair.
                CATFilterAndWhere.FiltersAndWhere(ref filterObject, ref whereClause, Paging);
                data = languageStaticTextRepo.GetData(filterObject, whereClause, pagingParams: pagingParams);
                totalCount = languageStaticTextRepo.GetTotalCount(filterObject, whereClause, pagingParams: pagingParams);
            }
            else
            {
                totalCount = languageStaticTextRepo.GetTotalCount(pagingParams: pagingParams);
                data = languageStaticTextRepo.GetData(pagingParams: pagingParams).ToList();
            }
            // TotalPages is a ceiling division: 45 records with pageSize 10 gives (45 + 9) / 10 =
            // 5, and 0 records gives 0. A pageSize of 0 throws DivideByZeroException.
            return new
            {
                TotalPages = ((totalCount + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize)),
                TotalRecords = (totalCount),
                Data = (data)
            };
        }
    }
}

/*
 * Wraps a CAT result slab repository with service methods for upsert, delete, lookup by title and
 * paged search. The first two constructors build the repository from a connection string and
 * provider, while the third takes one ready-made. Upsert, delete and title lookup catch
 * exceptions, log them through ErrorHandler and return null or 0 instead of throwing. Search
 * scopes the caller's query to one company and to rows not flagged deleted, validates the sort
 * column, then fetches one page plus a total count to derive the page count.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs.CAT;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.CAT
{
    public class CATResultSlabService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private CATResultSlabRepository catResultSlabRepo { get; set; }

        public CATResultSlabService(string dbConnString, string DbProvider,string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            catResultSlabRepo = new CATResultSlabRepository(dbconnstr, dbprovider, "id");

            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public CATResultSlabService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            catResultSlabRepo = new CATResultSlabRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Leaves the connection string and provider fields unset, so everything goes through the
        /// given repository.
        /// </summary>
        public CATResultSlabService(CATResultSlabRepository catResultSlabRepo)
        {
            this.catResultSlabRepo = catResultSlabRepo;
        }
        public CATResultSlabDetail UpsertCATResultSlab(CATResultSlabDetail data, int personID, int companyID)
        {
            try
            {
                return catResultSlabRepo.UpsertCATResultSlab(data, personID, companyID);
            }
            catch (Exception ex)
            {
                // On any exception the caller gets null rather than the saved detail.
                ErrorHandler.ErrorLog(ex.Message, "Data:CATLResultSlabService:UpsertCATResultSlab", "Company ID |" + companyID);
                return null;
            }
        }
        public int DeleteCATResultSlab(int id)
        {
            try
            {
                return catResultSlabRepo.DeleteCATResultSlab(id);
            }
            catch (Exception ex)
            {
                // A failure is logged and reported as 0.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATLResultSlabService:DeleteCATResultSlab", "ID : " + id);
                return 0;
            }
        }
        public List<CATResultSlab> IsExist_List(string title)
        {
            try
            {
                // Doubling single quotes keeps the title inside one SQL string literal; a null
                // title is matched as an empty string.
                return catResultSlabRepo.GetData("title = '" + (title ?? string.Empty).Replace("'", "''") + "' and is_deleted = false ", null).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATLResultSlabService:IsExist_List", "");
                return null;
            }
        }
        public dynamic SearchCATResultSlab(PagingQuery Paging, int companyID)
        {
            string whereCondition= string.Empty;
            dynamic data;
            int countData;
            dynamic filterParams = new ExpandoObject();
            // These two filters are appended to the caller's own filter list, so the PagingQuery
            // passed in is changed by this call.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // pageIndex and pageSize go through int.Parse with no try here, so non-numeric text
            // throws to the caller. An empty sort order means descending, and any value other than
            // "DESC" means ascending.
            PagingParams<string> pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { string.IsNullOrEmpty(Paging.sortField) || !IsColumnName(Paging.sortField) ? "id" : Paging.sortField },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false //ASC OR DESC
            };
            if (Paging.filter.Count > 0)
            {
                // Fills filterParams and whereCondition by ref from the paging filters before both
                // queries use them.
                CATFilterAndWhere.FiltersAndWhere(ref filterParams, ref whereCondition, Paging);
                data = catResultSlabRepo.GetData(filterParams, whereCondition, pagingParams: pagingParams);
                countData = catResultSlabRepo.GetTotalCount(filterParams, whereCondition, pagingParams: pagingParams);
            }
            else
            {
                countData = catResultSlabRepo.GetTotalCount((string)null, pagingParams);
                data = catResultSlabRepo.GetData((string)null, pagingParams).ToList();
            }
            // Ceiling division gives whole pages: 45 records with page size 20 gives (45 + 19) /
            // 20 = 3.
            return (new { totalPages = (countData + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), total_records = countData, data = (object)data });
        }

        /// <summary>
        /// Accepts letters, digits, underscores and dots, so "t.title" passes while "1col" and
        /// "title." fail. The first character is read directly, so callers must pass a non-empty
        /// name.
        /// </summary>
        private static bool IsColumnName(string name)
        {
            if (char.IsDigit(name[0]) || name[0] == '.' || name[name.Length - 1] == '.')
                return false;
            return name.All(c => (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '_' || c == '.');
        }
    }
}

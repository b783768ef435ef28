/*
 * Service layer over LibraryGroupRepository for library groups: create or update, delete, a
 * dropdown list per company and a paged search. Write and list methods catch repository
 * exceptions, log them through ErrorHandler and return null or 0 instead of throwing.
 * SearchLibraryGroup adds the company and not-deleted filters to the caller's PagingQuery and
 * builds the where clause and parameter object through CATFilterAndWhere. It returns one page of
 * rows with the record total and page count, and OrderByColumn screens the requested sort field
 * first.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs;
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using C1.C1Excel;
using Newtonsoft.Json;
using System.Data;
using SELMELIN.Utilities;
using Object = System.Object;
using System.Dynamic;
using System.Text.RegularExpressions;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.CAT
{
    public class LibraryGroupService
    {
        #region Private Properites
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private SELMELIN.Data.Repositories.Classes.CAT.LibraryGroupRepository libraryGroupRepo { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// The four-argument form also builds a NotificationService over the second connection; the
        /// two-argument form leaves it unset.
        /// </summary>
        public LibraryGroupService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            libraryGroupRepo = new SELMELIN.Data.Repositories.Classes.CAT.LibraryGroupRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public LibraryGroupService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            libraryGroupRepo = new SELMELIN.Data.Repositories.Classes.CAT.LibraryGroupRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Uses the given repository as is; both connection strings stay unset.
        /// </summary>
        public LibraryGroupService(SELMELIN.Data.Repositories.Classes.CAT.LibraryGroupRepository libraryGroupRepo)
        {
            this.libraryGroupRepo = libraryGroupRepo;
        }
        #endregion

        #region Public Methods
        /// <summary> Upsert  Library Group detail
        /// </summary>
        public POCOs.CAT.LibraryGroupDetail UpsertLibraryGroup(POCOs.CAT.LibraryGroupDetail data, int personID, int companyID)
        {
            try
            {
                return libraryGroupRepo.UpsertLibraryGroup(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:LibraryGroupService:UpsertLibraryGroup", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns the repository's result for the given key, or 0 after logging if it throws.
        /// </summary>
        public int DeleteLibraryGroup(int libraryGroupId)
        {
            try
            {
                return libraryGroupRepo.DeleteLibraryGroup(libraryGroupId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:LibraryGroupService:DeleteLibraryGroup", "Library Group ID : " + libraryGroupId);
                return 0;
            }
        }


        /// <summary>
        /// Returns the dropdown entries for one company, or null after logging if the repository
        /// throws, so callers must allow for null.
        /// </summary>
        public List<POCOs.Generic_DropdownList> GetLibraryGroupList(int company_id)
        {
            try
            {
                return libraryGroupRepo.GetLibraryGroupList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:LibraryGroupService:GetLibraryGroupList", "Company ID : " + company_id);
                return null;
            }
        }

        public Object SearchLibraryGroup(PagingQuery Paging, int companyID)
        {
            string whereClause = string.Empty;
            Object JsonData;
            dynamic expando = new ExpandoObject();

            // Both nodes are added to the caller's own filter list, so reusing the same
            // PagingQuery adds them again.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            int recordTotal;
            // Non-numeric pageIndex or pageSize throws FormatException out of this method. An
            // empty sortOrder or "DESC" gives descending order; anything else gives ascending.
            var pagingparm = new PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { OrderByColumn(Paging.sortField) },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? 1 : Paging.sortOrder == "DESC" ? 1 : 0) == 1
            };
            if (Paging.filter.Count > 0)
            {
                // The where clause and parameter object built here go to both queries, so the page
                // and the total come from the same condition.
                CATFilterAndWhere.FiltersAndWhere(ref expando, ref whereClause,Paging);
                JsonData = libraryGroupRepo.GetData(expando, whereClause, pagingParams: pagingparm);
                recordTotal = libraryGroupRepo.GetTotalCount(expando, whereClause, pagingParams: pagingparm);
            }
            else
            {
                recordTotal = libraryGroupRepo.GetTotalCount(null, pagingparm);
                JsonData = libraryGroupRepo.GetData(null, pagingparm).ToList();
            }            

            // The page count is a ceiling division: 21 records at size 10 give (21 + 9) / 10 = 3,
            // and a size of 0 throws DivideByZeroException.
            return new { pageTotal = (recordTotal + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), recordTotal = recordTotal, Rows = JsonData };


        }

        /// <summary>
        /// Only an identifier or one dotted pair such as "g.title" is kept. Empty or any other
        /// text, such as "title desc", falls back to "id".
        /// </summary>
        private static string OrderByColumn(string sortField)
        {
            if (string.IsNullOrEmpty(sortField) || !Regex.IsMatch(sortField, @"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$"))
            {
                return "id";
            }
            return sortField;
        }
        #endregion
    }
}

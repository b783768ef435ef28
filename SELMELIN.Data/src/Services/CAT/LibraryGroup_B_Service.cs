/*
 * Forwards create/update, delete, dropdown-list and duplicate-title lookups to a
 * LibraryGroup_B_Repository, and runs paged searches on top of it. Each forwarding method catches
 * any exception, writes the message to ErrorHandler.ErrorLog with a method label and context, and
 * returns null, or 0 for delete. Callers therefore detect failure by the return value rather than
 * by catching. The search method has no such guard: it limits the caller's filter list to one
 * company and to rows not marked deleted, turns that into a where clause, then fetches one page
 * and the total count.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs;
using SELMELIN.POCOs.CAT;
using SELMELIN.Utilities;
using SelmeLin.Utilities.Services;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.CAT
{
    public class LibraryGroup_B_Service
    {

        /// <summary>
        /// Set only by the two string-based constructors; the repository-taking constructor leaves
        /// both null.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Built only by the four-argument constructor; the other two constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        private LibraryGroup_B_Repository libraryGroupBRepo { get; set; }

        public LibraryGroup_B_Service(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            libraryGroupBRepo = new LibraryGroup_B_Repository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public LibraryGroup_B_Service(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            libraryGroupBRepo = new LibraryGroup_B_Repository(dbconnstr, dbprovider, "id");
        }
        /// <summary>
        /// Uses the given repository as is, so the connection fields and notificationsSrv stay null
        /// and only the repository's own settings apply.
        /// </summary>
        public LibraryGroup_B_Service(LibraryGroup_B_Repository libraryGroupARepo)
        {
            this.libraryGroupBRepo = libraryGroupARepo;
        }

        /// <summary>
        /// personID and companyID go to the repository unchanged; a null result means the
        /// repository threw and the message was logged with the company ID.
        /// </summary>
        public CATLibraryGroup_BDetail UpsertLibraryGroup(CATLibraryGroup_BDetail data, int personID, int companyID)
        {
            try
            {
                return libraryGroupBRepo.UpsertLibraryGroup(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATLibraryBService:UpsertLibraryGroup", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// 0 is also returned after a caught exception, so a caller cannot tell that case from a
        /// repository result of 0.
        /// </summary>
        public int DeleteLibraryGroup(int libraryGroupId)
        {
            try
            {
                return libraryGroupBRepo.DeleteLibraryGroup(libraryGroupId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATLibraryBService:DeleteLibraryGroup", "ID : " + libraryGroupId);
                return 0;
            }
        }
        public List<LibraryGroup_B> IsExist_List(string title)
        {
            try
            {
                // Matches the exact title among rows not marked deleted, across all companies,
                // since no company_id condition is added. A null title becomes an empty string,
                // and each single quote is doubled so the text stays inside the SQL literal, e.g.
                // it's becomes 'it''s'.
                return libraryGroupBRepo.GetData("title = '" + (title ?? string.Empty).Replace("'", "''") + "' and is_deleted = false ", null).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionGroupAService:IsExist_List", "");
                return null;
            }
        }
        public List<Generic_DropdownList> GetLibraryGroupList(int company_id)
        {
            try
            {
                return libraryGroupBRepo.GetLibraryGroupList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATLibraryBService:GetLibraryGroupList", "Company ID : " + company_id);
                return null;
            }
        }
        public List<Generic_DropdownList> GetLibraryTasklistGroupList(int company_id)
        {
            try
            {
                // Same shape as GetLibraryGroupList but reads the repository's tasklist group
                // list; a null result means an exception was caught and logged.
                return libraryGroupBRepo.GetTasklistLibraryGroupList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATLibraryBService:GetLibraryGroupList", "Company ID : " + company_id);
                return null;
            }
        }
        public dynamic SearchLibraryGroup(PagingQuery Paging, int companyID)
        {
            string Filters = string.Empty;
            dynamic Results;
            dynamic whereParams = new System.Dynamic.ExpandoObject();
            // These nodes are appended to the caller's own Paging.filter list, so passing the same
            // PagingQuery again adds them a second time.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            int ResultsCount;
            // Empty or null sortOrder and exactly "DESC" give descending order; any other value,
            // such as "ASC" or lowercase "desc", gives ascending because the comparison is
            // case-sensitive. int.Parse throws on a non-numeric pageIndex or pageSize, and nothing
            // here catches it.
            PagingParams<string> pagingParams = new PagingParams<string> { pageIndex = int.Parse(Paging.pageIndex), pageSize = int.Parse(Paging.pageSize), orderByColumns = new List<string> { Paging.SortFieldOr("id") }, orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? 1 : (Paging.sortOrder == "DESC" ? 1 : 0)) == 1 ? true : false };
            // With the company and deleted nodes just added, Count is at least 2, so this branch
            // runs.
            if (Paging.filter.Count > 0)
            {
                // Both arguments are passed by ref so the helper can replace the parameter object
                // and the filter string, which GetData and GetTotalCount then share with the same
                // pagingParams.
                CATFilterAndWhere.FiltersAndWhere(ref whereParams, ref Filters, Paging);
                Results = libraryGroupBRepo.GetData(whereParams, Filters, pagingParams: pagingParams);
                ResultsCount = libraryGroupBRepo.GetTotalCount(whereParams, Filters, pagingParams: pagingParams);
            }
            else
            {
                ResultsCount = libraryGroupBRepo.GetTotalCount(null, pagingParams);
                Results = libraryGroupBRepo.GetData(null, pagingParams).ToList();
            }
            // Page count is a ceiling division: 45 rows at pageSize 10 gives (45 + 9) / 10 = 5,
            // and 0 rows gives 0 pages. The three values passed are page count, total count and
            // the fetched rows.
            return new k<int, int, dynamic>((ResultsCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), ResultsCount, Results);
        }
    }
}

/*
 * Forwards tasklist-library operations to a TasklistLibraryRepository. Most methods catch any
 * exception, log its message with a location tag and a context value, and return a fallback: null,
 * or 0 for the delete. The search method adds company and not-deleted filters to the caller's
 * paging query and turns the filter nodes into a where clause through CATFilterAndWhere. It then
 * fetches one page and a total count with the same clause and returns both with a computed page
 * count. The repository is the only state the methods share.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using BTInfra.Data;
using SELMELIN.Data.Repositories;
using SELMELIN.Data.Repositories.Classes.MyTaskList;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyTaskList;
using SELMELIN.Utilities;
using SELMELIN.Data.Services.CAT;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MyTaskList
{
    public class MytasklistService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private TasklistLibraryRepository tasklistLibraryRepo { get; set; }

        /// <summary>
        /// Builds the repository on the main connection with "id" as its key column, and a
        /// NotificationService on the second connection and provider.
        /// </summary>
        public MytasklistService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            tasklistLibraryRepo = new TasklistLibraryRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        /// <summary>
        /// Sets up only the repository, so notificationsSrv stays null with this overload.
        /// </summary>
        public MytasklistService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            tasklistLibraryRepo = new TasklistLibraryRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes a repository built elsewhere; dbconnstr, dbprovider and notificationsSrv all stay
        /// null.
        /// </summary>
        public MytasklistService(TasklistLibraryRepository questionLibraryRepo)
        {
            this.tasklistLibraryRepo = questionLibraryRepo;
        }
       
        /// <summary>
        /// Any exception from the save is logged with the company ID and becomes null, so callers
        /// must read null as a failed save.
        /// </summary>
        public TasklistLibraryDetail UpsertquestionLibrary(TasklistLibraryDetail data, int personID, int companyID)
        {
            try
            {
                return tasklistLibraryRepo.UpsertquestionLibrary(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionLibraryService:UpsertquestionLibrary", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns the repository's result, or 0 when it throws, so a 0 can also mean the delete
        /// failed.
        /// </summary>
        public int DeletequestionLibrary(int Id)
        {
            try
            {
                return tasklistLibraryRepo.DeletequestionLibrary(Id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionLibraryService:DeletequestionLibrary", "ID : " + Id);
                return 0;
            }
        }

        public List<Generic_DropdownList> GetquestionlibraryList(int company_id, int type)
        {
            try
            {
                return tasklistLibraryRepo.GetquestionLibraryList(company_id, type);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionLibraryService:GetquestionlibraryList", "Company ID : " + company_id);
                return null;
            }
        }

        public List<Generic_DropdownList> GetDifficultyLevelList(int company_id)
        {
            try
            {
                return tasklistLibraryRepo.GetDifficultyLevelList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionLibraryService:GetDifficultyLevelList", "Company ID : " + company_id);
                return null;
            }
        }
        public List<TasklistLibrary> IsExist_List(string title)
        {
            try
            {
                // A null title becomes an empty string, and each single quote is doubled before
                // the title goes inside the quoted literal, so O'Neil becomes title = 'O''Neil'.
                return tasklistLibraryRepo.GetData("title = '" + (title ?? string.Empty).Replace("'", "''") + "' and Is_Deleted = false ").ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionLibraryService:IsExist_List", "");
                return null;
            }
        }
        public List<TasklistLibrary> IsExist_Code()
        {
            try
            {
                return tasklistLibraryRepo.Get_Code().ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionLibraryService:IsExist_Code", "");
                return null;
            }
        }
        public List<TasklistLibrary> Question_Get_Code()
        {
            try
            {
                return tasklistLibraryRepo.Question_Get_Code().ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionLibraryService:Question_Get_Code", "");
                return null;
            }
        }

        public string UpdateCodeGenerationSetting_SeqNo(string Id)
        {
            try
            {
                return tasklistLibraryRepo.UpdateCodeGenerationSetting_SeqNo(Id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionLibraryService:UpdateCodeGenerationSetting_SeqNo", "ID : " + Id);
                return null;
            }
        }

        /// <summary>
        /// The Int32.Parse calls and repository calls here sit outside any try block. A non-numeric
        /// pageIndex or pageSize, or a database error, therefore reaches the caller instead of
        /// being logged.
        /// </summary>
        public object SearchquestionLibrary(PagingQuery Paging, int companyID)
        {
            string whereVal = string.Empty;
            int totalCount;
            object result;
            dynamic columnForSearch = new ExpandoObject();

            // These two nodes are appended to the caller's own filter list, so passing the same
            // PagingQuery to a second call adds them again.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // Sorting falls back to the id column. Descending order is used when sortOrder is
            // null, empty or exactly "DESC", so "ASC" or "desc" sort ascending.
            var pagingParams = new PagingParams<string>
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) || Paging.sortOrder == "DESC"
            };

            if (Paging.filter.Count > 0)
            {
                // FiltersAndWhere fills columnForSearch and whereVal by reference from every
                // filter node, including the two added above. The page and the count use the same
                // pair, so they describe the same rows.
                CATFilterAndWhere.FiltersAndWhere(ref columnForSearch, ref whereVal, Paging);
                result = tasklistLibraryRepo.GetData(columnForSearch, whereVal, pagingParams: pagingParams);
                totalCount = tasklistLibraryRepo.GetTotalCount(columnForSearch, whereVal, pagingParams: pagingParams);

            }
            else
            {
                totalCount = tasklistLibraryRepo.GetTotalCount(null, pagingParams);
                result = tasklistLibraryRepo.GetData(null, pagingParams).ToList();
            }

            // Ceiling division of the row count by the page size: 45 rows with pageSize 10 give
            // (45 + 9) / 10 = 5 pages, and 0 rows give 0 pages.
            var pagecount = (totalCount + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize);

            // Returned as a plain object, so callers read total_page_count, total_records and
            // rows_data by name.
            return (new { total_page_count = pagecount, total_records = totalCount, rows_data = result });
        }
        /// <summary>
        /// Returns the repository's list for Id, or null if the lookup throws.
        /// </summary>
        public List<TasklistLibraryDetail> TasklistLibrary(int Id)
        {
            try
            {
                return tasklistLibraryRepo.GetTasklistLibrary(Id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionLibraryService:DeletequestionLibrary", "ID : " + Id);
                return null;
            }
        }
        /// <summary>
        /// Passes both Id and lib_id through in that order and returns null on any exception.
        /// </summary>
        public TasklistLibraryDetail TasklistLibraryDetails(int Id,int lib_id)
        {
            try
            {
                return tasklistLibraryRepo.GetTasklistLibrarydetils(Id,lib_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionLibraryService:DeletequestionLibrary", "ID : " + Id);
                return null;
            }
        }

    }
}

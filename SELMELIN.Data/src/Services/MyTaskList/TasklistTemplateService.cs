/*
 * Forwards task-template operations to a TasklistTemplateRepository and logs any caught exception,
 * returning null or 0 instead. Search works the same way as the library search: it appends company
 * and not-deleted filters, builds a where clause, and returns a page of rows with a total count
 * and a page count. Two loaders return a template's details for a positive template id and a blank
 * detail object otherwise; one of them also attaches the visibility list. TasklistLibrary collects
 * template ids from visibility records into a comma-separated string and passes it to the template
 * query.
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
    public class TasklistTemplateService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private TasklistTemplateRepository tasklistTemplateRepo { get; set; }

        /// <summary>
        /// Builds the repository on the main connection with "id" as its key column, and a
        /// NotificationService on the second connection.
        /// </summary>
        public TasklistTemplateService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            tasklistTemplateRepo = new TasklistTemplateRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        /// <summary>
        /// Sets up only the repository; notificationsSrv stays null with this overload.
        /// </summary>
        public TasklistTemplateService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            tasklistTemplateRepo = new TasklistTemplateRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes a prebuilt repository, so the connection fields and notificationsSrv stay null.
        /// </summary>
        public TasklistTemplateService(TasklistTemplateRepository questionLibraryRepo)
        {
            this.tasklistTemplateRepo = questionLibraryRepo;
        }
       
        /// <summary>
        /// Returns null when the save throws, after logging the company ID.
        /// </summary>
        public TaskTemplateDetail Upserttemplate(TaskTemplateDetail data, int personID, int companyID)
        {
            try
            {
                return tasklistTemplateRepo.Upserttemplate(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:TasklistTemplateService:Upserttemplate", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns 0 when the repository throws, so 0 can also mean the delete failed.
        /// </summary>
        public int DeleteTaskTemplate(int Id)
        {
            try
            {
                return tasklistTemplateRepo.Deletetemplate(Id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:TasklistTemplateService:Deletetemplate", "ID : " + Id);
                return 0;
            }
        }

        public List<Generic_DropdownList> GetquestionlibraryList(int company_id, int type)
        {
            try
            {
                return tasklistTemplateRepo.GetquestionLibraryList(company_id, type);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:TasklistTemplateService:GetquestionlibraryList", "Company ID : " + company_id);
                return null;
            }
        }

        public List<Generic_DropdownList> GetDifficultyLevelList(int company_id)
        {
            try
            {
                return tasklistTemplateRepo.GetDifficultyLevelList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:TasklistTemplateService:GetDifficultyLevelList", "Company ID : " + company_id);
                return null;
            }
        }
        public List<TaskTemplate> IsExist_List(string title , string description)
        {
            try
            {
                // Only the title goes into the where clause. A null title becomes an empty string,
                // and each single quote is doubled to stay inside the quoted literal.
                return tasklistTemplateRepo.GetData("title = '" + (title ?? string.Empty).Replace("'", "''") + "'  and Is_Deleted = false ").ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:TasklistTemplateService:IsExist_List", "");
                return null;
            }
        }


        /// <summary>
        /// Parsing and database errors here are not caught, so they reach the caller instead of
        /// being logged.
        /// </summary>
        public object SearchTemplate(PagingQuery Paging, int companyID)
        {
            string whereVal = string.Empty;
            int totalCount;
            object result;
            dynamic columnForSearch = new ExpandoObject();

            // Appended to the caller's filter list; reusing the same PagingQuery adds these nodes
            // a second time.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // Sorts by id unless a sort field is given. A null, empty or exact "DESC" sortOrder
            // means descending; any other value means ascending.
            var pagingParams = new PagingParams<string>
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) || Paging.sortOrder == "DESC"
            };

            if (Paging.filter.Count > 0)
            {
                // The same columnForSearch and whereVal drive both the page query and the count,
                // so the total matches the filtered rows.
                CATFilterAndWhere.FiltersAndWhere(ref columnForSearch, ref whereVal, Paging);
                result = tasklistTemplateRepo.GetData(columnForSearch, whereVal, pagingParams: pagingParams);
                totalCount = tasklistTemplateRepo.GetTotalCount(columnForSearch, whereVal, pagingParams: pagingParams);

            }
            else
            {
                totalCount = tasklistTemplateRepo.GetTotalCount(null, pagingParams);
                result =  tasklistTemplateRepo.GetData(null, pagingParams).ToList();
            }

            // Rounds up: 21 rows with pageSize 20 give (21 + 19) / 20 = 2 pages.
            var pagecount = (totalCount + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize);

            return (new { total_page_count = pagecount, total_records = totalCount, rows_data = result });
        }

       /// <summary>
       /// A temp_id of zero or less returns a new empty TaskTemplateDetail rather than null. A
       /// positive id returns the repository's result as is, without visibility data.
       /// </summary>
       public TaskTemplateDetail GetTasklisttemplatedata(int temp_id , int companyID)
        {
            try
            {
                TaskTemplateDetail data = new TaskTemplateDetail();

                if(temp_id > 0)
                {
                    // The repository takes the company ID first and the template ID second, the
                    // reverse of this method's parameter order.
                    return tasklistTemplateRepo.GetTaskTemplatedetils(companyID , temp_id);
                }
                return data;                
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionService:GetQuestion", "queid: " + temp_id);
                return null;
            }
        }

        /// <summary>
        /// Like GetTasklisttemplatedata, but also fills LibraryVisibleToUser when temp_id is
        /// positive.
        /// </summary>
        public TaskTemplateDetail GetTasktemplatedata(int temp_id, int companyID)
        {
            try
            {
                TaskTemplateDetail data = new TaskTemplateDetail();

                if (temp_id > 0)
                {
                    data = tasklistTemplateRepo.GetTaskTemplatedetils(companyID, temp_id);
                    // If the detail lookup returns null, this assignment throws. The catch then
                    // logs the error and the method returns null.
                    data.LibraryVisibleToUser = tasklistTemplateRepo.GetExistingVisibleTo(companyID, temp_id);
                }
                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionService:GetQuestion", "queid: " + temp_id);
                return null;
            }
        }

        /// <summary>
        /// Looks up visibility rows for Id and Lib_id and joins their task_template_id values with
        /// commas. It then queries templates for Id using that list.
        /// </summary>
        public List<TaskTemplateDetail> TasklistLibrary(int Id , int Lib_id)
        {
            string whereVal = null;
            try
            {
                var Lib = tasklistTemplateRepo.GetExistingVisibleToApi(Id, Lib_id);
                // With no visibility rows, whereVal stays null and GetTaskTemplate receives null.
                // Rows with template ids 3 and 7 give "3,7".
                if(Lib.Count > 0)
                {
                    var userIds = Lib.Select(x => x.task_template_id).ToList();
                    whereVal = string.Join(",", userIds.ToArray());
                }              
                return tasklistTemplateRepo.GetTaskTemplate(Id , whereVal);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:TasklistTemplateService:DeletequestionLibrary", "ID : " + Id);
                return null;
            }
        }
        /// <summary>
        /// Company ID comes first and the template ID second, the same order the repository
        /// expects.
        /// </summary>
        public TaskTemplateDetail TaskTemplateDetails(int Comp_Id,int task_id)
        {
            try
            {
                return tasklistTemplateRepo.GetTaskTemplatedetils(Comp_Id,task_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:TasklistTemplateService:TaskTemplateDetails", "ID : " + Comp_Id);
                return null;
            }
        }

    }
}

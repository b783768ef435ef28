/*
 * Exposes company task-list operations by passing each call to a CopmanyTasklistRepository, which
 * the constructor either builds from a connection string and provider or receives ready-made. Most
 * methods wrap that call in a try/catch. The catch logs the exception message through
 * ErrorHandler, with a location label and the key id, and then returns null, or 0 for deletes,
 * instead of throwing. Callers therefore have to treat those values as failure. SearchTemplate has
 * no such handler: it limits a paged query to one company, runs a data query and a count query
 * with the same filters, and returns both together with a page count.
 */
using SELMELIN.POCOs.MyTaskList;
using System.Collections.Generic;
using SELMELIN.Data.Repositories.Classes.MyTaskList;
using SELMELIN.Data.Services.CAT;
using System.Dynamic;
using System.Linq;
using POCO = SELMELIN.POCOs;
using SELMELIN.Data.Services;
using System;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MyTaskList
{
    public class CompanyTaskListServices
    {

        #region Properties
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private CopmanyTasklistRepository companytaskRepo { get; set; }

        #endregion

        #region Constructor

        public CompanyTaskListServices(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            companytaskRepo = new CopmanyTasklistRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        /// <summary>
        /// Works like the four-argument overload but creates no NotificationService, so
        /// notificationsSrv stays null.
        /// </summary>
        public CompanyTaskListServices(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            companytaskRepo = new CopmanyTasklistRepository(dbconnstr, dbprovider, "id");
        }
        /// <summary>
        /// Uses the supplied repository as it is, so the connection-string and provider fields stay
        /// null with this overload.
        /// </summary>
        public CompanyTaskListServices(CopmanyTasklistRepository companytaskRepo)
        {
            this.companytaskRepo = companytaskRepo;
        }

        #endregion
        public CompanyTsklistsDetail Upsertcompanytasklist(CompanyTsklistsDetail data, int personID, int companyID)
        {
            try
            {
                return companytaskRepo.Upsertcompanytask(data, personID, companyID);
            }
            catch (Exception ex)
            {
                // If the repository call throws, the message is logged with the company id and
                // null is returned, so a null result means an exception occurred.
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyTaskListServices:UpsertquestionLibrary", "Company ID |" + companyID);
                return null;
            }
        }
        public int DeleteLibrary(int Id)
        {
            
            try
            {
                // The repository's result is returned unchanged, and on an exception the message
                // is logged and 0 is returned.
                return companytaskRepo.DeleteLibrary(Id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CompanyTaskListServices:DeleteLibrary", "ID : " + Id);
                return 0;
            }
        }
        public List<POCO.Generic_DropdownList> GetquestionlibraryList(int company_id, int type)
        {
            try
            {
                return companytaskRepo.GetLibraryList(company_id,type);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CompanyTaskListServices:GetLibraryList", "Company ID : " + company_id);
                return null;
            }
        }
        public List<POCO.Generic_DropdownList> GetDifficultyLevelList(int company_id)
        {
            try
            {
                return companytaskRepo.GetDifficultyLevelList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CompanyTaskListServices:GetDifficultyLevelList", "Company ID : " + company_id);
                return null;
            }
        }
        public List<CompanyTsklists> IsExist_List(string title, string description)
        {
            try
            {
                // Single quotes are doubled so each value can sit inside the quoted literals of
                // the where clause, for example it's becomes it''s. A null value becomes an empty
                // string and then matches only rows whose column is empty.
                var safeTitle = (title ?? string.Empty).Replace("'", "''");
                var safeDescription = (description ?? string.Empty).Replace("'", "''");
                // Only rows not marked deleted whose title and description both match exactly are
                // returned.
                return companytaskRepo.GetData("title = '" + safeTitle + "' and description = '" + safeDescription + "' and Is_Deleted = false ", null).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CompanyTaskListServices:IsExist_List", "");
                return null;
            }
        }
        public object SearchTemplate(PagingQuery Paging, int companyID)
        {
            var whereString = string.Empty;
            dynamic data;
            dynamic propertyBag = new ExpandoObject();
            // Adds a company_id equals filter to the query's filter list so the search is limited
            // to the given company.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            int totalRecords;
            // pageIndex and pageSize are parsed with int.Parse, so non-numeric text throws, and
            // this method does not catch it. Descending order is used when sortOrder is empty or
            // exactly "DESC"; any other value, including "desc" or "ASC", gives ascending.
            var pagingQuery = new BTInfra.Data.PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>
                    {
                        Paging.SortFieldOr("id")
                    },
                orderByDesc = ((string.IsNullOrEmpty(Paging.sortOrder) ? 1 : (Paging.sortOrder == "DESC" ? 1 : 0)) == 0 ? false : true)
            };
            if (Paging.filter.Count > 0)
            {
                // FiltersAndWhere fills propertyBag and whereString from Paging, and the same pair
                // goes to both GetData and GetTotalCount so the count describes the same filtered
                // rows.
                CATFilterAndWhere.FiltersAndWhere(ref propertyBag, ref whereString, Paging);
                data = companytaskRepo.GetData(propertyBag, whereString, pagingParams: pagingQuery);
                totalRecords = companytaskRepo.GetTotalCount(propertyBag, whereString, pagingParams: pagingQuery);
            }
            else
            {
                totalRecords = companytaskRepo.GetTotalCount(null, pagingQuery);
                data = companytaskRepo.GetData(null, pagingQuery).ToList();
            }
            // TotalPages is a ceiling division: 45 records with page size 10 give (45 + 9) / 10 =
            // 5, 40 records give 4, and 0 records give 0. A page size of 0 throws
            // DivideByZeroException.
            return new
            {
                TotalPages = (totalRecords + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                TotalRecords = totalRecords,
                Items = data
            };
        }
        public CompanyTsklistsDetail GetTasklisttemplatedata(int temp_id, int companyID)
        {
            try
            {
                CompanyTsklistsDetail data = new CompanyTsklistsDetail();
                // An id of 0 or less returns a new, empty detail object without calling the
                // repository, and a positive id returns whatever the repository finds for that
                // company.
                if (temp_id > 0)
                {
                    return companytaskRepo.GetTaskTemplatedetils(companyID, temp_id);
                }
                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionService:GetQuestion", "queid: " + temp_id);
                return null;
            }
        }
        public CompanyTsklistsDetail GetTasktemplatedata(int temp_id, int companyID)
        {
            try
            {
                CompanyTsklistsDetail Template = new CompanyTsklistsDetail();
                if (temp_id > 0)
                {
                    // As in GetTasklisttemplatedata, the empty detail is kept when temp_id is not
                    // positive.
                    Template = companytaskRepo.GetTaskTemplatedetils(companyID, temp_id);
                }
                return Template;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionService:GetQuestion", "queid: " + temp_id);
                return null;
            }
        }
        public List<TaskTemplateDetail> TasklistLibrary(int Id, int Lib_id)
        {
            string whereString = null;
            try
            {
                // The task_template_id values of the rows returned here are joined with commas, so
                // ids 3, 7 and 9 become "3,7,9". When no rows come back, whereString stays null
                // and null is passed to GetTaskTemplate.
                var tmpQuestions = companytaskRepo.GetExistingVisibleToApi(Id, Lib_id);
                if (tmpQuestions.Count != 0)
                {
                    var questionIds = tmpQuestions.Select(x => x.task_template_id).ToList();
                    whereString = string.Join(",", questionIds.ToArray());
                }
                
                return companytaskRepo.GetTaskTemplate(Id, whereString);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CompanyTaskListServices:DeletequestionLibrary", "ID : " + Id);
                return null;
            }
        }
        
    }
}

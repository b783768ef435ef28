/*
 * Wraps a repository of CAT-to-entity assignments. It offers save, delete, a duplicate-title
 * lookup, single-record load, a paged search and three company-scoped dropdown lists. Every method
 * except the paged search forwards to the repository inside a try block, logs the exception
 * message through ErrorHandler, and returns null or 0 instead of throwing. The paged search adds
 * company and deletion filters to the caller's query and turns them into a where clause with a
 * parameter object. It then fetches one page and a total count using the same criteria.
 */
using CAT = SELMELIN.POCOs.CAT;
using SELMELIN.Data.Repositories.Classes;
using System;
using System.Web;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Dynamic;
using SELMELIN.Utilities;
using SELMELIN.POCOs;
using SELMELIN.Data.Repositories.Classes.CAT;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.CAT
{
    public class Assign_CAT_To_Entities_Service
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Only the four-argument constructor sets this; the other constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private Assign_CAT_To_Entities_Repository assignEntitiesRepo { get; set; }

        public Assign_CAT_To_Entities_Service(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            // Both string-based constructors build their own repository from the stored connection
            // string and provider.
            this.assignEntitiesRepo = new Assign_CAT_To_Entities_Repository(this.dbconnstr, this.dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public Assign_CAT_To_Entities_Service(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.assignEntitiesRepo = new Assign_CAT_To_Entities_Repository(this.dbconnstr, this.dbprovider, "id");
        }

        /// <summary>
        /// Uses the given repository as is, so the connection string, provider and notification
        /// service stay null.
        /// </summary>
        public Assign_CAT_To_Entities_Service(Assign_CAT_To_Entities_Repository questionGroupRepo)
        {
            this.assignEntitiesRepo = questionGroupRepo;
        }

        /// <summary>
        /// Returns whatever the repository returns; null also comes back when the repository throws
        /// and the error is logged.
        /// </summary>
        public POCOs.CAT.Assign_CAT_To_Entities_Detail UpsertEntities(POCOs.CAT.Assign_CAT_To_Entities_Detail data, int personID, int companyID)
        {
            try
            {
                return assignEntitiesRepo.UpsertEntities(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:Assign_CAT_To_Entities_Service:UpsertEntities", "Company ID |" + companyID);
                return null;
            }
        }

        public List<POCOs.CAT.Assign_CAT_To_Entities> IsExist_List(string title)
        {
            try
            {
                // A null title is treated as empty, and each single quote is doubled so the title
                // fits inside the quoted literal below; for example O'Neil becomes O''Neil.
                string safeTitle = (title ?? string.Empty).Replace("'", "''");
                // Matches only rows not marked deleted with exactly this title, so a non-empty
                // list shows such a row exists.
                return assignEntitiesRepo.GetData("assignment_title = '" + safeTitle + "' and is_deleted = false ", null).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionGroupCService:IsExist_List", "");
                return null;
            }
        }

        public int DeleteEntities(int ID)
        {
            try
            {
                // Passes the repository's int through unchanged; 0 is returned when it throws.
                return assignEntitiesRepo.DeleteEntities(ID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:Assign_CAT_To_Entities_Service:DeleteEntities", "ID : " + ID);
                return 0;
            }
        }

        /// <summary>
        /// There is no try block, so a non-numeric pageIndex or pageSize (FormatException) or a
        /// pageSize of 0 (DivideByZeroException in the page count) reaches the caller.
        /// </summary>
        public dynamic SearchAssignEntities(PagingQuery Paging
            , int companyID)
        {
            string wherestr = string.Empty;
            dynamic result = 0;
            dynamic paramlist = new ExpandoObject();
            int totalrecords = 0;

            // These filters are appended to the caller's own PagingQuery, so reusing the same
            // object for another call adds them a second time.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // Sorting defaults to descending: a null or empty sortOrder and "DESC" both give
            // orderByDesc true, while any other value such as "ASC" gives false.
            BTInfra.Data.PagingParams<string> pagingParams = new BTInfra.Data.PagingParams<string>
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string>
                {
                    Paging.SortFieldOr("id")
                },
                orderByDesc = ((String.IsNullOrEmpty(Paging.sortOrder)) ? 1 : ((Paging.sortOrder == "DESC") ? 1 : 0)) == 1 ? true : false
            };

            if (Paging.filter.Count > 0)
            {
                // Fills paramlist and wherestr from the filters; GetData and GetTotalCount then
                // receive the same pair, so the count covers exactly the criteria of the paged
                // rows.
                CATFilterAndWhere.FiltersAndWhere(ref paramlist, ref wherestr, Paging);
                result = assignEntitiesRepo.GetData(paramlist, wherestr, pagingParams: pagingParams);
                totalrecords = assignEntitiesRepo.GetTotalCount(paramlist, wherestr, pagingParams: pagingParams);
            }
            else
            {
                totalrecords = assignEntitiesRepo.GetTotalCount(null, pagingParams);
                result = assignEntitiesRepo.GetData(null, pagingParams).ToList();
            }

            // Rounds up: 45 records at pageSize 20 gives (45 + 19) / 20 = 3 pages, and 0 records
            // gives 0 pages.
            int totalpages = (totalrecords + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize);

            // An anonymous object returned as dynamic; callers read TotalPages, TotalRecords and
            // Records by name at run time.
            return new { TotalPages = totalpages, TotalRecords = totalrecords, Records = result };
        }

        public POCOs.CAT.Assign_CAT_To_Entities_Detail GetDATA(int id, int companyID)
        {
            try
            {
                POCOs.CAT.Assign_CAT_To_Entities_Detail data = new POCOs.CAT.Assign_CAT_To_Entities_Detail();

                // An id of 0 or less skips the repository and returns a new, empty detail object
                // rather than null; null means the repository threw.
                if (id > 0)
                {
                    data = assignEntitiesRepo.GetDATA(id, companyID);
                }
                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionService:GetQuestion", "queid: " + id);
                return null;
            }
        }
        public List<Generic_DropdownList> Get_Notified_User_List(int company_id)
        {
            try
            {
                return assignEntitiesRepo.Get_Notified_User_List(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATService:GetCATList", "Company ID : " + company_id);
                return null;
            }
        }

        public List<Generic_DropdownList> Get_Teams_Target_List(int company_id)
        {
            try
            {
                return assignEntitiesRepo.Get_Teams_Target_List(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATService:GetCATList", "Company ID : " + company_id);
                return null;
            }
        }

        public List<Generic_DropdownListString> Get_Users_Target_List(int company_id)
        {
            try
            {
                // Calls the repository's Get_Users_Targer_List; like the two list methods above,
                // it returns null after logging if the repository throws.
                return assignEntitiesRepo.Get_Users_Targer_List(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATService:Get_Users_Target_List", "Company ID : " + company_id);
                return null;
            }
        }

    }
}

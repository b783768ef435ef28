/*
 * Records user logins and lists them per company through a LoginLogRepository, which the
 * constructor either creates from a connection string and provider or receives directly.
 * Upserttemplate copies its arguments into a new UserLoginLogDetail and passes it to the
 * repository. Any exception there is logged and turns into a null result. SearchTemplate adds a
 * company_id filter and takes paging and sort settings from the query. It then runs a data query
 * and a count query and returns the rows with record and page totals, and parsing or repository
 * errors in it are not caught.
 */
using SELMELIN.POCOs;
using SELMELIN.Data.Services.CAT;
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Repositories.Classes.MyTaskList;
using System.Dynamic;
using POCO = SELMELIN.POCOs.MyTaskList;
using SELMELIN.Data.Services;
using Binarytree.Data.Extenders;


namespace SELMELIN.Data.Services.MyTaskList
{
    public class LoginLogService
    {
        #region Properties
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private LoginLogRepository LogingLogRepo { get; set; }

        #endregion
        #region constructor
        public LoginLogService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            LogingLogRepo = new LoginLogRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public LoginLogService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            LogingLogRepo = new LoginLogRepository(dbconnstr, dbprovider, "id");
        }
        /// <summary>
        /// With this overload the connection-string and provider fields stay null and only the
        /// given repository is used.
        /// </summary>
        public LoginLogService(LoginLogRepository LogingLogRepo)
        {
            this.LogingLogRepo = LogingLogRepo;
        }
        #endregion


        public POCO.UserLoginLogDetail Upserttemplate(string MS_Response, string projectname , int personID, int companyID,bool isMS_Login)
        {
            try
            {
                // Every field of the record comes from the arguments; personID and companyID are
                // also passed to the repository call separately.
                POCO.UserLoginLogDetail datatobeinserted = new POCO.UserLoginLogDetail();
                datatobeinserted.ms_response = MS_Response;
                datatobeinserted.person_id = personID;
                datatobeinserted.company_id = companyID;
                datatobeinserted.project_name = projectname;
                datatobeinserted.isMS_Login = isMS_Login;
                return LogingLogRepo.UpsertUserLoginLog(datatobeinserted, personID, companyID);
            }
            catch (Exception ex)
            {
                // On an exception the message is logged with the company id and null is returned,
                // so callers cannot rely on getting a saved record back.
                ErrorHandler.ErrorLog(ex.Message, "Data:LoginLogService:Upserttemplate", "Company ID |" + companyID);
                return null;
            }
        }
        public object SearchTemplate(PagingQuery Paging, int companyID)
        {
            var whereString = string.Empty;
            dynamic data;
            dynamic propertyBag = new ExpandoObject();
            // Adds the caller's company as a company_id equals filter to the query's filter list,
            // so the search returns only that company's login records.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            int totalRecords;
            // int.Parse throws on non-numeric page values. Order is descending when sortOrder is
            // empty or exactly "DESC" and ascending for any other text.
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
                // The property bag and where string built here go to both the data query and the
                // count query, so the totals match the returned rows.
                CATFilterAndWhere.FiltersAndWhere(ref propertyBag, ref whereString, Paging);
                data = LogingLogRepo.GetData(propertyBag, whereString, pagingParams: pagingQuery);
                totalRecords = LogingLogRepo.GetTotalCount(propertyBag, whereString, pagingParams: pagingQuery);
            }
            else
            {
                totalRecords = LogingLogRepo.GetTotalCount(null, pagingQuery);
                data = LogingLogRepo.GetData(null, pagingQuery).ToList();
            }
            // TotalPages rounds up: 21 records with page size 10 give (21 + 9) / 10 = 3. A page
            // size of 0 throws DivideByZeroException.
            return new
            {
                TotalPages = (totalRecords + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                TotalRecords = totalRecords,
                Items = data
            };
        }
    }
}

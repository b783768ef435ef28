/*
 * Provides point-of-interest operations for the mobile app on top of MobileAppPOIRepository:
 * insert-or-update, delete, a paged search limited to one company, dropdown lists of users, roles
 * and pharmacists, and several POI list lookups by company, location or name. Every method except
 * the search wraps one repository call in a try/catch that logs through ErrorHandler. On failure
 * it returns null, or 0 in the case of delete, so callers must read those values as failure. The
 * list lookups return an empty list without querying when their guard argument is rejected.
 */
using BTInfra.Data;
using RestSharp;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.Data.Repositories.Classes.MobileApp;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs;
using SELMELIN.POCOs.CAT;
using SELMELIN.POCOs.MobileApp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MobileApp
{
    public class MobileAppPOIService
    {
       
        /// <summary>
        /// Set only by the string-based constructors; the constructor that takes a repository
        /// leaves these and notificationsSrv null.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private MobileAppPOIRepository mobileAppPOIRepo { get; set; }
       
        public MobileAppPOIService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;          
            mobileAppPOIRepo = new MobileAppPOIRepository(dbconnstr, dbprovider, "id");
            // Only this constructor creates a notification service, and it uses the separate files
            // connection string and provider to do so.
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public MobileAppPOIService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;            
            mobileAppPOIRepo = new MobileAppPOIRepository(dbconnstr, dbprovider, "id");
        }
        public MobileAppPOIService(MobileAppPOIRepository mobileAppPOIRepo)
        {
            this.mobileAppPOIRepo = mobileAppPOIRepo;
        }
        /// <summary>
        /// A function to add or modify Application POI
        /// </summary>
        /// <param name="data"></param>       
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        /// <param name="user_ids"></param>
        /// <returns>MobileAppPOIDetail</returns>
        public MobileAppPOIDetail UpsertMobileAppPOI(MobileAppPOIDetail data, int personID, int companyID, string user_ids)
        {
            try
            {
                // The repository chooses between insert and update, and user_ids is passed to it
                // unchanged. A null return means the repository threw and the error was logged.
                return mobileAppPOIRepo.UpsertMobileAppPOI(data, personID, companyID, user_ids);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MobileAppPOIService:UpsertMobileAppPOI", "Company ID |" + companyID.ToString());
                return null;
            }
        }

        /// <summary>
        /// A function to delete Application POI
        /// </summary>
        /// <param name="id"></param>
        /// <returns>int</returns>       
        public int DeleteMobileAppPOI(int id)
        {
            try
            {
                return mobileAppPOIRepo.DeleteMobileAppPOI(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MobileAppPOIService:DeleteMobileAppPOI", "ID : " + id);
                // A failure yields 0 after logging; any other value is the repository's own
                // result.
                return 0;
            }
        }

        /// <summary>
        /// A function to search Application POI List.
        /// </summary>
        /// <param name="Paging"></param>
        /// <param name="companyID"></param>
        /// <returns>object</returns>
        public object SearchMobileAppPOI(PagingQuery Paging, int companyID)
        {
            string where = string.Empty;
            dynamic getResults = 0;
            dynamic filterObject = new System.Dynamic.ExpandoObject();
            var getPageCount = 0;
            // Appended to the caller's Paging.filter list, limiting results to this company and to
            // rows whose is_deleted is false. The caller's object keeps these nodes after the
            // call.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // int.Parse throws on non-numeric paging values, and the search has no catch, so these
            // errors reach the caller. The sort column defaults to id. A null or empty sortOrder,
            // or exactly "DESC", sorts descending; other text sorts ascending.
            PagingParams<string> pagingParams = new PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = !string.IsNullOrEmpty(Paging.sortOrder) ? (Paging.sortOrder == "DESC" ? true : false) : true,
            };

            if (Paging.filter.Count > 0)
            {
                // Fills filterObject and where from Paging through ref. The same pair drives both
                // GetData and GetTotalCount, so the count matches the rows returned.
                CATFilterAndWhere.FiltersAndWhere(ref filterObject, ref where, Paging);

                getResults = mobileAppPOIRepo.GetData(filters: filterObject, where: where, pagingParams: pagingParams);

                getPageCount = mobileAppPOIRepo.GetTotalCount(filters: filterObject, where: where, pagingParams: pagingParams);
            }
            else
            {

                getPageCount = mobileAppPOIRepo.GetTotalCount(null, pagingParams: pagingParams);

                // Only this branch materialises the results with ToList; the filtered branch
                // returns the repository result as it comes.
                getResults = mobileAppPOIRepo.GetData(null, pagingParams: pagingParams).ToList();
            }

            return new
            {
                totalPages = (getPageCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                totalRows = getPageCount,
                results = getResults,
            };
        }

        /// <summary>
        /// Returns dropdown entries for the company's users; null means the repository threw and
        /// the error was logged. Get_Role_List and Get_Pharmacist_List below follow the same
        /// pattern.
        /// </summary>
        public List<Generic_DropdownListString> Get_Users_List(int company_id)
        {
            try
            {
                return mobileAppPOIRepo.Get_Users_List(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MobileAppPOIService:Get_Users_List", "Company ID : " + company_id.ToString());
                return null;
            }
        }

        public List<Generic_DropdownListString> Get_Role_List(int company_id)
        {
            try
            {
                return mobileAppPOIRepo.Get_Role_List(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MobileAppPOIService:Get_Role_List", "Company ID : " + company_id.ToString());
                return null;
            }
        }

        public List<Generic_DropdownListString> Get_Pharmacist_List(int company_id)
        {
            try
            {
                return mobileAppPOIRepo.Get_Pharmacist_List(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MobileAppPOIService:Get_Pharmacist_List", "Company ID : " + company_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// A function to gather to get Application POI detils
        /// </summary>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public List<MobileAppPOIDetail> GetPOIList(int companyID)
        {
            try
            {
                var getReturnObj = new List<MobileAppPOIDetail>();
                // A companyID of zero or below skips the query and returns an empty list. An empty
                // result can therefore mean either no POIs or an invalid company, while null means
                // an exception.
                if (companyID > 0)
                {
                    getReturnObj = mobileAppPOIRepo.GetPOIList(companyID);


                }
                return getReturnObj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MobileAppPOIService:GetPOIListByCompanyId", "companyID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Uses the same guard as GetPOIList, but the repository returns the MobileAppPOIDTO shape
        /// instead of MobileAppPOIDetail.
        /// </summary>
        public List<MobileAppPOIDTO> GetPOIListByCompanyId(int companyID)
        {
            try
            {
                var getReturnObj = new List<MobileAppPOIDTO>();
                if (companyID > 0)
                {
                    getReturnObj = mobileAppPOIRepo.GetPOIListByCompanyId(companyID);


                }
                return getReturnObj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MobileAppPOIService:GetPOIListByCompanyId", "companyID: " + companyID);
                return null;
            }
        }


        public List<MobileAppPOIDetail> GetPOIListByLocation(int companyID, string postcode, string Location, string latitude, string longitude)
        {
            try
            {
                var getReturnObj = new List<MobileAppPOIDetail>();
                if (companyID > 0)
                {
                    // postcode, Location, latitude and longitude are passed through as strings
                    // with no parsing or checks at this layer.
                    getReturnObj = mobileAppPOIRepo.GetPOIListByLocation(companyID, postcode,Location, latitude, longitude);
                }
                return getReturnObj;
            }
            catch (Exception ex)
            {
                // This method and the three after it log under the GetPOIListByCompanyId tag, so
                // entries with that tag can come from any of them.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MobileAppPOIService:GetPOIListByCompanyId", "companyID: " + companyID);
                return null;
            }
        }
        public List<MobileAppPOIDetail> GetAllPOIListByLocation(int companyID)
        {
            try
            {
                var getReturnObj = new List<MobileAppPOIDetail>();
                if (companyID > 0)
                {
                    // Only the company ID is passed; no coordinates go to
                    // GetAllPOIListBylatandlag.
                    getReturnObj = mobileAppPOIRepo.GetAllPOIListBylatandlag(companyID);
                }
                return getReturnObj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MobileAppPOIService:GetPOIListByCompanyId", "companyID: " + companyID);
                return null;
            }
        }

        public List<MobileAppPOIDetail> GetAllPOIListBylatandlagWithoutLogin(int companyID, string longitude, string latitude)
        {
            try
            {
                var getReturnObj = new List<MobileAppPOIDetail>();
                if (companyID > 0)
                {
                    // Arguments are passed as longitude then latitude, in this method's own
                    // parameter order. Both are strings, so a call site that swaps them is not
                    // detected here.
                    getReturnObj = mobileAppPOIRepo.GetAllPOIListBylatandlagWithoutLogin(companyID, longitude, latitude);
                }
                return getReturnObj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MobileAppPOIService:GetPOIListByCompanyId", "companyID: " + companyID);
                return null;
            }
        }
        public List<MobileAppPOIDetail> GetPOIListByLocationbypoiname(string name, string postcode, int companyID)
        {
            try
            {
                var getReturnObj = new List<MobileAppPOIDetail>();
                // Only an empty name skips the query. A null name is not equal to "", so it
                // reaches the repository; postcode and companyID are not checked.
                if (name != "")
                {
                    getReturnObj = mobileAppPOIRepo.GetPOIListByLocationbyname(name, postcode, companyID);
                }
                return getReturnObj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MobileAppPOIService:GetPOIListByCompanyId", "companyID: ");
                return null;
            }
        }
    }
}

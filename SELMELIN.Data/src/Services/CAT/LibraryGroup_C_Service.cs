using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.CAT
{
    public class LibraryGroup_C_Service
    {
        /// <summary>
        /// Local variable object holding the database connection information including the database server name, catalog, user-id and password of the database
        /// </summary>
        private string dbconnstr { get; set; }

        /// <summary>
        /// Local variable holding the Database provider string
        /// </summary>
        private string dbprovider { get; set; }

        private NotificationService notificationsSrv { get; set; }
        
        private SELMELIN.Data.Repositories.Classes.CAT.LibraryGroup_C_Repository libraryGroupCRepo { get; set; }

        /// <summary>
        /// Constructor. This constructor takes 4 parameters to initialize the dbconnstr,dbprovider,dbconnStringFiles , dbProviderFiles
        /// dbConnString -> Database Connection String for the SELMELIN_F..dataservice
        /// DbProvider -> Database Provider for the SELMELIN_Fusion.dataservice
        /// dbConnStringFiles -> Database Connection String for the Files 
        /// dbProviderFiles -> Database Provider for the Files
        /// </summary>
        /// <param name="dbConnString"></param>
        /// <param name="DbProvider"></param>
        /// <param name="dbConnStringFiles"></param>
        /// <param name="dbProviderFiles"></param>
        public LibraryGroup_C_Service(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            libraryGroupCRepo = new SELMELIN.Data.Repositories.Classes.CAT.LibraryGroup_C_Repository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public LibraryGroup_C_Service(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            libraryGroupCRepo = new SELMELIN.Data.Repositories.Classes.CAT.LibraryGroup_C_Repository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Constructor. This constructor takes the library group repository as parameter to initialize the libraryGroupCRepo
        /// </summary>
        /// <param name="libraryGroupARepo"></param>
        public LibraryGroup_C_Service(SELMELIN.Data.Repositories.Classes.CAT.LibraryGroup_C_Repository libraryGroupARepo)
        {
            this.libraryGroupCRepo = libraryGroupARepo;
        }

        #region Public Methods
        /// <summary>
        /// Method for updating or inserting library group 
        /// EXECUTES THE ROO.cat_library_group_upsert stored procedure
        /// </summary>
        /// <param name="data">
        /// <param name="personID"></param>
        /// <returns>
        /// CATLibraryGroup_CDetail Updated / Inserted
        /// </returns>
        public SELMELIN.POCOs.CAT.CATLibraryGroup_CDetail UpsertLibraryGroup(SELMELIN.POCOs.CAT.CATLibraryGroup_CDetail data,int personID,int companyID)
        {
            try
            {
                return libraryGroupCRepo.UpsertLibraryGroup(data,personID,companyID);
            }
            catch (Exception ex)
            {
                //Error Logging Here
                ErrorHandler.ErrorLog(ex.Message, "Data:CATLibraryCService:UpsertLibraryGroup", "Company ID " + "|" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Method for deleting library group 
        /// EXECUTES THE ROO.cat_library_group_delete stored procedure
        /// </summary>
        /// <param name="libraryGroupId">
        /// <returns>
        /// 1
        /// </returns>
        public int DeleteLibraryGroup(int libraryGroupId)
        {
            try
            {
                return libraryGroupCRepo.DeleteLibraryGroup(libraryGroupId);
            }
            catch (Exception ex)
            {
                //Error Logging Here
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATLibraryCService:DeleteLibraryGroup", "ID : " + libraryGroupId);
                return 0;
            }
        }

        public List<SELMELIN.POCOs.CAT.LibraryGroup_C> IsExist_List(string title)
        {
            try
            {
                string safeTitle = (title ?? string.Empty).Replace("'", "''");
                return libraryGroupCRepo.GetData("title = '" + safeTitle + "' and is_deleted = false ", null).ToList();
            }
            catch (Exception ex)
            {
                //Error Logging Here
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionGroupAService:IsExist_List", "");
                return null;
            }
        }

        /// <summary>
        /// Method for getting result of Dropdown list in library search Select
        /// EXECUTES THE ROO.Get_LibraryC_Dropdown stored procedure
        /// </summary>
        /// <param name="company_id">
        /// <returns>
        /// List<LibraryC_Dropdown>
        /// </returns>
        public List<SELMELIN.POCOs.Generic_DropdownList> GetLibraryGroupList(int company_id)
        {
            try
            {
                return libraryGroupCRepo.GetLibraryGroupList(company_id);
            }
            catch (Exception ex)
            {
                //Error Logging Here
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATLibraryCService:GetLibraryGroupList", "Company ID : " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Method for getting result of Dropdown list in library tasklist search Select
        /// EXECUTES THE ROO.Get_LibrarylistC_Dropdown stored procedure
        /// </summary>
        /// <param name="company_id">
        /// <returns>
        /// List<LibraryC_Dropdown>
        /// </returns>
        public List<SELMELIN.POCOs.Generic_DropdownList> GetTasklistLibraryGroupList(int company_id)
        {
            try
            {
                return libraryGroupCRepo.GetTasklistLibraryGroupList(company_id);
            }
            catch (Exception ex)
            {
                //Error Logging Here
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:CATLibraryCService:GetLibraryGroupList", "Company ID : " + company_id);
                return null;
            }
        }

        public dynamic SearchLibraryGroup(PagingQuery Paging, int companyID)
        {
            //Filter
            string filterWhereClause = string.Empty;
            dynamic dataResult;
            dynamic filterAndArgs = new ExpandoObject();

            //setting the company Id in the filter
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            //setting the paging
            var pagingData = new BTInfra.Data.PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("id") },
                orderByDesc = (String.IsNullOrEmpty(Paging.sortOrder)) ? true : ((Paging.sortOrder == "DESC") ? true : false)
            };


            int totalRecords;
            //setting the filter
            if (Paging.filter.Count > 0)
            {
                CATFilterAndWhere.FiltersAndWhere(ref filterAndArgs, ref filterWhereClause, Paging);

                dataResult = libraryGroupCRepo.GetData(filterAndArgs, filterWhereClause, pagingParams: pagingData);
                dynamic TotalResults = libraryGroupCRepo.GetTotalCount(filterAndArgs, filterWhereClause, pagingParams: pagingData);
                totalRecords = (int)TotalResults;
            }
            else
            {
                //Filterless where
                totalRecords = libraryGroupCRepo.GetTotalCount(null, pagingParams: pagingData);
                dataResult = libraryGroupCRepo.GetData(null, pagingParams: pagingData).ToList();
            }


            //Set up the result
            var result = new
            {
                totalPageCount = (totalRecords + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                totalRecordCount = totalRecords,
                data = dataResult
            };

            return result;
        }
        #endregion
    }

}

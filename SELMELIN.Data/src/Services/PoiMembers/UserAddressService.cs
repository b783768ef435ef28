/*
 * Puts a service over the user address repository that wraps upsert, update, delete,
 * default-address and lookup calls with error logging. Every call except the search catches
 * exceptions, writes them to ErrorHandler with a method tag, and returns null or false. Search
 * follows the paging pattern: company and not-deleted filters are appended to the caller's query,
 * converted to a where clause with parameters, and the page comes back with the total count and
 * page count. The third constructor accepts a repository that is already built, so a caller can
 * supply its own instance instead of having one created from a connection string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.PoiMember;
using SELMELIN.Data.Repositories.Classes.PoiMember;
using BTInfra.Data;
using SELMELIN.Data.Services.CAT;
using System.Dynamic;
using System.Web;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.PoiMembers
{
    public class UserAddressService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }

        private UserAddressrepository userAddressRepo { get; set; }

        /// <summary>
        /// The file connection pair goes only to the notification service; the address repository
        /// uses the main pair.
        /// </summary>
        public UserAddressService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            userAddressRepo = new UserAddressrepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        /// <summary>
        /// Same as above without the notification service, which stays null.
        /// </summary>
        public UserAddressService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            userAddressRepo = new UserAddressrepository(dbconnstr, dbprovider, "id");
        }
        /// <summary>
        /// Only the repository is set here; the connection fields and the notification service stay
        /// null.
        /// </summary>
        public UserAddressService(UserAddressrepository questionLibraryRepo)
        {
            this.userAddressRepo = questionLibraryRepo;
        }

        #region Public-Method

        /// <summary>
        /// This method is used to Upsert Address.
        /// </summary>
        /// <param name="data">Address Details.</param>
        /// <param name="personID">Login Person ID.</param>
        /// <param name="companyID">Login Person CompanyID.</param>
        /// <returns>Address</returns>

        public Useraddress_Detail UpsertAddress(Useraddress_Detail data, int personID, int companyID)
        {
            try
            {
                // A repository exception is logged with the company ID and becomes a null result.
                return userAddressRepo.UpsertAddress(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:UserAddressService:Upserttemplate", "Company ID |" + companyID);
                return null;
            }
        }
        public bool DeleteAddress(int Id)
        {
            try
            {
                // After logging, a failure returns false, so false covers both an exception and a
                // false result from the repository.
                return userAddressRepo.DeleteAddress(Id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:UserAddressService:Deletetemplate", "ID : " + Id);
                return false;
            }
        }
        public bool UpdateAddress(Useraddress_DTO data)
        {
            try
            {
                // Exceptions are logged under data.id and become false.
                return userAddressRepo.UpdateAddress(data);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:UserAddressService:Deletetemplate", "ID : " + data.id);
                return false;
            }
        }
        public List<Useraddress> IsExist_List(string title, string description)
        {
            try
            {
                // Builds a literal where clause. A null title becomes empty text, and each single
                // quote is doubled so a title like it's stays inside the SQL string. Only rows
                // with exactly that title and Is_Deleted false are returned.
                return userAddressRepo.GetData("title = '" + (title ?? string.Empty).Replace("'", "''") + "'  and Is_Deleted = false ").ToList();

            }
            catch (Exception ex)
            {
                // An error returns null rather than an empty list.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:UserAddressService:IsExist_List", "");
                return null;
            }
        }
        public dynamic SearchTemplate(PagingQuery Paging, int companyID)
        {
            dynamic QSearchList;
            var where = string.Empty;
            dynamic filterParams = new ExpandoObject();
            // The filters are added to the caller's list, so reusing the same PagingQuery adds
            // them again.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // int.Parse throws to the caller on missing or non-numeric paging values. Sorting
            // falls back to "id", and the order is descending unless sortOrder is a non-empty
            // value other than exactly "DESC".
            PagingParams<string> paging = new PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };
            int totalRecords;
            if (Paging.filter.Count > 0)
            {
                // filterParams and where are filled by reference, and the same pair feeds both the
                // row query and the count.
                CATFilterAndWhere.FiltersAndWhere(ref filterParams, ref where, Paging);
                QSearchList = userAddressRepo.GetData(filterParams, where, pagingParams: paging);
                totalRecords = userAddressRepo.GetTotalCount(filterParams, where, pagingParams: paging);
            }
            else
            {
                totalRecords = userAddressRepo.GetTotalCount(null, paging);
                QSearchList = userAddressRepo.GetData(null, paging).ToList();
            }
            // Ceiling division: 21 records with pageSize 20 gives (21 + 19) / 20 = 2 pages.
            return new { TotalPages = (totalRecords + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), TotalCount = totalRecords, QSearchList };
        }

        public Useraddress_Detail GetTasklisttemplatedata(int temp_id, int companyID)
        {
            try
            {
                Useraddress_Detail templatelistdata = new Useraddress_Detail();
                // A positive temp_id is looked up with companyID first, then temp_id. A zero or
                // negative temp_id returns an empty detail object, not null; only the error path
                // gives null.
                if (temp_id > 0)
                {
                    return userAddressRepo.GetUserAddressdetils(companyID, temp_id);
                }
                return templatelistdata;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionService:GetQuestion", "queid: " + temp_id);
                return null;
            }
        }

        public List<Useraddress_Detail> UserAddressList(int ComapnyId, int id)
        {
            List<Useraddress_Detail> Data = new List<Useraddress_Detail>();
            try
            {
                // The repository's list is returned as is; an exception gives null after logging.
                return userAddressRepo.GetTaskTemplate(ComapnyId, id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:UserAddressService:UserAddressList", "ID : " + id);
                return null;
            }
        }
        public Useraddress_Detail UserAddressDetails(int Comp_Id, int task_id)
        {
            Useraddress_Detail Data = new Useraddress_Detail();
            try
            {
                // This is the same repository lookup as GetTasklisttemplatedata but without the ID
                // check, so a non-positive task_id still reaches the repository.
                return userAddressRepo.GetUserAddressdetils(Comp_Id, task_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:UserAddressService:UserAddressDetails", "ID : " + Comp_Id);
                return null;
            }
        }
        public bool SetdefaultAddress(int Id, int Person_id)
        {
            try
            {
                // Passes the address Id and Person_id straight to the repository; an exception
                // becomes false after logging.
                return userAddressRepo.SetdefaultAddress(Id, Person_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:UserAddressService:SetdefaultAddress", "ID : " + Id);
                return false;
            }
        }




        #endregion Public-Mthod
    }
}

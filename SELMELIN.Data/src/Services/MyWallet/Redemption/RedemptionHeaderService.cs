/*
 * Wraps RedemptionHeaderRepository for redemption headers and also holds a
 * RedemptionDetailRepository, so one header can be returned together with its detail rows. It
 * offers upsert, delete, lookup by title, a paged company-scoped search that can be limited to
 * given ids, a combined header-and-details load, and an id lookup by item name. All methods except
 * the search catch exceptions, log them through ErrorHandler, and return null or 0. Both
 * repositories are built on the same connection string and provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Repositories.Classes.MyWallet.Redemption;
using SELMELIN.Data.Services;
using SELMELIN.POCOs.MyWallet.Redemption;
using System.Dynamic;
using BTInfra.Data;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MyWallet.Redemption
{
    public class RedemptionHeaderService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private RedemptionHeaderRepository redemptionheaderRepo { get; set; }
        private RedemptionDetailRepository redemptiondetailRepo { get; set; }
        /// <summary>
        /// Also creates a NotificationService from the separate connection string and provider; the
        /// two-argument constructor does not, so notificationsSrv stays null there.
        /// </summary>
        public RedemptionHeaderService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            redemptionheaderRepo = new SELMELIN.Data.Repositories.Classes.MyWallet.Redemption.RedemptionHeaderRepository(dbconnstr, dbprovider, "id");
            redemptiondetailRepo = new SELMELIN.Data.Repositories.Classes.MyWallet.Redemption.RedemptionDetailRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public RedemptionHeaderService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            redemptionheaderRepo = new SELMELIN.Data.Repositories.Classes.MyWallet.Redemption.RedemptionHeaderRepository(dbconnstr, dbprovider, "id");
            redemptiondetailRepo = new SELMELIN.Data.Repositories.Classes.MyWallet.Redemption.RedemptionDetailRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Both repositories come from the caller; the connection fields and notificationsSrv
        /// remain null.
        /// </summary>
        public RedemptionHeaderService(RedemptionHeaderRepository redemptionheaderRepo, RedemptionDetailRepository redemptiondetailRepo)
        {
            this.redemptionheaderRepo = redemptionheaderRepo;
            this.redemptiondetailRepo = redemptiondetailRepo;
        }
        public RedemptionHeader_Detail UpsertRedemptionHeader(RedemptionHeader_Detail data, int personID, int companyID)
        {
            try
            {
                return redemptionheaderRepo.UpsertRedemptionHeader(data, personID, companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:RedemptionHeaderService:UpsertRedemptionHeader", "Company ID |" + companyID);
                // Null signals that the upsert threw and was logged.
                return null;
            }
        }
        
        public int DeleteRedemptionHeader(int id)
        {
            try
            {
                return redemptionheaderRepo.DeleteRedemptionHeader(id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:RedemptionHeaderService:RedemptionHeade", " ID : " + id);
                // Returns 0 when the delete throws, so a 0 result does not by itself mean nothing
                // matched.
                return 0;
            }
        }
        public List<RedemptionHeader> IsExist_List(string title)
        {
            try
            {
                // Doubles each single quote in the title and treats null as empty before placing
                // it inside the quoted condition; deleted rows are excluded.
                return redemptionheaderRepo.GetData("title = '" + (title ?? string.Empty).Replace("'", "''") + "' and is_deleted = false ", null).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:RedemptionHeaderService:IsExist_List", "");
                return null;
            }
        }
        public object SearchRedemptionHeader(PagingQuery Paging, int companyID,string ids)
        {
            string filterqry = string.Empty;
            dynamic Querylist = 0 ;
            dynamic popupObject = new ExpandoObject();
            int Count = 0;
            // Adds the company and not-deleted filters to the caller's PagingQuery itself, so
            // reusing that object adds duplicates.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // When ids is given, it is passed unchanged as the value of an "in" filter on id; null
            // means no id restriction.
            if (ids != null)
            {
                Paging.filter.Add(new FilterNode(ids.ToString(), "id", "in", ""));
            }
            // There is no catch in this method, so a non-numeric pageIndex or pageSize throws from
            // int.Parse to the caller. Only null, empty or exactly "DESC" sorts descending; other
            // values sort ascending. Id is the default sort field.
            PagingParams<string> pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };
            if (Paging.filter.Count > 0)
            {
                // popupObject and filterqry are filled once and shared by the row query and the
                // count query, keeping the two consistent.
                SELMELIN.Data.Services.CAT.CATFilterAndWhere.FiltersAndWhere(ref popupObject, ref filterqry, Paging);
                Querylist = redemptionheaderRepo.GetData(popupObject, filterqry, pagingParams: pagingParams);
                Count = redemptionheaderRepo.GetTotalCount(popupObject, filterqry,
                                pagingParams: pagingParams);
            }
            else
            {
                Count = redemptionheaderRepo.GetTotalCount((string)null, pagingParams);
                Querylist = System.Linq.Enumerable.ToList(
                    redemptionheaderRepo.GetData((string)null, pagingParams));
            }
            // Rounds up to whole pages: 21 rows at pageSize 10 gives (21 + 9) / 10 = 3.
            return new
            {
                totalcount = (Count + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                count = Count,
                data = Querylist
            };
        }
        public RedemptionHeader_Detail GetRedemptionlistdata(int id,int companyID)
        {
            try
            {
                RedemptionHeader_Detail _PostData;
                // An id of 0 or less returns null with no query.
                if (id > 0)
                {
                    _PostData = redemptionheaderRepo.GetRedemptionlistdata(id,companyID);
                    // Attaches the detail rows for the same id and company to the header. If the
                    // header lookup returns null, this assignment throws, and the catch logs it
                    // and returns null.
                    _PostData.pricelistdetail = redemptiondetailRepo.GetRedemptionDetails(id,companyID);
                    return _PostData;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.RedemptionHeaderService:GetRedemptionlistdata", "id: " + id);
                return null;
            }
        }
        public List<ItemId> GetRedemptionlistIds(string itemname,int companyID)
        {
            try
            {
                // Only a null itemname is refused; an empty string is still passed to the
                // repository.
                if (itemname != null)
                {
                    return redemptionheaderRepo.GetRedemptionlistIds(itemname,companyID);
                    
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.RedemptionHeaderService:GetRedemptionlistIds", "companyID: " + companyID);
                return null;
            }
        }
    }
}

/*
 * Wraps RedemptionDetailRepository for redemption detail rows. It covers upserting, deleting,
 * finding rows by title, a paged search scoped to one company, a lookup by item and date range,
 * and a full list. Every method except the search catches any exception, logs its message with a
 * context tag through ErrorHandler, and returns null or 0 instead of rethrowing. The search turns
 * a PagingQuery into filters and paging settings, then returns an anonymous object holding the
 * page count, the row count and the rows.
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
    public class RedemptionDetailService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private RedemptionDetailRepository redemptiondetailRepo { get; set; }
        /// <summary>
        /// Also builds a NotificationService on a second connection string and provider; the
        /// two-argument constructor skips this and leaves notificationsSrv null.
        /// </summary>
        public RedemptionDetailService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            redemptiondetailRepo = new SELMELIN.Data.Repositories.Classes.MyWallet.Redemption.RedemptionDetailRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public RedemptionDetailService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            redemptiondetailRepo = new SELMELIN.Data.Repositories.Classes.MyWallet.Redemption.RedemptionDetailRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Uses a repository supplied by the caller, for example a test double; dbconnstr,
        /// dbprovider and notificationsSrv stay null.
        /// </summary>
        public RedemptionDetailService(RedemptionDetailRepository redemptiondetailRepo)
        {
            this.redemptiondetailRepo = redemptiondetailRepo;
        }
        public RedemptionDetail_Detail UpsertRedemptiontDetail(RedemptionDetail_Detail data, int personID, int companyID)
        {
            try
            {
                return redemptiondetailRepo.UpsertRedemptiontDetail(data, personID, companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:RedemptionDetailService:UpsertRedemptiontDetail", "Company ID |" + companyID);
                // Null here means the upsert threw and the error was logged, so callers cannot
                // tell which step failed.
                return null;
            }
        }
        
        public int DeleteRedemptionDetails(int id)
        {
            try
            {
                return redemptiondetailRepo.DeleteRedemptionDetails(id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:RedemptionDetailService:DeleteRedemptionDetails", "ID : " + id);
                // A 0 result can also mean the delete threw; the error is logged, not rethrown.
                return 0;
            }
        }
        public List<RedemptionDetail> IsExist_List(string title)
        {
            try
            {
                // The where clause is built as text: a null title becomes empty and each single
                // quote is doubled, so O'Neil becomes title = 'O''Neil'. Rows marked deleted never
                // match.
                return redemptiondetailRepo.GetData("title = '" + (title ?? string.Empty).Replace("'", "''") + "' and is_deleted = false ", null).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:RedemptionDetailService:IsExist_List", "");
                return null;
            }
        }
        public object SearchRedemptionDetail(PagingQuery Paging, int companyID)
        {
            string filterqry = string.Empty;
            dynamic Querylist = 0 ;
            dynamic popupObject = new ExpandoObject();
            int Count = 0;
            // Appends the company and not-deleted conditions to the caller's PagingQuery in place,
            // so reusing the same object for a second search adds them again.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // int.Parse throws on a non-numeric pageIndex or pageSize, and this method has no
            // catch, so that exception reaches the caller. Sorting falls back to id. A null or
            // empty sortOrder, or exactly "DESC", sorts descending; anything else, including
            // lowercase "desc", sorts ascending.
            PagingParams<string> pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };
            if (Paging.filter.Count > 0)
            {
                // Fills popupObject and filterqry from the filters. The same pair goes to both
                // GetData and GetTotalCount, so the page and the total use identical conditions.
                SELMELIN.Data.Services.CAT.CATFilterAndWhere.FiltersAndWhere(ref popupObject, ref filterqry, Paging);
                Querylist = redemptiondetailRepo.GetData(popupObject, filterqry, pagingParams: pagingParams);
                Count = redemptiondetailRepo.GetTotalCount(popupObject, filterqry,
                                pagingParams: pagingParams);
            }
            else
            {
                Count = redemptiondetailRepo.GetTotalCount((string)null, pagingParams);
                Querylist = System.Linq.Enumerable.ToList(
                    redemptiondetailRepo.GetData((string)null, pagingParams));
            }
            // totalcount is the page count, rounded up: 45 rows with pageSize 10 gives (45 + 9) /
            // 10 = 5. count is the raw row total.
            return new
            {
                totalcount = (Count + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                count = Count,
                data = Querylist
            };
        }
        public List<RedemptionDetail_Detail> GetRedemptionBySameData(int itemid, DateTime fromdate, DateTime todate, int headerid)
        {
            try
            {
                // An itemid of 0 or less returns null without querying, which is the same value
                // returned on failure.
                if (itemid > 0)
                {
                    return redemptiondetailRepo.GetRedemptionBySameData(itemid,fromdate,todate,headerid);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.RedemptionDetailService:GetRedemptionBySameData", "id: " + itemid);
                return null;
            }
        }
        
        public List<RedemptionDetail_Detail> GetAll(int cat_setting_id, string sortby, string order)
        {
            try
            {
                // sortby and order go to the repository unchanged; an exception there yields null
                // after logging.
                return redemptiondetailRepo.GetAll(cat_setting_id, sortby, order);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:RedemptionDetailService:GetAll", "ID |" + cat_setting_id);
                return null;
            }
        }
    }
}

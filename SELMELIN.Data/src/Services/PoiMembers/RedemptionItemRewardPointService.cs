/*
 * Wraps the redemption-item reward-point repository with insert-or-update, delete, paged search
 * and several lookups, each keyed by company or setting IDs. Most methods catch any exception, log
 * its message through ErrorHandler with a method tag and the relevant ID, and return null or 0.
 * Because of this, callers get a sentinel rather than an exception. Search does not catch. It
 * appends company and not-deleted filters to the caller's query, converts them through
 * CATFilterAndWhere into a filter object and a where string, and fetches one page plus the total
 * row count. The lookup methods check their arguments before calling the repository and return
 * null or an empty list early.
 */
using SynoTo.Data;
using SELMELIN.Data.Repositories.Classes.PoiMember;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs.PoiMember;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.PoiMembers
{
    public class RedemptionItemRewardPointService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private SELMELIN.Data.Repositories.Classes.PoiMember.RedemptionItemRewardPointRepository redemptiondetailRepo { get; set; }

        /// <summary>
        /// Only this overload builds the notification service, using the second connection string
        /// and provider.
        /// </summary>
        public RedemptionItemRewardPointService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            redemptiondetailRepo = new SELMELIN.Data.Repositories.Classes.PoiMember.RedemptionItemRewardPointRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public RedemptionItemRewardPointService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.redemptiondetailRepo = new SELMELIN.Data.Repositories.Classes.PoiMember.RedemptionItemRewardPointRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// With an injected repository, the connection fields and notification service remain null.
        /// </summary>
        public RedemptionItemRewardPointService(SELMELIN.Data.Repositories.Classes.PoiMember.RedemptionItemRewardPointRepository redemptiondetailRepo)
        {
            this.redemptiondetailRepo = redemptiondetailRepo;
        }

        #region RedemptionItemRewardPoint

        /// <summary>
        /// The detail type comes from the repository namespace, not the POCO namespace. A caught
        /// failure is logged with the company ID and returns null.
        /// </summary>
        public SELMELIN.Data.Repositories.Classes.PoiMember.RedemptionItemRewardPointDetail UpsertRedemptionItemRewardPoint(SELMELIN.Data.Repositories.Classes.PoiMember.RedemptionItemRewardPointDetail data, int personID, int companyID)
        {
            try
            {
                return redemptiondetailRepo.UpsertRedemptionRewardPoint(data, personID, companyID);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RedemptionItemRewardPointService:UpsertRedemptionItemRewardPoint", "Company ID " + "|" + companyID);
                return null;
            }
        }

        /// <summary>
        /// A return of 0 can mean the repository removed nothing or that an exception was caught
        /// and logged.
        /// </summary>
        public int DeleteRedmptionItemRewardPoint(int id)
        {
            try
            {
                return redemptiondetailRepo.DeleteRedmptionItemRewardPoint(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RedemptionItemRewardPointService:DeleteRedmptionItemRewardPoint", "ID : " + id);
                return 0;
            }
        }
        /// <summary>
        /// Follows the same steps as the price-list search: it mutates the given PagingQuery,
        /// parses the page index and size with Int32.Parse, and returns an anonymous object with
        /// totalPages, totalCount and data. Parse or division errors propagate to the caller.
        /// </summary>
        public dynamic SearchRedemptionItem(PagingQuery Paging, int companyID)
        {

            string Query = string.Empty;
            dynamic data = 0;
            dynamic filter = new System.Dynamic.ExpandoObject();
            int TotalCount = 0;
            // Appended to the caller's own filter list, so calling twice with one PagingQuery adds
            // the same conditions twice.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            var pagingParams = new SynoTo.Data.PagingParams<string>
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = (String.IsNullOrEmpty(Paging.sortOrder) ? 1 : Paging.sortOrder == "DESC" ? 1 : 0) == 0 ? false : true
            };
            if (Paging.filter.Count > 0)
            {
                CATFilterAndWhere.FiltersAndWhere(ref filter, ref Query, Paging);
                data = redemptiondetailRepo.GetData(filter, Query, pagingParams: pagingParams);
                TotalCount = redemptiondetailRepo.GetTotalCount(filter, Query, pagingParams: pagingParams);
            }
            else
            {
                TotalCount = redemptiondetailRepo.GetTotalCount(null, pagingParams);
                data = redemptiondetailRepo.GetData(null, pagingParams).ToList();
            }

            // Rounds up: 21 rows at pageSize 10 give (21 + 9) / 10 = 3 pages.
            var results = new
            {
                totalPages = (TotalCount + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize),
                totalCount = TotalCount,
                data = data
            };
            return results;

        }

        /// <summary>
        /// The sort column and order strings are passed to the repository unchanged, and a failure
        /// returns null after logging the setting ID.
        /// </summary>
        public List<SELMELIN.Data.Repositories.Classes.PoiMember.RedemptionItemRewardPointDetail> GetAll(int cat_setting_id, string sortby, string order)
        {
            try
            {
                return redemptiondetailRepo.GetAll(cat_setting_id, sortby, order);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RedemptionItemRewardPointService:GetAll",
                 "ID |" + cat_setting_id);
                return null;
            }
        }
        #endregion


        /// <summary>
        /// A null item name returns null without touching the repository. An empty string is still
        /// passed through, so it reaches the query.
        /// </summary>
        public List<POCOs.PoiMember.RedemptionItemId> GetRedemptionItemlistIds(string itemname, int companyID)
        {
            try
            {
                List<POCOs.PoiMember.RedemptionItemId> red_item = new List<POCOs.PoiMember.RedemptionItemId>();
                if (itemname != null)
                    return redemptiondetailRepo.GetRedemptionItemlistIds(itemname, companyID);
                else
                    return null;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.RedemptionItemRewardPointService:GetRedemptionItemlistIds", "companyID: " + companyID);
                return null;
            }
        }

        public List<SELMELIN.Data.Repositories.Classes.PoiMember.RedemptionItemRewardPointDetail> GetRedemptionItemRewardPoint(int id, int rewardType_Id, int redemptionItemId)
        {
            try
            {
                List<SELMELIN.Data.Repositories.Classes.PoiMember.RedemptionItemRewardPointDetail> data = new List<SELMELIN.Data.Repositories.Classes.PoiMember.RedemptionItemRewardPointDetail>();
                // A reward type of 0 or below returns the empty list built above rather than null.
                // Null is returned only after a logged exception, which lets callers tell the two
                // cases apart.
                if (rewardType_Id > 0)
                    return redemptiondetailRepo.GetRedemptionItemRewardPoint(id, rewardType_Id, redemptionItemId);
                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.RedemptionItemRewardPointService:GetRedemptionItemRewardPoint", "id: " + id);
                return null;
            }
        }
    }
}

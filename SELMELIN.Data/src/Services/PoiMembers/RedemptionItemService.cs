/*
 * Wraps the redemption-item and reward-point repositories in a service that adds error logging and
 * paged search. Both repositories are built from the same connection string and provider, with
 * "id" as the key column. Every method except the search catches exceptions, logs them through
 * ErrorHandler with a method tag, and returns null or 0 instead. Reading one item takes two
 * queries: the item row, then its reward points, which are attached to it. Search appends company
 * and not-deleted filters to the caller's paging query, turns them into a where clause with
 * parameters, and returns the page together with the total count and page count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Dynamic;
using SELMELIN.POCOs.PoiMember;
using SELMELIN.Data.Repositories.Classes.PoiMember;
using BTInfra.Data;
using SELMELIN.Data.Services.CAT;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.PoiMembers
{
    public class RedemptionItemService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Set only by the four-argument constructor, from the separate file connection settings;
        /// otherwise it stays null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }


        private RedemptionItemRepository itemRepo { get; set; }
        private RedemptionItemRewardPointRepository itemRewardPointRepo { get; set; }

        public RedemptionItemService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            itemRepo = new RedemptionItemRepository(dbconnstr, dbprovider, "id");
            itemRewardPointRepo = new RedemptionItemRewardPointRepository(dbconnstr, dbprovider, "id");
            // The file connection string and provider go only to the notification service; both
            // item repositories use the main pair.
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        /// <summary>
        /// Same setup without the notification service, so notificationsSrv stays null.
        /// </summary>
        public RedemptionItemService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            itemRepo = new RedemptionItemRepository(dbconnstr, dbprovider, "id");
            itemRewardPointRepo = new RedemptionItemRewardPointRepository(dbconnstr, dbprovider, "id");
        }

        #region Public-Method


        /// <summary>
        /// This method is used to Upsert RedemptionItem.
        /// </summary>
        /// <param name="data">RedemptionItem Details.</param>
        /// <param name="personID">Login Person ID.</param>
        /// <param name="companyID">Login Person CompanyID.</param>
        /// <returns>RedemptionItemDetail</returns>

        public RedemptionItemDetail UpsertRedemptionItem(RedemptionItemDetail data, int personID, int companyID,LoginInfo loginInfo)
        {
            try
            {
                // A repository exception is logged with the company ID and becomes a null result,
                // so callers check for null instead of catching.
                return itemRepo.UpsertRedemptionItem(data, personID, companyID, loginInfo);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RedemptionItemService:UpsertRedemptionItem", "Company ID |" + companyID);
                return null;
            }
        }
        public int DeleteRedmptionItemByID(int ID)
        {
            try
            {
                // A failure is reported as 0 after logging.
                return itemRepo.DeleteRedmptionItemByID(ID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RedemptionItemService:DeleteRedmptionItemByID", "ID : " + ID);
                return 0;
            }
        }

        public RedemptionItemDetail GetRedemptionlistdata(int id, int companyID)
        {
            try
            {
                RedemptionItemDetail redemptionListdata = new RedemptionItemDetail();
                // A zero or negative id skips both queries and returns null, the same result as an
                // error.
                if (id > 0)
                {
                    redemptionListdata = itemRepo.GetRedemptionItemlistdata(id, companyID);
                    // Reward points come from a second query with the same id and company and are
                    // attached to the item just read.
                    redemptionListdata.itemRewardPointdetail = itemRewardPointRepo.GetRedemptionItemRewartPoint(id, companyID);
                    return redemptionListdata;
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.RedemptionItemService:GetRedemptionlistdata", "id: " + id);
                return null;
            }
        }

        public dynamic SearchRedemptionItem(PagingQuery Paging, int companyID,string ids)
        {
            var where = string.Empty;
            dynamic 
                QSearchList = 0;
            dynamic filterParams = new ExpandoObject();
            int totalRecords = 0;

            // The filters are added to the caller's list, so the PagingQuery object is changed and
            // reusing it adds them again.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // The result is narrowed to the given IDs with an "in" comparison only when ids is not
            // null.
            if (ids != null)
            {
                Paging.filter.Add(new FilterNode(ids.ToString(), "id", "in", ""));
            }
            // int.Parse runs outside any try, so a missing or non-numeric pageIndex or pageSize
            // throws to the caller. The sort column falls back to "id". orderByDesc is true when
            // sortOrder is empty or exactly "DESC", and false for anything else, such as "ASC" or
            // "desc".
            PagingParams<string> paging = new PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };

            if (Paging.filter.Count > 0)
            {
                // FiltersAndWhere fills filterParams and where by reference. The same pair and
                // paging then drive both the data query and the count, so both describe the same
                // rows.
                CATFilterAndWhere.FiltersAndWhere(ref filterParams, ref where, Paging);
                QSearchList = itemRepo.GetData(filterParams, where, pagingParams: paging);
                totalRecords = itemRepo.GetTotalCount(filterParams, where, pagingParams: paging);
            }
            else
            {
                QSearchList = itemRepo.GetData(null, paging).ToList();
                totalRecords = itemRepo.GetTotalCount(null, paging);
            }
            // TotalPages is ceiling division: 45 records with pageSize 10 gives (45 + 9) / 10 = 5,
            // and 0 records gives 0 pages.
            return new { TotalPages = (totalRecords + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), TotalCount = totalRecords, QSearchList };
        }
        #endregion Public-Mthod
    }
}

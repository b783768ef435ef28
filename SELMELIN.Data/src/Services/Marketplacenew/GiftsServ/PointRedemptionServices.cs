/*
 * Wraps a point-redemption repository for gift records. It can upsert a detail, delete by id, find
 * undeleted records by exact name, and run a paged search limited to one company. The upsert,
 * delete and name-lookup methods catch repository exceptions, log them through ErrorHandler and
 * return null or 0. The search method does not catch anything, so parse and repository errors
 * reach the caller. Two constructors build the repository from connection strings with "id" as its
 * key column; the third takes an existing repository.
 */
using BTInfra.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Dynamic;
using SELMELIN.Data.Repositories.Classes.Marketplacenew.Giftrepo;
using System.Linq;

using SELMELIN.POCOs.MarketplaceNew.Giftitem;
using SELMELIN.Data.Services.CAT;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.Marketplacenew.GiftsServ
{
    public class PointRedemptionServices
    {
        #region Properties

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        private NotificationService notificationsSrv { get; set; }


        private PointRedemptionRepository pointRedemptionRepo { get; set; }

        #endregion

    


        #region Constructors


        /// <summary>
        /// The first connection pair configures the repository, and the second pair is used only to
        /// create the notification service.
        /// </summary>
        public PointRedemptionServices(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            pointRedemptionRepo = new PointRedemptionRepository(this.dbconnstr, this.dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);


        }



        public PointRedemptionServices(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            pointRedemptionRepo = new PointRedemptionRepository(this.dbconnstr, this.dbprovider, "id");

        }
        /// <summary>
        /// The connection fields stay null here, so the repository passed in is the only data path.
        /// </summary>
        public PointRedemptionServices(PointRedemptionRepository questionGroupRepo)
        {
            pointRedemptionRepo = questionGroupRepo;
        }
        #endregion

        #region Methods

        /// <summary>
        /// A null return means the repository threw, so callers must check for null before using
        /// the result.
        /// </summary>
        public PointRedemptionDetail UpsertPoint(PointRedemptionDetail data, int personID, int companyID)
        {
            try
            {
                return pointRedemptionRepo.UpsertPointRedemption(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PointRedemptionServices:UpsertPriceListHeader", "Company ID |" + companyID);

                return null;
            }
        }
        /// <summary>
        /// A 0 return on failure looks the same as a repository result of 0.
        /// </summary>
        public int DeleteGifts(int id)
        {
            try
            {
                return pointRedemptionRepo.DeleteGifts(id);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:PointRedemptionServices:DeletePriceListHeader", " ID : " + id);

                return 0;
            }
        }

        public List<POCOs.MarketplaceNew.Giftitem.PointRedemption> IsExist_List(string title)
        {
            // Single quotes in the title are doubled before it is put into the where text, so
            // O'Brien becomes O''Brien. A null title is matched as an empty name.
            try { return pointRedemptionRepo.GetData("name = '" + (title ?? string.Empty).Replace("'", "''") + "' and is_deleted = false ", null).ToList(); }
            catch (Exception ex) { ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:PointRedemptionServices:IsExist_List", ""); return null; }
        }
        public dynamic SearchPointRedemptionDetail(PagingQuery Paging, int companyID, string ids)
        {
            string whereClause = string.Empty;
            dynamic pageList = 0;
            dynamic objParams = new System.Dynamic.ExpandoObject();
            int totalCount = 0;

            // These filters are added to the caller's own Paging.filter list, so that object is
            // changed by this call.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // The ids value is passed whole as one string with the "in" operator, and the filter
            // builder reads its format.
            if (ids != null)
                Paging.filter.Add(new FilterNode(ids.ToString(), "id", "in", ""));

            // A null or empty sortOrder, or exactly "DESC", sorts descending; any other value,
            // including "desc", sorts ascending. int.Parse throws on a non-numeric page index or
            // size.
            PagingParams<string> pagingParams = new PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("id") },
                orderByDesc = ((string.IsNullOrEmpty(Paging.sortOrder)) ? 1 : (Paging.sortOrder == "DESC") ? 1 : 0) == 1 ? true : false

            };

            if (Paging.filter.Count > 0)
            {
                // The where clause and parameters are filled by ref, and the same pair drives both
                // the page query and the count, so the two stay consistent.
                CATFilterAndWhere.FiltersAndWhere(ref objParams, ref whereClause, Paging);
                pageList = pointRedemptionRepo.GetData(objParams, whereClause, pagingParams: pagingParams);
                totalCount = pointRedemptionRepo.GetTotalCount(objParams, whereClause, pagingParams: pagingParams);
            }
            else
            {
                totalCount = pointRedemptionRepo.GetTotalCount(null, pagingParams);
                pageList = pointRedemptionRepo.GetData(null, pagingParams).ToList();
            }
            // This is ceiling division. For example, 45 records with a page size of 10 give
            // (45+9)/10 = 5 pages, and 0 records give 0 pages. A page size of 0 throws.
            int pageCount = ((totalCount + int.Parse(Paging.pageSize)) - 1) / int.Parse(Paging.pageSize);

            return new
            {
                PageCount = pageCount,
                TotalCount = totalCount,
                ListData = pageList,

            };
        }     
        #endregion
    }
}

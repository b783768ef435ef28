/*
 * Thin service over GiftOrderRepository for gift orders: upserts and deletes go straight to the
 * repository, and any exception is logged and turned into null or 0 rather than thrown. The search
 * builds a paged, sorted query limited to one company and to rows not marked deleted, optionally
 * narrowed to given ids. It returns that page together with the total and page counts.
 */
using BTInfra.Data;
using Dapper;
using Newtonsoft.Json;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MarketplaceNew;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text.RegularExpressions;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.Data.Repositories.Classes.Marketplacenew;
using SELMELIN.POCOs.MarketplaceNew.Giftitem;
using SELMELIN.Data.Repositories.Classes.Marketplacenew.Giftrepo;
using Binarytree.Data.Extenders;
namespace SELMELIN.Data.Services.Marketplacenew.GiftsServ
{
    public class Giftorderservices
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private SELMELIN.Data.Repositories.Classes.Marketplacenew.Giftrepo.GiftOrderRepository giftOrderRepo { get; set; }


        #region Constructors

        /// <summary>
        /// Builds its own repository keyed on the "id" column, and builds a notification service
        /// from the second connection pair; the two-argument overload below leaves notificationsSrv
        /// null.
        /// </summary>
        public Giftorderservices(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.giftOrderRepo = new GiftOrderRepository(dbconnstr, dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public Giftorderservices(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.giftOrderRepo = new GiftOrderRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Only giftOrderRepo is set; the connection fields and notification service stay null.
        /// </summary>
        public Giftorderservices(SELMELIN.Data.Repositories.Classes.Marketplacenew.Giftrepo.GiftOrderRepository questionGroupRepo)
        {
            this.giftOrderRepo = questionGroupRepo;
        }

        #endregion


        /// <summary>
        /// On any exception the message is logged with the company id and null is returned, so
        /// callers read null as failure.
        /// </summary>
        public GiftordersDetail UpsertGifts(GiftordersDetail data, int personID, int companyID)
        {
            try
            {
                return giftOrderRepo.UpsertGifts(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:Giftorderservices:UpsertPriceListHeader", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// On an exception the error is logged with the id and 0 is returned in place of the
        /// repository's result.
        /// </summary>
        public int DeleteGifts(int id)
        {
            try
            {
                return giftOrderRepo.DeleteGifts(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:Giftorderservices:DeletePriceListHeader", " ID : " + id);
                return 0;
            }
        }



        /// <summary>
        /// Keeps a sort field only if it is a plain identifier with at most one dotted qualifier:
        /// "created_on" or "g.created_on" pass, while "name desc" or an empty value fall back to
        /// "id".
        /// </summary>
        private static string SortColumn(string sortField)
        {
            return !string.IsNullOrEmpty(sortField) && Regex.IsMatch(sortField, @"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$") ? sortField : "id";
        }

        public dynamic SearchPriceListHeader(PagingQuery Paging, int companyID,string ids)
        {
            string _filter = string.Empty;
            dynamic data = 0;
            dynamic _values = new ExpandoObject();
            int TotalCount = 0;
            // These filters are appended to the caller's own list, so the PagingQuery passed in
            // carries the company and not-deleted conditions after the call.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            if (ids != null)
            {
                // ids is passed unchanged as the value of an "in" filter on id.
                Paging.filter.Add(new FilterNode(ids.ToString(), "id", "in", ""));
            }
            // pageIndex and pageSize must be numeric strings, because Int32.Parse throws and this
            // method has no catch. An empty sortOrder or exactly "DESC" sorts descending, and any
            // other text, including "desc", sorts ascending.
            PagingParams<string> _pagingParams = new PagingParams<string>
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string> { SortColumn(Paging.sortField) },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };

            if (Paging.filter.Count > 0)
            {
                // Turns the filter nodes into a WHERE fragment in _filter and its parameter values
                // in _values, which both the page query and the count reuse.
                CATFilterAndWhere.FiltersAndWhere(ref _values, ref _filter, Paging);
                data = giftOrderRepo.GetData(_values, _filter, pagingParams: _pagingParams);
                TotalCount = giftOrderRepo.GetTotalCount(_values, _filter, pagingParams: _pagingParams);
            }
            else
            {
                TotalCount = giftOrderRepo.GetTotalCount(null, _pagingParams);
                data = giftOrderRepo.GetData(null, _pagingParams).ToList();

            }
            // TotalPages rounds up: 45 rows at 10 per page give (45 + 9) / 10 = 5, and 0 rows give
            // 0.
            return new { TotalPages = (TotalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), TotalCount = TotalCount, Data = data };
        }
    }
}

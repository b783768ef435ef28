/*
 * Wraps the price-list repository with insert-or-update, delete, duplicate-title lookup and paged
 * search for price lists, each scoped by company. The single-item methods catch any exception, log
 * its message through ErrorHandler with a method tag and context, and return null or 0 instead of
 * rethrowing. The search path does not catch. It adds company and not-deleted filters to the
 * caller's query, turns the filters into a filter object and a where string via CATFilterAndWhere,
 * then asks the repository for one page and for the total count.
 */
using SynoTo.Data;
using SELMELIN.Data.Repositories.Classes.PoiMember;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs.PoiMember;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.PoiMembers
{
    public class PoiPricelistService
    {

        private static string ErrorlineNo, Errormsg, extype, exurl, hostIp, ErrorLocation, HostAdd;
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private SELMELIN.Data.Repositories.Classes.PoiMember.PoiPricelistRepository poiPricelistRepo { get; set; }
        /// <summary>
        /// Every constructor runs this initializer, which reads HttpContext.Current, so an instance
        /// can only be built while an HTTP request is in progress; the timestamp in the name is
        /// fixed when the object is created.
        /// </summary>
        private string filepath = HttpContext.Current.Request.MapPath("/Files/PricelistDetailserror/ImportDetailErrorList_" + DateTime.Now.Day + DateTime.Now.Month + DateTime.Now.Year + "_" + DateTime.Now.TimeOfDay.Hours + DateTime.Now.TimeOfDay.Minutes + DateTime.Now.TimeOfDay.Seconds + ".txt");
        private const string Directory = @"C:\AppLogs";
        /// <summary>
        /// Only this overload also creates the notification service, using the second connection
        /// string and provider.
        /// </summary>
        public PoiPricelistService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            poiPricelistRepo = new SELMELIN.Data.Repositories.Classes.PoiMember.PoiPricelistRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public PoiPricelistService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.poiPricelistRepo = new SELMELIN.Data.Repositories.Classes.PoiMember.PoiPricelistRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// The repository is taken as given, so the connection string, provider and notification
        /// service stay null.
        /// </summary>
        public PoiPricelistService(SELMELIN.Data.Repositories.Classes.PoiMember.PoiPricelistRepository questionGroupRepo)
        {
            this.poiPricelistRepo = questionGroupRepo;
        }

        /// <summary>
        /// A failure is logged with the company ID and surfaces as a null return, so callers must
        /// null-check.
        /// </summary>
        public POCOs.PoiMember.PoiPricelist_Detail UpsertPoiPriceListDetails(POCOs.PoiMember.PoiPricelist_Detail data, int personID, int companyID)
        {
            try
            {
                return poiPricelistRepo.UpsertpoipricelistDetail(data, personID, companyID);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:PoiPricelistService:UpsertPriceListDetails", "Company ID " + "|" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns whatever count the repository reports; 0 also means an exception was caught and
        /// logged.
        /// </summary>
        public int DeletePriceListDeatil(int id)
        {
            try
            {
                return poiPricelistRepo.DeletePoiPriceList(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:PoiPricelistService:DeletePriceListDeatil", "ID : " + id);
                return 0;
            }
        }

        /// <summary>
        /// Returns null on failure, which callers can tell apart from an empty list meaning no
        /// match.
        /// </summary>
        public List<POCOs.PoiMember.PoiPricelist> IsExist_List(string title)
        {
            try
            {
                // A null title becomes empty, and each single quote is doubled so the value stays
                // inside the quoted literal; for example, it's becomes it''s.
                string safeTitle = (title ?? string.Empty).Replace("'", "''");
                return poiPricelistRepo.GetData("title = '" + safeTitle + "' and is_deleted = false ", null).ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:PoiPricelistService:IsExist_List", "");
                return null;
            }
        }

        public dynamic SearchPoiPriceList(PagingQuery Paging, int companyID)
        {

            string Query = string.Empty;
            dynamic data = 0;
            dynamic filter = new System.Dynamic.ExpandoObject();
            int TotalCount = 0;
            // These nodes are appended to the caller's PagingQuery, so reusing one object across
            // calls accumulates duplicate company and is_deleted conditions.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // Int32.Parse throws on non-numeric page values. A missing or empty sortOrder and
            // "DESC" both give descending order; any other value, including lower-case "desc",
            // gives ascending.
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
                data = poiPricelistRepo.GetData(filter, Query, pagingParams: pagingParams);
                TotalCount = poiPricelistRepo.GetTotalCount(filter, Query, pagingParams: pagingParams);
            }
            else
            {
                TotalCount = poiPricelistRepo.GetTotalCount(null, pagingParams);
                data = poiPricelistRepo.GetData(null, pagingParams).ToList();
            }

            // Ceiling division: 45 rows with pageSize 10 give (45 + 9) / 10 = 5 pages, and 0 rows
            // give 0. A pageSize of 0 throws DivideByZeroException.
            var results = new
            {
                totalPages = (TotalCount + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize),
                totalCount = TotalCount,
                data = data
            };
            return results;
        }
    }
}

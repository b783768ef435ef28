/*
 * Wraps price list header reads and writes for a company. Each call is passed to the header
 * repository, and loading one price list also uses the role and detail repositories. Most methods
 * catch any exception, log it with the method's location and an id, and return null or 0 instead
 * of throwing; the paged search has no such guard. The search adds company and not-deleted filters
 * to the caller's paging query, turns them into a where clause, and returns the page count, total
 * count and rows together. Constructors either build the repositories from a connection string and
 * provider or take them ready-made.
 */
using SELMELIN.Data.Repositories.Classes.MyWallet.PriceList;
using SELMELIN.POCOs.MyWallet.PriceList;
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data.Extenders;
using OrderDir = Binarytree.Data.Enums.dbSortDirection;

namespace SELMELIN.Data.Services.MyWallet.PriceList
{
   public class PriceListHeaderService
    {
        /// <summary>
        /// Set only by the string constructors; both stay null when repositories are passed in
        /// directly.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        /// <summary>
        /// Only the four-argument constructor sets this, using the separate files connection and
        /// provider; the other constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        private PriceListHeaderRepository pricelistheaderRepo { get; set; }

        private PriceListDetailsRepsitory pricelistdetailRepo { get; set; }

        private PriceListRoleRepository pricelistroleRepo { get; set; }

        public PriceListHeaderService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            // All three repositories share one connection and provider and are keyed on the "id"
            // column.
            this.pricelistheaderRepo = new PriceListHeaderRepository(dbconnstr, dbprovider, "id");
            this.pricelistroleRepo = new PriceListRoleRepository(dbconnstr, dbprovider, "id");
            this.pricelistdetailRepo = new PriceListDetailsRepsitory(dbconnstr, dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public PriceListHeaderService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.pricelistheaderRepo = new PriceListHeaderRepository(dbconnstr, dbprovider, "id");
            this.pricelistroleRepo = new PriceListRoleRepository(dbconnstr, dbprovider, "id");
            this.pricelistdetailRepo = new PriceListDetailsRepsitory(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Uses the prepared repositories as given and leaves the connection fields and
        /// notification service null; the first parameter is stored as the header repository.
        /// </summary>
        public PriceListHeaderService(PriceListHeaderRepository questionGroupRepo, PriceListRoleRepository PRP, PriceListDetailsRepsitory PDR)
        {
            this.pricelistheaderRepo = questionGroupRepo;
            this.pricelistroleRepo= PRP;
            this.pricelistdetailRepo = PDR;
        }

        /// <summary>
        /// Returns the repository's result, or null if the upsert throws; only the company id is
        /// logged as context.
        /// </summary>
        public PriceListHeader_Detail UpsertPriceListHeader(PriceListHeader_Detail data, int personID, int companyID)
        {
            try
            {
                return pricelistheaderRepo.Upsertpricelistheader(data, personID, companyID);
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "Data:PriceListHeaderService:UpsertPriceListHeader", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns whatever int the repository reports, or 0 if the delete throws.
        /// </summary>
        public int DeletePriceListHeader(int id)
        {
            try
            {
                
                return pricelistheaderRepo.DeletePriceListHeader(id);
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "SELMELIN.Data.Services:PriceListHeaderService:DeletePriceListHeader", " ID : " + id);
                return 0;
            }

        }

        public List<PriceListHeader> IsExist_List(string title)
        {

            try
            {
                // Single quotes are doubled so that a title such as Spring's becomes 'Spring''s'
                // inside the SQL literal, and a null title matches an empty description; rows
                // flagged deleted never match.
                return pricelistheaderRepo.GetData("pricelist_description = '" + (title ?? string.Empty).Replace("'", "''") + "' and is_deleted = false ").ToList();

            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "SELMELIN.Data.Services:PriceListHeaderService:IsExist_List", "");
                return null;
            }
        }
        /// <summary>
        /// Returns the repository's dropdown entries for the company, or null after a logged
        /// failure.
        /// </summary>
        public List<POCOs.Generic_DropdownList> GetPriceListHeaderList(int company_id)
        {

            try
            {

                return pricelistheaderRepo.GetPriceListHeaderList(company_id);
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "SELMELIN.Data.Services:PriceListHeaderService:GetPriceListHeaderList", "Company ID : " + company_id);
                return null;
            }


        }
        /// <summary>
        /// Appends filters to the caller's PagingQuery, so the object passed in keeps them after
        /// the call and gains them again if reused. Exceptions from parsing or the repository reach
        /// the caller.
        /// </summary>
        public object SearchPriceListHeader(PagingQuery Paging, int companyID, string ids)
        {
            string filterCommand = string.Empty;
            object Results = 0; dynamic d = new System.Dynamic.ExpandoObject(); int totalCount = 0;
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // When ids is given, rows are also limited to those whose id matches it through an
            // "in" filter.
            if(ids != null)
            {
                Paging.filter.Add(new FilterNode(ids.ToString(), "id", "in", ""));
            }

            // pageIndex and pageSize are parsed from strings, so a non-numeric value throws
            // FormatException. Sorting falls back to id; an empty sortOrder or exactly "DESC"
            // sorts descending, and any other value, including "desc", sorts ascending.
            var p = new SynoTo.Data.PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? (int)OrderDir.DESC : (Paging.sortOrder == "DESC" ? (int)OrderDir.DESC : (int)OrderDir.ASC)) == (int)OrderDir.DESC ? true : false

            };

            // The where clause and its parameter object are built from every filter node, and the
            // same clause and paging drive both the page query and the total count.
            if (Paging.filter.Count > 0)
            {
                SELMELIN.Data.Services.CAT.CATFilterAndWhere.FiltersAndWhere(ref d, ref filterCommand, Paging);
                Results = pricelistheaderRepo.GetData(d, filterCommand, pagingParams: p);
                totalCount = pricelistheaderRepo.GetTotalCount(d, filterCommand, pagingParams: p);
            }
            else
            {
                totalCount = pricelistheaderRepo.GetTotalCount(null, p);
                Results = pricelistheaderRepo.GetData(null, p).ToList();
            }


            // Rounds up: 45 rows at page size 20 gives (45 + 19) / 20 = 3 pages; a page size of 0
            // throws DivideByZeroException.
            int pageCount = (totalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
            // Callers receive an anonymous object, so they can read PageCount, TotalCount and
            // Results only through dynamic access, reflection or serialization.
            return new { PageCount = pageCount, TotalCount = totalCount, Results = Results };


        }


        public List<POCOs.MyWallet.PriceList.itemid> Getheadernamebyid(string itemname, int companyID)
        {

            try
            {
                var headerid = new List<POCOs.MyWallet.PriceList.itemid>();
                // A null item name returns null without querying; otherwise the lookup is limited
                // to the given company.
                if (itemname != null)
                {
                    return pricelistheaderRepo.GetPricelistid(itemname, companyID) ;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "SELMELIN.Data.PriceListHeaderService:Getheadernamebyid", "companyID: " + companyID);
                return null;
            }
        }

        public SELMELIN.POCOs.MyWallet.PriceList.PriceListHeader_Detail GetIteamlistdata(int id, int companyID)
        {

            try
            {
                var details = new POCOs.MyWallet.PriceList.PriceListHeader_Detail();
                // An id of 0 or less returns null without any query.
                if (id > 0)
                {
                    // The header is loaded first and then given its roles and detail lines, each
                    // read by the same price list id and company. If the header lookup yields
                    // null, setting roles throws and the catch returns null.
                    var Description = pricelistheaderRepo.GetPricelistdata(id, companyID);
                    Description.roles = pricelistroleRepo.GetpricelistrolesList(id, companyID);
                    Description.pricelistdetail = pricelistdetailRepo.GetPricelistDetails(id, companyID);

                    return Description;
                }
                else
                {
                    return null;
                }

            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "SELMELIN.Data.PriceListHeaderService:GetIteamlistdata", "id: " + id);
                return null;
            }
        }







    }
}

/*
 * Provides price list role operations for a company by passing each call to the role repository.
 * Upsert, delete, the lookups and the single-role fetch catch any exception, log it with the
 * method's location and an id, and return null or 0. The paged search lets exceptions reach the
 * caller. It appends company and not-deleted filters to the caller's paging query, builds a where
 * clause from them, and returns the page count, total count and the page of rows.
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
    public class PriceListRolesServices
    {

        /// <summary>
        /// Set only by the string constructors; both stay null when a repository is passed in.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        /// <summary>
        /// Only the four-argument constructor creates this, using the separate files connection and
        /// provider.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        private PriceListRoleRepository pricelistroleRepo { get; set; }

        public PriceListRolesServices(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.pricelistroleRepo = new PriceListRoleRepository(dbconnstr, dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public PriceListRolesServices(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.pricelistroleRepo = new PriceListRoleRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Uses the given role repository as is and leaves the connection fields and notification
        /// service null.
        /// </summary>
        public PriceListRolesServices(PriceListRoleRepository questionGroupRepo)
        {
            this.pricelistroleRepo = questionGroupRepo;
        }

        /// <summary>
        /// Returns the repository's saved role, or null if the upsert throws; only the company id
        /// is logged.
        /// </summary>
        public PriceListRoles_Detail UpsertPriceListRole(PriceListRoles_Detail data, int personID, int companyID)
        {
            try
            {
                return pricelistroleRepo.UpsertpricelistRole(data, personID, companyID);
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "Data:PriceListRolesServices:UpsertPriceListRole", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns whatever int the repository reports, or 0 if the delete throws.
        /// </summary>
        public int DeletePriceListRole(int id)
        {
            try
            {

                return pricelistroleRepo.DeletePriceListRole(id);
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "SELMELIN.Data.Services:PriceListRolesServices:DeletePriceListRole", "question Group ID : " + id);
                return 0;
            }

        }

        public List<PriceListRoles> IsExist_List(string title)
        {

            try
            {
                // Doubles single quotes so the title stays one SQL literal, treats a null title as
                // empty, and never matches rows flagged deleted.
                return pricelistroleRepo.GetData("pricelist_description = '" + (title ?? string.Empty).Replace("'", "''") + "' and is_deleted = false ").ToList();

            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "SELMELIN.Data.Services:PriceListRolesServices:IsExist_List", "");
                return null;
            }
        }
        /// <summary>
        /// Returns the company's role dropdown entries, or null after a logged failure.
        /// </summary>
        public List<POCOs.Generic_DropdownList> GetPriceListRoleList(int company_id)
        {

            try
            {

                return pricelistroleRepo.GetPriceListRoleList(company_id);
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "SELMELIN.Data.Services:PriceListRolesServices:GetPriceListRoleList", "Company ID : " + company_id);
                return null;
            }


        }
        /// <summary>
        /// Nothing here catches exceptions, so parse errors and repository failures reach the
        /// caller.
        /// </summary>
        public object SearchPriceListRole(PagingQuery Paging, int companyID)
        {
            string filterCommand = string.Empty;
            object Results = 0; dynamic d = new System.Dynamic.ExpandoObject(); int totalCount = 0;
            // These nodes remain in the caller's filter list after the call.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // A non-numeric pageIndex or pageSize throws FormatException. The sort falls back to
            // id; an empty sortOrder or exactly "DESC" sorts descending, and anything else sorts
            // ascending.
            var p = new SynoTo.Data.PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? (int)OrderDir.DESC : (Paging.sortOrder == "DESC" ? (int)OrderDir.DESC : (int)OrderDir.ASC)) == (int)OrderDir.DESC ? true : false
            };

            // One where clause and parameter object built from all the filter nodes feed both the
            // page query and the count.
            if (Paging.filter.Count > 0)
            {
                SELMELIN.Data.Services.CAT.CATFilterAndWhere.FiltersAndWhere(ref d, ref filterCommand, Paging);
                Results = pricelistroleRepo.GetData(d, filterCommand, pagingParams: p);
                totalCount = pricelistroleRepo.GetTotalCount(d, filterCommand, pagingParams: p);
            }
            else
            {
                totalCount = pricelistroleRepo.GetTotalCount(null, p);
                Results = pricelistroleRepo.GetData(null, p).ToList();
            }
            // Rounds up: 41 rows at page size 10 gives (41 + 9) / 10 = 5 pages; a page size of 0
            // throws DivideByZeroException.
            int pageCount = (totalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
            return new { PageCount = pageCount, TotalCount = totalCount, Results = Results };
        }


        public POCOs.MyWallet.PriceList.PriceListRoles_Detail GetRole(int id, int companyID)
        {

            try
            {
                var headerid = new POCOs.MyWallet.PriceList.PriceListRoles_Detail();
                // An id of 0 or less returns null without a query; otherwise the repository's
                // entry for that id within the company is returned.
                if (id > 0)
                {

                    return pricelistroleRepo.GetPricelistEntries(id, companyID);
                }
                else
                {
                    return null;
                }

            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "SELMELIN.Data.PriceListRolesServices:GetRole", "id: " + id);
                return null;
            }
        }


    }
}

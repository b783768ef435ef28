/*
 * Wraps a marketplace family repository with per-company operations: saving a family, deleting one
 * by id, listing a page of families, building a dropdown list and finding families by title. Each
 * search adds a company filter and a not-deleted filter to the caller's paging query, turns its
 * page and sort settings into paging parameters, then asks the repository for the page of rows and
 * the matching total. The other methods log any exception through ErrorHandler and return null or
 * 0 instead of throwing, while search lets exceptions reach the caller.
 */
using BTInfra.Data;
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using SELMELIN.POCOs.MyWallet.Product;
using SELMELIN.Data.Repositories.Classes.MyWallet.Product;
using Microsoft.AspNet.Identity.EntityFramework;
using Microsoft.AspNet.Identity;
using System.Linq;
using log4net;
using System.Web;
using SELMELIN.POCOs;
using Binarytree.Data.Extenders;
using static SELMELIN.Data.Services.CAT.CATFilterAndWhere;

namespace SELMELIN.Data.Services.MyWallet.Product
{
    public class MarketplaceFamilyService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private SELMELIN.Data.Services.NotificationService notificationsSrv { get; set; }

        private SELMELIN.Data.Repositories.Classes.MyWallet.Product.MarketplaceFamilyRepository marketplaceFamilyRepo { get; set; }

        /// <summary>
        /// Builds its own repository keyed on the "id" column from the main connection pair, and a
        /// notification service from the files connection pair.
        /// </summary>
        public MarketplaceFamilyService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            marketplaceFamilyRepo = new SELMELIN.Data.Repositories.Classes.MyWallet.Product.MarketplaceFamilyRepository(this.dbconnstr, this.dbprovider, "id");
            notificationsSrv = new SELMELIN.Data.Services.NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MarketplaceFamilyService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            marketplaceFamilyRepo = new SELMELIN.Data.Repositories.Classes.MyWallet.Product.MarketplaceFamilyRepository(this.dbconnstr, this.dbprovider, "id");
        }

        /// <summary>
        /// Uses a caller-supplied repository; the connection string and provider fields stay null
        /// with this constructor.
        /// </summary>
        public MarketplaceFamilyService(SELMELIN.Data.Repositories.Classes.MyWallet.Product.MarketplaceFamilyRepository marketplaceFamilyRepo)
        {
            this.marketplaceFamilyRepo = marketplaceFamilyRepo;
        }

        /// <summary>
        /// Returns what the repository saved, or null once a thrown exception has been logged with
        /// the company id.
        /// </summary>
        public MarketPlaceFamilyDetail UpsertFamily(MarketPlaceFamilyDetail data, int personID, int companyID)
        {
            try
            {
                return marketplaceFamilyRepo.UpsertMarketplaceFamily(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MarketplaceFamilyService:UpsertFamily", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns the repository's result, or 0 after logging a thrown exception, so 0 covers both
        /// a failure and a zero result.
        /// </summary>
        public int DeleteFamily(int id)
        {
            try
            {
                return marketplaceFamilyRepo.DeleteMarketplaceFamily(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MarketplaceFamilyService:DeleteMarketplaceFamily", "ID : " + id);
                return 0;
            }
        }

        public object SearchFamily(PagingQuery Paging, int companyID)
        {
            string filter = string.Empty;
            dynamic data = 0;
            dynamic obj = new System.Dynamic.ExpandoObject();
            int totalitems = 0;

            // These nodes go into the caller's own filter list, so reusing one PagingQuery for
            // another search would add them again.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // pageIndex and pageSize throw on non-numeric text; sorting is descending when
            // sortOrder is empty or exactly "DESC", and any other value, such as "desc" or "ASC",
            // sorts ascending.
            PagingParams<string> pagingParams = new PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? 1 : (Paging.sortOrder == "DESC" ? 1 : 0)) == 1 ? true : false
            };
            if (Paging.filter.Count > 0)
            {
                FiltersAndWhere(ref obj, ref filter, Paging);
                data = marketplaceFamilyRepo.GetData(obj, filter, pagingParams: pagingParams);
                totalitems = marketplaceFamilyRepo.GetTotalCount(obj, filter, pagingParams: pagingParams);
            }
            else
            {
                totalitems = marketplaceFamilyRepo.GetTotalCount(null, pagingParams);
                data = marketplaceFamilyRepo.GetData(null, pagingParams).ToList();
            }

            // Page count rounds up, e.g. 45 items at size 10 give (45 + 9) / 10 = 5 pages and 0
            // items give 0; a page size of "0" makes this division throw.
            return new { pages = (totalitems + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), totalitems = totalitems, marketPlaceFamily = data };
        }

        /// <summary>
        /// Hands the company id straight to the repository; null means the query threw and was
        /// logged.
        /// </summary>
        public List<Generic_DropdownList> GetMarketplaceFamilyList(int company_id)
        {
            try
            {
                return marketplaceFamilyRepo.GetMarketplaceFamilyList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MarketplaceFamilyService:GetMarketplaceFamilyList", "Company ID : " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Returns the non-deleted families whose title matches the given text, or null after
        /// logging a thrown exception.
        /// </summary>
        public List<MarketPlaceFamily> IsExist_List(string title)
        {
            try
            {
                // Single quotes are doubled so the title stays inside the literal, e.g. kid's
                // becomes 'kid''s'; a null title concatenates as nothing, giving title = ''.
                return marketplaceFamilyRepo.GetData("title = '" + title?.Replace("'", "''") + "' and is_deleted = false ").ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeGroupService:IsExist_List", "");
                return null;
            }
        }
    }
}

/*
 * Wraps a marketplace sub-family repository. Upserts, deletes, title lookups and the dropdown list
 * go straight to the repository; on an exception they log it and return null or 0 instead of
 * throwing. The paged search works differently. It adds company and not-deleted filters to the
 * caller's paging query and builds the where text and parameters once. It then uses them for both
 * the page of rows and the total count, so the page and the page count agree. Parse errors in the
 * search reach the caller.
 */
using SynoTo.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Repositories.Classes.MyWallet.Product;
using SELMELIN.POCOs.MyWallet.Product;
using System.Dynamic;
using SELMELIN.Data.Services.CAT;
using SELMELIN.Data.Services;
using SELMELIN.POCOs;
using log4net;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MyWallet.Product
{
    public class MarketplaceSubFamilyService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }

        private MarketPlaceSubFamilyRepository marketplaceSubFamilyRepo { get; set; }

        /// <summary>
        /// The first connection string and provider feed the repository, and the second pair feeds
        /// only the notification service.
        /// </summary>
        public MarketplaceSubFamilyService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            marketplaceSubFamilyRepo = new MarketPlaceSubFamilyRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MarketplaceSubFamilyService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            marketplaceSubFamilyRepo = new MarketPlaceSubFamilyRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Uses the given repository as is, leaving the connection string and provider fields
        /// unset.
        /// </summary>
        public MarketplaceSubFamilyService(MarketPlaceSubFamilyRepository marketplaceSubFamilyRepo)
        {
            this.marketplaceSubFamilyRepo = marketplaceSubFamilyRepo;
        }

        public MarketPlaceSubFamilyDetail UpsertSubFamily(MarketPlaceSubFamilyDetail data, int personID, int companyID)
        {
            try
            {
                return marketplaceSubFamilyRepo.UpsertMarketplaceSubFamily(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MarketplaceSubFamilyService:UpsertMarketplaceSubFamily", "Company ID |" + companyID);
                return null;
            }
        }

        public int DeleteSubFamily(int id)
        {
            try
            {
                return marketplaceSubFamilyRepo.DeleteMarketplaceSubFamily(id);

            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MarketplaceSubFamilyService:DeleteMarketplaceSubFamily", "ID : " + id);
                return 0;
            }
        }

        public List<MarketPlaceSubFamily> IsExist_List(string title)
        {
            try
            {
                // Doubling each single quote keeps the title inside the quoted SQL literal, so a
                // title of Kid's becomes Kid''s. A null title becomes an empty string and so
                // matches only rows with an empty title.
                string safeTitle = (title ?? string.Empty).Replace("'", "''");
                return marketplaceSubFamilyRepo.GetData("title = '" + safeTitle + "' and is_deleted = false ", null).ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MarketplaceSubFamilyService:IsExist_List", "");
                return null;
            }
        }

        public object SearchSubFamily(PagingQuery Paging, int companyID)
        {
            string cmdWhere = string.Empty;
            object resultcollection = 0;
            dynamic filterparameters = new ExpandoObject();
            int Totalcount = 0;
            // These filters are appended to the caller's own filter list, so reusing one
            // PagingQuery for a second call repeats them.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // pageIndex and pageSize are parsed with int.Parse outside any try, so a non-numeric
            // value throws to the caller. An empty sortOrder sorts descending, and any value other
            // than DESC sorts ascending.
            PagingParams<String> pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC"
            };

            if (Paging.filter.Count > 0)
            {
                // cmdWhere and filterparameters are filled by ref, then passed unchanged to both
                // the data query and the count query, so the total counts the same filtered rows
                // the page is drawn from.
                CATFilterAndWhere.FiltersAndWhere(ref filterparameters, ref cmdWhere, Paging); // Filter and where 
                resultcollection = marketplaceSubFamilyRepo.GetData(filterparameters, cmdWhere, pagingParams: pagingParams);
                Totalcount = marketplaceSubFamilyRepo.GetTotalCount(filterparameters, cmdWhere, pagingParams: pagingParams);

            }
            else
            {
                Totalcount = marketplaceSubFamilyRepo.GetTotalCount(where: null, pagingParams: pagingParams);
                resultcollection = marketplaceSubFamilyRepo.GetData(where: null, pagingParams: pagingParams).ToList();
            }

            // NoOfPages is a ceiling division: 45 rows at a page size of 10 gives (45 + 9) / 10 =
            // 5 pages, and 40 rows gives exactly 4.
            return new
            {
                NoOfPages = (Totalcount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                Totalcount = Totalcount,
                Query = resultcollection
            };
        }

        public List<Generic_DropdownList> GetMarketplaceSubFamilyList(int company_id)
        {
            try
            {
                return marketplaceSubFamilyRepo.GetMarketplaceSubFamilyList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MarketplaceSubFamilyService:GetMarketplaceSubFamilyList", "Company ID : " + company_id);
                return null;
            }
        }

    }
}

/*
 * Wraps a target-entries repository with error logging, and pages through one company's
 * non-deleted entries. Each constructor sets up the repository, either from connection settings or
 * as an instance passed in. Upsert, delete and list calls go straight to the repository and turn
 * any exception into a log entry plus a null or 0 result. The search method builds filters and
 * paging settings from a PagingQuery, then asks the repository for one page of rows and for the
 * total count under the same filter.
 */
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.POCOs;
using SELMELIN.Data.Services.CAT;

using SELMELIN.POCOs.MyWallet;

using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MyWallet
{
    using System.Dynamic;

    using SynoTo.Data;

    using SELMELIN.Data.Repositories.Classes;
    using SELMELIN.Data.Repositories.Classes.MyWallet;

    public class EntriesTargetService
    {
        string dbconnstr { get; set; }
        string dbprovider { get; set; }

        private NotificationService notificationsSrv { get; set; }

        private EnteriesTargetRepository entriesTargetRepo { get; set; }
        /// <summary>
        /// Only this constructor creates the notification service, and it uses the second pair of
        /// connection settings for it.
        /// </summary>
        public EntriesTargetService(string dbConnString, string DbProvider
                                  , string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.entriesTargetRepo = new EnteriesTargetRepository(this.dbconnstr, this.dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public EntriesTargetService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.entriesTargetRepo = new EnteriesTargetRepository(this.dbconnstr, this.dbprovider, "id");
        }
        /// <summary>
        /// The repository is used as given, so the connection string and provider fields stay
        /// unset.
        /// </summary>
        public EntriesTargetService(EnteriesTargetRepository questionGroupRepo)
        {
            this.entriesTargetRepo = questionGroupRepo;
        }

        /// <summary>
        /// Returns whatever the repository's upsert returns. On any exception it logs the message
        /// with the company ID and returns null.
        /// </summary>
        public EnteriesTarget_Detail UpsertEnteriesTarget(EnteriesTarget_Detail data, int personID, int companyID)
        {
            try
            {
                return this.entriesTargetRepo.UpsertTarget(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RewardTypeGroupService:UpsertRewardTypeGroup", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// Passes the repository's integer result through, and returns 0 when an exception is
        /// caught.
        /// </summary>
        public int DeleteEntriesTarget(int id)
        {
            try
            {
                return this.entriesTargetRepo.DeleteTarget(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeGroupService:DeleteRewardTypeGroup", "question Group ID : " + id);
                return 0;
            }
        }

        public List<EnteriesTarget> IsExist_List(string title)
        {
            try
            {
                // A null title is treated as empty, and each single quote is doubled so the value
                // stays inside the quoted literal, e.g. O'Neil becomes O''Neil.
                string safeTitle = (title ?? string.Empty).Replace("'", "''");
                // Matches the exact title among non-deleted rows only.
                return entriesTargetRepo.GetData("title = '" + safeTitle + "' and is_deleted = false ", null).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeGroupService:IsExist_List", "");
                return null;
            }

        }

        public List<Generic_DropdownList> GetRewardTypeGroupList(int company_id)
        {
            try
            {
                return this.entriesTargetRepo.GetTargetList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeGroupService:GetRewardTypeGroupList", "Company ID : " + company_id);
                return null;
            }

        }
        /// <summary>
        /// Nothing in this method is caught, so a non-numeric pageIndex or pageSize makes int.Parse
        /// throw to the caller.
        /// </summary>
        public dynamic SearchRewardTypeGroup(PagingQuery Paging, int companyID)
        {
            string filterAndWhere = string.Empty;
            dynamic data = 0;
            dynamic expand = new ExpandoObject();

            int count = 0;

            // Both filters are appended to the caller's own list, so the PagingQuery passed in is
            // changed, and reusing it adds them again.
            Paging.filter.Add(new FilterNode(companyID + "", "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // Sorting falls back to descending when sortOrder is null or empty. Only the exact
            // text "DESC" also gives descending, while "ASC" or "desc" gives ascending.
            PagingParams<string> pagingParams = new PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string>() { Paging.SortFieldOr("id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false,
            };

            if (Paging.filter.Count > 0)
            {
                // Fills expand and filterAndWhere by reference, and the same pair feeds both the
                // data query and the count, so the total matches the filtered rows.
                CATFilterAndWhere.FiltersAndWhere(ref expand, ref filterAndWhere, Paging);

                data = this.entriesTargetRepo.GetData(expand, filterAndWhere, pagingParams: pagingParams);
                count = this.entriesTargetRepo.GetTotalCount(expand, filterAndWhere, pagingParams: pagingParams);
            }
            else
            {
                count = this.entriesTargetRepo.GetTotalCount(null, pagingParams);
                data = this.entriesTargetRepo.GetData(null, pagingParams).ToList();

            }
            // Rounds the page count up, e.g. 45 rows with pageSize 10 gives (45+9)/10 = 5 pages,
            // and 0 rows gives 0 pages.
            return new
            {
                totalPages = (count + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                totalCount = count,
                data
            };
        }
    }
}

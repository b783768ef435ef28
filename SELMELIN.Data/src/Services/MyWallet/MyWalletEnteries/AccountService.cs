/*
 * Wraps AccountRepository for wallet account targets: upsert, listing by id and reward type,
 * delete, title lookup and a paged company search. Most methods catch any exception, log it
 * through ErrorHandler and return null, an empty list or 0 instead of throwing. The search limits
 * rows to one company and non-deleted records, builds paging and sort parameters, and returns row
 * count, page count and one page of data together.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.MyWallet.Mywalletentries;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs.MyWallet.Walletentries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MyWallet.MyWalletEnteries
{
    public class AccountService
    {

        private String dbconnstr { get; set; }
        private String dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private AccountRepository accountRepo { get; set; }

        /// <summary>
        /// Builds the repository from the main connection settings and a NotificationService from
        /// the separate files settings; the other constructors leave notificationsSrv null.
        /// </summary>
        public AccountService(String dbConnString, String DbProvider, String dbConnStringFiles, String dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            accountRepo = new AccountRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public AccountService(String dbConnString, String dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            accountRepo = new AccountRepository(dbconnstr, dbprovider, "id");
        }
        public AccountService(AccountRepository questionGroupRepo)
        {
            accountRepo = questionGroupRepo;
        }

        /// <summary>
        /// On any exception the message is logged with the company id and null is returned, so
        /// callers must check for null.
        /// </summary>
        public MyWallateAccount_Detail UpsertEnteriesTarget(MyWallateAccount_Detail data, int personID, int companyID)
        {
            try
            {
                return accountRepo.UpsertTarget(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RewardTypeGroupService:UpsertRewardTypeGroup", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// On failure returns the empty list built above rather than null.
        /// </summary>
        public List<MyWallateAccount_Detail> GetAccountDetail(int id, int rewardtype)
        {
            List<MyWallateAccount_Detail> list = new List<MyWallateAccount_Detail>();
            try
            {
                return accountRepo.GetAccountList(id, rewardtype);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RewardTypeGroupService:UpsertRewardTypeGroup", "Company ID |" + id);
                return list;
            }
        }
        /// <summary>
        /// Returns the repository's result, or 0 after logging when the delete throws.
        /// </summary>
        public int DeleteEntriesTarget(int id)
        {
            try
            {
                return accountRepo.DeleteTarget(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeGroupService:DeleteRewardTypeGroup",
                    "question Group ID : " + id);
                return 0;
            }

        }
        public List<MyWallateAccount> IsExist_List(String title)
        {
            try
            {
                // A null title becomes empty and each single quote is doubled so the value stays
                // inside the SQL string literal, e.g. it's becomes it''s.
                string safeTitle = (title ?? string.Empty).Replace("'", "''");
                return accountRepo.GetData("title = '" + safeTitle + "' and is_deleted = false ", null).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeGroupService:IsExist_List", "");
                return null;
            }
        }

        /// <summary>
        /// No try/catch here: a non-numeric pageIndex or pageSize throws from int.Parse, and
        /// pageSize must be above zero for the page-count division.
        /// </summary>
        public object SearchAccount(PagingQuery Paging, int companyID)
        {
            string whereClauses = string.Empty;
            dynamic resultlist = 0;
            dynamic filterParams = new System.Dynamic.ExpandoObject();
            int CountRows = 0;
            // Both filters are appended to the caller's own PagingQuery, so reusing the same
            // object adds them again.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // Sort is descending when sortOrder is empty or exactly "DESC"; any other value,
            // including "desc", sorts ascending.
            PagingParams<string> pagingParams = new PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { OrderColumn(Paging.sortField) },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };
            if (Paging.filter.Count > 0)
            {
                // Both values are filled through ref, and the same pair goes to GetData and
                // GetTotalCount so the count matches the filtered rows.
                CATFilterAndWhere.FiltersAndWhere(ref filterParams, ref whereClauses, Paging);
                resultlist = accountRepo.GetData(filterParams, whereClauses, pagingParams: pagingParams);
                CountRows = accountRepo.GetTotalCount(filterParams, whereClauses, pagingParams: pagingParams);
            }
            else
            {
                CountRows = accountRepo.GetTotalCount(null, pagingParams);
                resultlist = accountRepo.GetData(null, pagingParams).ToList();
            }
            // Ceiling division, e.g. 23 rows with pageSize 10 gives (23 + 9) / 10 = 3 pages; zero
            // rows gives 0.
            return new { totalpages = (CountRows + (int.Parse(Paging.pageSize) - 1)) / int.Parse(Paging.pageSize), totalrows = CountRows, data = resultlist };
        }
        public List<user_favorite_poi_Dto> GetWalletAccountDetails(int companyID,int status)
        {
            return accountRepo.GetMyAccountDetails(companyID, status);
        }

        /// <summary>
        /// Accepts one identifier or one dot-qualified identifier, such as title or a.title; empty
        /// input or anything else, such as "title desc", falls back to "id".
        /// </summary>
        private static string OrderColumn(string sortField)
        {
            if (string.IsNullOrEmpty(sortField))
                return "id";
            return Regex.IsMatch(sortField, @"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$") ? sortField : "id";
        }
    }



}

/*
 * Wraps EntriesRepository for wallet entries: upsert, delete, title lookup, a paged company
 * search, loading one entry with its targets, and reward type dropdown lists. Most methods catch
 * any exception, log it through ErrorHandler and return null or 0 so callers get a fallback value
 * instead of an exception. The search appends company and non-deleted filters, turns the query's
 * filters into parameters and a where clause, and returns the matching page with row and page
 * counts.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.MyWallet.Mywalletentries;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet.Walletentries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MyWallet.MyWalletEnteries
{
    public class EnteriesService
    {

        private String dbconnstr { get; set; }
        private String dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private EntriesRepository entriesRepo { get; set; }

        /// <summary>
        /// Builds the repository from the main connection settings and a NotificationService from
        /// the separate files settings; the other constructors leave notificationsSrv null, and the
        /// repository-taking one also leaves the connection fields null.
        /// </summary>
        public EnteriesService(String dbConnString, String DbProvider, String dbConnStringFiles, String dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            entriesRepo = new EntriesRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public EnteriesService(String dbConnString, String dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            entriesRepo = new EntriesRepository(dbconnstr, dbprovider, "id");
        }
        public EnteriesService(EntriesRepository questionGroupRepo)
        {
            entriesRepo = questionGroupRepo;
        }

        /// <summary>
        /// On any exception the message is logged with the company id and null is returned.
        /// </summary>
        public Entries_Detail UpsertEnteries(Entries_Detail data, int personID, int companyID)
        {
            try
            {
                return entriesRepo.UpsertEntries(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RewardTypeGroupService:UpsertRewardTypeGroup", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// Returns the repository's result, or 0 after logging when the delete throws.
        /// </summary>
        public int DeleteEntries(int id)
        {
            try
            {
                return entriesRepo.DeleteEntries(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeGroupService:DeleteRewardTypeGroup",
                    "question Group ID : " + id);
                return 0;
            }

        }
        public List<Entries> IsExist_List(String title)
        {
            try
            {
                // A null title becomes empty and each single quote is doubled so the value stays
                // inside the SQL string literal; only non-deleted rows with exactly that title are
                // returned.
                string safeTitle = (title ?? string.Empty).Replace("'", "''");
                return entriesRepo.GetData("title = '" + safeTitle + "' and is_deleted = false ", null).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeGroupService:IsExist_List", "");
                return null;
            }
        }

        /// <summary>
        /// No try/catch here: non-numeric pageIndex or pageSize throws from int.Parse, and pageSize
        /// must be above zero for the page-count division.
        /// </summary>
        public object SearchRewardTypeGroup(PagingQuery Paging, int companyID)
        {
            string whereClauses = string.Empty;
            dynamic resultlist = 0;
            dynamic filterParams = new System.Dynamic.ExpandoObject();
            int CountRows = 0;
            // These filters are appended to the caller's PagingQuery, limiting results to the
            // company's non-deleted rows; reusing the object adds them again.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            // Sort is descending when sortOrder is empty or exactly "DESC"; any other value sorts
            // ascending.
            PagingParams<string> pagingParams = new PagingParams<string>()
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { OrderColumn(Paging.sortField) },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };
            if (Paging.filter.Count > 0)
            {
                // FiltersAndWhere fills both values through ref, and the same pair feeds GetData
                // and GetTotalCount so the count matches the filtered rows.
                CATFilterAndWhere.FiltersAndWhere(ref filterParams, ref whereClauses, Paging);
                resultlist = entriesRepo.GetData(filterParams, whereClauses, pagingParams: pagingParams);
                CountRows = entriesRepo.GetTotalCount(filterParams, whereClauses, pagingParams: pagingParams);
            }
            else
            {
                CountRows = entriesRepo.GetTotalCount(null, pagingParams);
                resultlist = entriesRepo.GetData(null, pagingParams).ToList();
            }
            // Ceiling division, e.g. 41 rows with pageSize 20 gives (41 + 19) / 20 = 3 pages.
            return new { totalpages = (CountRows + (int.Parse(Paging.pageSize) - 1)) / int.Parse(Paging.pageSize), totalrows = CountRows, data = resultlist };
        }

        /// <summary>
        /// Ids of zero or below return null without querying; a positive id loads the entry and
        /// then its targets in a second call. Any exception from either call is logged and null is
        /// returned.
        /// </summary>
        public Entries_Detail GetRule(int id, int companyID)
        {
            try
            {
                Entries_Detail Rule = new Entries_Detail();
                if (id > 0)
                {
                    Rule = entriesRepo.GetEntries(id, companyID);
                    Rule.target =  entriesRepo.GetTargets(id, companyID);
                    return Rule;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.SmartControlRuleService:QuestionService:GetRule", "queid: " + id);
                return null;
            }
        }
        /// <summary>
        /// Dropdown items for the company, or null after logging when the repository throws.
        /// </summary>
        public List<Generic_DropdownList> GetRewardTypeList(int company_id)
        {
            try
            {
                return entriesRepo.GetRewardTypeList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeService:GetRewardTypeGroupList", "Company ID : " + company_id);
                return null;
            }
        }
        /// <summary>
        /// Same contract as GetRewardTypeList, but for reward type groups.
        /// </summary>
        public List<Generic_DropdownList> GetRewardTypeGroupList(int company_id)
        {
            try
            {
                return entriesRepo.GetRewardTypeGroupList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTypeGroupService:GetRewardTypeGroupList", "Company ID : " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Only a single identifier or one dot-qualified identifier, such as title or a.title, is
        /// passed on as the sort column; empty or other input, such as "title desc", falls back to
        /// "id".
        /// </summary>
        private static string OrderColumn(string sortField)
        {
            if (string.IsNullOrEmpty(sortField))
                return "id";
            return Regex.IsMatch(sortField, @"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$") ? sortField : "id";
        }
    }



}

/*
 * Forwards create, delete, status and title lookups for smart control rule records to a
 * SmartControlruleViewRepository, and builds paged searches over them. Every wrapper except
 * SearchRewardType catches any exception, writes ex.Message through ErrorHandler.ErrorLog and
 * returns null, 0 or false instead of throwing. SearchRewardType adds company and not-deleted
 * filters to the caller's query and reorders the parts of two date filters. It then turns the
 * paging strings into PagingParams and asks the repository for one page of rows and the matching
 * total, from which it works out the page count.
 */
using SELMELIN.Data.Repositories.Classes.MyWallet;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Text.RegularExpressions;
using Binarytree.Data.Extenders;


namespace SELMELIN.Data.Services.MyWallet
{
    public class SmartControlRuleViewService
    {
        /// <summary>
        /// Set only by the connection-string constructors, where it is used to build the
        /// repository; the repository-only constructor leaves both fields null.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        /// <summary>
        /// Created only by the four-argument constructor from the second connection pair; the other
        /// two constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        private SmartControlruleViewRepository smartControlRuleViewRepo { get; set; }

        public SmartControlRuleViewService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            smartControlRuleViewRepo = new SmartControlruleViewRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public SmartControlRuleViewService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            smartControlRuleViewRepo = new SmartControlruleViewRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Uses the given repository as is, so the connection fields and the notification service
        /// stay null.
        /// </summary>
        public SmartControlRuleViewService(Repositories.Classes.MyWallet.SmartControlruleViewRepository questionGroupRepo)
        {
            smartControlRuleViewRepo = questionGroupRepo;
        }

        /// <summary>
        /// Returns the repository's result, or null after logging when it throws, so callers must
        /// treat null as failure.
        /// </summary>
        public SmartControleruleDetail UpsertRewardType(SmartControleruleDetail data, int personID, int companyID)
        {
            try
            {
                return smartControlRuleViewRepo.UpsertRewardType(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletSmartControlerule:UpsertMyWalletSmartControlerule", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// 0 signals a logged failure; any other value is whatever the repository returns.
        /// </summary>
        public int DeleteRewardType(int id)
        {
            try
            {
                return smartControlRuleViewRepo.DeleteRewardType(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletService:DeleteRewardType", "question Group ID : " + id);
                return 0;
            }
        }
        /// <summary>
        /// False may mean either that the repository returned false or that it threw and the error
        /// was logged.
        /// </summary>
        public bool UpsertBuklAction(int id, bool status)
        {
            try
            {
                return smartControlRuleViewRepo.UpsertBuklAction(id, status);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletService:DeleteRewardType", "question Group ID : " + id);
                return false;
            }
        }
        public bool UpsertBuklActionDate(int id,DateTime date,int action_id)
        {
            try
            {
                return smartControlRuleViewRepo.UpsertBuklActionDate(id,date,action_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletService:DeleteRewardType", "question Group ID : " + id);
                return false;
            }
        }
        /// <summary>
        /// Returns the records whose title equals the given one and whose is_deleted is false, or
        /// null if the query throws; a null title is searched as an empty string.
        /// </summary>
        public List<SmartControlerule> IsExist_List(string title)
        {
            try
            {
                // Doubling each single quote keeps the title inside the quoted literal built on
                // the next line, so "rock'n'roll" becomes "rock''n''roll".
                string safeTitle = (title ?? string.Empty).Replace("'", "''");
                return smartControlRuleViewRepo.GetData("title = '" + safeTitle + "' and is_deleted = false ", null).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletService:IsExist_List", "");
                return null;
            }
        }
        /// <summary>
        /// There is no try/catch here, so errors from parsing the paging numbers and the date
        /// values reach the caller.
        /// </summary>
        public object SearchRewardType(PagingQuery Paging, int companyID)
        {
            String filterStr = string.Empty;
            object Resultdata = 0;
            dynamic Filterdata = new ExpandoObject();
            int TotalCount = 0;
            // These two nodes are appended to the caller's own list, so a PagingQuery passed in
            // twice carries duplicate company and deletion filters.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // Swaps the first two slash-separated parts of the first rule_valid_from value, so
            // "a/b/c" becomes "b/a/c"; a value with fewer than two slashes throws
            // IndexOutOfRangeException.
            for (int i = 0; i < Paging.filter.Count; i++)
            {
                if (Paging.filter[i].key.ToString().ToLower() == "rule_valid_from")
                {
                    string[] date = Paging.filter[i].value.ToString().Split('/');
                    string d = date[1] + "/" + date[0] + "/" + date[2];
                    Paging.filter.Add(new FilterNode(d, "rule_valid_from", "equals", ""));
                    // The rewritten node was appended at the end, so removing index i leaves it in
                    // place, and break stops the loop before it reaches that copy and swaps it
                    // back.
                    Paging.filter.RemoveAt(i);
                    break;
                }

            }
            // Applies the same swap to the first rule_valid_to filter; each key is handled by its
            // own loop, so only one node per key is rewritten.
            for (int i = 0; i < Paging.filter.Count; i++)
            {
                if (Paging.filter[i].key.ToString().ToLower() == "rule_valid_to")
                {
                    string[] date = Paging.filter[i].value.ToString().Split('/');
                    string d = date[1] + "/" + date[0] + "/" + date[2];
                    Paging.filter.Add(new FilterNode(d, "rule_valid_to", "equals", ""));
                    Paging.filter.RemoveAt(i);
                    break;
                }

            }
            // pageIndex and pageSize must be integer strings or int.Parse throws; orderByDesc is
            // true when sortOrder is null, empty or exactly "DESC" and false otherwise, so "desc"
            // sorts ascending.
            var pagingParams = new BTInfra.Data.PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { OrderByColumn(Paging.sortField) },
                orderByDesc = ((string.IsNullOrEmpty(Paging.sortOrder) ? 1 : (Paging.sortOrder == "DESC") ? 1 : 0) == 0) ? false : true,
            };
            if (Paging.filter.Count > 0)
            {
                // FiltersAndWhere fills Filterdata and filterStr by reference from Paging, and the
                // same pair feeds both the page query and the count so that they agree.
                Services.CAT.CATFilterAndWhere.FiltersAndWhere(ref Filterdata, ref filterStr, Paging);
                Resultdata = smartControlRuleViewRepo.GetData(Filterdata, filterStr, pagingParams: pagingParams);                
                TotalCount = smartControlRuleViewRepo.GetTotalCount(Filterdata, filterStr, pagingParams: pagingParams);
            }
            else
            {                
                TotalCount = smartControlRuleViewRepo.GetTotalCount(null, pagingParams);
                Resultdata = smartControlRuleViewRepo.GetData(null, pagingParams).ToList();
            }
            // Ceiling division: 25 rows with pageSize 10 give (25 + 9) / 10 = 3 pages; a pageSize
            // of 0 throws DivideByZeroException.
            int Count = (TotalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
            return new { noofpages = Count, totalcount = TotalCount, data = Resultdata };            
        }

        /// <summary>
        /// Lets a sort field through only if it is one identifier or two joined by a dot, such as
        /// "title" or "r.title"; null, empty or anything else, such as "title desc", falls back to
        /// "id".
        /// </summary>
        private static string OrderByColumn(string sortField)
        {
            if (string.IsNullOrEmpty(sortField) || !Regex.IsMatch(sortField, @"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$"))
            {
                return "id";
            }
            return sortField;
        }
    }
}

/*
 * Serves paged search and Excel export of group monthly budget records. It also passes through
 * queries about missing fixing and PLATTs dates, remaining period days and notification dispatch
 * logging. Search and export both add a company filter and an is_deleted = 0 filter to the
 * incoming query. The search engine then turns the filters into a WHERE string and a parameter
 * object, and the Dapper repo is queried with paging and a checked sort column. ResolveSortColumn
 * limits the sort column to a property of GroupMonthlyBudget and falls back to record_id
 * otherwise.
 */
using BTInfra.Data;
using Newtonsoft.Json;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.POCOs.RalreTroManagement;
using SELMELIN.POCOs.RalreTroManagement.DapperRepoModels;
using SELMELIN.Utilities.Reporting;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services
{
    /// <summary>
    /// Two constructors fill different fields: the context one sets db and the search engine, the
    /// connection-string one sets the Dapper repo and a search engine of its own, so only an
    /// instance made from a connection string serves the search and the export.
    /// </summary>
    public class HSBudgetService
    {
        private ApplicationDbContext db { get; set; }
        private SearchEngine _searchEngine { get; set; }

        public HSBudgetService(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
            _searchEngine = new SearchEngine(db);
        }

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        private HSMonthlyBudgetDapperRepo _monthlyBudgetRepo { get; set; }

        public HSBudgetService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            _monthlyBudgetRepo = new HSMonthlyBudgetDapperRepo(dbconnstr, dbprovider, "record_id");
            _searchEngine = new SearchEngine(new ApplicationDbContext());
        }

        #region Public Methods

        public object SearchGroupMonthlyBudget(PagingQuery Paging, int companyID)
        {
            try
            {
                string whereStr = string.Empty;
                object groupMonthlyBudget;
                dynamic qp = new ExpandoObject();
                // The filters are appended to the caller's own PagingQuery list, so the same
                // object passed in twice carries the company and is_deleted filters twice.
                Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", string.Empty));
                Paging.filter.Add(new FilterNode("0", "is_deleted", "equals", string.Empty));

                int totalCount;
                // int.Parse throws on a non-numeric pageIndex or pageSize, which ends in the catch
                // and a null result. The sort is descending when sortOrder is empty or exactly
                // "DESC"; the comparison is case-sensitive, so "desc" sorts ascending.
                PagingParams<string> pagingParams = new PagingParams<string>
                {
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    orderByColumns = new List<string> { ResolveSortColumn(Paging.sortField) },
                    orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? "DESC" : Paging.sortOrder) == "DESC" ? true : false
                };

                if (Paging.filter.Count > 0)
                {
                    _searchEngine.FiltersAndWhere(ref qp, ref whereStr, Paging);
                    groupMonthlyBudget = _monthlyBudgetRepo.GetData(qp, whereStr, pagingParams: pagingParams);

                    totalCount = _monthlyBudgetRepo.GetTotalCount(qp, whereStr, pagingParams: pagingParams);
                }
                else
                {
                    totalCount = _monthlyBudgetRepo.GetTotalCount(null, pagingParams);
                    groupMonthlyBudget = _monthlyBudgetRepo.GetData(null, pagingParams).ToList();
                }

                // pageCount is a ceiling division: 45 records at page size 20 give (45 + 19) / 20
                // = 3 pages.
                return new
                {
                    pageCount = ((totalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize)),
                    count = totalCount,
                    GroupMonthlyBudget = groupMonthlyBudget
                };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchGroupMonthlyBudget", string.Empty);
                return null;
            }
        }

        public byte[] ExportGroupMonthlyBudget(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                // The company comes from the logged-in user, not from a parameter, so an export
                // covers only that user's company.
                Paging.filter.Add(new FilterNode(LoginUser.company.ToString(), "company_id", "equals", string.Empty));
                Paging.filter.Add(new FilterNode("0", "is_deleted", "equals", string.Empty));

                string whereStr = string.Empty;
                dynamic qp = new ExpandoObject();
                _searchEngine.FiltersAndWhere(ref qp, ref whereStr, Paging);

                // The page size is the repo's count with no WHERE string, so every filtered row
                // fits on one page; with pageIndex 1 that page holds them all.
                PagingParams<string> pagingParams = new PagingParams<string>
                {
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = _monthlyBudgetRepo.GetTotalCount((string)null, null),
                    orderByColumns = new List<string> { ResolveSortColumn(Paging.sortField) },
                    orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? "DESC" : Paging.sortOrder) == "DESC" ? true : false
                };

                ExcelReport<GroupMonthlyBudget> rpt = new ExcelReport<GroupMonthlyBudget>();
                IQueryable<GroupMonthlyBudget> model = _monthlyBudgetRepo.GetData(qp, whereStr, pagingParams);
                return rpt.ExportExcel(model.ToList(), "Group Monthly Budget", true);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:HSBudgetService:ExportGroupMonthlyBudget", string.Empty);
                // Failure returns an empty array rather than null, while the search returns null
                // on failure.
                return new byte[0];
            }
        }

        /// <summary>
        /// These pass-through methods rely on _monthlyBudgetRepo, which only the connection-string
        /// constructor sets.
        /// </summary>
        public List<DateTime> GetMissingEuroDollarFixingDates()
        {
            return _monthlyBudgetRepo.GetMissingEuroDollarFixingDates();
        }

        public List<DateTime> GetMissingPLATTsEntriesDates()
        {
            return _monthlyBudgetRepo.GetMissingPLATTsEntriesDates();
        }

        public int GetRemainingPeriodDays()
        {
            return _monthlyBudgetRepo.GetRemainingPeriodDays();
        }

        public bool MissingInfoNotificationDispatchedToday(DateTime referenceDate)
        {
            return _monthlyBudgetRepo.MissingInfoNotificationDispatchedToday(referenceDate);
        }

        public bool LogHSWInformationDispatchDate(string notifiedEmails)
        {
            return _monthlyBudgetRepo.LogHSWInformationDispatchDate(notifiedEmails);
        }

        #endregion

        /// <summary>
        /// Matching is case-insensitive, but the caller's spelling is returned as is, so
        /// "Record_ID" passes through unchanged. A name that matches no property becomes record_id,
        /// so only real property names reach the ordering.
        /// </summary>
        private static string ResolveSortColumn(string sortField)
        {
            if (string.IsNullOrEmpty(sortField))
                return "record_id";

            bool isColumn = typeof(GroupMonthlyBudget).GetProperties()
                .Any(p => string.Equals(p.Name, sortField, StringComparison.OrdinalIgnoreCase));
            return isColumn ? sortField : "record_id";
        }
    }
}

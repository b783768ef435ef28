/*
 * Returns one page of a company's non-deleted magazine events, together with the page count and
 * total item count. It adds company and deletion filters to the caller's filters and converts
 * date-range filter values from the user's time zone to UTC text. It then builds the WHERE clause
 * and parameters through FiltersAndWhere and asks the repository for the rows and the total count.
 * Event start dates in the returned rows are converted back to the user's time zone.
 */
using BarcodeLib;
using BTInfra.Data;
using Npgsql;
using NpgsqlTypes;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data.Repositories.Classes.Magazine.Event;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Magazine.Events;
using SELMELIN.POCOs.Support;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Configuration;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Security.Cryptography;
using System.Web.Configuration;
using static Dapper.SqlMapper;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        public dynamic MagazineEvents(PagingQuery Paging, int companyID, LoginInfo loginInfo)
        {
            string SearchQuery = string.Empty;
            dynamic records;
            dynamic SearchParams = new ExpandoObject();
            // These filters are appended to the caller's own Paging.filter list, so the caller
            // sees them afterwards.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            int count;
            MagEventRepository repository = new MagEventRepository(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", "category_id");
            PagingParams<string> pagingParams = new PagingParams<string>()
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };

            var timeZoneConverter = new TimeZoneConverter();
            foreach (var obj in Paging.filter)
            {

                if (obj.key.ToLower() == "event_date_from" && !string.IsNullOrWhiteSpace(obj.value))
                {
                    // The invariant culture keeps the date text in one fixed format whatever the
                    // server's culture is.
                    obj.value = timeZoneConverter.ConvertTimeToUtc(loginInfo.timezonecode, Convert.ToDateTime(obj.value)).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                }

                if (obj.key.ToLower() == "event_date_to" && !string.IsNullOrWhiteSpace(obj.value))
                {
                    // Moving to the last second of the chosen day makes the range include that
                    // whole day: a date D becomes D 23:59:59 local time before the UTC conversion.
                    obj.value = timeZoneConverter.ConvertTimeToUtc(loginInfo.timezonecode, Convert.ToDateTime(obj.value).Date.AddDays(1).AddSeconds(-1)).Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            if (Paging.filter.Count > 0)
            {
                this.FiltersAndWhere(ref SearchParams, ref SearchQuery, Paging);
                records = repository.GetData(SearchParams, SearchQuery, pagingParams: pagingParams);
                count = repository.GetTotalCount(SearchParams, SearchQuery, pagingParams: pagingParams);
            }
            else
            {
                count = repository.GetTotalCount(null, pagingParams);
                records = repository.GetData(null, pagingParams).ToList();
            }

            if (records != null)
            {
                foreach (var obj in records)
                {
                    // Only event_date_from is converted back to local time, and rows where it is
                    // null are skipped.
                    if (obj.event_date_from != null)
                    {
                        obj.event_date_from = timeZoneConverter.ConvertTimeFromUtc(loginInfo.timezonecode, obj.event_date_from);

                    }
                }
            }
            // Ceiling division: 25 items with a page size of 10 give (25 + 9) / 10 = 3 pages, and
            // 0 items give 0 pages.
            return new { pageCount = (count + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize), itemstotalcount = count, list = records };
        }
    }
}

/*
 * Returns one page of a company's non-deleted magazine notification batches, with the total row
 * count and page count, and shifts each batch's times from UTC into a viewer timezone. The
 * caller's paging query gets two extra filters. FiltersAndWhere turns all filters into a dynamic
 * parameter object and a where-clause. The NotificationBatchRepository then runs both the page
 * query and the count query with them. Any exception is logged with the company ID and the method
 * returns null.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Configuration;
using SynoTo.Data;
using SELMELIN.Data;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Magazine;
using SELMELIN.Utilities;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        public object MagazineNotificationBatch(PagingQuery Paging, int companyID, LoginInfo loginInfo)
        {
            try
            {
                string innerquery = string.Empty;
                dynamic model;
                dynamic o = new ExpandoObject();
                // These filters are appended to the caller's PagingQuery itself, so the same
                // object carries them after the call.
                Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
                Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
                int totalCount = 0;
                NotificationBatchRepository _repo = new NotificationBatchRepository(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", "category_id");
                // Sorting is descending when sortOrder is empty or exactly "DESC"; "ASC" or
                // lowercase "desc" sort ascending. int.Parse throws on non-numeric page values,
                // which the catch turns into null.
                PagingParams<string> pagingParams = new PagingParams<string>()
                {
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    orderByColumns = new List<string>(new[] { Paging.SortFieldOr("id") }),
                    orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder)) ? true : Paging.sortOrder == "DESC" ? true : false
                };

                if (Paging.filter.Count > 0)
                {
                    FiltersAndWhere(ref o, ref innerquery, Paging);
                    // The page and the count use the same parameter object and where-clause, so
                    // totalCount describes the filtered set, not the whole table.
                    model = _repo.GetData(o, innerquery, pagingParams: pagingParams);
                    totalCount = _repo.GetTotalCount(o, innerquery, pagingParams: pagingParams);
                }
                else
                {
                    totalCount = _repo.GetTotalCount(pagingParams: pagingParams);
                    model = _repo.GetData(pagingParams: pagingParams).ToList();
                }

                //Timezone Conversion
                if (model != null)
                {
                    foreach (var item in model)
                    {
                        // The login's timezone code is the default. A batch whose timezone_id
                        // differs from the login's gets its own code, looked up once per such
                        // item.
                        string _Timezone_Code = loginInfo.timezonecode;

                        if (loginInfo.timezone_id != item.timezone_id)
                        {
                            _Timezone_Code = _repo.GetTimezoneCode(item.timezone_id);
                        }

                        if (item.start_on != null)
                        {
                            item.start_on = new TimeZoneConverter().ConvertTimeFromUtc(_Timezone_Code, item.start_on);
                        }
                        if (item.end_on != null)
                        {
                            item.end_on = new TimeZoneConverter().ConvertTimeFromUtc(_Timezone_Code, item.end_on);
                        }
                        if (item.sending_time != null)
                        {
                            item.sending_time = new TimeZoneConverter().ConvertTimeFromUtc(_Timezone_Code, item.sending_time);
                        }
                        // A batch without a stored timezone name shows the login's name instead;
                        // both go through SplitTimeZoneString.
                        if (string.IsNullOrEmpty(item.timezone_name) == false)
                        {
                            item.timezone_name = SplitTimeZoneString(item.timezone_name);
                        }
                        else
                        {
                            item.timezone_name = SplitTimeZoneString(loginInfo.timezonename);
                        }
                    }
                }

                // totalPages is a ceiling division: 45 rows with pageSize 20 gives (45 + 19) / 20
                // = 3. A pageSize of 0 throws and ends in the catch.
                return new
                {
                    totalPages = (totalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize),
                    totalCount,
                    resultObj = model
                };

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:MagazineNotificationBatch", "Company ID : "+companyID);
                return null;
            }
        }
    }
}

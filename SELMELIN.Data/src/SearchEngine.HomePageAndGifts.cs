/*
 * Runs paged, filtered searches for one company over two views, mobile_app_home_page_view and
 * marketplace_gift_view. Both methods follow the same path. Each handled filter node becomes an
 * AND clause with a numbered Npgsql parameter. A checked sort clause and LIMIT/OFFSET are then
 * appended, and the same filter text drives a count query. Rows with image bytes get a base64 PNG
 * data URI, and the result is an anonymous object with total_pages, total_records and data, or
 * null after any exception is logged.
 */
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SELMELIN.Data.Entity;
using System.Data.SqlClient;
using Npgsql;
using SELMELIN.POCOs.MarketplaceNew.Giftitem;
using SELMELIN.POCOs.MobileApp.HomePage;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        #region Home Page detail
        /// <summary>
        /// Returns page pageIndex (counted from 1) of home page rows for companyID, filtered on
        /// title and sub_title. Other keys, and marks other than like, add no clause.
        /// </summary>
        public object SearcHomePageDetail(PagingQuery Paging, Int32 companyID)
        {
            try
            {
                // Initialize variables
                string fltr = "";
                // Each parameter is named from the list's count before its Add, so the first
                // applied filter binds @p0 and the next @p1, matching the placeholders written
                // into fltr.
                List<object> parameters = new List<object>();

                foreach (FilterNode fn in Paging.filter)
                {
                    // A leading asterisk becomes %, and the node is changed in place on the
                    // caller's filter list. For example "*Gift" becomes "%gift", which the like
                    // case then wraps to "%%gift%".
                    if (fn.value.IndexOf("*") == 0)
                        fn.value = "%" + fn.value.Substring(1).ToLower();

                    // Column and value are both lowercased, so the like match ignores case.
                    switch (fn.key)
                    {
                        case "title":
                            if (fn.mark == "like")
                            {
                                fltr += " and LOWER(title) like @p" + parameters.Count;
                                parameters.Add(new NpgsqlParameter("p" + parameters.Count, "%" + fn.value.ToLower() + "%"));
                            }
                            break;
                        case "sub_title":
                            if (fn.mark == "like")
                            {
                                fltr += " and LOWER(sub_title) like @p" + parameters.Count;
                                parameters.Add(new NpgsqlParameter("p" + parameters.Count, "%" + fn.value.ToLower() + "%"));
                            }
                            break;
                    }

                }




                var order = " ORDER BY id ";
                var sortField = Paging.sortField.ToString().Trim();
                // The sort field is concatenated into the SQL, so it is used only when it is a
                // plain identifier; anything else keeps ORDER BY id. Direction is kept only for
                // asc or desc: sortField "title" with sortOrder "DESC" gives ORDER BY title desc,
                // and any other order adds no direction.
                if (sortField.Length > 0 && Regex.IsMatch(sortField, "^[A-Za-z_][A-Za-z0-9_]*$"))
                {
                    var sortOrder = Convert.ToString(Paging.sortOrder).Trim().ToLower();
                    order = " ORDER BY " + sortField + " " + (sortOrder == "desc" ? "desc" : sortOrder == "asc" ? "asc" : "");
                }
                var sqlPage = "";
                // This text follows "company_id = ", so it starts with the company number. For
                // pageSize 10 and pageIndex 3 it reads like "5 and LOWER(title) like @p0 ORDER BY
                // id LIMIT 10 OFFSET 20".
                sqlPage = sqlPage + companyID.ToString();
                sqlPage = sqlPage + fltr + order;
                sqlPage = sqlPage + " LIMIT " + Convert.ToInt32(Paging.pageSize)
                    + " OFFSET " + (Convert.ToInt32(Paging.pageSize) * ((Convert.ToInt32(Paging.pageIndex) - 1)));

                // The count query takes the company and deletion conditions and the same filters,
                // with its own copies of the filter parameters.
                String sqlCount = "";
                // No ORDER BY or LIMIT here, so the count covers every matching row, not just the
                // page.
                sqlCount = sqlCount + companyID.ToString() + fltr;
                // SearchEngine Advance Data get
                List<HomePage> advanceFilterData = this.db.Database.SqlQuery<HomePage>("select * from mobile_app_home_page_view where is_deleted = false and company_id = " + sqlPage, parameters.ToArray()).ToList();

                //Count Get
                Int32 rowCount = this.db.Database.SqlQuery<Int32>("select count(*) from mobile_app_home_page_view where is_deleted = false and company_id = " + sqlCount, parameters.Select(p => (object)((NpgsqlParameter)p).Clone()).ToArray()).ToList()[0];

                //Pagging

                int reminder = 0;
                // Rounds up: 25 rows with pageSize 10 gives 2 with remainder 5, so 3 pages. A
                // pageSize of 0 throws on this division, and the catch returns null.
                int totalPage = rowCount / Convert.ToInt32(Paging.pageSize);
                Math.DivRem(rowCount, Convert.ToInt32(Paging.pageSize), out reminder);
                if (reminder > 0)
                {
                    ++totalPage;
                }



                if (advanceFilterData != null)
                {
                    // dynamic binds file_data and image at run time on each row. Only rows with
                    // image bytes get the data URI; other rows keep their image value.
                    foreach (dynamic dd in advanceFilterData)
                    {
                        if (dd.file_data != null)
                        {
                            dd.image = dd.file_data == null ? "" : "data:image/png;base64," + Convert.ToBase64String(dd.file_data);
                        }
                    }
                }

                // The caller receives an anonymous object, so these three property names are the
                // whole shape of the result.
                return new
                {
                    total_pages = totalPage,
                    total_records = rowCount,
                    data = advanceFilterData,
                };
            }

            catch (Exception ex)
            {
                // A failure in building, querying or paging is logged with this method's tag and
                // the filters, and the caller gets null instead of a result.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearcHomePageDetail", "Filters" + Paging.filter);
                return null;
            }
        }

        #endregion
        #region Search Gift details
        /// <summary>
        /// Same flow as the home page search, over marketplace_gift_view for companyID. It applies
        /// like filters on name and rewardtypename and an equal filter on reward_type_id.
        /// </summary>
        public object SearchGiftDetail(PagingQuery Paging, Int32 companyID)
        {
            try
            {
                // Initialize variables
                string fltr = "";
                List<object> parameters = new List<object>();

                foreach (FilterNode fn in Paging.filter)
                {
                    if (fn.value.IndexOf("*") == 0)
                        fn.value = "%" + fn.value.Substring(1).ToLower();

                    switch (fn.key)
                    {
                        case "name":
                            if (fn.mark == "like")
                            {
                                fltr += " and LOWER(name) like @p" + parameters.Count;
                                parameters.Add(new NpgsqlParameter("p" + parameters.Count, "%" + fn.value.ToLower() + "%"));
                            }
                            break;
                        case "rewardtypename":
                            if (fn.mark == "like")
                            {
                                fltr += " and LOWER(rewardtypename) like @p" + parameters.Count;
                                parameters.Add(new NpgsqlParameter("p" + parameters.Count, "%" + fn.value.ToLower() + "%"));
                            }
                            break;
                        case "reward_type_id":
                            // This key is only applied when mark is "equal". It is matched
                            // exactly against the given value.
                            if (fn.mark == "equal")
                            {
                                // The column is cast to text so the filter's string value is
                                // compared as given; value "3" matches reward_type_id 3.
                                fltr += " and reward_type_id::text = @p" + parameters.Count;
                                parameters.Add(new NpgsqlParameter("p" + parameters.Count, fn.value));
                            }
                            break;

                    }

                }




                var order = " ORDER BY id ";
                var sortField = Paging.sortField.ToString().Trim();
                if (sortField.Length > 0 && Regex.IsMatch(sortField, "^[A-Za-z_][A-Za-z0-9_]*$"))
                {
                    var sortOrder = Convert.ToString(Paging.sortOrder).Trim().ToLower();
                    order = " ORDER BY " + sortField + " " + (sortOrder == "desc" ? "desc" : sortOrder == "asc" ? "asc" : "");
                }
                var fet = "";
                fet = fet + companyID.ToString();
                fet = fet + fltr + order;
                // Same offset rule as the home page search: pageIndex 1 gives OFFSET 0, and
                // pageIndex 2 with pageSize 10 gives OFFSET 10.
                fet = fet + " LIMIT " + Convert.ToInt32(Paging.pageSize)
                    + " OFFSET " + (Convert.ToInt32(Paging.pageSize) * ((Convert.ToInt32(Paging.pageIndex) - 1)));

                String sqlCount = "";
                sqlCount = sqlCount + companyID.ToString() + fltr;
                // SearchEngine Advance Data get
                List<Gifts> advanceFilterData = this.db.Database.SqlQuery<Gifts>("select * from marketplace_gift_view where is_deleted = false and company_id = " + fet, parameters.ToArray()).ToList();

                //Count Get
                Int32 rowCount = this.db.Database.SqlQuery<Int32>("select count(*) from marketplace_gift_view where is_deleted = false and company_id = " + sqlCount, parameters.Select(p => (object)((NpgsqlParameter)p).Clone()).ToArray()).ToList()[0];

                //Pagging

                int reminder = 0;
                // Same rounding up as the home page search. A pageSize of 0 throws here and leads
                // to the null result.
                int totalPage = rowCount / Convert.ToInt32(Paging.pageSize);
                Math.DivRem(rowCount, Convert.ToInt32(Paging.pageSize), out reminder);
                if (reminder > 0)
                {
                    ++totalPage;
                }



                if (advanceFilterData != null)
                {
                    foreach (dynamic dd in advanceFilterData)
                    {
                        if (dd.file_data != null)
                        {
                            dd.image = dd.file_data == null ? "" : "data:image/png;base64," + Convert.ToBase64String(dd.file_data);
                        }
                    }
                }

                return new
                {
                    total_pages = totalPage,
                    total_records = rowCount,
                    data = advanceFilterData,
                };
            }

            catch (Exception ex)
            {
                // Logs under its own tag rather than the home page one, then returns null.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearcGiftDetail", "Filters" + Paging.filter);
                return null;
            }
        }
        #endregion
    }
}

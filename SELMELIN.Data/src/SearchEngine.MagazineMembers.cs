/*
 * Builds paged searches over magazine member groups and members for one company. The first two
 * methods turn each filter node into SQL condition text, escaping or integer-converting its value.
 * They pass those conditions, a sort clause and a LIMIT/OFFSET clause as quoted string arguments
 * to PostgreSQL set-returning functions. Each function is called twice: once for the page and
 * once, with an empty limit argument, to count every match. The third method hands the filters to
 * a member repository instead. The private helpers at the end restrict sort fields, sort direction
 * and custom-attribute values, and double the quotes in values that sit inside the nested string
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.Entity;

using SELMELIN.POCOs;
using SELMELIN.Data.Entity;
using SELMELIN.Utilities;
using System.Dynamic;
using Dapper;
using Npgsql;
using System.Linq.Dynamic;
using System.Configuration;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin.Security;
using RestSharp;
using Microsoft.Win32.TaskScheduler;
using System.Text.RegularExpressions;
using log4net;
using Binarytree.Data.Extenders;
namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        /// <summary>
        /// Returns one page of member groups for companyID as total_page, total_entries and data.
        /// If anything in the try block throws, such as a non-numeric member, count or active
        /// value, it logs the message and returns null.
        /// </summary>
        public object MagazineMemberGroup(PagingQuery Paging, int companyID)
        {
            try
            {
                // Conditions accumulate here, each starting with " and ", so they can be appended
                // in any order.
                string filter = "";
                foreach (FilterNode fn in Paging.filter)
                {

                    // A leading '*' becomes a SQL wildcard, so '*Abc' turns into '%abc'. The
                    // node's value is rewritten in place, so the caller's filter list keeps the
                    // change.
                    if (fn.value.IndexOf("*") == 0)
                        fn.value = "%" + fn.value.Substring(1).ToLower();
                    switch (fn.key)
                    {
                        case "title":
                            if (fn.mark == "like")
                            {
                                // Escapes '_' as '\_' so LIKE matches an underscore literally
                                // instead of any single character; '%' is left as a wildcard.
                                if(fn.value.Contains("_"))
                                   fn.value = fn.value.Replace("_", "\\_");
                                // Quotes are written doubled because the whole filter is itself
                                // sent inside a single-quoted argument; once that argument is
                                // parsed, each '' becomes one quote around the pattern.
                                filter += " and LOWER(mg.title) like ''%" + EscapeNestedLiteral(fn.value.ToLower()) + "%''";
                            }
                            break;
                        case "create_date_from":
                            if (fn.mark == ">=")
                                filter += " and mg.create_date >= ''" + EscapeNestedLiteral(fn.value) + "'' ";
                            break;
                        case "create_date_to":
                            if (fn.mark == "<=")
                                filter += " and mg.create_date <= ''" + EscapeNestedLiteral(fn.value) + "'' ";
                            break;
                        case "member":
                            // The integer conversion runs before the mark is checked, so a
                            // non-numeric value throws and the search returns null even when the
                            // mark does not match. Only a parsed integer reaches the SQL text.
                            var personID_ = Convert.ToInt32(fn.value);
                            if (fn.mark == "equals")
                                filter += " and mgm.person_id = " + personID_ + " ";
                            break;
                        case "count_start":
                            int count_start = Convert.ToInt32(fn.value);
                            if (fn.mark == ">=")
                                filter += " and mg.members >= " + count_start + " ";
                            break;
                        case "count_end":
                            int count_end = Convert.ToInt32(fn.value);
                            if (fn.mark == "<=")
                                filter += " and mg.members <= " + count_end + " ";
                            break;
                        case "active":
                            int active = Convert.ToInt32(fn.value);
                            if (fn.mark == "equals")
                            {
                                // Maps 1 to true and every other number to false.
                                filter += " and  mg.active = " + (active == 1 ? "true" : "false") + " ";
                            }
                            break;
                    }
                }
                // Default order; the id tie-breaker added below keeps rows in a fixed order across
                // pages.
                string orderBy = " ORDER BY id ";
                // A sort field is used only if it is a plain identifier, and the direction only if
                // it is ASC or DESC. For example, 'title' with 'desc' gives 'ORDER BY title DESC,
                // id'.
                if (!string.IsNullOrWhiteSpace(Paging.sortField) && IsSafeSortField(Paging.sortField.ToString().Trim()))
                    orderBy = "ORDER BY " + Paging.sortField.ToString().Trim() + " " + SafeSortOrder(Paging.sortOrder) + ", id  ";

                // Arguments for mag_search_member_group: the company id, the quoted conditions
                // plus ORDER BY, and a quoted LIMIT/OFFSET clause.
                string sqlString = "";
                sqlString += companyID;
                sqlString += ",'" + filter + orderBy + "'";
                // pageIndex is 1-based: pageSize 20 and pageIndex 3 give OFFSET 40.
                sqlString += ",' LIMIT " + Paging.pageSize + " OFFSET " + (Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1)) + "'";

                string sqlCountString = "";
                sqlCountString += companyID;
                sqlCountString += ",'" + filter + orderBy + "'";
                // The count call passes an empty limit argument so the function returns every
                // matching row for count(*).
                sqlCountString += ", '' ";


                var datas = db.Database.SqlQuery<SELMELIN.POCOs.Magazine.MemberGroupDTO>("select * from mag_search_member_group(" + sqlString + ")").ToList();

                int total_entries = db.Database.SqlQuery<int>("select count(*) from mag_search_member_group(" + sqlCountString + ")").ToList()[0];
                var rem = 0;
                // Rounds the page count up: 45 entries at size 20 give 2 with remainder 5, so 3
                // pages. A pageSize of 0 throws here, and the method returns null.
                int total_page = total_entries / Convert.ToInt32(Paging.pageSize);
                var whole = Math.DivRem(total_entries, Convert.ToInt32(Paging.pageSize), out rem);
                if (rem > 0)
                    total_page++;

                return new { total_page = total_page, total_entries = total_entries, data = datas };

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:Users", "Filters" + Paging.filter);

                return null;
            }
        }
         /// <summary>
         /// Returns one page of members for companyID, with the same wildcard, escaping, sorting
         /// and paging rules as MagazineMemberGroup. It adds custom-attribute and comment-count
         /// filters and returns null on any exception.
         /// </summary>
         public object MagazineUsers(PagingQuery Paging, int companyID)
        {
            try
            {
                string filter = "";
                string cusAttr = "";
                foreach (FilterNode fn in Paging.filter)
                {

                    if (fn.value.IndexOf("*") == 0)
                        fn.value = "%" + fn.value.Substring(1).ToLower();
                    // Keys of the form custom_attributes_<settingID> must split into exactly three
                    // parts. For example, 'custom_attributes_7' with value '5' adds ' and
                    // mcf.custom_field_setting_id = 7 and value = 5'. The value goes in unquoted,
                    // so it must pass IsPlainToken; a value already turned into '%...' by the
                    // wildcard step fails. These keys match no switch case below.
                    if (fn.key.IndexOf("custom_attributes_") == 0)
                    {
                        var key = fn.key.Split('_');
                        if (key!=null && key.Length == 3 && int.TryParse(key[2], out int settingID) && IsPlainToken(fn.value))
                        {
                            cusAttr += " and mcf.custom_field_setting_id = " + settingID + " and value = " + fn.value;
                        }
                    }
                    switch (fn.key)
                    {
                        case "username":
                            if (fn.mark == "like")
                            {
                                if (fn.value.Contains("_"))
                                    fn.value = fn.value.Replace("_", "\\_");
                                filter += " and LOWER(p.username) like ''%" + EscapeNestedLiteral(fn.value.ToLower()) + "%''";
                            }
                            break;
                        case "registered_date_from":
                            if (fn.mark == ">=")
                                filter += " and p.create_date >= ''" + EscapeNestedLiteral(fn.value) + "'' ";
                            break;
                        case "registered_date_to":
                            if (fn.mark == "<=")
                                filter += " and p.create_date <= ''" + EscapeNestedLiteral(fn.value) + "'' ";
                            break;
                        case "active":
                            int active = Convert.ToInt32(fn.value);
                            if (fn.mark == "equals")
                                filter += " and  p.activated = " + active + " ";
                            break;
                        case "name":
                            if (fn.mark == "like")
                            {
                                if (fn.value.Contains("_"))
                                    fn.value = fn.value.Replace("_", "\\_");
                                filter += " and (LOWER(p.first_name) like ''%" + EscapeNestedLiteral(fn.value.ToLower()) + "%'' or LOWER(p.last_name) like ''%" + EscapeNestedLiteral(fn.value.ToLower()) + "%'') ";
                            }
                            break;
                        case "group":
                            var groupID = Convert.ToInt32(fn.value);
                            if (fn.mark == "equals")
                                filter += " and mgm.member_group_id = " + groupID + " ";
                            break;
                        case "segment":
                            int segmentID = Convert.ToInt32(fn.value);
                            if (fn.mark == "equals")
                                filter += " and mpms.member_segment_id = " + segmentID + " ";
                            break;
                        case "default_pharmacy_id":
                            int default_pharmacy_id = Convert.ToInt32(fn.value);
                            if (fn.mark == "equals")
                                filter += " and p.default_pharmacy_id = " + default_pharmacy_id + " ";
                            break;
                    }
                }
                // Comment-count limits compare an aggregate, so they go in a separate HAVING
                // argument. The seed condition lets every added limit start with " and ".
                var comments_count_query = " HAVING p.person_id > 0 ";
                foreach (FilterNode fn in Paging.filter)
                {
                    switch (fn.key)
                    {
                        case "comments_count_start":
                            int comments_count_start = Convert.ToInt32(fn.value);
                            if (fn.mark == ">=")
                                comments_count_query += " and COUNT(ac.id) >= " + comments_count_start + " ";
                            break;
                        case "comments_count_end":
                            int comments_count_end = Convert.ToInt32(fn.value);
                            if (fn.mark == "<=")
                                comments_count_query += " and COUNT(ac.id) <= " + comments_count_end + " ";
                            break;
                    }
                }
                var orderBy = " ORDER BY id ";
                if (!string.IsNullOrWhiteSpace(Paging.sortField) && IsSafeSortField(Paging.sortField.ToString().Trim()))
                    orderBy = "ORDER BY " + Paging.sortField.ToString().Trim() + " " + SafeSortOrder(Paging.sortOrder) + ", person_id  ";

                string sqlString = "";
                sqlString += companyID;
                // mag_search_member takes four arguments: the company id, the WHERE conditions
                // with custom attributes, the HAVING clause with ORDER BY, and the LIMIT/OFFSET
                // clause.
                sqlString += ",'" + filter + cusAttr + "','" + comments_count_query + orderBy + "'";
                sqlString += ",' LIMIT " + Paging.pageSize +
                    " OFFSET " + (Convert.ToInt32(Paging.pageSize) *
                    (Convert.ToInt32(Paging.pageIndex) - 1)) + "'";


                string sqlCountString = "";
                sqlCountString += companyID;
                sqlCountString += ",'" + filter + cusAttr + "','" + comments_count_query + orderBy + "'";
                sqlCountString += ", '' ";

                var datas = db.Database.SqlQuery<SELMELIN.POCOs.Magazine.MemberDTO>("select * from mag_search_member(" + sqlString + ")").ToList();
                // Counts with the same conditions and HAVING clause but an empty limit, so every
                // matching row is included.
                int total_entries = db.Database.SqlQuery<int>("select count(*) from mag_search_member(" + sqlCountString + ")").ToList()[0];
                var rem = 0;
                // Same rounding up as in MagazineMemberGroup; a pageSize of 0 throws and the
                // method returns null.
                int total_page = total_entries / Convert.ToInt32(Paging.pageSize);
                var whole = Math.DivRem(total_entries, Convert.ToInt32(Paging.pageSize), out rem);
                if (rem > 0)
                    total_page++;

                return new { total_page = total_page, total_entries = total_entries, data = datas };
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:MagazineUsers", "Filters" + Paging.filter);

                return null;
            }
        }

         /// <summary>
         /// Returns one page of members through MemberRepository instead of a database function. It
         /// has no try/catch, so a non-numeric pageIndex or pageSize, or a pageSize of 0, throws to
         /// the caller.
         /// </summary>
         public object MagazineUsers1(PagingQuery Paging, int companyID)
        {
            string cusAttr = string.Empty;
            dynamic expandoFilter = new ExpandoObject();
            int totalEntries = 0;
            // The company node is added to the caller's own filter list, so it stays there after
            // the call.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            var repo = new SELMELIN.Data.Repositories.Classes.Magazine.MemberRepository(
                System.Configuration.ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(),
                "Npgsql",
                "category_id");

            var pagingParams = new BTInfra.Data.PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("person_id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false,
            };

            dynamic resultset = null;
            if (Paging.filter.Count > 0)
            {
                // FiltersAndWhere fills expandoFilter and cusAttr by reference. The same pair goes
                // to both GetData and GetTotalCount, so the page and the total use identical
                // filters.
                FiltersAndWhere(ref expandoFilter, ref cusAttr, Paging);
                resultset = repo.GetData(expandoFilter, cusAttr, pagingParams: pagingParams);
                totalEntries = repo.GetTotalCount(expandoFilter, cusAttr, pagingParams: pagingParams);
            }
            else
            {
                totalEntries = repo.GetTotalCount(pagingParams: pagingParams);
                resultset = repo.GetData(pagingParams: pagingParams).ToList();
            }
            // Integer ceiling division: 45 entries at size 20 give (45 + 19) / 20 = 3 pages.
            int totalPages = (totalEntries + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
            return new
            {
                total_page = totalPages,
                total_entries = totalEntries,
                data = resultset
            };
        }

        /// <summary>
        /// For values placed inside a quoted condition that is itself inside a quoted argument.
        /// O'Neil becomes O''''Neil, which reads as O''Neil after the outer argument is parsed and
        /// as O'Neil once the condition text is parsed as SQL.
        /// </summary>
        private static string EscapeNestedLiteral(string value)
        {
            return value.Replace("'", "''''");
        }

        /// <summary>
        /// Accepts a letter or underscore followed by letters, digits, underscores or dots.
        /// 'p.username' passes, but 'id desc' or anything with quotes fails, and the default order
        /// is kept.
        /// </summary>
        private static bool IsSafeSortField(string field)
        {
            return Regex.IsMatch(field, @"^[A-Za-z_][A-Za-z0-9_\.]*$");
        }

        /// <summary>
        /// Returns ASC or DESC in upper case for any casing and surrounding spaces. It returns an
        /// empty string for null or anything else, which leaves PostgreSQL's default ascending
        /// order.
        /// </summary>
        private static string SafeSortOrder(string order)
        {
            if (order == null)
                return "";
            var trimmed = order.Trim().ToUpper();
            return trimmed == "ASC" || trimmed == "DESC" ? trimmed : "";
        }

        /// <summary>
        /// Allows an optional leading minus, then one or more word characters or dots, e.g. '-1.5'
        /// or 'abc'. Null, empty text, spaces and quotes fail.
        /// </summary>
        private static bool IsPlainToken(string value)
        {
            return value != null && Regex.IsMatch(value, @"^-?[\w\.]+$");
        }
    }
}

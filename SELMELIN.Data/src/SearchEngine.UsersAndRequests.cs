/*
 * Runs paged searches for company users and for quote requests by turning each request's filters
 * into SQL condition text and passing it as quoted arguments to the database functions
 * search_company_users and open_requests. Each search runs twice: once with LIMIT/OFFSET text to
 * get the page rows, and once with an empty paging argument to count every match, and the two
 * results give the page count. Filter values are embedded through EscapeSqlValue, and quotes meant
 * to appear inside a generated condition are written as doubled pairs because the whole condition
 * travels inside one quoted argument. SearchRequests also converts dates between user and server
 * time and maps each row into a display-ready SearchRequest. Any exception is logged and turns
 * into a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Dynamic;
using System.Linq.Dynamic;
using System.Web;
using System.Web.UI;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Data.OleDb;
using System.Globalization;
using SELMELIN.Utilities;
using System.Web.Script.Serialization;
using SELMELIN.Data.Entity;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {

        // Values end up inside a quoted argument of a database function, so quotes are doubled twice.
        private static string EscapeSqlValue(string value)
        {
            // A null value stays null; string concatenation in C# treats null as empty, so a null
            // filter value adds nothing between the surrounding quote marks.
            if (value == null)
                return null;
            // For example, O'Neil becomes O''''Neil. Inside the outer quoted argument this is read
            // as O''Neil in the condition text, which the database then reads as O'Neil when it
            // runs the condition.
            return value.Replace("'", "''''");
        }

        /// <summary>
        /// Returns an anonymous object holding pageCount, count and data (a list of CompanyUser)
        /// for the login user's company, or null if anything throws. Filters become " and ..."
        /// fragments that are joined with the sort clause into one quoted argument for
        /// search_company_users. Filter keys or marks that no case handles are ignored.
        /// </summary>
        public object Users(LoginInfo LoginUser, PagingQuery Paging)
        {

            try
            {
                // Get Search Criteria String -- Start ----
                string searchCriteria = "";

                // The loop changes the filter objects in place (star prefix, underscore escaping),
                // so the caller's Paging.filter no longer holds the original values after the
                // call.
                foreach (FilterNode currentFilter in Paging.filter)
                {
                    // A leading "*" is replaced by a SQL "%" wildcard and the rest is lowercased.
                    // For example, "*Smith" becomes "%smith". The later "like" cases also wrap the
                    // value in "%", so the extra wildcard has no effect on a contains match.
                    if (currentFilter.value.IndexOf("*") == 0)
                        currentFilter.value = "%" + currentFilter.value.Substring(1).ToLower();
                    switch (currentFilter.key)
                    {
                        // Each "like" case lowercases both the column and the value and wraps the
                        // value in "%" on both sides, so it is a case-insensitive contains match.
                        // The '' pairs become single quotes once the function reads its argument.
                        case "store_code":
                            if (currentFilter.mark == "like")
                                searchCriteria = searchCriteria + " and LOWER(store_code) like ''%" + EscapeSqlValue((currentFilter.value).ToLower()) + "%'' ";
                            break;
                        case "store_description":
                            if (currentFilter.mark == "like")
                                searchCriteria = searchCriteria + " and LOWER(store_description) like ''%" + EscapeSqlValue((currentFilter.value).ToLower()) + "%'' ";
                            break;
                        case "employee_code":
                            if (currentFilter.mark == "like")
                                searchCriteria = searchCriteria + " and LOWER(employee_code) like ''%" + EscapeSqlValue((currentFilter.value).ToLower()) + "%'' ";
                            break;
                        case "name":
                            if (currentFilter.mark == "like")
                                searchCriteria = searchCriteria + " and LOWER(name) like ''%" + EscapeSqlValue((currentFilter.value).ToLower()) + "%'' ";
                            break;
                        case "surname":
                            if (currentFilter.mark == "like")
                                searchCriteria = searchCriteria + " and LOWER(surname) like ''%" + EscapeSqlValue((currentFilter.value).ToLower()) + "%'' ";
                            break;
                        case "username":
                            if (currentFilter.mark == "like")
                            {
                                // The backslash makes LIKE treat the underscore as a literal
                                // character instead of a single-character wildcard. For example,
                                // "a_b" matches only names containing "a_b" and not "axb".
                                if (currentFilter.value.Contains("_"))
                                {
                                    currentFilter.value = currentFilter.value.Replace("_", "\\_");
                                }
                                searchCriteria = searchCriteria + " and LOWER(prsn.username) like ''%" + EscapeSqlValue((currentFilter.value).ToLower()) + "%''";
                            }
                            break;
                        case "email":
                            if (currentFilter.mark == "like")
                                searchCriteria = searchCriteria + " and LOWER(prsn.email) like ''%" + EscapeSqlValue((currentFilter.value).ToLower()) + "%''";
                            break;
                        case "license_type":
                            // Convert.ToInt32 throws on non-numeric text, which sends control to
                            // the catch block and makes the whole search return null. Only text
                            // that converts is appended, and it is appended as the original
                            // string, not as the parsed number.
                            int license_type = Convert.ToInt32(currentFilter.value);
                            if (currentFilter.mark == "equals")
                                searchCriteria = searchCriteria + " and license_type = " + ((currentFilter.value).ToString()) + " ";
                            break;
                        case "user_type":
                            int user_type = Convert.ToInt32(currentFilter.value);
                            if (currentFilter.mark == "equals")
                                searchCriteria = searchCriteria + " and user_type = " + ((currentFilter.value).ToString()) + " ";
                            break;
                        case "active":
                            int active = Convert.ToInt32(currentFilter.value);
                            if (currentFilter.mark == "equals")
                                searchCriteria = searchCriteria + " and  prsn.active = " + ((active == 1) ? "true" : "false") + " ";
                            break;
                        case "locked":
                            int locked = Convert.ToInt32(currentFilter.value);
                            if (currentFilter.mark == "equals")
                                searchCriteria = searchCriteria + " and  am.islockedout = " + ((locked == 1) ? "1" : "0") + " ";
                            break;
                        case "role_id":
                            // One role value is compared with both role_id_store and role_id, so a
                            // user matches if either column holds it.
                            if (currentFilter.mark == "equals")
                                searchCriteria = searchCriteria + " and (prsn.role_id_store = ''" + EscapeSqlValue((currentFilter.value).ToLower()) + "'' or prsn.role_id = ''" + EscapeSqlValue((currentFilter.value).ToLower()) + "'') ";

                            break;
                        case "area_id":
                            if (currentFilter.mark == "equals")
                                searchCriteria = searchCriteria + " and prsn.area_id = ''" + EscapeSqlValue((currentFilter.value).ToLower()) + "'' ";
                            break;
                    }

                }

                //Adding Sorting Criteria -- Start ---
                string sortingCriteria = " ORDER BY username ";
                // The caller's sort field is used only when IsSafeSortField accepts the trimmed
                // name. Otherwise the default username order stays. person_id is added after a
                // custom field so rows with equal sort values still come back in a fixed order
                // from page to page.
                if (IsSafeSortField(Paging.sortField.ToString().Trim()))
                {
                    sortingCriteria = "ORDER BY " + Paging.sortField.ToString().Trim() + " " + SafeSortOrder(Paging.sortOrder) + ", person_id  ";
                }
                //Adding Sorting Criteria -- End ---

                // Get Search Criteria String -- End ----

                // Get Query String for ITEMS (PAGING) -- Start ---
                string qryStr1 = "";
                // The four arguments are positional: company id, condition plus sort text, paging
                // text, and language. The count query below keeps the same order.
                qryStr1 += LoginUser.company.ToString(); // 1: Add Company Id
                qryStr1 += ",'" + searchCriteria + sortingCriteria + "'"; // 2: Add Search and Sorting Criteria
                // pageIndex counts from 1. For example, pageSize 20 and pageIndex 3 give " LIMIT
                // 20 OFFSET 40".
                qryStr1 += ",' LIMIT " + Convert.ToInt32(Paging.pageSize) + " OFFSET " + (Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1)) + "'"; // 3: Add Paging Limit/Offset
                qryStr1 += ",'" + EscapeSqlValue(LoginUser.language.ToUpper()) + "'"; // 4: Language Flag
                // Get Query String for ITEMS (PAGING) -- End ---

                // Get Query String for COUNT -----------------------------
                string qryStr2 = "";
                qryStr2 += LoginUser.company.ToString(); // 1: Add Company Id
                qryStr2 += ",'" + searchCriteria + sortingCriteria + "'"; // 2: Add Search and Sorting Criteria
                // The empty paging argument makes the count cover every matching row rather than
                // one page.
                qryStr2 += ", '' ";                          // 3: NA
                qryStr2 += ",'" + EscapeSqlValue(LoginUser.language.ToUpper()) + "'"; // 4: Language Flag


                // company_id is selected a second time under the name company so that CompanyUser
                // can receive it through that property name as well.
                List<CompanyUser> Items = db.Database.SqlQuery<CompanyUser>("select *,company_id company from search_company_users(" + qryStr1 + ")").ToList();

                // count(*) always returns exactly one row, so taking element 0 of the list is
                // enough to read the total.
                int Count = db.Database.SqlQuery<int>("select count(*) from search_company_users(" + qryStr2 + ")").ToList()[0];

                // Calculate PageCount
                int remainder = 0;
                // The result is the ceiling of Count / pageSize. For example, 45 rows with
                // pageSize 20 give 2 with remainder 5, so pageCount becomes 3. A pageSize of 0
                // throws DivideByZeroException, which the catch turns into a null result.
                int pageCount = Count / Convert.ToInt32(Paging.pageSize);
                Math.DivRem(Count, Convert.ToInt32(Paging.pageSize), out remainder);
                if (remainder > 0)
                    pageCount++;

                return new { pageCount = pageCount, count = Count, data = Items };

            }
            catch (Exception ex)
            {
                // The method does not rethrow, so callers must treat null as a failed search.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:Users", "Filters" + Paging.filter);
                return null;
            }
        }

        /// <summary>
        /// Returns an anonymous object with pageCount, count and data (a list of SearchRequest) for
        /// quote requests, or null on any exception. Filters go into two condition strings that are
        /// passed separately to open_requests, together with the paging, sort and language
        /// arguments. The rows returned are converted from server to user time and formatted for
        /// display.
        /// </summary>
        public object SearchRequests(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {

            try
            {
                CompanyManager cmanager = new CompanyManager(db);

                // Get The server's date format - Current user date format
                string serverDateFormat = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");
                // The same "." separator is used to parse monetary filter values and to render
                // total_request_cost in the results.
                string serverMonetaryFormat = ".";

                //Get Server's Timezone - Current User 
                string serverTimeZone = "1430";

                // Get Search Criteria String -- Start ----
                string searchCriteria1 = "";
                // searchCriteria1 holds conditions on quote_request columns, including item
                // subqueries. searchCriteria2 holds conditions on total_offers_count,
                // total_request_cost and person_id, and is sent to open_requests as a separate
                // argument.
                string searchCriteria2 = "";

                foreach (FilterNode currentFilter in Paging.filter)
                {
                    // A leading "*" becomes "%" and the rest is lowercased. For the prefix matches
                    // below this turns "*abc" into "%abc%", which is a contains match.
                    if (currentFilter.value.IndexOf("*") == 0)
                        currentFilter.value = "%" + currentFilter.value.Substring(1).ToLower();
                    switch (currentFilter.key)
                    {

                        // Convert.ToInt32 throws on non-numeric text, which ends the search with
                        // null. The parsed number, not the raw text, is what gets appended here
                        // and in the folder case.
                        case "status":
                            if (currentFilter.mark == "equals")
                                searchCriteria1 += " and quote_request.status = " + Convert.ToInt32(currentFilter.value).ToString();
                            break;

                        case "folder":
                            if (currentFilter.mark == "equals")
                                searchCriteria1 += " and folder = " + Convert.ToInt32(currentFilter.value).ToString() + " ";
                            break;

                        case "quote_descr":
                            // Unlike the Users filters, only a trailing "%" is added, so this is a
                            // case-insensitive prefix match unless the value began with "*".
                            if (currentFilter.mark == "like")
                                searchCriteria1 = searchCriteria1 + " and LOWER(quote_request.quote_descr) like ''" + EscapeSqlValue((currentFilter.value).ToLower()) + "%''";
                            break;

                        case "quote_id":


                            // The conversion only rejects non-numeric values. The comparisons
                            // below append the original text. A mark other than the three handled
                            // ones adds nothing.
                            int quote_id = Convert.ToInt32(currentFilter.value);


                            if (currentFilter.mark == "equals")
                                searchCriteria1 = searchCriteria1 + " and quote_request.quote_id = " + ((currentFilter.value).ToString()) + " ";
                            if (currentFilter.mark == "equal/greater")
                                searchCriteria1 = searchCriteria1 + " and quote_request.quote_id >= " + ((currentFilter.value).ToString()) + " ";
                            if (currentFilter.mark == "equal/smaller")
                                searchCriteria1 = searchCriteria1 + " and quote_request.quote_id <= " + ((currentFilter.value).ToString()) + " ";

                            break;

                        case "datefrom":


                            DateTime rawDateFrom = languagefunctions.parseDate((currentFilter.value).ToString(), serverDateFormat);
                            // The "from" date is taken at 00:00:00 in user time before conversion.
                            // Only the day, month and year of the converted value are kept, so the
                            // conversion can move the compared day.
                            DateTime userDateFrom = new DateTime(rawDateFrom.Year, rawDateFrom.Month, rawDateFrom.Day, 0, 0, 0);
                            DateTime serverDateFrom = WebFunctions.TimeConvert_UserToServer(serverTimeZone, userDateFrom, userDateFrom.TimeOfDay);
                            // Day and month are padded to two digits and the year to four,
                            // separated by spaces. This matches the 'DD MM YYYY' pattern passed to
                            // to_date.
                            string serverDateFrom_str = serverDateFrom.Day.ToString("D2") + " " + serverDateFrom.Month.ToString("D2") + " " + serverDateFrom.Year.ToString("D4");

                            if (currentFilter.mark == "equals")
                                searchCriteria1 = searchCriteria1 + " and quote_request.datefrom = to_date(''" + serverDateFrom_str + "'', ''DD MM YYYY'') ";
                            if (currentFilter.mark == "equal/greater")
                                searchCriteria1 = searchCriteria1 + " and quote_request.datefrom >= to_date(''" + serverDateFrom_str + "'', ''DD MM YYYY'') ";
                            if (currentFilter.mark == "equal/smaller")
                                searchCriteria1 = searchCriteria1 + " and quote_request.datefrom <= to_date(''" + serverDateFrom_str + "'', ''DD MM YYYY'') ";
                            break;

                        case "dateto":


                            DateTime rawDateTo = languagefunctions.parseDate((currentFilter.value).ToString(), serverDateFormat);
                            // The "to" date is taken at 23:59:59.999 in user time, the end of that
                            // day, before the same server conversion and reduction to a date.
                            DateTime userDateTo = new DateTime(rawDateTo.Year, rawDateTo.Month, rawDateTo.Day, 23, 59, 59, 999);
                            DateTime serverDateTo = WebFunctions.TimeConvert_UserToServer(serverTimeZone, userDateTo, userDateTo.TimeOfDay);
                            string serverDateTo_str = serverDateTo.Day.ToString("D2") + " " + serverDateTo.Month.ToString("D2") + " " + serverDateTo.Year.ToString("D4");

                            if (currentFilter.mark == "equals")
                                searchCriteria1 = searchCriteria1 + " and quote_request.dateto = to_date(''" + serverDateTo_str + "'', ''DD MM YYYY'') ";
                            if (currentFilter.mark == "equal/greater")
                                searchCriteria1 = searchCriteria1 + " and quote_request.dateto >= to_date(''" + serverDateTo_str + "'', ''DD MM YYYY'') ";
                            if (currentFilter.mark == "equal/smaller")
                                searchCriteria1 = searchCriteria1 + " and quote_request.dateto <= to_date(''" + serverDateTo_str + "'', ''DD MM YYYY'') ";
                            break;

                        case "delivery_date":

                            DateTime rawDeliveryDate = languagefunctions.parseDate((currentFilter.value).ToString(), serverDateFormat);
                            // Delivery date filters also use end-of-day time before conversion,
                            // the same way as dateto.
                            DateTime userDeliveryDate = new DateTime(rawDeliveryDate.Year, rawDeliveryDate.Month, rawDeliveryDate.Day, 23, 59, 59, 999);
                            DateTime serverDeliveryDate = WebFunctions.TimeConvert_UserToServer(serverTimeZone, userDeliveryDate, userDeliveryDate.TimeOfDay);
                            string serverDeliveryDate_str = serverDeliveryDate.Day.ToString("D2") + " " + serverDeliveryDate.Month.ToString("D2") + " " + serverDeliveryDate.Year.ToString("D4");

                            if (currentFilter.mark == "equals")
                                searchCriteria1 = searchCriteria1 + " and quote_request.delivery_date = to_date(''" + serverDeliveryDate_str + "'', ''DD MM YYYY'') ";
                            if (currentFilter.mark == "equal/greater")
                                searchCriteria1 = searchCriteria1 + " and quote_request.delivery_date >= to_date(''" + serverDeliveryDate_str + "'', ''DD MM YYYY'') ";
                            if (currentFilter.mark == "equal/smaller")
                                searchCriteria1 = searchCriteria1 + " and quote_request.delivery_date <= to_date(''" + serverDeliveryDate_str + "'', ''DD MM YYYY'') ";
                            break;

                        case "total_offers":
                            int total_offers = 0;
                            // TryParse makes a non-numeric value silently skip this filter, while
                            // most other numeric filters throw and end the search with null.
                            if (Int32.TryParse(currentFilter.value, out total_offers))
                            {
                                if (currentFilter.mark == "equals")
                                    searchCriteria2 = searchCriteria2 + " and  total_offers_count = " + total_offers + " ";
                                if (currentFilter.mark == "equal/greater")
                                    searchCriteria2 = searchCriteria2 + " and  total_offers_count >= " + total_offers + " ";
                                if (currentFilter.mark == "equal/smaller")
                                    searchCriteria2 = searchCriteria2 + " and  total_offers_count <= " + total_offers + " ";
                            }
                            break;
                        case "total_cost":
                            // The value is parsed with the "." separator, and the number is then
                            // written with the invariant culture. This keeps the SQL literal using
                            // a dot whatever the server culture is.
                            decimal total_cost = languagefunctions.parseDecimal(currentFilter.value, serverMonetaryFormat);
                            if (currentFilter.mark == "equals")
                                searchCriteria2 = searchCriteria2 + " and  total_request_cost = " + total_cost.ToString("0.#######", CultureInfo.InvariantCulture) + " ";
                            if (currentFilter.mark == "equal/greater")
                                searchCriteria2 = searchCriteria2 + " and  total_request_cost >= " + total_cost.ToString("0.#######", CultureInfo.InvariantCulture) + " ";
                            if (currentFilter.mark == "equal/smaller")
                                searchCriteria2 = searchCriteria2 + " and  total_request_cost <= " + total_cost.ToString("0.#######", CultureInfo.InvariantCulture) + " ";
                            break;
                        case "product":
                            // The count subquery is greater than 0 when at least one item of the
                            // request has a matching description. "equals" compares
                            // case-insensitively, and "like" adds a trailing "%" for a prefix
                            // match.
                            if (currentFilter.mark == "equals")
                                searchCriteria1 = searchCriteria1 + " and  (select  COUNT(quote_request_item.product_descr) from quote_request_item where quote_request_item.quote_id = quote_request.quote_id and LOWER(quote_request_item.product_descr) = LOWER(''" + EscapeSqlValue(currentFilter.value) + "'') ) > 0 ";
                            if (currentFilter.mark == "like")
                                searchCriteria1 = searchCriteria1 + " and  (select  COUNT(quote_request_item.product_descr) from quote_request_item where quote_request_item.quote_id = quote_request.quote_id and LOWER(quote_request_item.product_descr) LIKE LOWER(''" + EscapeSqlValue(currentFilter.value) + "%'') ) > 0 ";
                            break;
                        case "quantity":
                            // The quantity is parsed first, so a non-numeric value throws. The
                            // request matches when any one of its items has a qualifying qty.
                            int quantity = Convert.ToInt32(currentFilter.value);
                            if (currentFilter.mark == "equals")
                                searchCriteria1 = searchCriteria1 + " and  (select  COUNT(quote_request_item.product_descr) from quote_request_item where quote_request_item.quote_id = quote_request.quote_id and quote_request_item.qty = " + quantity + " ) > 0";
                            if (currentFilter.mark == "equal/greater")
                                searchCriteria1 = searchCriteria1 + " and  (select  COUNT(quote_request_item.product_descr) from quote_request_item where quote_request_item.quote_id = quote_request.quote_id and quote_request_item.qty >= " + quantity + " ) > 0";
                            if (currentFilter.mark == "equal/smaller")
                                searchCriteria1 = searchCriteria1 + " and  (select  COUNT(quote_request_item.product_descr) from quote_request_item where quote_request_item.quote_id = quote_request.quote_id and quote_request_item.qty <= " + quantity + "  ) > 0";
                            break;
                        case "target_cost":
                            // The target cost is parsed and written the same way as total_cost.
                            // The request matches when any of its items satisfies the comparison.
                            decimal targetCost = languagefunctions.parseDecimal(currentFilter.value, serverMonetaryFormat);
                            if (currentFilter.mark == "equals")
                                searchCriteria1 = searchCriteria1 + " and  (select  COUNT(quote_request_item.product_descr) from quote_request_item where quote_request_item.quote_id = quote_request.quote_id and quote_request_item.target_cost = " + targetCost.ToString("0.#######", CultureInfo.InvariantCulture) + " ) > 0 ";
                            if (currentFilter.mark == "equal/greater")
                                searchCriteria1 = searchCriteria1 + " and  (select  COUNT(quote_request_item.product_descr) from quote_request_item where quote_request_item.quote_id = quote_request.quote_id and quote_request_item.target_cost >= " + targetCost.ToString("0.#######", CultureInfo.InvariantCulture) + " ) > 0 ";
                            if (currentFilter.mark == "equal/smaller")
                                searchCriteria1 = searchCriteria1 + " and  (select  COUNT(quote_request_item.product_descr) from quote_request_item where quote_request_item.quote_id = quote_request.quote_id and quote_request_item.target_cost <= " + targetCost.ToString("0.#######", CultureInfo.InvariantCulture) + " ) > 0 ";
                            break;
                    }

                }

                // When the current profile's license is 2, results are limited to rows whose
                // person_id is that profile's person.
                if (CurrentProfile.LoginUser.license == 2)
                {
                    searchCriteria2 = searchCriteria2 + " and person_id = " + CurrentProfile.LoginUser.person_id.ToString() + " ";
                }

                // The company restriction is always added, so searchCriteria1 is never empty. It
                // uses CurrentProfile.LoginUser, not the LoginUser parameter.
                searchCriteria1 = searchCriteria1 + " and quote_request.company_id=" + CurrentProfile.LoginUser.company.ToString() + " ";

                // The " Where 1=1 " prefix lets every stored " and ..." fragment follow it
                // directly. An empty searchCriteria2 stays empty, so open_requests receives ''
                // when no aggregate filter was given.
                if (searchCriteria2.Length > 0)
                {
                    searchCriteria2 = " Where 1=1 " + searchCriteria2;
                }


                //Adding Sorting Criteria -- Start ---
                string sortingCriteria = "ORDER BY datefrom DESC, timefrom DESC ";
                // A custom field is used only if IsSafeSortField accepts it. Datefrom and timefrom
                // descending follow it as tie-breakers, and they are also the default order.
                if (IsSafeSortField(Paging.sortField.ToString().Trim()))
                {
                    sortingCriteria = "ORDER BY " + Paging.sortField.ToString().Trim() + " " + SafeSortOrder(Paging.sortOrder) + ", datefrom DESC, timefrom DESC  ";
                }

                //Adding Sorting Criteria -- End ---

                // Get Search Criteria String -- End ----

                // Get Query String for ITEMS (PAGING) -- Start ---
                string qryStr1 = "";
                // The seven arguments are positional and must match the parameter order of
                // open_requests. The count query below uses the same positions.
                qryStr1 += LoginUser.person_id.ToString();                                               // 1: Add Person Id
                qryStr1 += "," + LoginUser.company.ToString();                                           // 2: Add Company Id
                // pageIndex counts from 1. For example, pageSize 10 and pageIndex 2 give " LIMIT
                // 10 OFFSET 10".
                qryStr1 += ",' LIMIT " + Convert.ToInt32(Paging.pageSize) + " OFFSET " + (Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1)) + "'";      // 3: Add Paging Limit/Offset  
                qryStr1 += ",'" + searchCriteria1 + "'";                                                 // 4: Add Search Criteria Part 1
                qryStr1 += ",'" + searchCriteria2 + "'";                                                 // 5: Add Search Criteria Part 2
                qryStr1 += ",'" + sortingCriteria + "'";                                                 // 6: Add Sorting Criteria
                qryStr1 += ",'" + EscapeSqlValue(LoginUser.language.ToUpper()) + "'";                    // 7: Language Flag
                // Get Query String for ITEMS (PAGING) -- End ---

                // Get Query String for COUNT -----------------------------
                string qryStr2 = "";
                qryStr2 += LoginUser.person_id.ToString();              // 1: Add Person Id
                qryStr2 += "," + LoginUser.company.ToString();          // 2: Add Company Id
                // The empty paging argument makes open_requests return every match, so count(*)
                // gives the full total.
                qryStr2 += ", '' ";                                     // 3: NA
                qryStr2 += ",'" + searchCriteria1 + "'";                // 4: Add Search Criteria
                qryStr2 += ",'" + searchCriteria2 + "'";                // 5: Add Search Criteria
                qryStr2 += ",'" + sortingCriteria + "'";                // 6: Add Sorting Criteria
                qryStr2 += ",'" + EscapeSqlValue(language.ToUpper()) + "'";             // 7: Language Flag

                // Columns are mapped by name onto RunningReqDbProcMapClass.
                List<RunningReqDbProcMapClass> Items = db.Database.SqlQuery<RunningReqDbProcMapClass>("select * from open_requests(" + qryStr1 + ")").ToList();

                int Count = db.Database.SqlQuery<int>("select count(*) from open_requests(" + qryStr2 + ")").ToList()[0];

                // Calculate PageCount
                int remainder = 0;
                // The page count is rounded up the same way as in Users. For example, 21 rows with
                // pageSize 10 give 3 pages.
                int pageCount = Count / Convert.ToInt32(Paging.pageSize);
                Math.DivRem(Count, Convert.ToInt32(Paging.pageSize), out remainder);
                if (remainder > 0)
                    pageCount++;

                // Get the result SET
                List<SearchRequest> outData = new List<SearchRequest>();

                // Builds one SearchRequest per row, in query order, turning numbers and flags into
                // strings and dates and times into display text.
                foreach (RunningReqDbProcMapClass result in Items)
                {

                    SearchRequest dataItem = new SearchRequest();

                    dataItem.company_id = result.company_id.ToString();
                    dataItem.company_description = result.company_description;
                    dataItem.company_name = result.company_name;
                    dataItem.company_uid = result.uid;
                    dataItem.person_id = result.person_id.ToString();
                    dataItem.requestor = result.first_name + " " + result.last_name;
                    // The result has the form "[ description ]   address, postcode, city, state,
                    // country". Null parts become empty, so the commas remain.
                    dataItem.deliverydescr = "[ " + result.company_description + " ]   " + result.address + ", " + result.postcode + ", " + result.city_description + ", " + result.state_description + ", " + result.country_description; // .id 4. DeliveryDescr
                    //Store values before convert - to be used for subtraction to find timeLeftToEndDate
                    DateTime serverDateFrom = result.datefrom;
                    DateTime serverDateTo = result.dateto;
                    TimeSpan serverTimeFrom = result.timefrom;
                    TimeSpan serverTimeTo = result.timeto;

                    DateTime serverCreateDate = result.create_date;
                    TimeSpan serverCreateTime = result.create_time;

                    // The delivery date is formatted as stored, with no server-to-user time
                    // conversion.
                    DateTime serverDeliveryDate = result.delivery_date;


                    // These calls change the local copies through ref, so every later use of these
                    // variables sees user time. The result fields still hold the server values.
                    WebFunctions.TimeConvert_ServerToUser(serverTimeZone, ref serverDateFrom, ref serverTimeFrom);
                    WebFunctions.TimeConvert_ServerToUser(serverTimeZone, ref serverDateTo, ref serverTimeTo);
                    WebFunctions.TimeConvert_ServerToUser(serverTimeZone, ref serverCreateDate, ref serverCreateTime);

                    // Parsing of date filters and formatting of output dates both use
                    // serverDateFormat.
                    dataItem.dateto = languagefunctions.formatDate(serverDateTo, serverDateFormat); ; // .id 5. DateTo - Present (as format string) formated in server date format
                    dataItem.datefrom = languagefunctions.formatDate(serverDateFrom, serverDateFormat); ; // .id 6. DateFrom - Present (as format string) formated in server date format
                    dataItem.timefrom = languagefunctions.renderTime(serverTimeFrom); // .id 7. TimeFrom - Present (as format string) formated in server time format
                    dataItem.timeto = languagefunctions.renderTime(serverTimeTo); // .id 8. TimeTo - Present (as format string) formated in server time format

                    // 9. If datefrom is more than 1000 days ago, replace it with empty string.
                    if (result.datefrom < DateTime.Now.AddDays(-1000))
                    {
                        // The check uses the unconverted result.datefrom against the local clock,
                        // so a date older than 1000 days shows as blank.
                        dataItem.datefrom = "";
                    }

                    // 10. If dateto is more than 1000 days ago, replace it with empty string.
                    if (result.dateto < DateTime.Now.AddDays(-1000))
                    {
                        dataItem.dateto = "";
                    }

                    // 11 ADD create_date - Present (as format string) formated in server date format
                    dataItem.create_date = languagefunctions.formatDate(serverCreateDate, serverDateFormat);

                    // 12 ADD create_time - Present (as format string) formated in server time format
                    dataItem.create_time = languagefunctions.renderTime(serverCreateTime);


                    dataItem.deliverydate = languagefunctions.formatDate(serverDeliveryDate, serverDateFormat); // .id 16. Delivery Date (DeliveryDateTo Field Value)                    



                    DateTime fullDateTo = new DateTime(serverDateTo.Year, serverDateTo.Month, serverDateTo.Day, serverTimeTo.Hours, serverTimeTo.Minutes, serverDateTo.Second);

                    // Days keeps only whole days and drops hours. For example, 2 days 20 hours
                    // gives "2". Once the end has passed, the value is zero or negative.
                    TimeSpan timeLeftToEnd = fullDateTo.Subtract(DateTime.Now);

                    // Converted end date minus start date, in whole days.
                    TimeSpan totalStartEndDuration = serverDateTo.Subtract(serverDateFrom);

                    dataItem.timeLeftToEndDate = timeLeftToEnd.Days.ToString();  // .id 16. TimeLeft To End - timeLeftToEndDate
                    // Adding 1 counts both end days. Equal from and to dates give "1", and dates
                    // three days apart give "4".
                    dataItem.totalStartEndDuration = (totalStartEndDuration.Days + 1).ToString();  // .id 17. Total duration from start to end - totalStartEndDuration

                    dataItem.view_status = result.view_status; // .id 18. View Status
                    dataItem.has_unread_messages = result.unread_messages_flag; // .id 19. HasUnreadMessages flag                    
                    dataItem.unread_offers_count = result.unread_offers_count;

                    dataItem.allowmessaging = result.allowmessaging.ToString();
                    dataItem.allowovarqty = result.allowovarqty.ToString();
                    dataItem.onchangeoffer = result.onchangeoffer.ToString();
                    dataItem.onclose = result.onclose.ToString();
                    dataItem.onoffer = result.onoffer.ToString();
                    dataItem.onopen = result.onopen.ToString();
                    dataItem.visiblebestoffer = result.visiblebestoffer.ToString();
                    dataItem.visiblemaxcost = result.visiblemaxcost.ToString();
                    dataItem.deliverycostin = result.deliverycostin.ToString();
                    dataItem.comments = result.comments;
                    // The comma-separated extra_rules text is turned into a code list by the
                    // language helper.
                    dataItem.extrarules = languagefunctions.convertCommaSepStrToCodeList(result.extra_rules);
                    dataItem.delivery_id = result.delivery_id.ToString();
                    dataItem.quote_id = result.quote_id.ToString();
                    dataItem.totalRequestCost = languagefunctions.renderDecimal(result.total_request_cost, serverMonetaryFormat);
                    // The quote id is padded with zeros to ten characters. For example, 42 becomes
                    // "0000000042".
                    dataItem.quote_code = result.quote_id.ToString().PadLeft(10, '0');
                    dataItem.quote_description = result.quote_description;
                    dataItem.currency_id = result.currency_id;
                    dataItem.offers_count = result.offers_count;
                    dataItem.status_descr = result.status_descr;

                    outData.Add(dataItem);
                }
                // The page count and total come from the count query, while data holds only the
                // current page.
                return new { pageCount = pageCount, count = Count, data = outData };

            }
            catch (Exception ex)
            {
                // Logging passes no filter detail, and the null return signals failure to the
                // caller.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchRequests", "");
                return null;
            }

        }

    }

}

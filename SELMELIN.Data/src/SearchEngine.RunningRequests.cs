/*
 * Builds paged search results for quote requests and for two company lookup lists.
 * SearchRunningRequests turns each filter node into SQL text and passes that text as quoted
 * arguments to the database function running_requests. It calls that function twice, once for the
 * page and once for the total count. Each returned row is then mapped into a SearchRequest, with
 * dates shifted into user time and rendered as strings. CompanyTaxCategories and ExpenseItemTypes
 * add a company filter, narrow an Entity Framework query by the search term and hand off to the
 * shared Search method. All three public methods log any exception and return null.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Linq.Expressions;
using System.Data.Entity;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

using log4net;
using SELMELIN.Data.Entity;
using SELMELIN.Utilities;
using SELMELIN.POCOs;
using System.ComponentModel.DataAnnotations;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data
{
	public partial class SearchEngine
	{
		/// <summary>
		/// Returns an anonymous object with pages, totalRecords and content (a list of
		/// SearchRequest). Any exception, including a bad number or date in a filter value, makes
		/// it return null.
		/// </summary>
		public object SearchRunningRequests(LoginInfo LoginUser, PagingQuery Paging, string language = "en" )
		{
			try
			{
				CompanyManager cm = new CompanyManager(db);
				// These fixed settings are used both to parse filter values and to format the
				// output. They are the date format, the decimal separator and the time zone code
				// passed to the WebFunctions converters.
				string strFormat = languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");
				string strDecimal = ".";
				string strTimeZone = "1430";

				// strFilter holds conditions on quote_request and its items. strSQ holds
				// conditions on total_request_cost and is later sent with its own Where prefix, so
				// the two are passed to running_requests as separate arguments.
				string strFilter = "";
				string strSQ = "";

				foreach (FilterNode fn in Paging.filter)
				{
					// Only a leading star is rewritten. For example "*abc" becomes "%abc", so a
					// LIKE that later appends "%" matches "abc" anywhere rather than only as a
					// prefix.
					if (fn.value.IndexOf("*") == 0) { fn.value = "%" + fn.value.Substring(1).ToLower(); }

					switch (fn.key)
					{
						case "status":
							// Convert.ToInt32 throws on non-numeric text, which ends the whole
							// search in the catch block.
							if (fn.mark == "equals" ) { strFilter += " and quote_request.status = " + Convert.ToInt32(fn.value); }
							break;
						case "folder":
							// Folder 1 maps to status 10 and folder 2 to status 20. Any other
							// folder value adds no condition.
							if (fn.mark == "equals" && fn.value == "1") { strFilter += " and quote_request.status = 10 "; }
							if (fn.mark == "equals" && fn.value == "2") { strFilter += " and quote_request.status = 20 "; }
							break;
						case "quote_descr":
							// Quotes are doubled because the whole filter is later embedded inside
							// a single-quoted string argument of running_requests. When the outer
							// literal is unwrapped they become normal SQL quotes.
							if (fn.mark == "like") { strFilter += " and LOWER(quote_request.quote_descr) like ''" + EscapeSqlValue(fn.value.ToLower()) + "%''"; }
							break;
						case "quote_id":
							// Parsing here makes a non-numeric quote_id throw before the raw
							// fn.value is appended below.
							int tmpint = Convert.ToInt32(fn.value);
							if (fn.mark == "equals") { strFilter += " and quote_request.quote_id = " + fn.value + " "; }
							if (fn.mark == "equal/greater") { strFilter += " and quote_request.quote_id >= " + fn.value + " "; }
							if (fn.mark == "equal/smaller") { strFilter += " and quote_request.quote_id <= " + fn.value + " "; }
							break;
						case "datefrom":

							DateTime tmpDateFrom = languagefunctions.parseDate(fn.value, strFormat);
							// The parsed date is set to midnight and converted from user to server
							// time. Only its day, month and year are kept, formatted as "DD MM
							// YYYY" to match the to_date pattern. For example, day 5 of month 3
							// becomes "05 03 " followed by the four-digit year.
							DateTime tmpDateFromC = new DateTime(tmpDateFrom.Year, tmpDateFrom.Month, tmpDateFrom.Day, 0, 0, 0);
							DateTime tmpDateFromCC = WebFunctions.TimeConvert_UserToServer(strTimeZone, tmpDateFromC, tmpDateFromC.TimeOfDay);
							string tmpDateFromCCS = tmpDateFromCC.Day.ToString("D2") + " " + tmpDateFromCC.Month.ToString("D2") + " " + tmpDateFromCC.Year.ToString("D4");

							if (fn.mark == "equals") { strFilter += " and quote_request.datefrom = to_date(''" + tmpDateFromCCS + "'', ''DD MM YYYY'') "; }
							if (fn.mark == "equal/greater") { strFilter += " and quote_request.datefrom >= to_date(''" + tmpDateFromCCS + "'', ''DD MM YYYY'') "; }
							if (fn.mark == "equal/smaller") { strFilter += " and quote_request.datefrom <= to_date(''" + tmpDateFromCCS + "'', ''DD MM YYYY'') "; }
							break;
						case "dateto":

							DateTime tmpDateTo = languagefunctions.parseDate(fn.value, strFormat);
							// The end of day (23:59:59.999) is converted here rather than
							// midnight. Because only the date part survives, the time zone shift
							// can move the result to a different calendar day than the same input
							// gives for datefrom.
							DateTime tmpDateToC = new DateTime(tmpDateTo.Year, tmpDateTo.Month, tmpDateTo.Day, 23, 59, 59, 999);
							DateTime tmpDateToCC = WebFunctions.TimeConvert_UserToServer(strTimeZone, tmpDateToC, tmpDateToC.TimeOfDay);
							string tmpDateToCCS = tmpDateToCC.Day.ToString("D2") + " " + tmpDateToCC.Month.ToString("D2") + " " + tmpDateToCC.Year.ToString("D4");

							if (fn.mark == "equals") { strFilter += " and quote_request.dateto = to_date(''" + tmpDateToCCS + "'', ''DD MM YYYY'') "; }
							if (fn.mark == "equal/greater") { strFilter += " and quote_request.dateto >= to_date(''" + tmpDateToCCS + "'', ''DD MM YYYY'') "; }
							if (fn.mark == "equal/smaller") { strFilter += " and quote_request.dateto <= to_date(''" + tmpDateToCCS + "'', ''DD MM YYYY'') "; }
							break;
						case "delivery_date":

							DateTime tmpDt = languagefunctions.parseDate(fn.value, strFormat);
							// delivery_date uses the same end-of-day conversion as dateto.
							DateTime tmpDateC = new DateTime(tmpDt.Year, tmpDt.Month, tmpDt.Day, 23, 59, 59, 999);
							DateTime tmpDateCC = WebFunctions.TimeConvert_UserToServer(strTimeZone, tmpDateC, tmpDateC.TimeOfDay);
							string tmpDateCCS = tmpDateCC.Day.ToString("D2") + " " + tmpDateCC.Month.ToString("D2") + " " + tmpDateCC.Year.ToString("D4");

							if (fn.mark == "equals") { strFilter += " and quote_request.delivery_date = to_date(''" + tmpDateCCS + "'', ''DD MM YYYY'') "; }
							if (fn.mark == "equal/greater") { strFilter += " and quote_request.delivery_date >= to_date(''" + tmpDateCCS + "'', ''DD MM YYYY'') "; }
							if (fn.mark == "equal/smaller") { strFilter += " and quote_request.delivery_date <= to_date(''" + tmpDateCCS + "'', ''DD MM YYYY'') "; }
							break;
						case "total_cost":

							decimal tmpTotCost = languagefunctions.parseDecimal(fn.value, strDecimal);
							// Values use the invariant culture with up to seven decimals, so 12.50
							// is written as "12.5" whatever the server culture is.
							if (fn.mark == "equals") { strSQ += " and  total_request_cost = " + tmpTotCost.ToString("0.#######", System.Globalization.CultureInfo.InvariantCulture) + " "; }
							if (fn.mark == "equal/greater") { strSQ += " and  total_request_cost >= " + tmpTotCost.ToString("0.#######", System.Globalization.CultureInfo.InvariantCulture) + " "; }
							if (fn.mark == "equal/smaller") { strSQ += " and  total_request_cost <= " + tmpTotCost.ToString("0.#######", System.Globalization.CultureInfo.InvariantCulture) + " "; }
							break;
						case "product":

							// A request matches when at least one of its items has this product
							// description, compared case-insensitively. The like mark appends "%"
							// for a prefix match.
							if (fn.mark == "equals") { strFilter += " and " + @" (select  COUNT(quote_request_item.product_descr) from quote_request_item where quote_request_item.quote_id = quote_request.quote_id and LOWER(quote_request_item.product_descr) = LOWER(''" + EscapeSqlValue(fn.value) + @"'') ) > 0 "; }
							if (fn.mark == "like") { strFilter += " and " + @" (select  COUNT(quote_request_item.product_descr) from quote_request_item where quote_request_item.quote_id = quote_request.quote_id and LOWER(quote_request_item.product_descr) LIKE LOWER(''" + EscapeSqlValue(fn.value) + @"%'') ) > 0 "; }
							break;
						case "quantity":

							int tmpQty = Convert.ToInt32(fn.value);
							// tmpQty is an int, so only digits reach the SQL text. The condition
							// holds when any item of the request meets the quantity test.
							if (fn.mark == "equals") { strFilter += " and " + @" (select  COUNT(quote_request_item.product_descr) from quote_request_item where quote_request_item.quote_id = quote_request.quote_id and quote_request_item.qty = " + tmpQty + @" ) > 0"; }
							if (fn.mark == "equal/greater") { strFilter += " and " + @" (select  COUNT(quote_request_item.product_descr) from quote_request_item where quote_request_item.quote_id = quote_request.quote_id and quote_request_item.qty >= " + tmpQty + @" ) > 0"; }
							if (fn.mark == "equal/smaller") { strFilter += " and " + @" (select  COUNT(quote_request_item.product_descr) from quote_request_item where quote_request_item.quote_id = quote_request.quote_id and quote_request_item.qty <= " + tmpQty + @"  ) > 0"; }
							break;
						case "target_cost":

							decimal tmpTargetCost1 = languagefunctions.parseDecimal(fn.value, strDecimal);
							if (fn.mark == "equals") { strFilter += " and " + @" (select  COUNT(quote_request_item.product_descr) from quote_request_item where quote_request_item.quote_id = quote_request.quote_id and quote_request_item.target_cost = " + tmpTargetCost1.ToString("0.#######", System.Globalization.CultureInfo.InvariantCulture) + @" ) > 0 "; }
							if (fn.mark == "equal/greater") { strFilter += " and " + @" (select  COUNT(quote_request_item.product_descr) from quote_request_item where quote_request_item.quote_id = quote_request.quote_id and quote_request_item.target_cost >= " + tmpTargetCost1.ToString("0.#######", System.Globalization.CultureInfo.InvariantCulture) + @" ) > 0 "; }
							if (fn.mark == "equal/smaller") { strFilter += " and " + @" (select  COUNT(quote_request_item.product_descr) from quote_request_item where quote_request_item.quote_id = quote_request.quote_id and quote_request_item.target_cost <= " + tmpTargetCost1.ToString("0.#######", System.Globalization.CultureInfo.InvariantCulture) + @" ) > 0 "; }
							break;
					}
				}
				// Requests belonging to the caller's own company are always excluded.
				strFilter += " and quote_request.company_id <> " + LoginUser.company + " ";
				// "1=1" lets every collected " and ..." fragment attach without special handling
				// for the first one. An empty strSQ is passed as an empty string.
				if (strSQ.Length > 0) { strSQ = " Where 1=1 " + strSQ; }

				string strOrder = "ORDER BY datefrom DESC, timefrom DESC ";
				// A caller sort field is used only when IsSafeSortClause accepts it. The default
				// date and time ordering is still appended as a tie-breaker.
				if (Paging.sortField.ToString().Trim().Length > 0 && IsSafeSortClause(Paging.sortField.ToString().Trim(), Paging.sortOrder)) { strOrder = "ORDER BY " + Paging.sortField.ToString().Trim() + " " + Paging.sortOrder + ", datefrom DESC, timefrom DESC  "; }

				string strV = "";
				strV += LoginUser.person_id.ToString();
				strV += "," + LoginUser.company.ToString();
				// pageIndex is treated as 1-based. For example, pageSize 20 and pageIndex 3 give
				// "LIMIT 20 OFFSET 40", while pageIndex 0 would give a negative offset.
				strV += ",' LIMIT " + Convert.ToInt32(Paging.pageSize) + " OFFSET " + Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1) + "'";
				strV += ",'" + strFilter + "'";
				strV += ",'" + strSQ + "'";
				strV += ",'" + strOrder + "'";
				// The language code is uppercased and its quotes are doubled, because it is
				// embedded in a quoted argument like the others.
				strV += ",'" + language.ToUpper().Replace("'", "''") + "'";

				string strV0 = "";
				strV0 += LoginUser.person_id.ToString();
				strV0 += "," + LoginUser.company.ToString();
				// The count call passes an empty limit clause so the function returns every
				// matching row, and all of them are then counted.
				strV0 += ", '' ";
				strV0 += ",'" + strFilter + "'";
				strV0 += ",'" + strSQ + "'";
				strV0 += ",'" + strOrder + "'";
				strV0 += ",'" + language.ToUpper().Replace("'", "''") + "'";

				// Arguments follow the same positional order in both calls: person, company,
				// limit, filter, total-cost filter, order and language.
				List<RunningReqDbProcMapClass> requests = db.Database.SqlQuery<RunningReqDbProcMapClass>("select * from running_requests(" + strV + ")").ToList();

				List<int> counts = db.Database.SqlQuery<int>("select count(*) from running_requests(" + strV0 + ")").ToList();
				int tempCount = counts[0];
				int remainder = 0;
				// The page count is rounded up. For example, 45 records at pageSize 20 give 2 full
				// pages plus a remainder of 5, so 3 pages. A pageSize of 0 throws here and the
				// method returns null.
				int pageCount = tempCount / Convert.ToInt32(Paging.pageSize);
				int quotient = Math.DivRem(tempCount, Convert.ToInt32(Paging.pageSize), out remainder);
				if (remainder > 0) { pageCount += 1; }

				List<SearchRequest> objSelectedCompanies = new List<SearchRequest>();

				foreach (RunningReqDbProcMapClass item in requests)
				{
					SearchRequest OC = new SearchRequest();
					OC.company_id = item.company_id.ToString();
					OC.company_description = item.company_description;
					OC.company_name = item.company_name;
					OC.company_uid = item.uid;
					OC.person_id = item.person_id.ToString();
					OC.requestor = item.first_name + " " + item.last_name;
					OC.deliverydescr = "[ " + item.company_description + " ]   " + item.address + ", " + item.postcode + ", " + item.city_description + ", " + item.state_description + ", " + item.country_description;

					DateTime tmpDateFrom = item.datefrom;
					DateTime tmpDateTo = item.dateto;
					TimeSpan tmpTimeFrom = item.timefrom;
					TimeSpan tmpTimeTo = item.timeto;
					DateTime tmpCreateDate = item.create_date;
					TimeSpan tmpCreateTime = item.create_time;

					DateTime tmpDeliveryDate = item.delivery_date;
					// The delivery time comes from delivery_date itself. Unlike the dates below,
					// the delivery date is formatted without time zone conversion.
					TimeSpan tmpDeliveryTime = item.delivery_date.TimeOfDay;

					// Each conversion adjusts the date and the time together by ref, so a shift
					// across midnight changes the date as well.
					WebFunctions.TimeConvert_ServerToUser(strTimeZone, ref tmpDateFrom, ref tmpTimeFrom);
					WebFunctions.TimeConvert_ServerToUser(strTimeZone, ref tmpDateTo, ref tmpTimeTo);
					WebFunctions.TimeConvert_ServerToUser(strTimeZone, ref tmpCreateDate, ref tmpCreateTime);

					OC.dateto = languagefunctions.formatDate(tmpDateTo, strFormat);
					OC.datefrom = languagefunctions.formatDate(tmpDateFrom, strFormat);
					OC.timefrom = languagefunctions.renderTime(tmpTimeFrom);
					OC.timeto = languagefunctions.renderTime(tmpTimeTo);
					OC.create_date = languagefunctions.formatDate(tmpCreateDate, strFormat);
					OC.create_time = languagefunctions.renderTime(tmpCreateTime);
					OC.offer_last_update = languagefunctions.formatDate(item.last_update, strFormat);
					OC.allowmessaging = item.allowmessaging.ToString();
					OC.allowovarqty = item.allowovarqty.ToString();
					OC.onchangeoffer = item.onchangeoffer.ToString();
					OC.onclose = item.onclose.ToString();
					OC.onoffer = item.onoffer.ToString();
					OC.onopen = item.onopen.ToString();
					OC.visiblebestoffer = item.visiblebestoffer.ToString();
					OC.visiblemaxcost = item.visiblemaxcost.ToString();
					OC.deliverycostin = item.deliverycostin.ToString();
					OC.comments = item.comments;
					OC.extrarules = languagefunctions.convertCommaSepStrToCodeList(item.extra_rules);
					OC.delivery_id = item.delivery_id.ToString();
					OC.quote_id = item.quote_id.ToString();
					OC.totalRequestCost = languagefunctions.renderDecimal(item.total_request_cost, strDecimal);
					// The quote id is zero-padded to ten characters, so 42 becomes "0000000042".
					OC.quote_code = (item.quote_id.ToString()).PadLeft(10, '0');
					OC.quote_description = item.quote_description;
					OC.currency_id = item.currency_id;
					OC.offers_count = item.offers_count;
					OC.offer_status_descr = item.status_descr;
					OC.enable_upgrade_offer = item.enable_upgrade_offer;
					OC.deliverydate = languagefunctions.formatDate(tmpDeliveryDate, strFormat);

					DateTime tempLeft = new DateTime(tmpDateTo.Year, tmpDateTo.Month, tmpDateTo.Day, tmpTimeTo.Hours, tmpTimeTo.Minutes, tmpDateTo.Second);
					// The remaining time is measured against the server's local clock. Days
					// truncates toward zero, so less than a full day reports 0 and an end already
					// passed reports a negative number.
					TimeSpan leftTime = tempLeft.Subtract(DateTime.Now);
					TimeSpan totalTime = tmpDateTo.Subtract(tmpDateFrom);
					OC.timeLeftToEndDate = leftTime.Days.ToString();
					// The duration counts both end days. A request that starts and ends on the
					// same day reports 1.
					OC.totalStartEndDuration = (totalTime.Days + 1).ToString();
					OC.view_status = item.view_status;
					OC.has_unread_messages = item.unread_messages_flag;

					objSelectedCompanies.Add(OC);
				}
				return new { pages = pageCount, totalRecords = tempCount, content = objSelectedCompanies };
			}
			catch (Exception x)
			{
				ErrorHandler.ErrorLog(x.Message, "Data:SearchEngine:SearchRunningRequests", "");
				return null;
			}
		}

		/// <summary>
		/// Returns the company's tax categories through Search, sorted by code, or null on any
		/// exception. A term starting with a star matches code or description containing the rest;
		/// any other term matches as a prefix. Both matches are case-insensitive.
		/// </summary>
		public object CompanyTaxCategories(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
		{
			try
			{
				FilterNode fil = new FilterNode();
				fil.value = LoginUser.company.ToString();
				fil.mark = "equals";
				fil.key = "company_id";
				// The node is added to the caller's own PagingQuery. Reusing the same object for
				// several calls therefore accumulates duplicate company filters.
				Paging.filter.Add(fil);

				// With an empty or null term the query covers the whole table, and the added
				// filter node is what restricts it to the caller's company.
				var query = db.company_tax_category.AsQueryable();
				if (searchterm != null && searchterm != "")
				{
					if (searchterm[0] == '*')
					{
						// A lone "*" leaves an empty term. Contains with an empty string matches
						// every row of the company.
						searchterm = searchterm.Substring(1, searchterm.Length - 1);
						query = db.company_tax_category.Where(p => p.company_id == LoginUser.company & ((p.code.ToLower()).Contains(searchterm.ToLower()) | (p.description.ToLower()).Contains(searchterm.ToLower())));
					}
					else
					{
						query = db.company_tax_category.Where(p => p.company_id == LoginUser.company & ((p.code.ToLower()).StartsWith(searchterm.ToLower()) | (p.description.ToLower()).StartsWith(searchterm.ToLower())));
					}
				}

				return this.Search(Paging, query, "code");
			}
			catch (Exception z)
			{
				ErrorHandler.ErrorLog(z.Message, "Data:SearchEngine:CompanyTaxCategories", "Filters" + Paging.filter);
				return null;
			}
		}

		/// <summary>
		/// Same flow as CompanyTaxCategories, applied to expense item types: add the company filter
		/// node, narrow by star-or-prefix term on code or description, then page through Search by
		/// code.
		/// </summary>
		public object ExpenseItemTypes(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
		{
			try
			{
				FilterNode fil = new FilterNode();
				fil.value = LoginUser.company.ToString();
				fil.mark = "equals";
				fil.key = "company_id";
				Paging.filter.Add(fil);

				var query = db.expense_item_type.AsQueryable();
				if (searchterm != null && searchterm != "")
				{
					if (searchterm[0] == '*')
					{
						searchterm = searchterm.Substring(1, searchterm.Length - 1);
						query = db.expense_item_type.Where(p => p.company_id == LoginUser.company & ((p.code.ToLower()).Contains(searchterm.ToLower()) | (p.description.ToLower()).Contains(searchterm.ToLower())));
					}
					else
					{
						query = db.expense_item_type.Where(p => p.company_id == LoginUser.company & ((p.code.ToLower()).StartsWith(searchterm.ToLower()) | (p.description.ToLower()).StartsWith(searchterm.ToLower())));
					}
				}
				return this.Search(Paging, query, "code");
			}
			catch (Exception x)
			{
				ErrorHandler.ErrorLog(x.Message, "Data:SearchEngine:ExpenseItemTypes", "Filters" + Paging.filter);
				return null;
			}
		}

		/// <summary>
		/// Allows a field that starts with a letter or underscore and continues with letters,
		/// digits, underscores or dots, so "quote_request.status" passes but "status desc" fails on
		/// the space. The order must be blank, asc or desc in any case.
		/// </summary>
		private static bool IsSafeSortClause(string sortField, string sortOrder)
		{
			if (!Regex.IsMatch(sortField, @"^[A-Za-z_][A-Za-z0-9_.]*$")) { return false; }
			return string.IsNullOrWhiteSpace(sortOrder) || Regex.IsMatch(sortOrder.Trim(), "^(asc|desc)$", RegexOptions.IgnoreCase);
		}
	}
}

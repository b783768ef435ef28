/*
 * Builds filtered, sorted and paged searches over application data in three ways. FiltersAndWhere
 * turns client filter nodes into named parameters and a PostgreSQL where fragment. WhereBuilder
 * turns the same kind of nodes into a Dynamic LINQ predicate with positional parameters, and
 * Search<T> applies that predicate to an IQueryable, sorts it, then pages it in memory. The
 * company and title methods build Entity Framework queries from db and pass them to Search, while
 * the paged product catalogue methods copy the request into a PagingExtender and run it through
 * SQLExecute. Most entry points log exceptions through ErrorHandler and return null instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic;
using System.Text;
using SELMELIN.Data.Entity;
using System.Reflection;
using System.Data;
using System.DirectoryServices.AccountManagement;
using System.Web;
using System.Security.Principal;
using System.Web.Security;
using Microsoft.AspNet.Identity.Owin;
using SELMELIN.Data.EntityModels;
using System.Xml.Linq;
using Npgsql;
using Binarytree.Data;
using Binarytree.Data.Enums;
using C1.C1Excel;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using SELMELIN.Data.Data_Helpers;
using Binarytree.Data.Extenders;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Warehouse;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        /// <summary>
        /// Entity Framework context that the LINQ-based search methods (Companies, CompanyTitles,
        /// CompanyTitlesPeople, GlobalProducts) query.
        /// </summary>
        private ApplicationDbContext db { get; set; }
        /// <summary>
        /// Built from the same context as db, but only by the context-based constructor.
        /// </summary>
        private AuthorizationManager authManager { get; set; }
        #region Constructors
        /// <summary>
        /// Context-based constructor: the connection string and provider are set to empty strings,
        /// and the given context is shared with a new AuthorizationManager.
        /// </summary>
        public SearchEngine(ApplicationDbContext dbCtx)
        {
            ConnStr = "";
            AdoProv = "";
            db = dbCtx;
            authManager = new AuthorizationManager(dbCtx);
        }
        /// <summary>
        /// Takes the context from the OWIN environment of the current request, so it needs a live
        /// HttpContext; HttpContext.Current is null outside a request.
        /// </summary>
        public SearchEngine(string connStr, string adoProv)
        {
            ConnStr = connStr;
            AdoProv = adoProv;
            db = System.Web.HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
        }
        #endregion
        /// <summary>
        /// Connection string and provider name kept from the second constructor; empty when the
        /// context-based constructor was used.
        /// </summary>
        private string ConnStr { get; set; }
        private string AdoProv { get; set; }

        //Function to recreate the action and where portions of PostgreSQL queries
        public void FiltersAndWhere(ref dynamic filtersObject, ref string whereClauseString, PagingQuery Paging)
        {
            // The dynamic argument must really implement IDictionary<string, object> (an
            // ExpandoObject does), or this cast throws; new parameters are added to the caller's
            // object in place.
            IDictionary<string, object> filters = (IDictionary<string, object>)filtersObject;
            // New clauses are appended to whatever where text the caller passed in; null is
            // treated as empty.
            StringBuilder whereClause = new StringBuilder((whereClauseString ?? ""));

            string filterName;
            string[] commaValues;
            DateTime dateCheck;
            bool boolCheck;
            int intCheck;
            decimal decimalCheck;

            // Each accepted filter adds one entry to filters and one clause to whereClause, so
            // every @name in the SQL has a matching dictionary key.
            foreach (FilterNode filter in Paging.filter)
            {
                // The key is placed in the SQL text as a quoted column name, so only keys made of
                // letters, digits and underscores are kept; anything else is skipped without
                // error.
                if (!Regex.IsMatch(filter.key ?? "", @"^\w+$"))
                    continue;
                string mark = filter.mark;
                // Accepted marks are like, equals, in, valInArray, or one or two of the characters
                // < > = !, optionally padded with spaces, such as ">=" or "!=". Any other mark
                // drops the filter.
                if (mark != "like" && mark != "equals" && mark != "in" && mark != "valInArray" && !Regex.IsMatch(mark ?? "", @"^\s*[<>=!]{1,2}\s*$"))
                    continue;
                // Parameter names are the key plus a counter, so two filters on key price become
                // price0 and price1 instead of colliding in the dictionary.
                int filterNameCounter = 0;
                filterName = filter.key + filterNameCounter;
                while (filters.ContainsKey(filterName))
                {
                    filterName = filter.key + (++filterNameCounter);
                }
                if (mark == "like")
                {
                    // The pattern is lowercased and wrapped in % so it matches anywhere in the
                    // column, and it pairs with the lower() call added to the clause below.
                    filters.Add(filterName, "%" + filter.value.ToLower() + "%");
                }
                else if (mark == "in" || mark == "valInArray")
                {
                    // Comma lists are trimmed item by item; "1, 2,3" becomes a List<int> {1,2,3},
                    // but a single non-integer item such as "1,a" turns the whole list into
                    // strings.
                    commaValues = filter.value.Split(',').Select(v => v.Trim()).ToArray();
                    if (commaValues.All(v => int.TryParse(v, out intCheck)))
                    {
                        filters.Add(filterName, new List<int>(commaValues.Select(int.Parse)));
                    }
                    else
                    {
                        filters.Add(filterName, new List<string>(commaValues));
                    }
                }
                else if (!decimal.TryParse(filter.value, out decimalCheck) && DateTime.TryParse(filter.value, out dateCheck))
                {
                    filters.Add(filterName, dateCheck);
                }
                else if (bool.TryParse(filter.value, out boolCheck))
                {
                    filters.Add(filterName, boolCheck);
                }
                else if (int.TryParse(filter.value, out intCheck))
                {
                    filters.Add(filterName, intCheck);
                }
                else
                {
                    filters.Add(filterName, filter.value);
                }

                // Drops the last character of the parameter name to get the column, so price0
                // gives the quoted identifier "price"; the quotes keep PostgreSQL from folding its
                // case.
                string CamelKey = @"""" + filterName.Remove(filterName.Length - 1) + @"""";
                string AtFilterName = @"@" + filterName;
                if (mark == "like")
                {
                    // Produces lower("name") like @name0, a case-insensitive match because the
                    // bound pattern was lowercased too.
                    whereClause.Append("lower(" + CamelKey + ") " + mark + " " + AtFilterName);
                }
                else
                {
                    whereClause.Append(CamelKey);
                    if (mark == "equals")
                    {
                        whereClause.Append("=" + AtFilterName);
                    }
                    else if (mark == "in")
                    {
                        // For in, the column is compared with = ANY(@key0), which matches when it
                        // equals any element of the bound list.
                        whereClause.Append("= ANY(" + AtFilterName + ")");
                    }
                    else if (mark == "valInArray")
                    {
                        // For valInArray, the column is treated as an array and @> tests whether
                        // it contains every element of the bound list.
                        whereClause.Append(" @> (ARRAY[" + AtFilterName + "]) ");
                    }
                    else
                    {
                        // Comparison marks are written as they are, such as "price" >= @price0, so
                        // their spacing comes from the client.
                        whereClause.Append(mark + " " + AtFilterName);
                    }
                }
                // Every clause ends with " AND " so the next one can follow directly; the last one
                // is trimmed after the loop.
                whereClause.Append(" AND ");

            }
            whereClauseString = whereClause.ToString();
            if (!string.IsNullOrEmpty(whereClauseString))
            {
                // Removes the five characters of the final " AND "; when nothing was built the
                // string stays empty.
                whereClauseString = whereClauseString.Remove(whereClauseString.Length - 5);
            }
        }

        //adds where clause to linq queries where each clause is a filter
        private string WhereBuilder(List<FilterNode> filters, FieldInfo[] fields)
        {
            // Convenience overload that gives WhereBuilder a throwaway list, so the caller gets
            // only the predicate text and not the values its placeholders refer to.
            return WhereBuilder(filters, fields, new List<object>());
        }

        //adds where clause to linq queries where each clause is a filter; filter values are collected as query parameters
        private string WhereBuilder(List<FilterNode> filters, FieldInfo[] fields, List<object> values)
        {
            try
            {
                int intValue;
                DateTime dateValue;
                string CustWhere = "";
                foreach (FilterNode filter in filters)
                {
                    // Matches filter keys to the compiler-generated backing field of an
                    // auto-property, so key code matches only "<code>k__BackingField"; keys with
                    // no such field on the type are skipped.
                    FieldInfo CurField = fields.Where(x => x.Name == "<" + filter.key + ">k__BackingField").FirstOrDefault();
                    if (CurField != null)
                    {
                        // Clauses are joined with " and " in Dynamic LINQ syntax, and the joiner
                        // is added before the mark is checked.
                        if (CustWhere.Length > 0)
                            CustWhere += " and ";
                        // Single quotes and backslashes are removed from the value before it is
                        // used, and the cleaned value is also written back onto the filter node.
                        filter.value = filter.value.Replace("'", "").Replace("\\", "");

                        switch (filter.mark)
                        {
                            // Placeholders are numbered from values.Count, so each @n points at
                            // the value added right after it; with two earlier values the next
                            // clause uses @2.
                            case "like": //like
                                if (CurField.FieldType.Name == "String")
                                {
                                    // String like becomes key.ToLower().Contains(@n) with a
                                    // lowercased value, a case-insensitive substring test.
                                    CustWhere += filter.key + ".ToLower().Contains(@" + values.Count + ")";
                                    values.Add(filter.value.ToLower());
                                }
                                if (CurField.FieldType.Name == "DateTime")
                                {
                                    // A like on a DateTime matches the whole calendar day: @n is
                                    // midnight of the parsed date and @n+1 the next midnight, an
                                    // upper bound that is excluded. An unparsable value leaves
                                    // dateValue as DateTime.MinValue.
                                    CustWhere += "(" + filter.key + " >= @" + values.Count + " and " + filter.key + " < @" + (values.Count + 1) + ")";
                                    DateTime.TryParse(filter.value, out dateValue);
                                    values.Add(dateValue.Date);
                                    values.Add(dateValue.Date.AddDays(1));
                                }
                                if (CurField.FieldType.Name == "Boolean")
                                {
                                    // On Boolean fields only "1" means true; any other value,
                                    // including "true", becomes false.
                                    if (filter.value == "1")
                                        filter.value = "true";
                                    else
                                        filter.value = "false";
                                    CustWhere += filter.key + " = @" + values.Count + " ";
                                    values.Add(filter.value == "true");
                                }
                                break;
                            case "equals":
                                if (CurField.FieldType.Name == "String")
                                {
                                    // String equality is case-insensitive because both the column
                                    // and the value are lowercased.
                                    CustWhere += filter.key + ".ToLower() = @" + values.Count + " ";
                                    values.Add(filter.value.ToLower());
                                }
                                if (CurField.FieldType.Name == "Int32")
                                {
                                    CustWhere += filter.key + " = @" + values.Count + " ";
                                    // If the value is not an integer, the raw string is bound
                                    // instead and the Int32 comparison is left to Dynamic LINQ
                                    // when the predicate is applied.
                                    values.Add(int.TryParse(filter.value, out intValue) ? intValue : filter.value);
                                }
                                break;
                            // The "equal/greater" and "equal/smaller" marks apply to DateTime and
                            // Int32 fields only; for other field types nothing is added to the
                            // predicate.
                            case "equal/greater":
                                if (CurField.FieldType.Name == "DateTime")
                                {
                                    CustWhere += filter.key + " >= @" + values.Count;
                                    values.Add(DateTime.TryParse(filter.value, out dateValue) ? dateValue : filter.value);
                                }
                                if (CurField.FieldType.Name == "Int32")
                                {
                                    CustWhere += filter.key + " >= @" + values.Count + " ";
                                    values.Add(int.TryParse(filter.value, out intValue) ? intValue : filter.value);
                                }
                                break;
                            case "equal/smaller":
                                if (CurField.FieldType.Name == "DateTime")
                                {
                                    CustWhere += filter.key + " <= @" + values.Count;
                                    values.Add(DateTime.TryParse(filter.value, out dateValue) ? dateValue : filter.value);
                                }
                                if (CurField.FieldType.Name == "Int32")
                                {
                                    CustWhere += filter.key + " <= @" + values.Count + " ";
                                    values.Add(int.TryParse(filter.value, out intValue) ? intValue : filter.value);
                                }
                                break;
                            default:
                                // Marks with no case add nothing to the predicate.
                                CustWhere = CustWhere != null ? CustWhere + "" : "";
                                break;
                        }
                    }
                }
                return CustWhere;
            }
            catch (Exception e)
            {
                // Any failure is logged and null is returned instead of a partial predicate.
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:WhereBuilder", "");
                return null;
            }
        }

        public object Search<T>(PagingQuery Paging, IQueryable<T> DataQuery, string OrderBy)
        {
            // Reads private instance fields as well, because WhereBuilder needs the
            // compiler-generated backing fields of T's auto-properties.
            FieldInfo[] fields = typeof(T).GetFields(System.Reflection.BindingFlags.FlattenHierarchy | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            var CurCo = CurrentProfile.LoginUser.company;
            //Where Clause
            List<object> whereValues = new List<object>();
            // whereValues is filled in step with the @0, @1… placeholders in MyWhere and passed
            // with it to Dynamic LINQ.
            string MyWhere = WhereBuilder(Paging.filter, fields, whereValues);
            string QuickFilterWhere = "";

            //sorting
            if (Paging.sortField.Trim().Length > 0)
            {
                OrderBy = Paging.sortField.Trim() + " " + Paging.sortOrder.Trim();
            }

            if (MyWhere.Trim().Length > 0)
            {
                QuickFilterWhere = MyWhere;
            }

            try
            {
                List<T> ResultList = null;
                if (QuickFilterWhere.Length > 0)
                {
                    // Filtering and sorting are done by the query provider, and ToList then loads
                    // every matching row, since paging is done in memory below.
                    ResultList = DataQuery.Where(QuickFilterWhere, whereValues.ToArray()).OrderBy(OrderBy).ToList();
                }
                else
                {
                    ResultList = DataQuery.OrderBy(OrderBy).ToList();
                }
                int totalPages = 0;
                int totalRows = 0;
                List<T> pagedData = null;
                if (ResultList != null)
                {
                    // Page count is rounded up: 45 rows with a page size of 20 gives 45 / 20 = 2,
                    // remainder 5, so 3 pages. A page size of zero throws DivideByZeroException,
                    // which is caught below.
                    totalPages = ResultList.Count() / System.Convert.ToInt32(Paging.pageSize);
                    totalRows = ResultList.Count();
                    int remainder = 0;
                    Math.DivRem(ResultList.Count(), System.Convert.ToInt32(Paging.pageSize), out remainder);
                    if (remainder > 0)
                    {
                        totalPages = totalPages + 1;
                    }

                    // pageIndex is 1-based: page 2 with size 20 skips 20 rows and takes rows 21 to
                    // 40, and a page past the end gives an empty list.
                    pagedData = ResultList.Skip(System.Convert.ToInt32(Paging.pageSize) * ((System.Convert.ToInt32(Paging.pageIndex) - 1))).Take(System.Convert.ToInt32(Paging.pageSize)).ToList();
                }
                // Returns an anonymous object, so callers read totalPages, totalRows and data by
                // name, for example after serialization.
                return new
                {
                    totalPages = totalPages,
                    totalRows = totalRows,
                    data = pagedData
                };
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:Search", "Filters" + Paging.filter);
                return null;
            }
        }

        public dynamic Products(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                // The company filter uses CurrentProfile.LoginUser, not the LoginUser argument,
                // and it is added to the caller's own Paging.filter list, so calling twice with
                // the same object adds it twice.
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                // Default sort is code ascending; a client sort field replaces it, and any
                // sortOrder other than "asc" (any casing) sorts descending.
                List<SortNode> Sorting = new List<SortNode>() { new SortNode("", dbSortDirection.ASC) { key = "code", order = dbSortDirection.ASC } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                    Sorting = new List<SortNode>() { new SortNode("", dbSortDirection.ASC) { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASC : dbSortDirection.DESC } };
                // The string paging fields are parsed with int.Parse, so a missing or non-numeric
                // value throws and the catch below returns null; totalPages is raised to at least
                // 1.
                var filterExtender = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = Sorting,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                dynamic MyPreCleandObject = new System.Dynamic.ExpandoObject();
                using(var sql = new Binarytree.Data.SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The extender is turned into a PostgreSQL query for CompanyProduct and run
                    // through SQLExecute; the connection is disposed when the using block ends,
                    // after Select has returned.
                    MyPreCleandObject = sql.Select<CompanyProduct>(filterExtender.GetExtender<CompanyProduct>(dbType.PostgreSQL), false);
                }
                return MyPreCleandObject;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:AllProducts", "");
                return null;
            }
        }

        /// <summary>
        /// Lookup for a product picker: returns id, code and description of one company's products
        /// whose code or description contains param.
        /// </summary>
        public dynamic Products(string param, int companyID)
        {
            try
            {
                if (String.IsNullOrEmpty(param))
                    param = string.Empty;
                // The SQL is built with string.Format: param is placed in both like patterns with
                // each single quote doubled, and companyID is inserted as a number.
                string sql = string.Format(@"SELECT product_id,code,description
											FROM company_product
											WHERE company_id={1} AND (code like '%{0}%' OR description like '%{0}%')", param.Replace("'", "''"), companyID);
                // With no search text every row matches, so the result is wrapped in a subquery
                // and cut to 25 rows; a non-empty search has no row limit.
                if (String.IsNullOrEmpty(param))
                    sql = string.Format("SELECT * FROM ({0}) X LIMIT 25;", sql);
                using (var sqlcon = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlcon.Query<CompanyProduct>(sql);
                }
            }
            catch (Exception e)
            {
                // The log entry carries the search text and company id.
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:Products", "Param: " + param + ", CompanyID:" + companyID);
                return null;
            }
        }

        public dynamic ProductGroups(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                // Same pattern as Products, for CompanyProductGroup rows: a company filter is
                // added to the caller's list, and the default sort is code.
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                List<SortNode> Sorting = new List<SortNode>() { new SortNode("", dbSortDirection.ASC) { key = "code", order = dbSortDirection.ASC } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                    Sorting = new List<SortNode>() { new SortNode("", dbSortDirection.ASC) { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASC : dbSortDirection.DESC } };
                // Paging strings are parsed as in Products, so bad numbers lead to the logged
                // error and a null result.
                var filterExtender = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = Sorting,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                dynamic MyPreCleandObject = new System.Dynamic.ExpandoObject();
                using (var sql = new Binarytree.Data.SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Runs the extender as a PostgreSQL select against the CompanyProductGroup
                    // mapping.
                    MyPreCleandObject = sql.Select<CompanyProductGroup>(filterExtender.GetExtender<CompanyProductGroup>(dbType.PostgreSQL), false);
                }
                return MyPreCleandObject;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:AllProducts", "");
                return null;
            }
        }

        public dynamic ProductCategories(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                // Same company restriction as the other catalogue methods, but the default sort
                // here is category_id rather than code.
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                List<SortNode> Sorting = new List<SortNode>() { new SortNode("", dbSortDirection.ASC) { key = "category_id", order = dbSortDirection.ASC } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                    Sorting = new List<SortNode>() { new SortNode("", dbSortDirection.ASC) { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASC : dbSortDirection.DESC } };
                // Built the same way as in Products; only the target entity type and the default
                // sort key differ.
                var filterExtender = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = Sorting,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                dynamic MyPreCleandObject = new System.Dynamic.ExpandoObject();
                using (var sql = new Binarytree.Data.SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Runs the extender as a PostgreSQL select against the CompanyProductCategory
                    // mapping.
                    MyPreCleandObject = sql.Select<CompanyProductCategory>(filterExtender.GetExtender<CompanyProductCategory>(dbType.PostgreSQL), false);
                }
                return MyPreCleandObject;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:AllProducts", "");
                return null;
            }
        }

        public dynamic ProductSubcategories(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                // Same pattern for CompanyProductSubcategory, with the company filter and a
                // default sort on code.
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                List<SortNode> Sorting = new List<SortNode>() { new SortNode("", dbSortDirection.ASC) { key = "code", order = dbSortDirection.ASC } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                    Sorting = new List<SortNode>() { new SortNode("", dbSortDirection.ASC) { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASC : dbSortDirection.DESC } };
                var filterExtender = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = Sorting,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                dynamic MyPreCleandObject = new System.Dynamic.ExpandoObject();
                using (var sql = new Binarytree.Data.SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Runs the extender as a PostgreSQL select against the
                    // CompanyProductSubcategory mapping.
                    MyPreCleandObject = sql.Select<CompanyProductSubcategory>(filterExtender.GetExtender<CompanyProductSubcategory>(dbType.PostgreSQL), false);
                }
                return MyPreCleandObject;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:AllProducts", "");
                return null;
            }
        }

        public dynamic ProductBrands(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                // Same pattern for CompanyProductBrand, again adding the company filter to the
                // caller's list.
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                List<SortNode> Sorting = new List<SortNode>() { new SortNode("", dbSortDirection.ASC) { key = "code", order = dbSortDirection.ASC } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                    Sorting = new List<SortNode>() { new SortNode("", dbSortDirection.ASC) { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASC : dbSortDirection.DESC } };
                var filterExtender = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = Sorting,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                dynamic MyPreCleandObject = new System.Dynamic.ExpandoObject();
                using (var sql = new Binarytree.Data.SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Runs the extender as a PostgreSQL select against the CompanyProductBrand
                    // mapping.
                    MyPreCleandObject = sql.Select<CompanyProductBrand>(filterExtender.GetExtender<CompanyProductBrand>(dbType.PostgreSQL), false);
                }
                return MyPreCleandObject;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:AllBrands", "");
                return null;
            }
        }

        /// <summary>
        /// Lists companies other than the caller's own, with an optional free-text search and an
        /// optional comma-separated list of industry ids, then pages them through Search.
        /// </summary>
        public object Companies(LoginInfo LoginUser, PagingQuery Paging, string codeDescriptionSearch = "", string industryCommaSearch = "")
        {

            try
            {

                List<int> indusIds = new List<int>();
                if (industryCommaSearch != "")
                {
                    // Splits the industry list on commas and keeps only entries that parse as
                    // integers, so "3,x,7" gives {3, 7}; int.TryParse accepts surrounding spaces,
                    // so " 7" is kept as 7.
                    List<string> savingslist = industryCommaSearch.Split(",".ToCharArray()).ToList<string>();
                    int val = 0;
                    for (int i = 0; i < savingslist.Count(); i++)
                    {
                        if (int.TryParse(savingslist[i], out val))
                        {
                            indusIds.Add(val);
                        }
                    }
                }

                // The user's own company is always left out of the results.
                var DataQuery = db.company.Where(c => c.company_id != LoginUser.company);

                if (codeDescriptionSearch != "")
                {
                    // Case-insensitive substring match on description, code or name; inside this
                    // expression tree the | operator is translated as a SQL OR.
                    DataQuery = DataQuery.Where(c => c.description.ToLower().Contains(codeDescriptionSearch.ToLower()) | c.code.ToLower().Contains(codeDescriptionSearch.ToLower()) | c.name.ToLower().Contains(codeDescriptionSearch.ToLower()));
                }

                if (indusIds.Count() > 0)
                {
                    // Contains on a local list lets Entity Framework translate this into an IN
                    // list over the industry column.
                    DataQuery = DataQuery.Where(c => indusIds.Contains(c.industry));
                }

                // Client filters from Paging are applied on top of these conditions by Search,
                // with code as the default sort.
                return Search<SELMELIN.Data.EntityModels.company>(Paging, DataQuery, "code");
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:Companies", "Filters" + Paging.filter);
                return null;
            }
        }

        public object CompanyTitles(LoginInfo LoginUser, PagingQuery Paging)
        {
            try
            {
                // Limits titles to the caller's company by adding an equals filter; WhereBuilder
                // applies it only if company_titles has an auto-property named company_id of type
                // String or Int32.
                FilterNode fn = new FilterNode();
                fn.value = LoginUser.company.ToString();
                fn.mark = "equals";
                fn.key = "company_id";
                Paging.filter.Add(fn);

                var DataQuery = db.company_titles;

                return Search(Paging, DataQuery, "code");
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:company_titles", "Filters" + Paging.filter);
                return null;
            }
        }

        public object CompanyTitlesPeople(LoginInfo LoginUser, PagingQuery Paging, string query)
        {
            try
            {
                // The title id comes from the query string; Convert.ToInt32 gives 0 for null, and
                // non-numeric text throws, which the catch turns into a logged null result.
                int title_id = Convert.ToInt32(query);

                // Joins the title assignments to person and selects only the person side, so
                // client filters and sorting in Search refer to person properties.
                var DataQuery = (from o in db.company_titles_people
                                 .Where(o => o.title_id == title_id)
                                 join p in db.person on o.person_id equals p.person_id
                                 select p);

                // Default sort is first_name.
                return Search(Paging, DataQuery, "first_name");
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:TitlesPeople", "Filters" + Paging.filter);
                return null;
            }
        }

        public object GlobalProducts(LoginInfo LoginUser, PagingQuery Paging)
        {
            try
            {
                // Searches the whole global product table with no company restriction; only client
                // filters narrow it.
                var DataQuery = db.sys_global_products;

                return Search(Paging, DataQuery, "code");
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:GlobalProducts", "Filters" + Paging.filter);
                return null;
            }
        }
    }
}

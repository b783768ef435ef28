/*
 * Runs paged, company-scoped searches over supplier groups and their suppliers, user groups and
 * their members, quote request rules, internal supplier categories and suppliers, store groups,
 * store areas, period templates, and stores not yet linked to a group, area or user. Three query
 * shapes are used: an Entity Framework query passed to the shared generic Search<T> with a default
 * sort column; a PagingExtender run through SQLExecute.Select for PGSQL; or raw SQL run through
 * SQLExecute.Query and then paged in memory. Every method limits rows to one company, either by
 * adding a FilterNode to the caller's Paging.filter or by a Where clause or SQL condition. On any
 * exception each method logs through ErrorHandler and returns null, so callers must expect null.
 */
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using Microsoft.Owin.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Dynamic;
using System.Web;
using System.Web.SessionState;
using Binarytree.Data;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs.Company;
using System.Dynamic;
using SELMELIN.Data.Data_Helpers;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {

        #region "Supplier Group"
        /// <summary>
        /// Lists the login company's supplier groups by adding a company filter to the paging
        /// request and letting Search&lt;T&gt; apply it, with "code" as the default sort column.
        /// </summary>
        public object SupplierGroups(LoginInfo LoginUser, PagingQuery Paging)
        {
            try
            {


                // The filter is added to the caller's own Paging.filter collection, so the same
                // PagingQuery reused in a second call carries this company node twice.
                Binarytree.Data.Extenders.FilterNode filterNode1 = new Binarytree.Data.Extenders.FilterNode();
                filterNode1.value = LoginUser.company.ToString();
                filterNode1.mark = "equals";
                filterNode1.key = "company_id";
                Paging.filter.Add(filterNode1);
                var parentPredicate = db.company_supplier_group;
                // No Where clause is applied here; the company restriction reaches the query only
                // through the filter node above.
                return Search<company_supplier_group>(Paging, parentPredicate, "code");



            }
            catch(Exception ex)
            {
                // Any failure, including a missing filter list, is logged under this label and
                // turned into a null result rather than rethrown.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SupplierGroups", "Filters" + Paging.filter);
                return null;
            }
        }

        /// <summary>
        /// Returns the company records of the suppliers in one supplier group, where query carries
        /// the group id as text.
        /// </summary>
        public object GroupSuppliers(LoginInfo LoginUser, PagingQuery Paging, string query)
        {
            try
            {
                // Convert.ToInt32 turns a null query into 0 and throws on non-numeric text, which
                // the catch turns into a null result.
                int group_id = Convert.ToInt32(query);

                // Filters link rows by owning company and group, then joins supplier_id to
                // company.company_id and keeps only the company side. Example: a link row with
                // company 5, group 12 and supplier 40 yields the company row whose company_id is
                // 40.
                var parentPredicate = db.company_supplier.Where(o => o.company_id == LoginUser.company && o.group_id == group_id).Join(db.company,
                                           o => o.supplier_id,
                                           p => p.company_id,
                                            (o, p) => p); ;

                // The joined result is company rows, so Search runs over company with "code" as
                // the default sort.
                return Search<company>(Paging, parentPredicate, "code");
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SupplierGroups", "Filters" + Paging.filter);
                return null;
            }
        }
        #endregion

        #region "Users User Groups"
        /// <summary>
        /// Lists the login company's user groups, scoped the same way as SupplierGroups through an
        /// added company_id filter node.
        /// </summary>
        public object CompanyUserGroups(LoginInfo LoginUser, PagingQuery Paging)
        {
            try
            {


                // This node is appended to the caller's filter list, so reusing one PagingQuery
                // across calls accumulates duplicate nodes.
                Binarytree.Data.Extenders.FilterNode filterNode1 = new Binarytree.Data.Extenders.FilterNode();
                filterNode1.value = LoginUser.company.ToString();
                filterNode1.mark = "equals";
                filterNode1.key = "company_id";
                Paging.filter.Add(filterNode1);
                var parentPredicate = db.company_groups;
                return Search<company_groups>(Paging, parentPredicate, "code");



            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:UserGroups", "Filters" + Paging.filter);
                return null;
            }
        }

        /// <summary>
        /// Returns the person records belonging to one company user group, with the group id passed
        /// as text in query.
        /// </summary>
        public object CompanyGroupUsers(LoginInfo LoginUser, PagingQuery Paging, string query)
        {
            try
            {

                // A null query becomes group 0, and non-numeric text throws and ends in the logged
                // null result.
                int group_id = Convert.ToInt32(query);

                // Keeps link rows for the login company and group, joins person_id to
                // person.person_id and projects only the person, so Search sees person rows.
                var parentPredicate = db.company_groups_people.Where(o => o.company == LoginUser.company && o.group_id == group_id).Join(db.person,
                                           o => o.person_id,
                                           p => p.person_id,
                                            (o, p) => p); ;

                // People are sorted by first_name by default, unlike the "code" default used for
                // the other lists.
                return Search<person>(Paging, parentPredicate, "first_name");
                 

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:GroupUsers", "Filters" + Paging.filter);
                return null;
            }
        }
        #endregion

        #region "Quote Request Rules"

        /// <summary>
        /// Lists quote request rules; the company comes from CurrentProfile.LoginUser rather than a
        /// parameter, and query is not read.
        /// </summary>
        public object CompanyRules( PagingQuery Paging, string query)
        {
            try
            {

                
                // Scoping is applied directly as a Where clause here, so Paging.filter is left
                // unchanged.
                var parentPredicate = db.quote_request_rule.Where(o => o.company_id == CurrentProfile.LoginUser.company);
                
                return Search<quote_request_rule>(Paging, parentPredicate, "code");


            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:CompanyRules", "Filters" + Paging.filter);
                return null;
            }
        }
        #endregion

        #region "Inter Supplier Categories"
        /// <summary>
        /// Lists internal supplier categories for the login company, optionally narrowed by a
        /// free-text term matched against code and description.
        /// </summary>
        public object CompanyInternalSupplierCategories(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                // The company filter node is always added, even when the text branch below also
                // restricts by company in its own Where clause.
                Binarytree.Data.Extenders.FilterNode filterNode2 = new Binarytree.Data.Extenders.FilterNode();
                filterNode2.value = LoginUser.company.ToString();
                filterNode2.mark = "equals";
                filterNode2.key = "company_id";
                Paging.filter.Add(filterNode2);

                IQueryable<company_internal_supplier_category> parentPredicate = db.company_internal_supplier_category;

                // A null or empty term leaves the whole table as the base query, so only the
                // filter nodes apply.
                if (searchterm != null && searchterm != "")
                {
                    // A leading asterisk switches from prefix matching to substring matching.
                    // Example: "*steel" finds "Stainless Steel", while "ste" finds only codes or
                    // descriptions beginning with "ste".
                    if (searchterm[0] == '*')
                    {
                        // The asterisk is removed before matching; a term that is only "*" becomes
                        // empty, and Contains("") matches every row of the company.
                        searchterm = searchterm.Substring(1, searchterm.Length - 1);
                        parentPredicate = db.company_internal_supplier_category.Where(p => p.company_id == LoginUser.company & (p.code.ToLower().Contains(searchterm.ToLower()) | p.description.ToLower().Contains(searchterm.ToLower())));
                    }
                    else
                    {
                        // Both sides are lowered, so matching ignores case; code or description
                        // must begin with the term.
                        parentPredicate = db.company_internal_supplier_category.Where(p => p.company_id == LoginUser.company & (p.code.ToLower().StartsWith(searchterm.ToLower()) | p.description.ToLower().StartsWith(searchterm.ToLower())));
                    }
                }

                return Search<company_internal_supplier_category>(Paging, parentPredicate, "code");



            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:CompanyInternalSupplierCategories", "Filters" + Paging.filter);
                return null;
            }
        }
        #endregion

        #region "Inter Suppliers"
        /// <summary>
        /// Lists the login company's internal suppliers; the search text is taken from a
        /// "titleorcode" filter node in Paging, so the searchterm argument is overwritten.
        /// </summary>
        public object CompanyInternalSuppliers(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {



                // Reads the first "titleorcode" value; with no such node the term becomes null and
                // no text predicate is added below.
                searchterm = Paging.filter.Where(o => o.key == "titleorcode").Select(o => o.value).FirstOrDefault();
                // The node is removed so that Search<T> does not try to apply "titleorcode" as a
                // column filter on company_internal_supplier.
                Paging.filter.Remove(Paging.filter.Where(o => o.key == "titleorcode").FirstOrDefault());

                Binarytree.Data.Extenders.FilterNode filterNode2 = new Binarytree.Data.Extenders.FilterNode();
                filterNode2.value = LoginUser.company.ToString();
                filterNode2.mark = "equals";
                filterNode2.key = "company_id";
                Paging.filter.Add(filterNode2);

                IQueryable<company_internal_supplier> parentPredicate = db.company_internal_supplier;

                // As with categories, a leading asterisk means match anywhere, otherwise match at
                // the start, always ignoring case.
                if (searchterm != null && searchterm != "")
                {
                    if (searchterm[0] == '*')
                    {
                        searchterm = searchterm.Substring(1, searchterm.Length - 1);
                        parentPredicate = db.company_internal_supplier.Where(p => p.company_id == LoginUser.company & (p.code.ToLower().Contains(searchterm.ToLower()) | p.name.ToLower().Contains(searchterm.ToLower()) | p.description.ToLower().Contains(searchterm.ToLower())));
                    }
                    else
                    {
                        // In this prefix branch code and name must begin with the term, while
                        // description may contain it anywhere.
                        parentPredicate = db.company_internal_supplier.Where(p => p.company_id == LoginUser.company & (p.code.ToLower().StartsWith(searchterm.ToLower()) | p.name.ToLower().StartsWith(searchterm.ToLower()) | p.description.ToLower().Contains(searchterm.ToLower())));
                    }
                }

                return Search<company_internal_supplier>(Paging, parentPredicate, "code");



            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:CompanyInternalSuppliers", "Filters" + Paging.filter);
                return null;
            }
        }
        #endregion

        #region Company Store Group
        /// <summary>
        /// Pages store groups for the company held in CurrentProfile.LoginUser by building a
        /// PagingExtender and running it as a PGSQL select over CompanyStoreGroupSearch; the
        /// LoginUser and searchterm arguments are not read.
        /// </summary>
        public object CompanyStoreGroup(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                // Adds the company filter to the caller's Paging.filter, which is then copied into
                // the extender below.
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });

                // Sorting defaults to group_code ascending when the request names no sort field.
                List<SortNode> sortNodeList = new List<SortNode>()
                 {
                        new SortNode()
                        {
                            key = "group_code",
                            order = dbSortDirection.ASC
                        }
                 };


                // A non-blank sortField replaces the default; sortOrder "asc" in any case gives
                // ascending and any other value gives descending. A null sortField throws here and
                // leads to the logged null result.
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sortNodeList = new List<SortNode>()
                    {
                        new SortNode()
                        {
                            key = Paging.sortField,
                            order = Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASC : dbSortDirection.DESC
                        }
                    };
                }

                // The paging values arrive as strings and are parsed here, so non-numeric text
                // throws and the method returns null. A totalPages of 0 or less is raised to 1;
                // for example "0" becomes 1.
                var pageExtender = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sortNodeList,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                // The ExpandoObject is only a starting value; it is replaced by the Select result
                // inside the using block.
                dynamic resultList = new ExpandoObject();

                // The SQLExecute instance is disposed at the end of the block, after Select has
                // returned its result.
                using (Binarytree.Data.SQLExecute qe = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    resultList = qe.Select<CompanyStoreGroupSearch>(pageExtender.GetExtender<CompanyStoreGroupSearch>(dbType.PGSQL), false);
                }
                return resultList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:CompanyStoreGroupSearch", "");
                return null;
            }
        }


        /// <summary>
        /// Pages store areas the same way CompanyStoreGroup pages store groups, with area_code as
        /// the default ascending sort and CompanyStoreAreaSearch as the row type.
        /// </summary>
        public object CompanyStoreArea(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                // The company comes from CurrentProfile.LoginUser and is appended to the caller's
                // filter list.
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });

                List<SortNode> sortNodeList = new List<SortNode>()
                 {
                        new SortNode()
                        {
                            key = "area_code",
                            order = dbSortDirection.ASC
                        }
                 };


                // A non-blank sortField overrides area_code; anything other than "asc" in any case
                // sorts descending.
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sortNodeList = new List<SortNode>()
                    {
                        new SortNode()
                        {
                            key = Paging.sortField,
                            order = Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASC : dbSortDirection.DESC
                        }
                    };
                }

                // Parses the string paging values, raising a totalPages of 0 or less to 1, and
                // copies the filter nodes into a new list.
                var pageExtender = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sortNodeList,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic resultList = new ExpandoObject();

                using (Binarytree.Data.SQLExecute qe = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    resultList = qe.Select<CompanyStoreAreaSearch>(pageExtender.GetExtender<CompanyStoreAreaSearch>(dbType.PGSQL), false);
                }
                return resultList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:CompanyStoreAreaSearch", "");
                return null;
            }
        }


        /// <summary>
        /// Method Used to Search the Stores Not in Group
        /// </summary> 
        /// <param name="Paging"></param>
        /// <param name="store_group_id"></param>
        public object SearchCompanyStoreNotInGroup(PagingQuery Paging, int store_group_id, LoginInfo LoginUser, string query = "")
        {
            // Fetches every company store not yet in the given store group, with an optional
            // case-insensitive text match, then pages the rows in memory and returns them in an
            // anonymous object.
            try
            {
                // ##QUERY## sits before the company clause so that a text condition ending in AND
                // can be spliced in, or removed entirely when there is no search text.
                var sql = $"SELECT * FROM company_stores WHERE ##QUERY## company_id = {LoginUser.company} AND store_id NOT IN(SELECT store_id FROM company_store_group_stores WHERE store_group_id={store_group_id})";

                // Only an empty string skips the text condition; a null query reaches ToLower in
                // the else branch and throws.
                if (query == "")
                {
                    sql = sql.Replace("##QUERY##", "");
                }
                else
                {
                    // Single quotes are doubled so the term stays inside the SQL string literal,
                    // for example "o'neil" becomes "o''neil".
                    var safeQuery = query.ToLower().Replace("'", "''");
                    // The term is wrapped in % on both sides and matched against lowered
                    // description and store_code, so it matches anywhere in either column.
                    sql = sql.Replace("##QUERY##", " ( lower(description) LIKE '%" + safeQuery + "%' OR lower (store_code) LIKE '%" + safeQuery + "%') AND ");

                }

                dynamic users = new ExpandoObject();
                using (var qe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    users = qe.Query<CompanyStore>(sql);

                }

                // The dynamic Query result is assigned to a typed list so the Count, Skip and Take
                // calls below bind statically.
                List<CompanyStore> resultset = users;
                var total_pages = 0;

                List<CompanyStore> paged_results = null;
                if (resultset != null)
                {
                    // Integer division gives the full pages, and the remainder from DivRem adds
                    // one more page. Example: 23 rows with pageSize 10 gives 2 full pages plus a
                    // remainder of 3, so 3 pages. A pageSize of 0 throws and ends in the logged
                    // null result.
                    total_pages = resultset.Count() / Convert.ToInt32(Paging.pageSize);
                    int leftover = 0;
                    Math.DivRem(resultset.Count(), Convert.ToInt32(Paging.pageSize), out leftover);
                    if (leftover > 0)
                    {
                        total_pages = total_pages + 1;
                    }
                    // pageIndex is one-based: page 2 with pageSize 10 skips 10 rows and takes rows
                    // 11 to 20, and a page past the end yields an empty list.
                    paged_results = resultset
                    .Skip(Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1))
                    .Take(Convert.ToInt32(Paging.pageSize)).ToList();

                }

                // Item1 is the page count, Item2 the rows of the requested page, Item3 the total
                // row count and Item4 the page index exactly as it was received.
                return new { Item1 = total_pages, Item2 = paged_results, Item3 = resultset.Count(), Item4 = Paging.pageIndex };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:SearchPeopleNotInMessagesRolePaged", LoginUser.company.ToString());
                return null;
            }

        }


        /// <summary>
        /// Method Used to Search the Stores Not in Area
        /// </summary> 
        /// <param name="Paging"></param>
        /// <param name="store_area_id"></param>
        public object SearchCompanyStoreNotInArea(PagingQuery Paging, int store_area_id, LoginInfo LoginUser, string query = "")
        {
            try
            {
                // Selects the company's stores that are not listed in company_store_area_stores;
                // the subquery has no area condition, and store_area_id does not appear in the
                // SQL.
                var sql = $"SELECT * FROM company_stores WHERE ##QUERY## company_id = {LoginUser.company} AND store_id NOT IN(SELECT store_id FROM company_store_area_stores)";

                if (query == "")
                {
                    sql = sql.Replace("##QUERY##", "");
                }
                else
                {
                    var safeQuery = query.ToLower().Replace("'", "''");
                    // The same quote-doubled term is spliced into the ##QUERY## slot with a
                    // trailing AND, matching description or store_code anywhere.
                    sql = sql.Replace("##QUERY##", " ( lower(description) LIKE '%" + safeQuery + "%' OR lower (store_code) LIKE '%" + safeQuery + "%') AND ");

                }

                dynamic users = new ExpandoObject();
                using (var qe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    users = qe.Query<CompanyStore>(sql);

                }

                List<CompanyStore> resultset = users;
                var total_pages = 0;

                List<CompanyStore> paged_results = null;
                if (resultset != null)
                {
                    // Page count is the ceiling of rows divided by pageSize, for example 10 rows
                    // at pageSize 5 gives exactly 2 pages because the remainder is 0.
                    total_pages = resultset.Count() / Convert.ToInt32(Paging.pageSize);
                    int leftover = 0;
                    Math.DivRem(resultset.Count(), Convert.ToInt32(Paging.pageSize), out leftover);
                    if (leftover > 0)
                    {
                        total_pages = total_pages + 1;
                    }
                    // Skips pageSize times one less than the one-based pageIndex, so page 1 starts
                    // at the first row.
                    paged_results = resultset
                    .Skip(Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1))
                    .Take(Convert.ToInt32(Paging.pageSize)).ToList();

                }

                // The result has the same Item1 to Item4 layout as SearchCompanyStoreNotInGroup.
                return new { Item1 = total_pages, Item2 = paged_results, Item3 = resultset.Count(), Item4 = Paging.pageIndex };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:SearchCompanyStoreNotInArea", LoginUser.company.ToString());
                return null;
            }

        }


        /// <summary>
        /// Method Used to Search the stores not in User
        /// </summary> 
        /// <param name="Paging"></param>
        /// <param name="user_id"></param>
        public object SearchCompanyStoreNotInUser(PagingQuery Paging, int user_id, LoginInfo LoginUser, string query = "")
        {
            try
            {

                // " 1 = 1 " is a condition that is always true, so the trailing AND in the SQL
                // below stays valid when there is no search text.
                var Condition = " 1 = 1 ";

                // The same lowered, quote-doubled term is used twice through {0}, matching either
                // description or store_code anywhere; a null or empty query keeps the default
                // condition.
                if (!string.IsNullOrEmpty(query)) Condition = string.Format(@"( LOWER(company_stores.description) like '%{0}%' OR LOWER(store_code) like '%{0}%')", query.ToLower().Replace("'", "''"));

                // Excludes stores already linked to the given user in company_store_users and
                // keeps only the login company's stores.
                var sql = string.Format(@"SELECT * FROM company_stores 
                WHERE store_id
                NOT IN (SELECT store_id FROM company_store_users WHERE user_id = {0})
                AND company_id = {1}
                AND {2}", user_id, LoginUser.company, Condition);

                dynamic users = new ExpandoObject();
                using (var qe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    users = qe.Query<CompanyStore>(sql);

                }

                List<CompanyStore> resultset = users;
                var total_pages = 0;

                List<CompanyStore> paged_results = null;
                if (resultset != null)
                {
                    // Pages in memory with the same ceiling arithmetic; for example 7 rows at
                    // pageSize 3 gives 2 pages plus a remainder of 1, so 3 pages.
                    total_pages = resultset.Count() / Convert.ToInt32(Paging.pageSize);
                    int leftover = 0;
                    Math.DivRem(resultset.Count(), Convert.ToInt32(Paging.pageSize), out leftover);
                    if (leftover > 0)
                    {
                        total_pages = total_pages + 1;
                    }
                    paged_results = resultset
                    .Skip(Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1))
                    .Take(Convert.ToInt32(Paging.pageSize)).ToList();

                }

                // Item1 to Item4 hold the page count, the page rows, the total count and the
                // requested page index.
                return new { Item1 = total_pages, Item2 = paged_results, Item3 = resultset.Count(), Item4 = Paging.pageIndex };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:companyManager:SearchCompanyStoreNotInUser", LoginUser.company.ToString());
                return null;
            }

        }
        #endregion

        #region Period Template
        /// <summary>
        /// Pages period templates for the CurrentProfile company through PagingExtender and a PGSQL
        /// select, with code ascending as the default sort; LoginUser and searchterm are not read.
        /// </summary>
        public object PeriodTemplate(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                // The company filter node is appended to the caller's Paging.filter before that
                // list is copied into the extender.
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });

                List<SortNode> sortNodeList = new List<SortNode>()
                 {
                        new SortNode()
                        {
                            key = "code",
                            order = dbSortDirection.ASC
                        }
                 };


                // A non-blank sortField replaces the default code sort, with any order other than
                // "asc" in any case meaning descending.
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sortNodeList = new List<SortNode>()
                    {
                        new SortNode()
                        {
                            key = Paging.sortField,
                            order = Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASC : dbSortDirection.DESC
                        }
                    };
                }

                // String paging values are parsed, and a non-positive totalPages is raised to 1
                // before the extender builds the query.
                var pageExtender = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sortNodeList,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic resultList = new ExpandoObject();

                using (Binarytree.Data.SQLExecute qe = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // GetExtender turns the paging, filter and sort settings into a PGSQL query
                    // over the PeriodTemplate row type, and Select runs it on the open connection.
                    resultList = qe.Select<PeriodTemplate>(pageExtender.GetExtender<PeriodTemplate>(dbType.PGSQL), false);
                }
                return resultList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:AllStores", "");
                return null;
            }
        }
        #endregion

    }
}

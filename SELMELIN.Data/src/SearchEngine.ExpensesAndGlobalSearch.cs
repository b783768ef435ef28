/*
 * Builds paged, company-scoped searches over expense item groups, expense roles and expense
 * categories, plus a global search across categories. The three expense methods follow one
 * pattern: they append a company_id "equals" node to the caller's Paging.filter. They can also
 * narrow an entity query by a search term, where a leading '*' means match anywhere in code or
 * description and no star means match the start. Then they hand the query to Search with "code".
 * GlobalSearch instead calls the database function search_global twice, once for a page and once
 * for a count, then records the search through LogSearch. Every method catches any exception, logs
 * it with ErrorHandler.ErrorLog and returns null, so callers must handle a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Security;
using SELMELIN.Data.objects;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
using SELMELIN.Data.Entity;
using System.Web;
using SELMELIN.Data.EntityModels;
using System.Xml.Linq;
using C1.C1Excel;
using System.Data;
using DataAnnotationsExtensions;
using SELMELIN.Utilities;
using Npgsql;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        /// <summary>
        /// Picks one of three group tables from a "folder" filter value, searches it, and maps the
        /// rows into ExpenseItemGroup objects tagged with the chosen group type. "groupb" and
        /// "groupc" pick those tables; anything else, or no folder node, uses group A.
        /// Paging.filter is changed in place: star prefixes are rewritten, the folder node is
        /// removed and a company node is added.
        /// </summary>
        public dynamic ExpenseItemGroups(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                string groupType = "groupa";
                // A leading '*' in any filter value becomes a SQL-style '%' and the rest is
                // lowercased, so "*ABC" becomes "%abc"; values without a leading star are left as
                // they are. If several "folder" nodes exist, the last one sets the group type.
                foreach (FilterNode f in Paging.filter)
                {
                    if (f.value.IndexOf("*") == 0)
                    {
                        f.value = "%" + f.value.Substring(1).ToLower();
                    }

                    switch (f.key)
                    {
                        case "folder":
                            groupType = f.value;
                            break;

                      
                    }
                }

                // The folder node only selects the table and is not a column, so it is taken out
                // before the filters reach Search.
                FilterNode fnn = Paging.filter.Where(o => o.key == "folder").FirstOrDefault();
                Paging.filter.Remove(fnn);

                // Restricts results to the signed-in user's company; when no search term is given,
                // this node is the only company condition placed on the query.
                FilterNode cfn = new FilterNode();
                cfn.value = LoginUser.company.ToString();
                cfn.mark = "equals";
                cfn.key = "company_id";
                Paging.filter.Add(cfn);

                dynamic Data;

                // The three branches differ only in the entity set they query, so a change to the
                // matching rules has to be made in each of them.
                switch (groupType)
                {
                    case "groupb":
                        IQueryable<expense_item_group_b> e_b = db.expense_item_group_b;

                        if (searchterm != null && searchterm != "")
                        {
                            // Example: "*ab" drops the star and matches codes or descriptions
                            // containing "ab" anywhere, ignoring case; "ab" matches only those
                            // that start with "ab".
                            if (searchterm[0] == '*') // anywhere in phrase
                            {
                                searchterm = searchterm.Substring(1, searchterm.Length - 1);
                                e_b = (from p in db.expense_item_group_b where p.company_id == LoginUser.company && 
                                (p.code.ToLower().Contains(searchterm.ToLower()) 
                                || p.description.ToLower().Contains(searchterm.ToLower())) select p);

                            }
                            else // only beginning of term
                            {
                                // Lowercasing both the column and the term makes the prefix match
                                // case-insensitive; the company condition is repeated here
                                // alongside the company filter node.
                                e_b = (from p in e_b where p.company_id == LoginUser.company && 
                                (p.code.ToLower().StartsWith(searchterm.ToLower()) 
                                || p.description.ToLower().StartsWith(searchterm.ToLower())) select p);
                            }
                        }

                        Data = Search(Paging, e_b, "code");
                        break;

                    case "groupc":
                        IQueryable<expense_item_group_c> e_c = db.expense_item_group_c;

                        if (searchterm != null && searchterm != "")
                        {
                            if (searchterm[0] == '*') // anywhere in phrase
                            {
                                searchterm = searchterm.Substring(1, searchterm.Length - 1);
                                e_c = (from p in db.expense_item_group_c
                                       where p.company_id == LoginUser.company && 
                                       (p.code.ToLower().Contains(searchterm.ToLower()) 
                                       || p.description.ToLower().Contains(searchterm.ToLower()))
                                       select p);

                            }
                            else // only beginning of term
                            {
                                e_c = (from p in e_c where p.company_id == LoginUser.company && (p.code.ToLower().StartsWith(searchterm.ToLower()) 
                                || p.description.ToLower().StartsWith(searchterm.ToLower())) select p);
                            }
                        }

                        Data = Search(Paging, e_c, "code");
                        break;

                    // Any folder value other than "groupb" or "groupc" lands here, and groupType
                    // keeps that value, so result rows carry whatever value was sent; with no
                    // folder node it stays "groupa".
                    default:
                        IQueryable<expense_item_group_a> e_a = db.expense_item_group_a;

                        if (searchterm != null && searchterm != "")
                        {
                            if (searchterm[0] == '*') // anywhere in phrase
                            {
                                searchterm = searchterm.Substring(1, searchterm.Length - 1);
                                e_a = (from p in db.expense_item_group_a where p.company_id == LoginUser.company 
                                && (p.code.ToLower().Contains(searchterm.ToLower()) 
                                || p.description.ToLower().Contains(searchterm.ToLower())) select p);

                            }
                            else // only beginning of term
                            {
                                e_a = (from p in e_a where p.company_id == LoginUser.company && 
                                (p.code.ToLower().StartsWith(searchterm.ToLower()) 
                                || p.description.ToLower().StartsWith(searchterm.ToLower())) select p);
                            }
                        }

                        Data = Search(Paging, e_a, "code");
                        break;

                }

                // Data is dynamic, so the members read below are bound at run time. A row lacking
                // group_id, active, code, comments or description throws, which ends in the catch
                // and a null return.
                List<ExpenseItemGroup> igroups = new List<ExpenseItemGroup>();
                foreach(var g in Data.Data)
                {
                    ExpenseItemGroup p = new ExpenseItemGroup();
                    p.group_id = g.group_id;
                    p.active = g.active;
                    p.code = g.code;
                    p.comments = g.comments;
                    p.description = g.description;
                    // Tags each row with its source table, since the three group tables are mapped
                    // into one output shape.
                    p.group_type = groupType;
                    igroups.Add(p);
                }

                


                // Keeps the pages and Records values from Search but replaces its rows with the
                // mapped list.
                return new
                {
                    pages = Data.pages,
                    Records = Data.Records,
                    Data = igroups
                };

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:ExpenseItemGroups", 
                "Filters" + Paging.filter);
                return null;
            }
        }

        /// <summary>
        /// Same company-scoped term search as the group tables, over expense_roles only, returning
        /// Search's result unchanged.
        /// </summary>
        public dynamic ExpenseRoles(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                FilterNode fn = new FilterNode();
                fn.value = LoginUser.company.ToString();
                fn.mark = "equals";
                fn.key = "company_id";
                // Added to the caller's list, so reusing the same PagingQuery for a second call
                // adds another company node.
                Paging.filter.Add(fn);

                IQueryable<expense_roles> roles = db.expense_roles;

                if (searchterm != null && searchterm != "")
                {
                    if (searchterm[0] == '*') // anywhere in phrase
                    {
                        searchterm = searchterm.Substring(1, searchterm.Length - 1);
                        roles = (from p in db.expense_roles where p.company_id == LoginUser.company 
                        && (p.code.ToLower().Contains(searchterm.ToLower()) 
                        || p.description.ToLower().Contains(searchterm.ToLower())) select p);

                    }
                    else // only beginning of term
                    {
                        roles = (from p in db.expense_roles where p.company_id == LoginUser.company && (
                        p.code.ToLower().StartsWith(searchterm.ToLower()) 
                        || p.description.ToLower().StartsWith(searchterm.ToLower()))
                        select p);
                    }
                }

                return Search(Paging, roles, "code");

            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:ExpenseRoles", "Filters" + Paging.filter);
                return null;
            }
        }

        /// <summary>
        /// Same flow as ExpenseRoles, applied to expense_category.
        /// </summary>
        public dynamic ExpenseCategories(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                FilterNode fn = new FilterNode();
                fn.value = LoginUser.company.ToString();
                fn.mark = "equals";
                fn.key = "company_id";
                Paging.filter.Add(fn);

                IQueryable<expense_category> categories = db.expense_category;
                if (searchterm != null && searchterm != "")
                {
                    if (searchterm[0] == '*') // anywhere in phrase
                    {
                        searchterm = searchterm.Substring(1, searchterm.Length - 1);
                        categories = (from p in db.expense_category where p.company_id == LoginUser.company && 
                        (p.code.ToLower().Contains(searchterm.ToLower()) 
                        || p.description.ToLower().Contains(searchterm.ToLower())) 
                        select p);

                    }
                    else // only beginning of term
                    {
                        categories = (from p in db.expense_category where p.company_id == LoginUser.company &&  
                        (p.code.ToLower().StartsWith(searchterm.ToLower()) 
                        || p.description.ToLower().StartsWith(searchterm.ToLower())) 
                        select p);
                    }

                }
                return Search(Paging, categories, "code");

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:ExpenseCategories", 
                "Filters" + Paging.filter);
                return null;
            }
        }

        /// <summary>
        /// Searches products, companies and requests through the database function search_global.
        /// It returns one page of SearchResult rows, the total match count and the page count, and
        /// logs the search with the caller's user agent, host address and person id.
        /// </summary>
        public dynamic GlobalSearch(PagingQuery Paging, string request_UserAgent, string request_UserHostAddress, int person_id)
        {
            try
            {

                string search_term = Paging.filter.Where(f => f.key == "term").Select(f => f.value).FirstOrDefault();

                // A missing or empty "term" filter returns an empty result at once, with no
                // database call and no search log.
                if (string.IsNullOrEmpty(search_term))
                {
                    return new { pages = 0, resultCount = 0, SearchResults = new List<SearchResult>() };
                }

                search_term = RemoveSpecialCharacters(search_term);



                string sub_products = Paging.filter.Where(f => f.key == "categoryProducts").Select(f => f.value).FirstOrDefault();
                string sub_companies = Paging.filter.Where(f => f.key == "categoryCompanies").Select(f => f.value).FirstOrDefault();
                string sub_requests = Paging.filter.Where(f => f.key == "categoryRequests").Select(f => f.value).FirstOrDefault();

                List<SearchCategoryEnum> search_categories = new List<SearchCategoryEnum>();

                // Each category flag counts only when its value is exactly "1". If none is set,
                // all three categories are searched, so a request with no flags behaves the same
                // as one with every flag on.
                if (sub_products == "1" | sub_companies == "1" | sub_requests == "1")
                {
                    if (sub_products == "1")
                    {
                        search_categories.Add(SearchCategoryEnum.Product);
                    }
                    if (sub_companies == "1")
                    {
                        search_categories.Add(SearchCategoryEnum.Company);
                    }
                    if (sub_requests == "1")
                    {
                        search_categories.Add(SearchCategoryEnum.Request);
                    }
                }
                else
                {
                    search_categories.Add(SearchCategoryEnum.Product);
                    search_categories.Add(SearchCategoryEnum.Company);
                    search_categories.Add(SearchCategoryEnum.Request);
                }

                // The chosen categories are passed to the database as the enum's integer codes
                // joined into one string, then wrapped in a leading and a trailing comma.
                List<string> codes = new List<string>();
                foreach (SearchCategoryEnum e in search_categories)
                {
                    codes.Add(((int)e).ToString());
                }
                string search_categories_str = languagefunctions.convertCodeListToCommaSepStr(codes);
                search_categories_str = "," + search_categories_str + ",";

                // Example: pageSize "20" and pageIndex "3" give an offset of 20 * (3 - 1) = 40 and
                // a limits string " LIMIT 20 OFFSET 40"; with "ALL" it becomes " LIMIT ALL OFFSET
                // 0". A non-numeric pageSize or pageIndex makes Convert.ToInt32 throw, and the
                // method returns null.
                int skip_offset = 0;
                if (Paging.pageSize != "ALL")
                {
                    skip_offset = (Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1));
                }

                string page_limit = Paging.pageSize != "ALL" ? Convert.ToInt32(Paging.pageSize).ToString() : "ALL";

                string myprocedure = " LIMIT " + page_limit + " OFFSET " + skip_offset;

                // The term is lowercased only for the queries; the logged term keeps its original
                // case after RemoveSpecialCharacters.
                List<SearchResult> Results = db.Database.SqlQuery<SearchResult>(
                    "select * from search_global(@term, @categories, @limits)",
                    new NpgsqlParameter("term", search_term.ToLower()),
                    new NpgsqlParameter("categories", search_categories_str),
                    new NpgsqlParameter("limits", myprocedure)).ToList();


                // Calls the same function again with an empty limits string, so the count covers
                // every match rather than only the current page.
                int resultCount = db.Database.SqlQuery<int>(
                    "select count(*) from search_global(@term, @categories, @limits)",
                    new NpgsqlParameter("term", search_term.ToLower()),
                    new NpgsqlParameter("categories", search_categories_str),
                    new NpgsqlParameter("limits", "")).ToList()[0];

                // Example: 45 matches at pageSize "20" give 45 / 20 = 2 whole pages with a
                // remainder of 5, so pages becomes 3. With "ALL", pages is left equal to
                // resultCount.
                int pages = resultCount;
                if (Paging.pageSize != "ALL")
                {
                    pages = (resultCount) / Convert.ToInt32(Paging.pageSize);
                    int rem = 0;
                    Math.DivRem(resultCount, Convert.ToInt32(Paging.pageSize), out rem);

                    if (rem > 0)
                    {
                        pages++;
                    }
                }

                // Runs only after both queries succeed, so a search that throws is never passed to
                // LogSearch; search_date uses the server's local time.
                SearchInfo searchInfo = new SearchInfo();
                searchInfo.search_term = search_term;
                searchInfo.search_categories = search_categories;
                searchInfo.search_date = DateTime.Now;
                searchInfo.device_info = request_UserAgent;
                searchInfo.ip = request_UserHostAddress;
                searchInfo.person_id = person_id;

                LogSearch(searchInfo);

                return new { pages = pages, resultCount = resultCount, SearchResults = Results };
            }
            catch (Exception ex)
            {
                // Re-reads the term inside its own try because the first exception may have come
                // from a null Paging or filter, and building the log message must not throw again.
                string search_term = String.Empty;
                try
                {
                    search_term = Paging.filter.Where(f => f.key == "term").Select(f => f.value).FirstOrDefault();
                }
                catch
                {
                    search_term = String.Empty;
                }

                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:GlobalSearch", "search_term:" + search_term);
                return null;
            }
        }
    }
}

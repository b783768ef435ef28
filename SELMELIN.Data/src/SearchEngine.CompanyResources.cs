/*
 * Company-scoped, paged searches over stores, store districts, role members, vehicles, locations,
 * employee categories, internal suppliers and users. Most methods add a company_id filter to the
 * caller's PagingQuery, so the caller's filter list is changed as a side effect. They then take
 * one of three routes. Some turn the paging strings into a PagingExtender and run a Postgres
 * Select through SQLExecute. Others build an IQueryable and hand it to Search. GetCompanyUsers
 * builds a SQL fragment for a database function. Every method catches any exception, logs it with
 * a method tag and returns null, so callers must treat null as failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using SELMELIN.Data.EntityModels;
using Binarytree.Data.Enums;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using System.Dynamic;
using SELMELIN.Data.Entity;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        /// <summary>
        /// Works in two passes. The first finds the store ids linked to the store area and the
        /// user's company. The second runs the normal paged, filtered and sorted search over
        /// company stores, restricted to those ids.
        /// </summary>
        public dynamic CompanyStoreAreaStores(LoginInfo LoginUser, PagingQuery Paging, string query)
        {
            try
            {
                // The query argument carries the store area id. Non-numeric text throws
                // FormatException, which ends in the catch and returns null. A null string
                // converts to 0.
                int storeid = Convert.ToInt32(query);

                // The area id and company id are formatted straight into the SQL text. The area id
                // has already passed through an int, so only digits reach this string.
                string storeIds = string.Format("SELECT * FROM company_stores " +
                    "WHERE store_id IN (SELECT store_id FROM company_store_area_stores" +
                    " WHERE store_area_id = {0}) AND company_id = {1}", storeid, LoginUser.company);

                dynamic result = new ExpandoObject();
                using (var executer = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    result = executer.Query<CompanyStore>(storeIds);
                }
                // Joins the ids into a comma-separated string: rows 4, 7 and 9 give "4,7,9," and
                // the trim below makes that "4,7,9".
                string list = "";
                foreach (var row in result)
                {
                    list += row.store_id + ",";
                }

                // With no matching rows the list stays empty and the in filter is still added with
                // an empty value.
                if (list.Length > 0)
                    list = list.Remove(list.Length - 1);

                // The in filter is added alongside whatever filters the caller already sent, so
                // the caller's filters still narrow the second query.
                Paging.filter.Add(new FilterNode()
                {
                    key = "store_id",
                    mark = "in",
                    value = list
                });



                // With no sort field requested the sort list stays empty, so no explicit ordering
                // is passed on.
                List<SortNode> sort = new List<SortNode>();

                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>()
                    {
                        new SortNode("", dbSortDirection.ASC)
                        {
                            // Only a sortOrder that upper-cases to "ASC" gives ascending order.
                            // "asc" counts as ascending, while "desc", "" or any other text gives
                            // descending.
                            key = Paging.sortField,
                            order = Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASC : dbSortDirection.DESC
                        }
                    };
                }

                // Paging values arrive as strings and are parsed here; any non-numeric one throws
                // and the method returns null. A totalPages of "0" or less is raised to 1.
                var extender = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "")
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic returnData = new ExpandoObject();
                using (var executer = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The extender is turned into a Postgres query for the CompanyStore model and
                    // run on a fresh connection, which the using block disposes.
                    returnData = executer.Select<CompanyStore>(extender.GetExtender<CompanyStore>(dbType.Postgres), false);
                }


                return returnData;
            }
            catch (Exception ex)
            {
                Data.ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:CompanyStoreAreaStores", "Filters" + Paging.filter);
                return null;
            }
        }
        /// <summary>
        /// The searchterm argument is not read. Results are scoped to the company of
        /// CurrentProfile.LoginUser and ordered by code ascending unless the caller names a sort
        /// field.
        /// </summary>
        public dynamic CompanyStoreDistricts(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                Paging.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "equals",
                    value = CurrentProfile.LoginUser.company.ToString()
                });

                List<SortNode> sort = new List<SortNode>()
                {
                    new SortNode("", dbSortDirection.ASC)
                    {
                        key = "code",
                        order = dbSortDirection.ASC
                    }
                };
                // A caller-supplied sort field replaces the default code sort entirely rather than
                // adding to it.
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>()
                    {
                        new SortNode("", dbSortDirection.ASC)
                        {
                            key = Paging.sortField,
                            order = Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASC : dbSortDirection.DESC
                        }
                    };
                }

                var extender = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "")
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic returnData = new ExpandoObject();
                using (var executer = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    returnData = executer.Select<CompanyStoreDistricts>(extender.GetExtender<CompanyStoreDistricts>(dbType.Postgres), false);
                }

                return returnData;
            }
            catch (Exception ex)
            {
                Data.ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:AllStoreDistricts", "");
                return null;
            }
        }
        /// <summary>
        /// Returns the people assigned to an expense role. The query argument is parsed as the role
        /// id, and non-numeric text ends in the catch.
        /// </summary>
        public dynamic ExpenseRolesPeople(LoginInfo LoginUser, PagingQuery Paging, string query)
        {
            try
            {
                int role_id = Convert.ToInt32(query);
                // Joins role assignments to person on person_id and keeps only the person side. A
                // person listed twice for the same role would therefore appear twice.
                var query_table = db.expense_roles_people.Where(o => o.role_id == role_id)
                    .Join(db.person,
                    o => o.person_id,
                    p => p.person_id,
                    (o, p) => p);

                // The joined query goes to Search with Paging and the field name first_name, where
                // paging, filters and sorting are applied.
                return this.Search<person>(Paging, query_table, "first_name");
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:ExpenseRolesPeople", "Filters" + Paging.filter);
                return null;
            }
        }

        /// <summary>
        /// The searchterm argument is overwritten: the free-text term is taken from a filter with
        /// key titleorcode instead.
        /// </summary>
        public dynamic CompanyVehicles(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                searchterm = Paging.filter.Where(o => o.key == "titleorcode").Select(o => o.value).FirstOrDefault();
                // The titleorcode filter is removed so it is not passed on to Search as an
                // ordinary column filter. When none exists, FirstOrDefault gives null and the
                // Remove call finds nothing to remove.
                Paging.filter.Remove(Paging.filter.Where(o => o.key == "titleorcode").FirstOrDefault());
                Paging.filter.Add(new FilterNode
                {
                    value = LoginUser.company.ToString(),
                    mark = "equals",
                    key = "company_id"
                });

                // With no search term the query covers all vehicles, and company scoping comes
                // only from the company_id filter added above.
                IQueryable<company_vehicle> query = db.company_vehicle;

                if (searchterm != null && searchterm != "")
                {
                    // A leading '*' switches to substring matching, so "*van" matches "minivan".
                    // Without it, "VA" matches only values starting with "va". Both sides are
                    // lower-cased, so matching ignores case.
                    if (searchterm[0] == '*')
                    {
                        // Strips the '*'. A lone "*" leaves an empty term, and Contains("") holds
                        // for any string.
                        searchterm = searchterm.Substring(1, searchterm.Length - 1);
                        query = db.company_vehicle.Where(p =>
                            p.company_id == LoginUser.company &&
                            (p.code.ToLower().Contains(searchterm.ToLower()) ||
                            p.make.ToLower().Contains(searchterm.ToLower()) ||
                            p.model.ToLower().Contains(searchterm.ToLower()) ||
                            p.registration_number.ToLower().Contains(searchterm.ToLower()) ||
                            p.description.ToLower().Contains(searchterm.ToLower())));
                    }
                    else
                    {
                        // In the prefix branch, description is still matched by Contains while the
                        // other four columns use StartsWith.
                        query = db.company_vehicle.Where(p =>
                            p.company_id == LoginUser.company &&
                            (p.code.ToLower().StartsWith(searchterm.ToLower()) ||
                            p.make.ToLower().StartsWith(searchterm.ToLower()) ||
                            p.model.ToLower().StartsWith(searchterm.ToLower()) ||
                            p.registration_number.ToLower().StartsWith(searchterm.ToLower()) ||
                            p.description.ToLower().Contains(searchterm.ToLower())));
                    }
                }

                // The term-filtered or full query goes to Search with Paging and the field name
                // code.
                return this.Search<company_vehicle>(Paging, query, "code");
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:CompanyVehicles", "Filters" + Paging.filter);
                return null;
            }
        }

        /// <summary>
        /// Same titleorcode handling as CompanyVehicles, but matching only code and description.
        /// </summary>
        public dynamic CompanyLocations(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                searchterm = Paging.filter.Where(o => o.key == "titleorcode").Select(o => o.value).FirstOrDefault();

                Paging.filter.Remove(Paging.filter.Where(o => o.key == "titleorcode").FirstOrDefault());

                Paging.filter.Add(new FilterNode
                {
                    value = LoginUser.company.ToString(),
                    mark = "equals",
                    key = "company_id"
                });

                IQueryable<company_location> query = db.company_location;

                if (searchterm != null && searchterm != "")
                {
                    if (searchterm[0] == '*')
                    {
                        searchterm = searchterm.Substring(1, searchterm.Length - 1);

                        query = db.company_location.Where(p =>
                            p.company_id == LoginUser.company &&
                            (p.code.ToLower().Contains(searchterm.ToLower()) ||
                            p.description.ToLower().Contains(searchterm.ToLower())));
                    }
                    else
                    {
                        // Code uses prefix matching here while description always uses substring
                        // matching, so "ab" matches code "ABC1" or a description holding "lab".
                        query = db.company_location.Where(p =>
                            p.company_id == LoginUser.company &&
                            (p.code.ToLower().StartsWith(searchterm.ToLower()) ||
                            p.description.ToLower().Contains(searchterm.ToLower())));
                    }
                }

                return this.Search<company_location>(Paging, query, "code");
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:CompanyLocations", "Filters" + Paging.filter);
                return null;
            }
        }

        /// <summary>
        /// Same flow as CompanyStoreDistricts, applied to employee categories. The company comes
        /// from CurrentProfile.LoginUser and the default order is code ascending.
        /// </summary>
        public dynamic CompanyEmployeeCategories(LoginInfo LoginUser, PagingQuery Paging)
        {
            try
            {
                Paging.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "equals",
                    value = CurrentProfile.LoginUser.company.ToString()
                });

                List<SortNode> sort = new List<SortNode>()
                {
                    new SortNode("", dbSortDirection.ASC)
                    {
                        key = "code",
                        order = dbSortDirection.ASC
                    }
                };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sort = new List<SortNode>()
                    {
                        new SortNode("", dbSortDirection.ASC)
                        {
                            key = Paging.sortField,
                            order = Paging.sortOrder.ToUpper() == "ASC" ? dbSortDirection.ASC : dbSortDirection.DESC
                        }
                    };
                }

                var extender = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "")
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic returnData = new ExpandoObject();
                using (var executer = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    returnData = executer.Select<CompanyEmployeeCategory>(extender.GetExtender<CompanyEmployeeCategory>(dbType.Postgres), false);
                }

                return returnData;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "DataLSearchEngine:CompanyEmployeeCategories", "Filters" + Paging.filter);
                return null;
            }

        }

        /// <summary>
        /// Fetches employee categories for a given company id with fixed paging: page index 0, page
        /// size 10, one company_id equals filter and no sort.
        /// </summary>
        public List<CompanyEmployeeCategory> CompanyEmployeeCategoriesByCompanyID(int companyId)
        {
            try
            {
                var extender = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<Binarytree.Data.Extenders.FilterNode>()
                    {
                        new Binarytree.Data.Extenders.FilterNode("", "", "", "")
                        {
                            key = "company_id",
                            mark = "equals",
                            value = companyId.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                // The list assigned here is replaced by the Select result. On any exception the
                // method returns null rather than an empty list.
                List<CompanyEmployeeCategory> returnData = new List<CompanyEmployeeCategory>();
                using (var executer = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    returnData = executer.Select<CompanyEmployeeCategory>(extender.GetExtender<CompanyEmployeeCategory>(dbType.Postgres), false);
                }

                return returnData;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "DataLSearchEngine:CompanyEmployeeCategories", "");
                return null;
            }

        }

        /// <summary>
        /// Adds a company_id filter for the login user's company, then searches only suppliers
        /// whose active flag is true, passing description as the field name.
        /// </summary>
        public dynamic InternalSuppliers(string query, PagingQuery Paging, LoginInfo LoginUser)
        {
            try
            {
                FilterNode fn = new FilterNode();
                fn.value = LoginUser.company.ToString();
                fn.mark = "equals";
                fn.key = "company_id";
                Paging.filter.Add(fn);

                var query_table = db.company_internal_supplier
                    .Where(s => s.active == true);

                return this.Search<company_internal_supplier>(Paging, query_table, "description");
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:InternalSuppliers", "Filters" + Paging.filter);
                return null;
            }
        }

        /// <summary>
        /// Prepares text for a PostgreSQL E'...' literal. Backslashes are doubled first, then
        /// single quotes are doubled, so "O'Brien" becomes "O''Brien" and "a\b" becomes "a\\b".
        /// Null passes through unchanged.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Builds an extra SQL condition string from the filters plus an ORDER BY clause and passes
        /// it to the search_company_users database function. Filter keys not listed below, or
        /// listed keys with a different mark, add nothing.
        /// </summary>
        public List<CompanyUserSearch> GetCompanyUsers(LoginInfo LoginUser, PagingQuery Paging)
        {
            try
            {
                string sqlFilter = string.Empty;

                // f.value must be non-null for every filter; a null value throws on IndexOf and
                // the method returns null.
                foreach (var f in Paging.filter)
                {
                    // A leading '*' becomes '%' and the value is lower-cased. This changes the
                    // caller's filter objects: "*Smith" becomes "%smith", which the like cases
                    // then wrap as "%%smith%".
                    if (f.value.IndexOf("*") == 0)
                    {
                        f.value = "%" + f.value.Substring(1).ToLower();

                    }
                    switch (f.key)
                    {
                        case "store_code":
                            if (f.mark == "like")
                            {
                                sqlFilter += " and LOWER(store_code) like E'%" + EscapeFilterValue(f.value.ToLower()) + "%' ";
                            }
                            break;
                        case "store_description":
                            if (f.mark == "like")
                            {
                                sqlFilter += " and LOWER(store_description) like E'%" + EscapeFilterValue(f.value.ToLower()) + "%' ";
                            }
                            break;
                        case "employee_code":
                            if (f.mark == "like")
                            {
                                sqlFilter += " and LOWER(employee_code) like E'%" + EscapeFilterValue(f.value.ToLower()) + "%' ";
                            }
                            break;
                        case "name":
                            if (f.mark == "like")
                            {
                                sqlFilter += " and LOWER(name) like E'%" + EscapeFilterValue(f.value.ToLower()) + "%' ";
                            }
                            break;
                        case "surname":
                            if (f.mark == "like")
                            {
                                sqlFilter += " and LOWER(surname) like E'%" + EscapeFilterValue(f.value.ToLower()) + "%' ";
                            }
                            break;
                        case "username":

                            if (f.mark == "like")
                            {
                                // In LIKE an underscore matches any single character, so it is
                                // prefixed with a backslash. EscapeFilterValue then doubles that
                                // backslash: "john_d" becomes "john\_d", then "john\\_d" in the
                                // SQL text. PostgreSQL reads that as \_, a literal underscore.
                                if (f.value.Contains("_"))
                                {
                                    f.value = f.value.Replace("_", "\\_");
                                }

                                sqlFilter += " and LOWER(prsn.username) like E'%" + EscapeFilterValue(f.value.ToLower()) + "%'";
                            }

                            break;
                        case "email":
                            if (f.mark == "like")
                            {
                                sqlFilter += " and LOWER(prsn.email) like E'%" + EscapeFilterValue(f.value.ToLower()) + "%'";
                            }
                            break;
                        case "license_type":
                            // The value is converted before the mark is checked, so non-numeric
                            // text throws even when the mark is not equals. Only the re-formatted
                            // integer is appended.
                            int licensetype = Convert.ToInt32(f.value);
                            if (f.mark == "equals")
                            {
                                sqlFilter += " and license_type = " + licensetype.ToString() + " ";
                            }
                            break;
                        case "user_type":
                            int usertype = Convert.ToInt32(f.value);
                            if (f.mark == "equals")
                            {
                                sqlFilter += " and user_type = " + usertype.ToString() + " ";
                            }
                            break;
                        case "active":
                            int active = Convert.ToInt32(f.value);
                            if (f.mark == "equals")
                            {

                                // Only 1 maps to true; 0, 2 or -1 all become false.
                                sqlFilter += " and  prsn.active = " + (active == 1 ? "true" : "false") + " ";
                            }
                            break;
                        case "locked":
                            int locked = Convert.ToInt32(f.value);
                            if (f.mark == "equals")
                            {
                                // Same mapping as active, but compared against the numeric
                                // islockedout column as 1 or 0.
                                sqlFilter += " and  am.islockedout = " + (locked == 1 ? "1" : "0") + " ";
                            }
                            break;
                        case "role_id":
                            if (f.mark == "equals")
                            {
                                // role_id is compared as a quoted, lower-cased string literal
                                // rather than a number.
                                sqlFilter += " and role_id = E'" + EscapeFilterValue(f.value.ToLower()) + "' ";
                            }
                            break;
                        case "area_id":
                            if (f.mark == "equals")
                            {
                                sqlFilter += " and prsn.area_id = E'" + EscapeFilterValue(f.value.ToLower()) + "' ";
                            }
                            break;
                        default:
                            break;

                    }
                }

                // Default order is by username when no usable sort field is given.
                string sort = " ORDER BY username ";

                string sortField = Paging.sortField.ToString().Trim();
                // The sort field is used only if it has letters, digits, underscores or dots, such
                // as "prsn.surname". Anything else, including spaces, keeps the default order.
                if (sortField.Length > 0 && System.Text.RegularExpressions.Regex.IsMatch(sortField, "^[A-Za-z0-9_.]+$"))
                {
                    // Any trimmed, case-insensitive "desc" gives DESC, and anything else,
                    // including null, gives ASC. person_id is added as a second key. For example,
                    // "surname" with "desc" gives "ORDER BY surname DESC, person_id".
                    sort = "ORDER BY " + sortField + " " + (string.Equals((Paging.sortOrder ?? "").Trim(), "DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC") + ", person_id  ";
                }

                // Database.SqlQuery passes the {0}..{3} values as parameters: company id, the
                // combined filter and sort text, an empty string and the upper-cased language
                // code.
                List<CompanyUserSearch> returnData = db.Database.SqlQuery<CompanyUserSearch>(
                    "select * from search_company_users({0}, {1}, {2}, {3})",
                    LoginUser.company,
                    sqlFilter + sort,
                    "",
                    LoginUser.language.ToUpper()).ToList();

                return returnData;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:Users", "Filters" + Paging.filter);
                return null;
            }
        }
    }
}

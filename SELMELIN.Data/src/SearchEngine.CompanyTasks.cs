/*
 * Provides task search and many small lookups for a company: stores, task assignees, departments,
 * cron schedules, roles, task categories and fiscal periods. SearchCompanyTasks rewrites grouped
 * status filters into "in" lists and pages through SearchCompanyTaskRepository.
 * SearchCompanyDepartments and SearchTaskActionCategory use the PagingExtender and SQLExecute
 * Select path. The text lookups lowercase the search term, double its single quotes, and format it
 * into a LIKE query that returns id and description pairs as Generic_ListItem lists.
 * SearchCompanyTasks and SearchCompanyFiscalPeriod let exceptions reach the caller; all the other
 * methods log them and return null.
 */
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using BTInfra.Data;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Tasks;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Dynamic;
using System.Linq;
using static SELMELIN.POCOs.Enums;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        /// <summary>
        /// Returns one page of tasks together with the total row count and page count. The caller's
        /// Paging.filter is edited in place before the query runs.
        /// </summary>
        public Object SearchCompanyTasks(PagingQuery Paging, int companyID)
        {
            String criteria = String.Empty;
            Object tasks;
            dynamic filterParams = new System.Dynamic.ExpandoObject();
            int totalRows;
            int pageCount = 0;

            //These solve The projects nad the mine in progress for the status 40
            #region Custom Code that handles the request for the in progress status
            var folder = Paging.filter.Find(f => f.key == "folder");
            // A "folder" filter is renamed to "status" so that the status handling below also
            // covers it.
            if (folder != null) folder.key = "status";

            POCOs.Enums.TaskStatus status = POCOs.Enums.TaskStatus.InProgress;
            // Enum.TryParse accepts either a member name or a numeric string. When parsing fails,
            // including when there is no status filter, it sets status to the enum's default
            // value, replacing the InProgress initializer.
            Enum.TryParse<POCOs.Enums.TaskStatus>(Paging.filter.Find(f => f.key == "status")?.value, out status);

            switch (status)
            {
                // An InProgress status is widened to an "in" list that also covers MYINPROGRESS
                // and PROJECT. The numeric values are joined with commas.
                case TaskStatus.InProgress:
                    Paging.filter.Find(f => f.key == "status").value = String.Join(",", new List<String> {
                                            ((int)POCOs.Enums.TaskStatus.InProgress).ToString(),
                                            ((int)POCOs.Enums.TaskStatus.MYINPROGRESS).ToString(),
                                            ((int)POCOs.Enums.TaskStatus.PROJECT).ToString()
                                        });
                    Paging.filter.Find(f => f.key == "status").mark = "in";
                    break;
                // An on-hold status is widened the same way, to cover BLOCKED, WAITING and
                // INON_HOLD.
                case TaskStatus.INON_HOLD:
                    Paging.filter.Find(f => f.key == "status").value = String.Join(",", new List<String> {
                                            ((int)POCOs.Enums.TaskStatus.BLOCKED).ToString(),
                                            ((int)POCOs.Enums.TaskStatus.WAITING).ToString(),
                                            ((int)POCOs.Enums.TaskStatus.INON_HOLD).ToString()
                                        });
                    Paging.filter.Find(f => f.key == "status").mark = "in";
                    break;
            }
            #endregion

            // The repository connects with the "PgSqlServices" connection string through the
            // Npgsql provider, and uses task_id as its key column.
            Repositories.SearchCompanyTaskRepository _repo = new Repositories.SearchCompanyTaskRepository(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(),
                "Npgsql", "task_id");
            // The sort is always descending. The caller's sortOrder is not read here, only the
            // sort field, which defaults to task_id.
            var _p = new PagingParams<string>()
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("task_id") },
                orderByDesc = true,
            };

            if (Paging.filter.Count > 0)
            {
                // FiltersAndWhere fills filterParams and criteria through ref. The same pair is
                // then used for both the data query and the count query, so the two agree.
                FiltersAndWhere(ref filterParams, ref criteria, Paging);
                tasks = _repo.GetData(filterParams, criteria, pagingParams: _p);
                totalRows = _repo.GetTotalCount(filterParams, criteria, pagingParams: _p);
            }
            else
            {
                // Without filters, both the count and the page cover every task the repository can
                // see.
                totalRows = _repo.GetTotalCount(pagingParams: _p); // Should return the count for all records
                tasks = _repo.GetData(pagingParams: _p).ToList();
            }

            // Pages are rounded up, and a pageSize of zero or less is treated as 1. For example,
            // 45 rows with pageSize 20 gives 2.25, which rounds up to 3 pages.
            pageCount = (int)Math.Ceiling((double)totalRows / (Int32.Parse(Paging.pageSize) > 0 ? Int32.Parse(Paging.pageSize) : 1));
            // Zero rows still reports one page.
            pageCount = pageCount > 0 ? pageCount : 1;

            return new
            {
                totalPages = pageCount,
                totalRows = totalRows,
                taskList = tasks,
            };
        }
        /// <summary>
        /// Looks up stores of the current profile's company whose code or description contains the
        /// term, ignoring case. Each store comes back as its id and a "code - description" label.
        /// </summary>
        public List<Generic_ListItem> SearchCompanyStores(string param)
        {
            try
            {
                List<Generic_ListItem> returnList = new List<Generic_ListItem>();
                // A null term returns an empty list instead of running a query.
                if (param == null)
                {
                    return new List<Generic_ListItem>();
                }

                param = param.Replace("'", "''");
                String series = String.Empty;

                // Both the term and the columns are lowercased, so the LIKE match ignores case.
                series = String.Format(@"select store_id as id, (store_code || ' - ' || description ) as description from company_stores where (lower(store_code) like '%{0}%' OR lower(description) like '%{0}%') AND company_id = {1};", param.Replace("'", "''").ToLower(), CurrentProfile.LoginUser.company);

                using (SQLExecute _executor = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    returnList = _executor.Query<Generic_ListItem>(series);
                }
                return returnList;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:SearchCompanyDepartmentsByParam", "Search Parameter: " + param);
                return null;
            }
        }

        /// <summary>
        /// Looks up people of one store by first name, last name, employee code or username. When
        /// AllAssignees is set, any linked person can match. Otherwise, when WorkingDay is set,
        /// only people with an entry in today's shift table can match. AllAssignees wins when both
        /// flags are true.
        /// </summary>
        public List<Generic_ListItem> SearchCompanyTaskAssignees(string param, bool AllAssignees, bool WorkingDay, int StoreID)
        {
            try
            {
                List<Generic_ListItem> returnList = new List<Generic_ListItem>();
                if (param == null)
                {
                    return new List<Generic_ListItem>();
                }

                param = param.Replace("'", "''");
                String series = String.Empty;

                if (AllAssignees)
                {
                    // In a SQL LIKE pattern, "_" matches any single character. Prefixing it with a
                    // backslash, PostgreSQL's default LIKE escape, makes it match a literal
                    // underscore.
                    if (param.Contains("_"))
                    {
                        param = param.Replace("_", "\\_");
                    }
                    // The store is chosen by company_stores.store_id. The label joins employee
                    // code, username and full name, for example "E1 - jdoe - Jane Doe".
                    series = String.Format(@"SELECT
	                            person.person_id AS ID,
	                            (
		                            person.employee_code || ' - ' || person.username || ' - ' || person.first_name || ' ' || person.last_name
	                            ) AS description
                            FROM
	                            person
                            LEFT JOIN company_store_users ON company_store_users.user_id = person.person_id
                            LEFT JOIN company_stores ON company_stores.store_id = company_store_users.store_id
                            WHERE
	                            (
		                            LOWER (first_name) LIKE '%{0}%'
		                            OR LOWER (last_name) LIKE '%{0}%'
                                    OR LOWER (employee_code) LIKE '%{0}%'
                                    OR LOWER (username) LIKE '%{0}%'
	                            )
                            AND company_stores.store_id = {1};", param.Replace("'", "''").ToLower(), StoreID.ToString());
                }
                else if (WorkingDay)
                {
                    if (param.Contains("_"))
                    {
                        param = param.Replace("_", "\\_");
                    }
                    // The INNER JOIN on company_store_salesman_today_shifts keeps only people
                    // whose employee_code appears as a shift's employee.
                    series = String.Format(@"SELECT
	                            person.person_id AS ID,
	                            (
		                            person.employee_code || ' - ' || person.username || ' - ' || person.first_name || ' ' || person.last_name
	                            ) AS description
                            FROM
	                            person
                            LEFT JOIN company_store_users ON company_store_users.user_id = person.person_id
                            LEFT JOIN company_stores ON company_stores.store_id = company_store_users.store_id
                            INNER JOIN company_store_salesman_today_shifts ON person.employee_code = company_store_salesman_today_shifts.employee
                            WHERE
	                            (
		                            LOWER (first_name) LIKE '%{0}%'
		                            OR LOWER (last_name) LIKE '%{0}%'
                                    OR LOWER (employee_code) LIKE '%{0}%'
                                    OR LOWER (username) LIKE '%{0}%'
	                            )
                            AND company_stores.store_id = {1};", param.Replace("'", "''").ToLower(), StoreID.ToString());
                }
                using (SQLExecute _executor = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    returnList = _executor.Query<Generic_ListItem>(series);
                }
                return returnList;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:SearchCompanyDepartmentsByParam", "Search Parameter: " + param);
                return null;
            }
        }

        /// <summary>
        /// Lists a company's non-deleted departments whose code or description contains the term. A
        /// null term becomes empty, and LIKE '%%' then matches every department.
        /// </summary>
        public List<Generic_ListItem> SearchCompanyDepartmentsByParam(string param, int companyID)
        {
            try
            {
                if (param == null)
                {
                    param = String.Empty;
                }

                // In the format, {1} is the company id and {0} is the lowercased term with its
                // quotes doubled.
                string series = String.Format("select id,description from company_department where is_deleted=false AND company_id={1} AND (lower(code) like '%{0}%' OR lower(description) like '%{0}%');", param.Replace("'", "''").ToLower(), companyID);
                using (SQLExecute _executor = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo())) { return _executor.Query<Generic_ListItem>(series); }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCompanyDepartmentsByParam", "Search Parameter: " + param);
                return null;
            }
        }

        /// <summary>
        /// Lists a company's cron schedules whose title contains the term. A null term returns all
        /// of the company's schedules.
        /// </summary>
        public List<Generic_ListItem> SearchCronSchedulesByParam(string param, int companyID)
        {
            try
            {
                if (param == null)
                {
                    param = String.Empty;
                }

                string series = String.Format("select schedule_id as id, title as description from company_cron_schedule where lower(title) like '%{0}%' AND company_id={1};", param.Replace("'", "''").ToLower(), companyID);
                using (SQLExecute _executor = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo())) { return _executor.Query<Generic_ListItem>(series); }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCronSchedulesByParam", "Parameter: " + param + " ,CompanyID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Lists a company's roles whose description contains the term. A null term returns all of
        /// the company's roles.
        /// </summary>
        public List<Generic_ListItem> SearchCompanyReviewRoleByParam(string param, int companyID)
        {
            try
            {
                if (param == null)
                {
                    param = String.Empty;
                }

                string series = String.Format("select role_id as id, description from company_role where lower(description) like '%{0}%' AND company_id={1};", param.Replace("'", "''").ToLower(), companyID);
                using (SQLExecute _executor = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo())) { return _executor.Query<Generic_ListItem>(series); }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCompanyRoleByParam", "Search Parameter: " + param + " ,CompanyID: " + companyID);
                return null;
            }
        }


        /// <summary>
        /// Lists roles that tasks can be reassigned to, optionally with an "All Roles" entry at the
        /// top.
        /// </summary>
        public List<Generic_ListItem> SearchCompanyReassignRoleByParam(string param, int companyID, bool expectCustomAllRoles)
        {
            try
            {
                List<Generic_ListItem> returnList = new List<Generic_ListItem>();
                if (param == null)
                {
                    param = String.Empty;
                }

                // The CTE area_managers collects the roles that hold permission code 9030 at a
                // value of at least Enabled. The first SELECT returns each role paired with any
                // tag found through the salesman role mapping: code is the tag id, and the
                // description joins role and tag. Where no tag exists, code is 0 and the
                // description is the role alone. UNION adds every plain role with code 0 and drops
                // duplicates. EXCEPT is applied to the whole union and removes plain rows for
                // roles that have ManageAreaTasks enabled, are in area_managers, or have
                // AccessAllStores below Enabled. EXCEPT compares entire rows, so only rows of the
                // form (id, 0, plain description) are removed.
                string series = String.Format(@"WITH area_managers AS(
                                            	SELECT company_role.role_id
                                            	FROM company_role
                                            	LEFT JOIN company_role_module_permissions p ON p.role_id = company_role.role_id
                                            	LEFT JOIN sys_module_permissions m ON m.pcode = p.pcode
                                            	WHERE p.pcode = 9030 AND p.permission_value_pcode >= {2}
                                            )
                                            SELECT role_id AS ID,
	                                            CASE
                                            WHEN company_tag.tag_id IS NULL THEN
	                                            0
                                            ELSE
	                                            company_tag.tag_id
                                            END AS code,
                                             CASE
                                            WHEN company_tag.tag_id IS NULL THEN
	                                            company_role.description
                                            ELSE
	                                            company_role.description || ' - ' || company_tag.description
                                            END AS description
                                            FROM
	                                            company_role
                                            LEFT JOIN import_sync_daily_salesman_role_trans ON import_sync_daily_salesman_role_trans.selmelin_role = company_role.code
                                            LEFT JOIN company_tag ON company_tag.code = import_sync_daily_salesman_role_trans.source_category
                                            WHERE
                                            (LOWER(company_role.description) like '%{0}%' OR LOWER(company_tag.description) like '%{0}%') AND
	                                             company_role.company_id={1}
                                            UNION
                                            SELECT role_id AS ID,
	                                            0 AS code,
                                              description
                                            FROM
	                                            company_role
                                            WHERE
                                            (LOWER(company_role.description) like '%{0}%') AND
	                                             company_role.company_id={1}
                                            EXCEPT
                                            SELECT DISTINCT ON (company_role.role_id)
                                            	company_role.role_id AS ID,
                                            	0 AS code,
                                            	company_role.description
                                            FROM
                                            	company_role
                                            LEFT JOIN company_role_module_permissions p ON p.role_id = company_role.role_id
                                            LEFT JOIN sys_module_permissions m ON m.pcode = p.pcode
                                            WHERE
                                            	company_role.company_id ={1}
                                            AND (	(p.pcode = {3} AND p.permission_value_pcode = {2}) OR (company_role.role_id IN (SELECT * FROM area_managers)) OR (p.pcode ={4} AND p.permission_value_pcode < {2}) ) ;", param.Replace("'", "''").ToLower(), companyID, (int)PermissionType.Enabled, (int)ModulePermission.SelmelinStore_ManageAreaTasks, (int)ModulePermission.SelmelinStore_AccessAllStores);

                using (SQLExecute _executor = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    returnList = _executor.Query<Generic_ListItem>(series);
                }

                // "All Roles" is added with id -1 when the term is empty or is part of "all
                // roles". For example, "rol" adds it and "x" does not.
                if (expectCustomAllRoles)
                {
                    String all = "All Roles";
                    if (all.ToLower().Contains(param.ToLower()) || String.IsNullOrEmpty(param))
                    {
                        returnList.Insert(0, new Generic_ListItem() { id = -1, description = all, code = "0", });
                    }
                }
                return returnList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCompanyRoleByParam", "Search Parameter: " + param + " ,CompanyID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Lists a company's non-deleted task action categories whose code or description contains
        /// the term. A null term matches every category.
        /// </summary>
        public List<Generic_ListItem> SearchTaskCategoriesByParam(string param, int companyID)
        {
            try
            {
                if (param == null)
                {
                    param = String.Empty;
                }
                string series = String.Format("select id,description from task_action_category where is_deleted=false AND company_id={1} AND (lower(code) like '%{0}%' OR lower(description) like '%{0}%');", param.Replace("'", "''").ToLower(), companyID);
                using (SQLExecute _executor = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo())) { return _executor.Query<Generic_ListItem>(series); }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchTaskCategoriesByParam", "Search Parameter: " + param);
                return null;
            }
        }

        /// <summary>
        /// Lists the current profile's company's non-deleted departments through the extender
        /// pipeline. The default order is code ascending.
        /// </summary>
        public Object SearchCompanyDepartments(LoginInfo loginInfo, PagingQuery Paging, string query)
        {
            try
            {
                // Both required filters are added to the caller's Paging.filter. The company id
                // comes from CurrentProfile, not from loginInfo.
                Paging.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "equals",
                    value = CurrentProfile.LoginUser.company.ToString()
                });
                Paging.filter.Add(new FilterNode()
                {
                    key = "is_deleted",
                    mark = "equals",
                    value = "false"
                });

                var sortCollections = new List<SortNode>()
                {
                    new SortNode("", dbSortDirection.ASCENDING)
                    {
                        key = "code",
                        order = dbSortDirection.ASCENDING
                    }
                };
                // A non-blank sortField replaces the default. Here only "DESC", in any letter
                // case, sorts descending; any other sortOrder sorts ascending.
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sortCollections = new List<SortNode>()
                    {
                        new SortNode("", dbSortDirection.ASCENDING)
                        {
                            key = Paging.sortField,
                            order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESCENDING : dbSortDirection.ASCENDING,
                        }
                    };
                }

                if (Paging.filter.Any(x => x.key == "type"))
                {
                    // A "type" filter whose first occurrence has the value "0" means no type
                    // restriction. RemoveAll then drops every "type" filter before the query is
                    // built.
                    if (Paging.filter.Where(x => x.key == "type").FirstOrDefault().value == "0") Paging.filter.RemoveAll(x => x.key == "type");
                }

                // A non-numeric paging string makes Int32.Parse throw, and the method then returns
                // null through the catch. A totalPages of zero or less becomes 1.
                var paging = new PagingExtender()
                {
                    totalPages = Int32.Parse(Paging.totalPages) > 0 ? Int32.Parse(Paging.totalPages) : 1,
                    totalRows = Int32.Parse(Paging.totalRows),
                    pageIndex = Int32.Parse(Paging.pageIndex),
                    pageSize = Int32.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "")
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sortCollections,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                    {
                    }
                };

                dynamic returnResults = new System.Dynamic.ExpandoObject();
                using (SQLExecute _executor = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    returnResults = _executor.Select<CompanyDepartments>(paging.GetExtender<CompanyDepartments>(dbType.PostgreSQL), false);
                }

                return returnResults;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:SearchCompanyDepartments", "");
                return null;
            }
        }

        /// <summary>
        /// Lists a company's non-deleted task action categories with the same filter, sort and type
        /// handling as SearchCompanyDepartments. Here the company id comes from the companyID
        /// argument.
        /// </summary>
        public Object SearchTaskActionCategory(int companyID, PagingQuery Paging, string query)
        {
            try
            {
                Paging.filter.Add(new FilterNode()
                {
                    key = "company_id",
                    mark = "equals",
                    value = companyID.ToString()
                });
                Paging.filter.Add(new FilterNode()
                {
                    key = "is_deleted",
                    mark = "equals",
                    value = "false"
                });

                var sortCollections = new List<SortNode>()
                {
                    new SortNode("", dbSortDirection.ASCENDING)
                    {
                        key = "code",
                        order = dbSortDirection.ASCENDING
                    }
                };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sortCollections = new List<SortNode>()
                    {
                        new SortNode("", dbSortDirection.ASCENDING)
                        {
                            key = Paging.sortField,
                            order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESCENDING : dbSortDirection.ASCENDING,
                        }
                    };
                }

                if (Paging.filter.Any(x => x.key == "type"))
                {
                    if (Paging.filter.Where(x => x.key == "type").FirstOrDefault().value == "0") Paging.filter.RemoveAll(x => x.key == "type");
                }

                var paging = new PagingExtender()
                {
                    totalPages = Int32.Parse(Paging.totalPages) > 0 ? Int32.Parse(Paging.totalPages) : 1,
                    totalRows = Int32.Parse(Paging.totalRows),
                    pageIndex = Int32.Parse(Paging.pageIndex),
                    pageSize = Int32.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "")
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sortCollections,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                    {
                    }
                };

                dynamic returnResults = new System.Dynamic.ExpandoObject();
                using (SQLExecute _executor = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    returnResults = _executor.Select<TaskActionCategory>(paging.GetExtender<TaskActionCategory>(dbType.PostgreSQL), false);
                }

                return returnResults;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SearchEngine:SearchCompanyDepartments", "");
                return null;
            }
        }

        /// <summary>
        /// Lists a company's fiscal periods whose description contains the term, newest end date
        /// first. It has no catch, so exceptions reach the caller.
        /// </summary>
        public List<Generic_ListItem> SearchCompanyFiscalPeriod(string param, int companyID)
        {
            if (String.IsNullOrEmpty(param))
            {
                param = String.Empty;
            }
            // The NOT(...) clause excludes any period that covers exactly one whole calendar
            // month. The first day of the start month plus one month minus one day gives that
            // month's length. A period is excluded when its inclusive day span equals that length
            // and it starts and ends in the same month and year. For example, a period from the
            // 1st to the 30th of a 30-day month has a span of 30 - 1 + 1 = 30 and is excluded.
            String query = String.Format(@"select period_id as id,description
											from company_fiscal_periods
											where company_id={0} AND lower(description) like '%{1}%' 
                                            AND NOT(
                                                DATE_PART('days', DATE_TRUNC('month', datefrom::DATE) + '1 MONTH'::INTERVAL - '1 DAY'::INTERVAL) = (dateto::DATE - datefrom::DATE + 1)
                                                AND date_part('month', datefrom) = date_part('month', dateto) 
                                                AND date_part('year', datefrom) = date_part('year', dateto)
                                            )
                                            order by dateto desc", companyID, param.Replace("'", "''").ToLower());
            if (String.IsNullOrEmpty(param))
            {
                // With no search term, the result is limited to the 15 periods with the latest end
                // dates. With a term, every match is returned.
                query = String.Format("select * from ({0}) d limit 15;", query);
            }
            List<Generic_ListItem> returnList = new List<Generic_ListItem>();

            using (SQLExecute _executor = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
            {
                returnList = _executor.Query<Generic_ListItem>(query);
            }

            return returnList;
        }
    }
}

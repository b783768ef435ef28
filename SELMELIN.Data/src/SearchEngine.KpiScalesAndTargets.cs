/*
 * Runs company-scoped searches for scorecard data. It has three paged list searches, over KPI
 * scale item templates, ranking parameters and KPI scale items, and lookup queries that feed
 * target pickers and a team-member dropdown. Each paged search adds the current company and a
 * not-deleted filter to the caller's PagingQuery, picks a sort, converts the query into a
 * PagingExtender and hands it to SQLExecute.Select for the matching POCO type. The lookups build
 * SQL text directly, run it through SQLExecute.Query and return value/text rows, where the value
 * starts with a short prefix naming the kind of target. All methods except GetTeamMembers log
 * failures and return null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;

using SELMELIN.POCOs;
using Newtonsoft.Json.Linq;
using SELMELIN.POCOs.ScorecardsNew;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        /// <summary>
        /// Returns one page of KPI scale item templates for the logged-in user's company, excluding
        /// deleted rows; loginInfo and query are not read.
        /// </summary>
        public object SearchKpiScaleItemTemplates(LoginInfo loginInfo, PagingQuery Paging, string query)
        {
            try
            {
                // The company comes from CurrentProfile, not from loginInfo. Both filters are
                // appended to the caller's own list, so a PagingQuery object that is reused keeps
                // gaining these entries.
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });
                // Title ascending is the default. A non-blank sortField replaces it, and only a
                // sortOrder equal to "DESC" in any letter case sorts descending: "desc" gives
                // DESC, while "down" gives ASC. A null sortField throws here and ends in the
                // catch.
                List<SortNode> usersortlist = new List<SortNode>() { new SortNode() { key = "title", order = dbSortDirection.ASC } };
                if (Paging.sortField.ToString().Trim().Length > 0) { usersortlist = (new List<SortNode>() { new SortNode() { key = Paging.sortField, order = Paging.sortOrder.ToUpper().Equals("DESC") ? dbSortDirection.DESC : dbSortDirection.ASC } }); }
                // A type value of "0" means no type restriction. If the first type filter holds
                // "0", every type filter is removed: type=0 adds no condition, while type=2 stays
                // as a filter.
                if (Paging.filter.Any(x => x.key == "type"))
                {
                    if (Paging.filter.Where(x => x.key == "type").FirstOrDefault().value == "0")
                    {
                        Paging.filter.RemoveAll(x => x.key == "type");
                    }
                }
                // The paging fields are strings parsed with int.Parse, so non-numeric text throws
                // and the method returns null. A totalPages of 0 or below becomes 1. Filters are
                // copied into the data library's own FilterNode type.
                PagingExtender pe = new PagingExtender
                {
                    totalPages = (int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1),
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = usersortlist,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };
                dynamic rows = new System.Dynamic.ExpandoObject();
                // The connection is disposed when the using block ends, after Select has produced
                // the rows.
                using (var se = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    rows = se.Select<SELMELIN.POCOs.ScorecardsNew.KpiScaleItemTemplates>(pe.GetExtender<SELMELIN.POCOs.ScorecardsNew.KpiScaleItemTemplates>(), false);
                }
                return rows;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. Callers get null rather than an empty
                // result and must treat null as failure.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchKpiScaleItemTemplates", "");
                return null;
            }
        }

        /// <summary>
        /// Runs the same steps as SearchKpiScaleItemTemplates, with the same defaults and "0" type
        /// handling, but selects RankingParametersManagement rows.
        /// </summary>
        public object SearchRankingParametersManagement(LoginInfo loginInfo, PagingQuery Paging, string query)
        {
            try
            {
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });
                List<SortNode> usersortlist = new List<SortNode>() { new SortNode() { key = "title", order = dbSortDirection.ASC } };
                if (Paging.sortField.ToString().Trim().Length > 0) { usersortlist = (new List<SortNode>() { new SortNode() { key = Paging.sortField, order = Paging.sortOrder.ToUpper().Equals("DESC") ? dbSortDirection.DESC : dbSortDirection.ASC } }); }
                if (Paging.filter.Any(x => x.key == "type"))
                {
                    if (Paging.filter.Where(x => x.key == "type").FirstOrDefault().value == "0")
                    {
                        Paging.filter.RemoveAll(x => x.key == "type");
                    }
                }
                PagingExtender pe = new PagingExtender
                {
                    totalPages = (int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1),
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = usersortlist,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };
                dynamic rows = new System.Dynamic.ExpandoObject();
                using (var se = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    rows = se.Select<SELMELIN.POCOs.ScorecardsNew.RankingParametersManagement>(pe.GetExtender<SELMELIN.POCOs.ScorecardsNew.RankingParametersManagement>(), false);
                }
                return rows;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchRankingParametersManagement", "");
                return null;
            }
        }

        /// <summary>
        /// Runs the same steps as SearchKpiScaleItemTemplates but selects KpiScaleItem rows.
        /// </summary>
        public object SearchKpiScaleItem(LoginInfo loginInfo, PagingQuery Paging, string query)
        {
            try
            {
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });
                List<SortNode> usersortlist = new List<SortNode>() { new SortNode() { key = "title", order = dbSortDirection.ASC } };
                if (Paging.sortField.ToString().Trim().Length > 0) { usersortlist = (new List<SortNode>() { new SortNode() { key = Paging.sortField, order = Paging.sortOrder.ToUpper().Equals("DESC") ? dbSortDirection.DESC : dbSortDirection.ASC } }); }
                if (Paging.filter.Any(x => x.key == "type"))
                {
                    if (Paging.filter.Where(x => x.key == "type").FirstOrDefault().value == "0")
                    {
                        Paging.filter.RemoveAll(x => x.key == "type");
                    }
                }
                PagingExtender pe = new PagingExtender
                {
                    totalPages = (int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1),
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = usersortlist,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>(),
                };
                dynamic rows = new System.Dynamic.ExpandoObject();
                using (var se = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    rows = se.Select<SELMELIN.POCOs.ScorecardsNew.KpiScaleItem>(pe.GetExtender<SELMELIN.POCOs.ScorecardsNew.KpiScaleItem>(), false);
                }
                return rows;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchKpiScaleItem", "");
                return null;
            }
        }


        /// <summary>
        /// Searches users and roles of a company as scorecard targets. A null param returns an
        /// empty list without querying. An empty string does reach the query, and its LIKE '%%'
        /// then matches every user and role row with non-null text.
        /// </summary>
        public List<ScorecardTargetDTO> SearchScorecardUserRoleTargets(string param, int companyID)
        {
            try
            {
                if (param == null)
                {
                    return new List<ScorecardTargetDTO>();
                }

                // Doubling single quotes keeps the search text inside the SQL string literal, so
                // O'Neil becomes O''Neil.
                param = param.Replace("'", "''");

                // {0} is the lowercased search text and {1} the company id. Users match on
                // username or employee code and are shown by code and name with a u_ prefix on
                // person_id; roles match on description with an r_ prefix. UNION also drops
                // duplicate rows.
                string strSQL = String.Format(@"select 'u_'||u.person_id as value, ('User: ' || u.employee_code || '-' || u.last_name || ' ' || u.first_name ) as text FROM person u INNER JOIN company_people r ON u.person_id = r.person_id WHERE company_id = {1} AND (lower(username) like '%{0}%' or lower(employee_code) like '%{0}%')
                                              UNION
                                              select 'r_'||role_id as value, 'Role: ' || description as text from company_role where company_id = {1} AND lower(description) like '%{0}%'", param.ToLower(), companyID.ToString());


                using (var se = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return se.Query<ScorecardTargetDTO>(strSQL);
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchScorecardUserRoleTargets", "Search Parameter: " + param);
                return null;
            }
        }

        /// <summary>
        /// Searches stores, areas and groups of a company as scorecard targets. A null or empty
        /// param becomes "" and so matches every row.
        /// </summary>
        public List<ScorecardTargetDTO> SearchScorecardStoreGroupAreaTargets(string param, int companyID)
        {
            try
            {
                param = (String.IsNullOrEmpty(param)) ? "" : param.Replace("'", "''");
                // The three branches return stores (active ones only) prefixed s_, areas prefixed
                // a_ and groups prefixed g_, each labelled in the text and matched on description,
                // with stores also matched on store_code.
                string strSQL = $@" select 's_'||store_id as value,
												'Store: ' || store_code||' - '||description as text
												from company_stores
				                                where active=true
													AND company_id = {companyID.ToString()}
													AND (lower(description) like '%{param.ToLower()}%' or lower(store_code) like '%{param.ToLower()}%')
												UNION
												select 'a_'||store_area_id as value,
														    'Area: ' || area_code ||' - '|| description as text
												from company_store_area
												where company_id = {companyID.ToString()} AND lower(description) like '%{param.ToLower()}%'
                                                UNION
			                                    SELECT 'g_' || store_group_id AS VALUE,
						                        	'Group: ' || group_code || ' - ' || description AS TEXT
						                        FROM company_store_group
						                        WHERE company_id = {companyID.ToString()} AND LOWER (description) LIKE '%{param.ToLower()}%'";

                // Only an empty search is capped. Wrapping the whole UNION in a subquery makes the
                // limit of 20 apply to the combined result, not to one branch.
                if (String.IsNullOrEmpty(param))
                {
                    strSQL = $"select * from ({strSQL}) x limit 20;";
                }

                List<ScorecardTargetDTO> lSTDTO = new List<ScorecardTargetDTO>();

                using (var se = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    lSTDTO = se.Query<ScorecardTargetDTO>(strSQL);
                }

                // OrderByDescending on a bool is a stable sort, so every row whose value contains
                // "g" moves first, which includes all g_ group rows. The other rows keep the order
                // the database returned.
                lSTDTO = lSTDTO.OrderByDescending(u => u.value.Contains("g")).ToList();

                return lSTDTO;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchScorecardStoreGroupAreaTargets", "Search Parameter: " + param);
                return null;
            }
        }

        /// <summary>
        /// Searches only the company's store areas by description, returning a_ values with text
        /// that has no "Area:" label. As with stores and groups, an empty search is capped at 20
        /// rows.
        /// </summary>
        public List<ScorecardTargetDTO> SearchScorecardAreaTargets(string param, int companyID)
        {
            try
            {
                param = (String.IsNullOrEmpty(param)) ? "" : param.Replace("'", "''");
                string strSQL = $@"select 'a_'||store_area_id as value,
														    area_code ||' - '|| description as text
														from company_store_area
														where company_id = {companyID.ToString()} AND lower(description) like '%{param.ToLower()}%'";

                if (String.IsNullOrEmpty(param))
                {
                    strSQL = $"select * from ({strSQL}) x limit 20;";
                }

                List<ScorecardTargetDTO> lSTDTO = new List<ScorecardTargetDTO>();

                using (var se = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    lSTDTO = se.Query<ScorecardTargetDTO>(strSQL);
                }

                return lSTDTO;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchScorecardStoreGroupAreaTargets", "Search Parameter: " + param);
            }
            // This is reached only after the catch has logged an error.
            return null;
        }
        /// <summary>
        /// Lists the people assigned to one store for a dropdown, where teamID is compared against
        /// store_id. There is no try/catch, so database errors reach the caller instead of becoming
        /// null.
        /// </summary>
        public List<Generic_DropdownList> GetTeamMembers(int teamID, int personID, int companyID)
        {
            string sql = $@"SELECT p.employee_code || ' - ' || p.last_name ||' '|| p.first_name as text, p.person_id as value
							FROM company_store_users csu
							JOIN person p ON csu.user_id = p.person_id
							WHERE csu.company_id = {companyID} AND csu.store_id = {teamID};";

            using (var se = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
            {
                return se.Query<Generic_DropdownList>(sql);
            }
        }
    }
}

/*
 * Runs paged, filtered and sorted reads of campaign task rows against a PostgreSQL-dialect query
 * built by the Binarytree data layer. Each method appends fixed filters for the company, the
 * campaign and non-deleted rows to the caller's paging request. It then converts the request into
 * a PagingExtender, runs one Select inside a disposed SQLExecute and repackages the result. Any
 * exception is logged and turns into a null return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
 
using Binarytree.Data;
using Binarytree.Data.Extenders;
 
using System.Data;

using Binarytree.Data.Configuration;
using SELMELIN.POCOs.Campaign;

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        /// <summary>
        /// Returns an anonymous object with pages, Data, Records and pageCurrent for
        /// CampaignTaskView rows of one campaign, or null on any error.
        /// </summary>
        public object SearchCampaignPersons(LoginInfo LoginUser, PagingQuery Paging, string language = "en", int campaign_id = 0)
        {
            try
            {
                // A null filter list is replaced so the Adds below cannot throw; the fixed filters
                // are added to the caller's own list, so reusing one PagingQuery adds them again.
                if (Paging.filter == null)
                {
                    Paging.filter = new List<FilterNode>();
                }

                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                Paging.filter.Add(new FilterNode { key = "campaign_id", mark = "equals", value = campaign_id.ToString() });
                Paging.filter.Add(new FilterNode { key = "is_deleted", mark = "equals", value = "false" }); 

                // Rows are ordered by start_date ascending unless a sort field is supplied.
                var _sort = new List<SortNode> { new SortNode { key = "start_date", order = Binarytree.Data.Enums.dbSortDirection.asc } };
                // Only a non-blank sortField overrides the default. Only sortOrder equal to "DESC"
                // in any case sorts descending, so "desc" gives descending but "descending" gives
                // ascending.
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    _sort = new List<SortNode> { new SortNode { key = Paging.sortField, order = (Paging.sortOrder.ToUpper() == "DESC" ? Binarytree.Data.Enums.dbSortDirection.desc : Binarytree.Data.Enums.dbSortDirection.asc) } };
                }

                // Paging strings are parsed with int.Parse, so a non-numeric value throws and ends
                // in the null return. A totalPages of "0" or below becomes 1.
                PagingExtender pging = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = _sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic _result = new System.Dynamic.ExpandoObject();
                // The connection is opened for this single Select and disposed right after it.
                using (SQLExecute exec = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    _result = exec.Select<CampaignTaskView>(pging.GetExtender<CampaignTaskView>(Binarytree.Data.Enums.dbType.pgsql), false);
                }             

                // The select result is read by reflection, so a missing property makes GetValue
                // throw and the method return null; pageCurrent echoes the request's pageIndex
                // string unchanged.
                return new
                {
                    pages = _result.GetType().GetProperty("pages").GetValue(_result, null),
                    Data = _result.GetType().GetProperty("Data").GetValue(_result, null),
                    Records = _result.GetType().GetProperty("Records").GetValue(_result, null),
                    pageCurrent = Paging.pageIndex
                };
            }
            catch (Exception ex)
            {
                // Only the message is logged, and callers receive null.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCampaignPersons", "");
                return null;
            }
        }



        /// <summary>
        /// Same pipeline as SearchCampaignPersons, but selects CampaignTask rows and also narrows
        /// them to one person.
        /// </summary>
        public object SearchCampaignTasksCampaignBuild(LoginInfo LoginUser, PagingQuery Paging, string language = "en", int campaign_id = 0, int person_id = 0)
        {
            try
            {
                if (Paging.filter == null)
                {
                    Paging.filter = new List<FilterNode>();
                }

                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                Paging.filter.Add(new FilterNode { key = "campaign_id", mark = "equals", value = campaign_id.ToString() });
                Paging.filter.Add(new FilterNode { key = "is_deleted", mark = "equals", value = "false" });
                // With the default person_id of 0, this filter matches person_id equal to "0".
                Paging.filter.Add(new FilterNode { key = "person_id", mark = "equals", value = person_id.ToString() });

                var _sort = new List<SortNode> { new SortNode { key = "start_date", order = Binarytree.Data.Enums.dbSortDirection.asc } };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    _sort = new List<SortNode> { new SortNode { key = Paging.sortField, order = (Paging.sortOrder.ToUpper() == "DESC" ? Binarytree.Data.Enums.dbSortDirection.desc : Binarytree.Data.Enums.dbSortDirection.asc) } };
                }

                PagingExtender pging = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = _sort,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic _result = new System.Dynamic.ExpandoObject();
                using (SQLExecute exec = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // This differs from the first method in the row type, so the selected columns
                    // and table follow CampaignTask.
                    _result = exec.Select<CampaignTask>(pging.GetExtender<CampaignTask>(Binarytree.Data.Enums.dbType.pgsql), false);
                }

                			
                return new
                {
                    pages = _result.GetType().GetProperty("pages").GetValue(_result, null),
                    Data = _result.GetType().GetProperty("Data").GetValue(_result, null),
                    Records = _result.GetType().GetProperty("Records").GetValue(_result, null),
                    pageCurrent = Paging.pageIndex
                };
            }
            catch (Exception ex)
            {
                // Logs under the name SearchCampaignTasks and returns null.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCampaignTasks", "");
                return null;
            }
        }
    }
}

/*
 * Runs paged searches over SPIF lookup tables, analytics event types and company reminders. The
 * five SPIF searches add company and not-deleted filters to the caller's PagingQuery and choose a
 * sort. They then build a PagingExtender and pass it to SQLExecute.Select for the matching row
 * type. SearchAnalytics builds SQL text from permission checks and filter values, fetches every
 * matching row and pages the list in memory. The two reminder searches use
 * CompanyReminderRepository on the "PgSqlServices" connection string: one filters reminders by a
 * date window, the other pages through the repository. Each method catches any exception, logs its
 * message with a location tag and returns null.
 */
#region

using Microsoft.CSharp.RuntimeBinder;
using BTInfra.Data;
using Selmelin.Data.Services;
using SELMELIN.Data.Repositories;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Dynamic;
using System.Linq;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs.SpifNew;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using Binarytree.Data;

#endregion

namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        /// <summary>
        /// Returns whatever Db.Select yields for SPIFCategory rows of companyID that are not
        /// deleted, shaped by the paging and sort settings in Paging, or null after logging if any
        /// step throws.
        /// </summary>
        public dynamic SearchSPIFNewCategory(int companyID, PagingQuery Paging, string query)
        {
            try
            {
                // The two nodes are added to the caller's own Paging.filter list, so the caller's
                // object still holds them after the call. Reusing the same PagingQuery for a
                // second search adds a second pair.
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = companyID.ToString() });
                Paging.filter.Add(new FilterNode { key = "is_deleted", mark = "equals", value = "false" });
                dynamic response = null;

                // The default sort is code ascending. A non-blank sortField replaces the whole
                // list with one node, and only a sortOrder equal to "DESC" in any case sorts
                // descending. For example, sortField "name" with sortOrder "desc" gives name DESC,
                // while sortOrder "down" gives name ASC.
                List<SortNode> sorts = new List<SortNode>{
                    new SortNode{ key = "code", order = dbSortDirection.ASC }
                };
                // A null sortField throws here, and the catch block turns that into a logged null
                // result.
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sorts = new List<SortNode>{
                        new SortNode{ key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC }
                    };
                }



                // All paging values arrive as strings and go through int.Parse, so a blank or
                // non-numeric value throws FormatException and the method returns null. totalPages
                // is clamped to at least 1, so "0" or "-3" becomes 1. Filter nodes are copied into
                // the Binarytree FilterNode type field by field, and quickFilter stays empty.
                PagingExtender pageExt = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sorts,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                    {
                        
                    }
                };



                // A new connection is opened for each call, and the using block disposes it even
                // when Select throws.
                using (SQLExecute Db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    
                    // The generic argument to GetExtender and the log tag are the only differences
                    // between this method and the four SPIF searches that follow.
                    response = Db.Select(pageExt.GetExtender<SPIFCategory>(), false);
                }
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSPIFNewCategory", "");
                return null;
            }
        }

        /// <summary>
        /// Follows the same steps as SearchSPIFNewCategory, including the changes to the caller's
        /// filter list, but selects SPIFFamily rows.
        /// </summary>
        public dynamic SearchSPIFNewFamily(int companyID, PagingQuery Paging, string query)
        {
            try
            {
                // These nodes also change the caller's Paging.filter in place.
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = companyID.ToString() });
                Paging.filter.Add(new FilterNode { key = "is_deleted", mark = "equals", value = "false" });
                dynamic response = null;

                List<SortNode> sorts = new List<SortNode>{
                    new SortNode{ key = "code", order = dbSortDirection.ASC }
                };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sorts = new List<SortNode>{
                        new SortNode{ key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC }
                    };
                }



                PagingExtender pageExt = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sorts,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };    


                using (SQLExecute Db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    
                    // The extender is typed to SPIFFamily, so the rows come back as that type.
                    response = Db.Select(pageExt.GetExtender<SPIFFamily>(), false);
                }
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSPIFNewFamily", "");
                return null;
            }
        }

        /// <summary>
        /// Follows the same steps as SearchSPIFNewCategory but selects SPIFGroup rows and logs
        /// under the group tag.
        /// </summary>
        public dynamic SearchSPIFNewGroup(int companyID, PagingQuery Paging, string query)
        {
            try
            {
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = companyID.ToString() });
                Paging.filter.Add(new FilterNode { key = "is_deleted", mark = "equals", value = "false" });
                dynamic response = null;

                List<SortNode> sorts = new List<SortNode>{
                    new SortNode{ key = "code", order = dbSortDirection.ASC }
                };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sorts = new List<SortNode>{
                        new SortNode{ key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC }
                    };
                }



                PagingExtender pageExt = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sorts,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                   

                using (SQLExecute Db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    
                    // The row type here is SPIFGroup. The rest of the request matches the other
                    // SPIF searches.
                    response = Db.Select(pageExt.GetExtender<SPIFGroup>(), false);
                    
                }
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSPIFNewGroup", "");
                return null;
            }
        }

        /// <summary>
        /// Follows the same steps as SearchSPIFNewCategory but selects SPIFScope rows and logs
        /// under the scope tag.
        /// </summary>
        public dynamic SearchSPIFNewScope(int companyID, PagingQuery Paging, string query)
        {
            try
            {
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = companyID.ToString() });
                Paging.filter.Add(new FilterNode { key = "is_deleted", mark = "equals", value = "false" });
                dynamic response = null;

                List<SortNode> sorts = new List<SortNode>{
                    new SortNode{ key = "code", order = dbSortDirection.ASC }
                };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sorts = new List<SortNode>{
                        new SortNode{ key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC }
                    };
                }



                PagingExtender pageExt = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sorts,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                    {
                       
                    }
                };


                using (SQLExecute Db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    
                    // The row type here is SPIFScope.
                    response = Db.Select(pageExt.GetExtender<SPIFScope>(), false);
                }
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSPIFNewScope", "");
                return null;
            }
        }

        /// <summary>
        /// Follows the same steps as SearchSPIFNewCategory but selects SPIFType rows and logs under
        /// the type tag.
        /// </summary>
        public dynamic SearchSPIFNewType(int companyID, PagingQuery Paging, string query)
        {
            try
            {
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = companyID.ToString() });
                Paging.filter.Add(new FilterNode { key = "is_deleted", mark = "equals", value = "false" });
                dynamic response = null;

                List<SortNode> sorts = new List<SortNode>{
                    new SortNode{ key = "code", order = dbSortDirection.ASC }
                };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sorts = new List<SortNode>{
                        new SortNode{ key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.DESC : dbSortDirection.ASC }
                    };
                }



                PagingExtender pageExt = new PagingExtender
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode
                    {
                        key = f.key,
                        mark = f.mark,
                        value = f.value
                    }).ToList(),
                    sort = sorts,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                    {


                    }
                };


                using (SQLExecute Db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The row type here is SPIFType.
                    response = Db.Select(pageExt.GetExtender<SPIFType>(), false);
                }
                return response;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchSPIFNewType", "");
                return null;
            }
        }


        /// <summary>
        /// Lists analytics event types, or the user's saved entries of them, as one page plus total
        /// counts. Permissions and the person_id in the query come from CurrentProfile.LoginUser,
        /// not from the LoginUser argument.
        /// </summary>
        public dynamic SearchAnalytics(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                var currentUser = CurrentProfile.LoginUser;
                string filter_findfirstword = string.Empty;
                // Each module the current user lacks permission for appends a clause that excludes
                // its module_id. These clauses are added to both query forms below. A user without
                // SPIF and Targets access gets " and ... != 2  and ... != 4 ".
                if (!authManager.UserHasPermission(ModulePermission.SelmelinBusiness_SPIFModule, PermissionType.Enabled, currentUser.PersonRolePermissions))
                {
                    filter_findfirstword = filter_findfirstword + " and analytics_activity_module.module_id != 2 ";
                }
                if (!authManager.UserHasPermission(ModulePermission.SelmelinBusiness_Targets, PermissionType.Enabled, currentUser.PersonRolePermissions))
                {
                    filter_findfirstword = filter_findfirstword + " and analytics_activity_module.module_id != 4 ";
                }
                if (!authManager.UserHasPermission(ModulePermission.SelmelinBusiness_Questionnaires, PermissionType.Enabled, currentUser.PersonRolePermissions))
                {
                    filter_findfirstword = filter_findfirstword + " and analytics_activity_module.module_id != 1 ";
                }
                if (!authManager.UserHasPermission(ModulePermission.SelmelinBusiness_Scorecards, PermissionType.Enabled, currentUser.PersonRolePermissions))
                {
                    filter_findfirstword = filter_findfirstword + " and analytics_activity_module.module_id != 3 ";
                }
                string filter_entity_type = "";
                bool lower_entity_type = false;

                string type_findfirstword = string.Empty;
                // Only the first type_name node is used. Its value is lowercased and each single
                // quote is doubled before it goes inside a LIKE pattern, so "it's" becomes
                // "it''s". The non-saved query matches it against the event type description.
                // lower_entity_type also lets the saved branch match the same text against the
                // pinned name.
                if (Paging.filter.Any(x => x.key == "type_name"))
                {
                    FilterNode findfirstword = Paging.filter.Where(x => x.key == "type_name").FirstOrDefault();
                    type_findfirstword = findfirstword.value.ToLower().Replace("'", "''");
                    filter_entity_type = " and LOWER(analytics_activity_event_type.description) like '%" + findfirstword.value.ToLower().Replace("'", "''") + "%'";
                    lower_entity_type = true;
                }

                dynamic response = new System.Dynamic.ExpandoObject();

                using (SQLExecute Db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<FilterNode> myquickFilter = new List<FilterNode>();


                    // This extender is used only for pageIndex and pageSize in the in-memory
                    // paging below. Its filter is cleared at once, so Paging's filters never reach
                    // it. Filtering is done through the SQL text instead.
                    PagingExtender pageExt = new PagingExtender
                    {
                        totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                        totalRows = int.Parse(Paging.totalRows),
                        pageIndex = int.Parse(Paging.pageIndex),
                        pageSize = int.Parse(Paging.pageSize),
                        filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode
                        {
                            key = f.key,
                            mark = f.mark,
                            value = f.value
                        }).ToList(),

                        quickFilter = myquickFilter.Select(f => new Binarytree.Data.Extenders.FilterNode
                        {
                            key = f.key,
                            mark = f.mark,
                            value = f.value
                        }).ToList()
                    };
                    pageExt.filter.Clear();
                    string qry = "";
                    string filter_find = "";
                    bool savedItems = false;
                    // A type value of "2", "3" or "4" switches to the saved-items query on
                    // analytics_user_pinned. "3" keeps only favourites and "4" keeps only pinned
                    // entries. Any other value leaves savedItems false.
                    if (Paging.filter.Any(x => x.key == "type"))
                    {
                        FilterNode findfirst = Paging.filter.Where(x => x.key == "type").FirstOrDefault();
                        savedItems = findfirst.value == "2" || findfirst.value == "3" || findfirst.value == "4";
                        if (lower_entity_type && savedItems)
                        {
                            filter_find = " and LOWER(analytics_user_pinned.name) like '%" + type_findfirstword + "%'";
                        }
                        if (findfirst.value == "3")
                        {
                            filter_find += " and analytics_user_pinned.is_favourite='t'";
                        }
                        if (findfirst.value == "4")
                        {
                            filter_find += " and analytics_user_pinned.is_pinned='t'";
                        }
                    }

                    // Source "5" restricts to source_type 1 and "6" to source_type 2. qry is then
                    // set to the whole of filter_find, so any pinned clauses also go to the
                    // non-saved query. Other source values add no source clause. Without a source
                    // filter, qry defaults to source_type 1.
                    if (Paging.filter.Any(x => x.key == "source"))
                    {
                        FilterNode findfirst = Paging.filter.Where(x => x.key == "source").FirstOrDefault();
                        if (findfirst.value == "5")
                        {
                            filter_find += string.Format(" and analytics_activity_event_type.source_type={0}", 1);
                            qry = filter_find;
                        }
                        if (findfirst.value == "6")
                        {
                            filter_find += string.Format(" and analytics_activity_event_type.source_type={0}", 2);
                            qry = filter_find;
                        }
                    }
                    else
                    {
                        qry += string.Format(" and analytics_activity_event_type.source_type={0}", 1);
                    }
                    List<LogUserTypes> types = null;

                    // sortField is placed into the SQL only when it is non-blank and every
                    // character is a letter, digit, underscore or dot. Otherwise the default order
                    // is used. The direction is reduced to either DESC or ASC.
                    bool validSortField = Paging.sortField.ToString().Trim().Length > 0
                        && Paging.sortField.All(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '.');
                    string sortDirection = string.Equals(Paging.sortOrder, "desc", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";

                    if (savedItems)
                    {
                        // Saved items default to ordering by saved_id. A caller's sort keeps
                        // saved_id as the second key, so rows that tie on the sort field still
                        // come back in a stable order.
                        string orderby = " order by saved_id";
                        if (validSortField)
                        {
                            orderby = string.Format(" order by {0} {1},saved_id", Paging.sortField, sortDirection);
                        }
                        // The saved-items query is limited to the current person_id. filter_find,
                        // the permission exclusions and the order clause are appended in that
                        // order.
                        types = Db.Query<LogUserTypes>(@"select analytics_user_pinned.id saved_id, analytics_user_pinned.is_favourite,analytics_user_pinned.is_pinned, analytics_user_pinned.reference_id, analytics_user_pinned.batch_id, analytics_user_pinned.entity_type,analytics_activity_event_type.type_id,analytics_activity_event_type.entity_type,analytics_activity_event_type.is_object,analytics_user_pinned.name type_name,analytics_activity_module.description module_name from analytics_activity_event_type join analytics_activity_module on analytics_activity_module.module_id = analytics_activity_event_type.module_id join analytics_user_pinned on analytics_user_pinned.type_id = analytics_activity_event_type.type_id  where analytics_user_pinned.person_id = " + CurrentProfile.LoginUser.person_id + filter_find + filter_findfirstword + orderby);

                    }
                    else
                    {
                        // Non-saved results default to ordering by type_id.
                        string orderby = " order by type_id";
                        if (validSortField)
                        {
                            orderby = string.Format(" order by {0} {1}", Paging.sortField, sortDirection);
                        }
                        // Only active event types are returned. The source clause, the description
                        // match, the permission exclusions and the order clause are appended in
                        // that order.
                        types = Db.Query<LogUserTypes>(@"select analytics_activity_event_type.is_object,analytics_activity_event_type.entity_type,analytics_activity_event_type.type_id,analytics_activity_event_type.description type_name,analytics_activity_module.description module_name from analytics_activity_event_type join analytics_activity_module on analytics_activity_module.module_id = analytics_activity_event_type.module_id where analytics_activity_event_type.active = true " + qry + filter_entity_type + filter_findfirstword + orderby);
                    }

                    // Rows with entity_type 1 get the QUESTIONNAIRES reference code. The next loop
                    // handles entity_type 2, and rows with other entity types are left as the
                    // query returned them.
                    foreach (var item in types)
                    {
                        if (item.entity_type == 1)
                        {
                            item.reference_code = "QUESTIONNAIRES";
                        }
                    }

                    foreach (var item in types)
                    {
                        if (item.entity_type == 2)
                        {
                            item.reference_code = "SPIFS";
                        }
                    }

                    // The total is taken before paging because every matching row is fetched and
                    // then cut down in memory.
                    int TotalRowCount = types.Count;


                    // pageIndex is 1-based, so pageIndex 2 with pageSize 10 skips 10 rows and
                    // takes 10. A pageIndex of 0 or less makes the skip count zero or negative,
                    // which Skip treats as skipping nothing.
                    types = types.Skip(pageExt.pageSize * (pageExt.pageIndex - 1)).Take(pageExt.pageSize).ToList();



                    pageExt.filter.Clear();
                    int TotalPages = 0;

                    // This rounds up the page count. 25 rows at pageSize 10 gives 25/10 = 2 with
                    // remainder 5, so 3 pages. Zero rows gives 0 pages. A pageSize of 0 with rows
                    // present throws DivideByZeroException, which is logged and returns null.
                    if (TotalRowCount > 0)
                    {
                        TotalPages = TotalRowCount / pageExt.pageSize;
                        int mod = 0;
                        var rem = Math.DivRem(TotalRowCount, pageExt.pageSize, out mod);
                        if (mod > 0)
                        {
                            TotalPages++;
                        }
                    }

                    // The anonymous result carries pageCount, rowCount and the current page of
                    // rows under the name schedules.
                    return new { pageCount = TotalPages, rowCount = TotalRowCount, schedules = types };
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchAnalytics", "");
                return null;
            }
        }

        /// <summary>
        /// Returns the company's task reminders whose computed time falls strictly between
        /// start_date and due_date, as a List of CompanyReminder. Errors are logged under the
        /// SearchCompanyReminders tag.
        /// </summary>
        public dynamic SearchCompanyRemindersForActionTasks(DateTime start_date, DateTime due_date, int CompanyID)
        {
            try
            {
                var crRepo = new CompanyReminderRepository(
                    ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", "reminder_id");
                var companyReminds = crRepo.GetCompanyRemindersForMyTasks(CompanyID);
                var companyReminderList = new List<CompanyReminder>(); ;

                foreach (var item in companyReminds)
                {
                    // For reminder_event 3, and for event 1 with type 1, the time is start_date
                    // plus days and hours, and it must be earlier than due_date. For example, a
                    // Monday 09:00 start with 1 day and 2 hours gives Tuesday 11:00, which is kept
                    // if due_date is later than that.
                    switch (item.reminder_event)
                    {
                        case 3:
                            if ((start_date.AddDays(item.days)).AddHours(item.hours) < due_date)
                            {
                                companyReminderList.Add(item);
                            }
                            break;
                        // Event 1 with type 2 counts back from due_date. A due time of Friday
                        // 17:00 with 1 day and 0 hours gives Thursday 17:00, which is kept only if
                        // it is later than start_date.
                        case 1:
                            if (item.type == 1)
                            {
                                if ((start_date.AddDays(item.days)).AddHours(item.hours) < due_date)
                                {
                                    companyReminderList.Add(item);
                                }
                            }
                            else if (item.type == 2)
                            {
                                if ((due_date.AddDays(-item.days)).AddHours(-item.hours) > start_date)
                                {
                                    companyReminderList.Add(item);
                                }
                            }
                            break;
                        // Event 2 with type 1 adds the offset to due_date and keeps the reminder
                        // when the result is after start_date. Type 2 uses the same count-back
                        // test as event 1. Any other event or type value drops the reminder, and
                        // landing exactly on a boundary also excludes it.
                        case 2:
                            if (item.type == 1)
                            {
                                if ((due_date.AddDays(item.days)).AddHours(item.hours) > start_date)
                                {
                                    companyReminderList.Add(item);
                                }
                            }
                            else if (item.type == 2)
                            {
                                if ((due_date.AddDays(-item.days)).AddHours(-item.hours) > start_date)
                                {
                                    companyReminderList.Add(item);
                                }
                            }
                            break;
                    }
                }
                return companyReminderList;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCompanyReminders", string.Empty);
                return null;
            }

        }

        /// <summary>
        /// Load Company Reminders by combination of columns, sorting and paging information
        /// </summary>
        public dynamic SearchCompanyReminders(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                string filter = string.Empty;
                dynamic response = new System.Dynamic.ExpandoObject();
                dynamic records;
                int count;

                // The repository is built with the "PgSqlServices" connection string, the Npgsql
                // provider name and reminder_id as the key column.
                var crRepo = new CompanyReminderRepository(
                    ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", "reminder_id");

                // The company comes from the LoginUser argument. As in the SPIF searches, both
                // nodes are added to the caller's filter list.
                Paging.filter.Add(new FilterNode { key = "company_id", mark = "equals", value = LoginUser.company.ToString() });
                Paging.filter.Add(new FilterNode { key = "is_deleted", mark = "equals", value = "false" });

                // The sort column defaults to reminder_id through SortFieldOr. Results sort
                // descending unless sortOrder is exactly "asc" in any case, so a blank sortOrder
                // gives descending order.
                var parameters = new PagingParams<string>
                {
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    orderByColumns = new List<string> { Paging.SortFieldOr("reminder_id") },
                    orderByDesc = !string.Equals(Paging.sortOrder, "asc", StringComparison.OrdinalIgnoreCase)
                };

                if (Paging.filter.Count > 0)
                {
                    // FiltersAndWhere fills response and filter by reference from Paging. The same
                    // pair is then passed to both GetData and GetTotalCount, so the page and the
                    // count use one condition.
                    FiltersAndWhere(ref response, ref filter, Paging);

                    records = crRepo.GetData(response, filter, pagingParams: parameters);
                    count = crRepo.GetTotalCount(response, filter, pagingParams: parameters);
                }
                else
                {
                    count = crRepo.GetTotalCount((string)null, parameters);
                    records = crRepo.GetData((string)null, parameters).ToList();               
                }
                // This is ceiling division: 25 rows at pageSize 10 gives (25 + 9) / 10 = 3, and 0
                // rows gives 0. A pageSize of 0 throws DivideByZeroException, which is logged and
                // returns null.
                return new { pageCount = (count + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize), rowCount = count, schedules = records };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCompanyReminders", string.Empty);
                return null;
            }
        }
    }
}

/*
 * Builds lists of id, code and text items for data-transfer screens, reading some from enums and
 * some from database tables through SQLExecute. Each method works on its own and shares no state
 * with the others. Every method catches any exception, logs its message with a context string, and
 * returns null instead of a list. Callers therefore get a list on success, possibly empty, and
 * must test for null on failure.
 */
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class listManager
    {
        public List<Generic_DropdownList> TargetHintPrioritiesNew(string language)
        {
            try
            {
                using (var sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Each enum name becomes one entry, with Enum.Parse on that name giving the
                    // numeric value. Two names that share a value produce two entries with the
                    // same value.
                    var source =
                        from o in Enum.GetNames(typeof(TargetHintPriority))
                        select new Generic_DropdownList()
                        {
                            value = (int)Enum.Parse(typeof(TargetHintPriority), o),
                            text = o
                        };

                    return source.ToList().ToList();
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:TargetHintPriorities", "");
                return null;
            }
        }

        public List<Generic_ListItem> DataTransferDatabaseTypes (int company_id)
        {
            try
            {
                var result = new List<Generic_ListItem>();

                // The only filter is company_id equals the given id, so a company_id of 5 becomes
                // the string "5" in the node. The sort list is empty, so no order is requested.
                PagingExtender pe = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode { key = "company_id", mark = "equals", value = company_id.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };


                using (var sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The query is built for the Postgres dialect from the
                    // DataTransferDatabaseType type and the paging settings above.
                    var qe = pe.GetExtender<DataTransferDatabaseType>(dbType.Postgres);
                    List<DataTransferDatabaseType> values = sql.Select<DataTransferDatabaseType>(qe);

                    foreach (var o in values)
                    {
                        var item = new Generic_ListItem();

                        // The type code becomes the numeric id, and the description is copied into
                        // both code and description.
                        item.id = o.code;
                        item.code = o.description;
                        item.description = o.description;
                        result.Add(item);
                    }
                }

                return result.ToList();

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:DataTransferDatabaseTypes", "");
                return null;
            }
        }

        public List<Generic_ListItem> DataTransferConnectionStrings (int company_id)
        {
            try
            {
                List<DataTransferConnectionString> result = new List<DataTransferConnectionString>();

                using (var sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Select is called without a filter, and the rows it returns are all mapped
                    // below.
                    result = sql.Select<DataTransferConnectionString>();
                }

                var source =
                    from o in result
                    select new Generic_ListItem()
                    {
                        id = o.id,
                        code = o.db_type_code.ToString(),
                        description = o.description
                    };

                // The items are sorted by id in ascending order, so ids 3, 1 and 2 come out as 1,
                // 2, 3.
                var source1 = from f in source
                              orderby f.id
                              select f;

                return source1.ToList().ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:DataTransferConnectionStrings", "");
                return null;
            }
        }

        public List<Generic_ListItem> DataTransferTableCreateTypes (int company_id)
        {
            try
            {
                var result = new List<DataTransferConnectionString>();

                using (var sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    result = sql.Select<DataTransferConnectionString>();
                }

                var source =
                    from o in Enum.GetNames(typeof(DatabaseTableCreateCode))
                    select new Generic_ListItem()
                    {
                        // Each DatabaseTableCreateCode name gives one item. Its numeric value
                        // becomes the id, and the name fills both code and description.
                        id = (int)Enum.Parse(typeof(DatabaseTableCreateCode), o),
                        code = o,
                        description = o
                    };

                return source.ToList().ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:DataTransferTableCreateTypes", "");
                return null;
            }
        }

        public List<Generic_ListItem> DataTransferExecutionStatuses (string language)
        {
            try
            {
                using (var sql = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The language code goes into the SQL text. A null language becomes an empty
                    // string, and each single quote is doubled so the value stays inside its
                    // literal. The left join keeps statuses that lack a row in the requested
                    // language. The inner join on 'en' drops any status without an English
                    // translation.
                    var q = String.Format(@"select status.status_id, status.status_code, status.description, translation_lang.status_name, translation_eng.status_name as status_name_eng from sys_data_transfer_execution_status as status
                                                   left join sys_data_transfer_execution_status_translation as translation_lang
                                                   on status.status_id = translation_lang.status_id and translation_lang.language = '{0}'
                                                   inner join sys_data_transfer_execution_status_translation as translation_eng
                                                   on status.status_id = translation_eng.status_id and translation_eng.language = 'en'", (language ?? "").Replace("'", "''"));

                    // Query with dynamic returns rows whose columns are read by name below, so a
                    // misspelled column name fails only at runtime.
                    var result = sql.Query<dynamic>(q);

                    var source =
                    from o in result
                    select new Generic_ListItem()
                    {
                        id = o.status_id,
                        code = o.status_code,
                        description = !string.IsNullOrEmpty(o.status_name) ? o.status_name : (!string.IsNullOrEmpty(o.status_name_eng) ? o.status_name_eng : o.description)
                    };

                    return source.ToList().ToList();
                }
            }
            catch (Exception e)
            {
                // The context string names this method, so logged errors can be traced back to the
                // status lookup.
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:DataTransferExecutionStatuses", "");
                return null;
            }
        }
    }
}

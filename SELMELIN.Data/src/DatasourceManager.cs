/*
 * Manages user-defined datasources: a header record with detail records, one per field, and for
 * non-virtual datasources a matching PostgreSQL table named dts_ plus a five-digit number, with
 * one column per detail. Saving takes a snapshot of the stored definition, returns a datasource_id
 * of -2 when a table with rows would need risky changes the caller has not confirmed, writes the
 * records, then creates, rebuilds or alters the physical table. Row operations build SQL text from
 * a dictionary keyed by column name and "<table>_id", with per-type literal conversion. Blob
 * fields hold the id of a datasource_file row that stores the file as base64 text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using SELMELIN.POCOs;
using SELMELIN.Data.Data_Helpers;
using System.Dynamic;
using System.Data.SqlClient;
using Npgsql;
using Npgsql.Schema;
using System.Data;
using System.Globalization;

namespace SELMELIN.Data
{
    /// <summary>
    /// The class has no fields, so instances share no state. Each method opens its own SQLExecute,
    /// and each helper called from another method opens a further one of its own.
    /// </summary>
    public class DatasourceManager
    {
        #region Datasource CRUD operations

        /// <summary>
        /// Reads every datasource whose company_id equals the login's company, with the id put
        /// straight into the SQL text. On any exception it logs and returns null, so callers have
        /// to tell null (a failure) apart from an empty list (no datasources).
        /// </summary>
        public List<Datasource> GetAllDatasources(LoginInfo LoginUser)
        {
            try
            {
                List<Datasource> datasources = new List<Datasource>();

                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string select = string.Format(@"select * from datasource where company_id = {0}", LoginUser.company.ToString());

                    datasources = exec.Query<Datasource>(select);
                }

                return datasources;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:GetAllDatasources", "");
                return null;
            }
        }
        /// <summary>
        /// The order of the steps matters. The physical table is dropped first, then the header
        /// record and each detail record, and last the datasource_file rows tagged with the table
        /// name. Steps that already ran are not undone when a later step throws. In that case the
        /// method returns 0 instead of 1.
        /// </summary>
        public int DeleteDatasource(Datasource obj)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The id and table name are copied into locals before the header is deleted.
                    // The detail lookup and the file cleanup still use them after that delete.
                    int datasource_id = obj.datasource_id;
                    string table_name = obj.table_name;

                    // DeleteDatasourceTable catches and logs its own errors and returns false. A
                    // failed DROP therefore does not stop the record deletions that follow.
                    DeleteDatasourceTable(obj);

                    exec.Delete<Datasource>(obj);

                    // Details are found by the captured id through their own query. They are
                    // deleted one by one with the same SQLExecute as the header.
                    var details = GetDatasourceDetails(datasource_id);
                    foreach (var detail in details)
                    {
                        exec.Delete<DatasourceDetails>(detail);
                    }

                    // Removes every stored file for blob columns of this table. It does this by
                    // matching the datasource_table tag written by SaveDatasourceFile.
                    DeleteDatasourceFiles(table_name);
                }

                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:DeleteDatasource", "");

                return 0;
            }
        }
        /// <summary>
        /// Finds one datasource by id through a single equality filter. The first row is returned,
        /// or null when nothing matches or the query throws.
        /// </summary>
        public Datasource GetDatasource(int datasourceID)
        {
            try
            {
                // Only the first row of the page is used. The paging values exist only to satisfy
                // the extender, and the sort and quick-filter lists are left empty.
                PagingExtender pex = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode(){key = "datasource_id", mark = "equals", value = datasourceID.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                dynamic item = new ExpandoObject();
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    item = exec.Select<Datasource>(pex.GetExtender<Datasource>(), false);
                }

                // FirstOrDefault gives null for an unknown id. SaveDatasource relies on this to
                // tell a new datasource from an existing one.
                return (item as List<Datasource>).FirstOrDefault();
            }
            catch (Exception ex)
            {
                // Failures are logged under this label with the requested id as context, and the
                // method returns null.
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:getExpenseHeader", datasourceID.ToString());

                return null;
            }
        }
        /// <summary>
        /// Returns every detail (field definition) of one datasource, or null on failure.
        /// DeleteDatasource, SaveDatasource and the row operations all iterate this list.
        /// </summary>
        public List<DatasourceDetails> GetDatasourceDetails(int datasourceID)
        {
            try
            {
                // A page size of one million lets all detail rows of a datasource come back in a
                // single page.
                PagingExtender pex = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 0,
                    pageIndex = 0,
                    pageSize = 1000000,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode(){key = "datasource_id", mark = "equals", value = datasourceID.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                dynamic item = new ExpandoObject();
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    item = exec.Select<DatasourceDetails>(pex.GetExtender<DatasourceDetails>(), false);
                }

                return item as List<DatasourceDetails>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:GetDatasourceDetails", datasourceID.ToString());

                return null;
            }
        }
        /// <summary>
        /// Saves the header and details, then brings the physical table in line with them. The
        /// return value has three outcomes: a DatasourceInfo whose header has datasource_id -2
        /// means confirmation is needed and nothing was written; null means a failure; otherwise
        /// the saved header and current details come back. Before returning, the saved details are
        /// re-read, so newly inserted details carry their database ids.
        /// </summary>
        public DatasourceInfo SaveDatasource(DatasourceInfo datasourceInfo, int target_status, int company_id, int person_id, string language)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // A header without a company gets the caller's company_id. Existing non-zero
                    // values are kept.
                    if (datasourceInfo.Header.company_id == 0) datasourceInfo.Header.company_id = company_id;

                    // The stored definition is read before anything is written.
                    // AlterConfirmationNeeded and AlterDatasourceTable compare the incoming
                    // details against this snapshot. For a new datasource the header comes back
                    // null and the details hold no rows.
                    DatasourceInfo dbDatasourceInfo = new DatasourceInfo();
                    dbDatasourceInfo.Header = GetDatasource(datasourceInfo.Header.datasource_id);
                    dbDatasourceInfo.Details = GetDatasourceDetails(datasourceInfo.Header.datasource_id);

                    // When the caller has not yet confirmed, and the table has rows that a change
                    // could affect, a header-only object with id -2 is returned. For example,
                    // turning a varchar(100) field into varchar(50) returns -2 until the request
                    // comes back with ChangesConfirmed set.
                    if (!datasourceInfo.ChangesConfirmed && AlterConfirmationNeeded(datasourceInfo, dbDatasourceInfo))
                        return new DatasourceInfo{ Header = new Datasource { datasource_id = -2 } };

                    // The header is upserted first so that its id can be stamped on each detail. A
                    // null result stops the save before any detail is written.
                    Datasource dbheader = exec.UpSert<Datasource>(datasourceInfo.Header);

                    if (dbheader == null)
                        return null;

                    // Every incoming detail gets the header's id. The first failed detail upsert
                    // returns null and leaves the earlier writes in place.
                    foreach (var detail in datasourceInfo.Details)
                    {
                        detail.datasource_id = dbheader.datasource_id;
                        if (exec.UpSert<DatasourceDetails>(detail) == null)
                        {
                            return null;
                        }
                    }

                    // The details are re-read so that newly inserted ones carry their generated
                    // detail_id. AlterDatasourceTable uses those ids to spot columns that did not
                    // exist before.
                    List<DatasourceDetails> details = GetDatasourceDetails(dbheader.datasource_id);

                    // Each id listed for deletion is matched against the re-read details. Ids not
                    // found there are skipped.
                    if (datasourceInfo.DetailIdsToDelete != null)
                    {
                        foreach (int itemToDelete in datasourceInfo.DetailIdsToDelete)
                        {
                            var inventory_detail = details.FirstOrDefault(d => d.detail_id == itemToDelete);

                            if (inventory_detail != null)
                                exec.Delete<DatasourceDetails>(inventory_detail);
                        }
                    }

                    // The list was read before the deletions, so the deleted ids are filtered out
                    // here. That keeps the returned details and the table work in step with the
                    // database.
                    details = details.Where(d => datasourceInfo.DetailIdsToDelete == null || !datasourceInfo.DetailIdsToDelete.Contains(d.detail_id)).ToList();
                    datasourceInfo.Header = dbheader;
                    datasourceInfo.Details = details;
                    // The deletion list is cleared so that sending the returned object back does
                    // not repeat the deletes.
                    datasourceInfo.DetailIdsToDelete = new List<int>();

                    // Virtual datasources have no physical table and are returned straight after
                    // the records are saved.
                    if (!datasourceInfo.Header.virtual_table)
                    {
                        // GetNewTableName is called every time, but SaveDatasourceTable uses its
                        // result only when the header has no table_name. CreateDatasourceTable
                        // writes the chosen name into the header, which is why the header is
                        // upserted again on success.
                        if (SaveDatasourceTable(datasourceInfo, dbDatasourceInfo, GetNewTableName(), datasourceInfo.ChangesConfirmed))
                        {
                            exec.UpSert<Datasource>(datasourceInfo.Header);
                            return datasourceInfo;
                        }
                        else
                        {
                            // When the table step fails for a datasource that did not exist before
                            // this call, the header and details just written are deleted. An
                            // existing datasource keeps its new records.
                            if (dbDatasourceInfo.Header == null)
                                DeleteDatasource(datasourceInfo.Header);
                            return null;
                        }
                    }
                    else
                        return datasourceInfo;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:SaveDatasource", "");

                return null;
            }
        }
        /// <summary>
        /// Reports whether a different datasource already uses the header's name. For example,
        /// saving id 5 named "Stock" while id 7 is also named "Stock" returns true, while a match
        /// on id 5 alone returns false. The company_id parameter plays no part in the filter.
        /// </summary>
        public bool DatasourceExists(DatasourceInfo datasourceInfo, int company_id)
        {
            try
            {
                PagingExtender pex = new PagingExtender()
                {
                        totalPages = 1,
                        totalRows = 1,
                        pageIndex = 0,
                        pageSize = 10,
                        filter = new List<FilterNode>()
                        {
                            new FilterNode(){key = "name", mark = "equals", value = datasourceInfo.Header.name}
                        },
                        sort = new List<SortNode>(),
                        quickFilter = new List<FilterNode>()
                    };

                dynamic datasources = new ExpandoObject();
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    datasources = exec.Select<Datasource>(pex.GetExtender<Datasource>(), false);
                }

                foreach (var datasource in datasources as List<Datasource>)
                {
                    // Null entries and the row with the header's own id are skipped, so renaming a
                    // datasource to its current name does not count as a clash.
                    if (datasource != null && !datasource.datasource_id.Equals(datasourceInfo.Header.datasource_id))
                        return true;
                }

                return false;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:DatasourceExists", "");

                // Any failure reports true, which makes callers treat the name as taken rather
                // than allow a possible duplicate.
                return true;
            }
        }

        /// <summary>
        /// Chooses among three table actions. With no table_name the table is created under
        /// new_table_name. With an existing table that holds rows, it is altered column by column.
        /// With an existing but empty table, it is dropped and rebuilt under the same name, since
        /// there are no rows to keep. Returns false on failure.
        /// </summary>
        public bool SaveDatasourceTable(DatasourceInfo datasourceInfo, DatasourceInfo prevDatasource, string new_table_name, bool changesConfirmed)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    if (string.IsNullOrEmpty(datasourceInfo.Header.table_name))
                    {
                        if (!CreateDatasourceTable(datasourceInfo, new_table_name))
                            return false;
                    }
                    else
                    {
                        // TableHasData returns false when the count query fails. Such a table
                        // takes the drop-and-recreate branch.
                        if (TableHasData(datasourceInfo.Header.table_name) == true)
                        {
                            return AlterDatasourceTable(datasourceInfo, prevDatasource);
                        }
                        else
                        {
                            // Only the header's table_name is used, so the dropped table is
                            // exactly the one rebuilt next.
                            DeleteDatasourceTable(datasourceInfo.Header);
                            if (!CreateDatasourceTable(datasourceInfo, datasourceInfo.Header.table_name))
                                return false;
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:SaveDatasourceTable", "");

                return false;
            }
        }

        /// <summary>
        /// Builds and runs CREATE TABLE IF NOT EXISTS from the details. For table dts_00001 with a
        /// non-null numeric field Price of length "10,2" and default "5", the column clause is
        /// "price" numeric(10,2) NOT NULL DEFAULT 5. Because of IF NOT EXISTS, an existing table of
        /// that name is left as it is. Returns false on any failure.
        /// </summary>
        public bool CreateDatasourceTable(DatasourceInfo datasourceInfo, string new_table_name)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    // The name is written into the caller's header. SaveDatasource and
                    // SaveDatasourceTable rely on this side effect to persist the name.
                    datasourceInfo.Header.table_name = new_table_name;

                    string create_table_query = @"CREATE TABLE IF NOT EXISTS " + datasourceInfo.Header.table_name + @"
                                    ( ";
                    // The key column is written unquoted as <table>_ID. PostgreSQL folds it to
                    // lowercase, which is why every row query refers to it as <table>_id.
                    string tableIDKeyField = string.Format("{0}_ID", datasourceInfo.Header.table_name);
                    create_table_query += string.Format(@" {0} serial NOT NULL,", tableIDKeyField);

                    foreach (var item in datasourceInfo.Details)
                    {
                        // Each column clause ends with a comma. The PRIMARY KEY constraint clause
                        // that follows absorbs the last one, so the statement is well formed even
                        // with no details.
                        create_table_query += string.Format(@" {0} {1} {2} {3},", QuoteIdentifier(item.field_name), GetFieldTypeByID(item.fieldtype_id, item.maxlength), GetFieldNullType(item.nullable), GetDefaultVaueByFieldTypeID(item.fieldtype_id, item.default_value));
                    }

                    create_table_query += string.Format(@"CONSTRAINT {0}_pkey PRIMARY KEY ({1})", datasourceInfo.Header.table_name, tableIDKeyField);
                    create_table_query += string.Format(@" ) WITH ( OIDS=FALSE );");
                    exec.Query<string>(create_table_query);

                    System.Threading.Thread.Sleep(1000);

                    // Table ownership is handed to the postgres role after creation.
                    string table_ownership_query = string.Format(@"ALTER TABLE {0} OWNER TO postgres;", datasourceInfo.Header.table_name);
                    exec.Query<string>(table_ownership_query);

                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:CreateDatasourceTable", "");

                return false;
            }
        }

        /// <summary>
        /// Brings an existing table that holds rows in line with the new details, using the
        /// snapshot in prevDatasource. Columns are matched by detail_id, not by name. Previous
        /// columns missing from the new details are dropped. New nullable columns are added. A new
        /// non-null column makes the whole table drop and rebuild. Returns false when anything
        /// throws outside the per-column recovery blocks.
        /// </summary>
        public bool AlterDatasourceTable(DatasourceInfo datasourceInfo, DatasourceInfo prevDatasource)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    foreach (var prevItem in prevDatasource.Details)
                    {
                        foreach (var new_item in datasourceInfo.Details)
                        {
                            if(new_item.detail_id == prevItem.detail_id)
                            {

                                // The default and nullability steps address the column by its
                                // previous name because the rename happens later in this block.
                                // Clearing a default drops it. Any non-empty new default is set,
                                // even when unchanged.
                                if(!string.IsNullOrEmpty(prevItem.default_value) && string.IsNullOrEmpty(new_item.default_value))
                                {
                                    string alter_query = string.Format(@"ALTER TABLE {0} ALTER COLUMN {1} DROP DEFAULT;", datasourceInfo.Header.table_name, QuoteIdentifier(prevItem.field_name));
                                    exec.Query<string>(alter_query);
                                }
                                else if(!string.IsNullOrEmpty(new_item.default_value))
                                {
                                    // The default is always written as an escaped single-quoted
                                    // literal, and PostgreSQL coerces it to the column type.
                                    string alter_query = string.Format(@"ALTER TABLE {0} ALTER COLUMN {1} SET DEFAULT '{2}';", datasourceInfo.Header.table_name, QuoteIdentifier(prevItem.field_name), EscapeLiteral(new_item.default_value));
                                    exec.Query<string>(alter_query);
                                }

                                // Tightening a column to NOT NULL first counts its null rows,
                                // since SET NOT NULL would fail on any existing null.
                                if(prevItem.nullable && !new_item.nullable)
                                {
                                    string alter_query = string.Format(@"SELECT COUNT(*) FROM {0} WHERE {1} IS NULL;", datasourceInfo.Header.table_name, QuoteIdentifier(prevItem.field_name));
                                    int count = exec.Query<int>(alter_query).FirstOrDefault();

                                    // When nulls exist, the column is dropped and re-added from
                                    // the previous definition. All of its values are lost, and
                                    // because the previous definition was nullable, the column
                                    // comes back without NOT NULL.
                                    if(count > 0)
                                    {
                                        string drop_query = string.Format(@"ALTER TABLE {0} DROP COLUMN {1};", datasourceInfo.Header.table_name, QuoteIdentifier(prevItem.field_name));
                                        exec.Query<string>(drop_query);

                                        string alter_new_field = string.Format(@" {0} {1} {2} {3}", QuoteIdentifier(prevItem.field_name), GetFieldTypeByID(prevItem.fieldtype_id, prevItem.maxlength), GetFieldNullType(prevItem.nullable), GetDefaultVaueByFieldTypeID(prevItem.fieldtype_id, prevItem.default_value));
                                        string add_query = string.Format(@"ALTER TABLE {0} ADD COLUMN {1};", datasourceInfo.Header.table_name, alter_new_field);
                                        exec.Query<string>(add_query);
                                    }
                                    else
                                    {
                                        string drop_query = string.Format(@"ALTER TABLE {0} ALTER COLUMN {1} SET NOT NULL;", datasourceInfo.Header.table_name, QuoteIdentifier(prevItem.field_name));
                                        exec.Query<string>(drop_query);
                                    }
                                }
                                else if (!prevItem.nullable && new_item.nullable)
                                {
                                    string alter_query = string.Format(@"ALTER TABLE {0} ALTER COLUMN {1} DROP NOT NULL;", datasourceInfo.Header.table_name, QuoteIdentifier(prevItem.field_name));
                                    exec.Query<string>(alter_query);
                                }

                                // The rename comes after the default and nullability steps and
                                // before the type steps. Those later steps address the column by
                                // new_item.field_name, so this order is needed.
                                if(prevItem.field_name != new_item.field_name)
                                {
                                    string alter_query = string.Format(@"ALTER TABLE {0} RENAME COLUMN {1} TO {2};", datasourceInfo.Header.table_name, QuoteIdentifier(prevItem.field_name), QuoteIdentifier(new_item.field_name));
                                    exec.Query<string>(alter_query);
                                }

                                // The type change casts existing values through USING. For
                                // example, varchar to integer works for text such as "12" but
                                // throws on "abc". When the cast fails, the column is dropped and
                                // re-added empty with the new definition.
                                if(prevItem.fieldtype_id != new_item.fieldtype_id)
                                {
                                    string alter_query = string.Format(@"ALTER TABLE {0} ALTER COLUMN {1} TYPE {2} USING {1}::{2};", datasourceInfo.Header.table_name, QuoteIdentifier(new_item.field_name), GetFieldTypeByID(new_item.fieldtype_id, new_item.maxlength));
                                    try
                                    {
                                        exec.Query<string>(alter_query);
                                    }
                                    catch(Exception ex)
                                    {
                                        string drop_query = string.Format(@"ALTER TABLE {0} DROP COLUMN {1};", datasourceInfo.Header.table_name, QuoteIdentifier(new_item.field_name));
                                        exec.Query<string>(drop_query);

                                        string alter_new_field = string.Format(@" {0} {1} {2} {3}", QuoteIdentifier(new_item.field_name), GetFieldTypeByID(new_item.fieldtype_id, new_item.maxlength), GetFieldNullType(new_item.nullable), GetDefaultVaueByFieldTypeID(new_item.fieldtype_id, new_item.default_value));
                                        string add_query = string.Format(@"ALTER TABLE {0} ADD COLUMN {1};", datasourceInfo.Header.table_name, alter_new_field);
                                        exec.Query<string>(add_query);
                                    }
                                }

                                // A length change runs the same cast, for example varchar(100) to
                                // varchar(50) or numeric(10,2) to numeric(8,2). The same
                                // drop-and-re-add fallback applies. If the type also changed, both
                                // blocks run.
                                if (prevItem.maxlength != new_item.maxlength)
                                {
                                    string alter_query = string.Format(@"ALTER TABLE {0} ALTER COLUMN {1} TYPE {2} USING {1}::{2};", datasourceInfo.Header.table_name, QuoteIdentifier(new_item.field_name), GetFieldTypeByID(new_item.fieldtype_id, new_item.maxlength));
                                    try
                                    {
                                        exec.Query<string>(alter_query);
                                    }
                                    catch (Exception ex)
                                    {
                                        string drop_query = string.Format(@"ALTER TABLE {0} DROP COLUMN {1};", datasourceInfo.Header.table_name, QuoteIdentifier(new_item.field_name));
                                        exec.Query<string>(drop_query);

                                        string alter_new_field = string.Format(@" {0} {1} {2} {3}", QuoteIdentifier(new_item.field_name), GetFieldTypeByID(new_item.fieldtype_id, new_item.maxlength), GetFieldNullType(new_item.nullable), GetDefaultVaueByFieldTypeID(new_item.fieldtype_id, new_item.default_value));
                                        string add_query = string.Format(@"ALTER TABLE {0} ADD COLUMN {1};", datasourceInfo.Header.table_name, alter_new_field);
                                        exec.Query<string>(add_query);
                                    }
                                }

                                // Each previous column has at most one matching new detail, so the
                                // search stops at the first match.
                                break;
                            }
                        }

                        // A previous detail whose id is gone from the new list has its column
                        // dropped under its previous name.
                        if(!datasourceInfo.Details.Select(d => d.detail_id).Contains(prevItem.detail_id))
                        {
                            string drop_query = string.Format(@"ALTER TABLE {0} DROP COLUMN {1};", datasourceInfo.Header.table_name, QuoteIdentifier(prevItem.field_name));
                            exec.Query<string>(drop_query);
                        }
                    }

                    // Detail ids absent from the snapshot are new columns. They exist because
                    // SaveDatasource re-read the details after upserting them.
                    foreach (var item in datasourceInfo.Details)
                    {
                        if (!prevDatasource.Details.Select(d => d.detail_id).Contains(item.detail_id))
                        {
                            // A nullable new column can be added in place, and the existing rows
                            // get null or the column default.
                            if (item.nullable)
                            {
                                string alter_new_field = string.Format(@" {0} {1} {2} {3}", QuoteIdentifier(item.field_name), GetFieldTypeByID(item.fieldtype_id, item.maxlength), GetFieldNullType(item.nullable), GetDefaultVaueByFieldTypeID(item.fieldtype_id, item.default_value));
                                string add_query = string.Format(@"ALTER TABLE {0} ADD COLUMN {1};", datasourceInfo.Header.table_name, alter_new_field);
                                exec.Query<string>(add_query);
                            }
                            else
                            {
                                // A non-null new column is not added to a table that holds rows.
                                // The table is dropped and rebuilt from the full new definition,
                                // losing every row. The loop stops because the rebuild already
                                // covers every remaining column.
                                DeleteDatasourceTable(datasourceInfo.Header);
                                if (!CreateDatasourceTable(datasourceInfo, datasourceInfo.Header.table_name))
                                    return false;
                                break;
                            }
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:CreateDatasourceTable", "");

                return false;
            }
        }

        /// <summary>
        /// Runs DROP TABLE IF EXISTS on the header's table_name. A missing table is not an error.
        /// Returns false only when the statement throws.
        /// </summary>
        public bool DeleteDatasourceTable(Datasource datasourceInfo)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    string delete_table_query = string.Format(@"DROP TABLE IF EXISTS {0}", datasourceInfo.table_name);
                    exec.Query<string>(delete_table_query);

                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:DeleteDatasourceTable", "");

                return false;
            }
        }

        /// <summary>
        /// Maps a field type id to a PostgreSQL column type. Numeric puts max_length verbatim into
        /// the parentheses, so "10,2" gives numeric(10,2). Varchar gives character varying(50) for
        /// "50", and an unbounded character varying for an empty length or "0". A type id outside
        /// these cases gives an empty string.
        /// </summary>
        private string GetFieldTypeByID(int fieldtype_id, string max_length)
        {
            string field_type = string.Empty;

            switch (fieldtype_id)
            {
                case DatasourceFieldType.Integer:
                    field_type = "integer";
                    break;
                case DatasourceFieldType.Numeric:
                    field_type = string.Format("numeric({0})", max_length);
                    break;
                case DatasourceFieldType.Varchar:
                    if (IsUnboundedLength(max_length))
                        field_type = string.Format("character varying", max_length);
                    else
                        field_type = string.Format("character varying({0})", max_length);
                    break;
                // Blob columns are plain integers. Each one holds the datasource_file_id of the
                // stored file, not the file bytes.
                case DatasourceFieldType.Blob:
                    field_type = "integer";
                    break;
                case DatasourceFieldType.Boolean:
                    field_type = "boolean";
                    break;
                case DatasourceFieldType.Date:
                    field_type = "date";
                    break;
            }

            return field_type;
        }

        // A varchar with no max length, or a max length of "0", is created unbounded.
        private static bool IsUnboundedLength(string max_length)
        {
            return string.IsNullOrEmpty(max_length) || max_length == "0";
        }

        /// <summary>
        /// Returns "NOT NULL" for non-nullable fields and an empty string otherwise. Nullable
        /// columns rely on PostgreSQL's default of allowing nulls.
        /// </summary>
        private string GetFieldNullType(bool nullable)
        {
            string nullType = string.Empty;

            if (!nullable)
                nullType = "NOT NULL";

            return nullType;
        }

        /// <summary>
        /// Builds the DEFAULT clause for a column definition, or an empty string when no default
        /// applies. Values are parsed per type and rewritten in a form PostgreSQL accepts. A
        /// default that cannot be parsed becomes 0 for integer and numeric fields, and a date that
        /// does not match throws.
        /// </summary>
        private string GetDefaultVaueByFieldTypeID(int fieldtype_id, string default_value)
        {
            string default_value_text = string.Empty;

            switch (fieldtype_id)
            {
                case DatasourceFieldType.Integer:
                    if (!string.IsNullOrEmpty(default_value))
                    {
                        // TryParse leaves 0 on failure, so "abc" gives DEFAULT 0 instead of an
                        // error.
                        int deft_integer = 0;
                        int.TryParse(default_value, out deft_integer);

                        default_value_text = string.Format(@" DEFAULT {0} ", deft_integer);
                    }
                    break;
                case DatasourceFieldType.Numeric:
                    if (!string.IsNullOrEmpty(default_value))
                    {
                        decimal deft_numeric = default(decimal);
                        decimal.TryParse(default_value, out deft_numeric);

                        // Parsing and formatting use the current culture. The comma is replaced so
                        // that a culture writing 2,5 still produces DEFAULT 2.5.
                        default_value_text = string.Format(@" DEFAULT {0} ", deft_numeric).Replace(",", ".");
                    }
                    break;
                case DatasourceFieldType.Varchar:
                    if (!string.IsNullOrEmpty(default_value))
                    {
                        default_value_text = string.Format(@" DEFAULT '{0}'::character varying ", EscapeLiteral(default_value));
                    }
                    break;
                case DatasourceFieldType.Blob:
                    // Blob columns always default to 0, meaning no file, whatever default_value
                    // holds.
                    default_value_text = string.Format(@" DEFAULT {0} ", 0);
                    break;
                case DatasourceFieldType.Boolean:
                    if (!string.IsNullOrEmpty(default_value))
                    {
                        default_value_text = string.Format(@" DEFAULT '{0}'", EscapeLiteral(default_value));
                    }
                    break;
                case DatasourceFieldType.Date:
                    if (!string.IsNullOrEmpty(default_value))
                    {
                        // The default must be given as day/month/year with four-digit years. It is
                        // emitted as year-month-day, and any other shape throws FormatException.
                        DateTime date = DateTime.ParseExact(default_value, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                        default_value_text = string.Format(@" DEFAULT '{0}' ", date.ToString("yyyy-MM-dd"));
                    }
                    break;
            }

            return default_value_text;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a SQL string literal. For example,
        /// it's becomes it''s. Null passes through as null.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Renders a value as a bare integer literal by parsing its invariant text as a long. For
        /// example, " +7" becomes "7" and 42 becomes "42". Text that is not an integer throws
        /// FormatException, which the calling method's catch turns into its failure result.
        /// </summary>
        private static string ToIntegerLiteral(object value)
        {
            return long.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Lowercases ASCII A–Z, doubles embedded double quotes and wraps the result in double
        /// quotes. For example, First"Name becomes "first""name". The folding makes the quoted name
        /// match the lowercase name PostgreSQL stores for the same unquoted identifier. Characters
        /// outside A–Z are left as they are.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            string folded = new string(name.Select(c => c >= 'A' && c <= 'Z' ? (char)(c + 32) : c).ToArray());
            return "\"" + folded.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Picks the next free table name from the public schema's base tables. With dts_00003 and
        /// dts_00007 present, the next name is dts_00008. With no dts_ tables, it is dts_00001. On
        /// failure it returns an empty string.
        /// </summary>
        private string GetNewTableName()
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    int table_index = 1;

                    string select_str = @"SELECT table_name FROM information_schema.tables WHERE table_schema='public' AND table_type='BASE TABLE'";

                    // The four-character "dts_" prefix is stripped, leaving the numeric suffix.
                    var datasources_list = exec.Query<string>(select_str).Where(t => t.StartsWith("dts_")).Select(t => t.Substring(4)).ToList();

                    // A suffix that is not an integer makes int.Parse throw, and the method then
                    // returns an empty string.
                    if (datasources_list.Count > 0)
                        table_index = datasources_list.Select(l => int.Parse(l)).ToList().Max() + 1;

                    // D5 pads to five digits, so index 42 gives dts_00042.
                    return string.Format("dts_{0}", table_index.ToString("D5"));
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:DeleteDatasourceTable", "");

                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true when the table has at least one row. An empty name, or a failing count such
        /// as for a missing table, gives false.
        /// </summary>
        private bool TableHasData(string table_name)
        {
            try
            {
                if (string.IsNullOrEmpty(table_name))
                    return false;

                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return exec.Query<int>(string.Format(@"select count(*) from {0}", table_name)).FirstOrDefault() > 0;
                }
            }
            catch(Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:TableHasData", "");

                return false;
            }
        }

        /// <summary>
        /// Decides whether a save would put existing data at risk. That is the case when a field
        /// goes to NOT NULL while it has nulls, changes type, shrinks in numeric precision or
        /// scale, or shrinks in varchar length, or when a new field is added as non-nullable.
        /// Fields are matched by detail_id. On any error it returns false.
        /// </summary>
        private bool AlterConfirmationNeeded(DatasourceInfo datasourceInfo, DatasourceInfo prevDatasource)
        {
            try
            {
                //If table has no data, There is no need for confirmation
                if (TableHasData(datasourceInfo.Header.table_name) == false)
                    return false;

                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    bool show_confirm_message = false;

                    foreach (var prevItem in prevDatasource.Details)
                    {
                        foreach (var new_item in datasourceInfo.Details)
                        {
                            if (new_item.detail_id == prevItem.detail_id)
                            {
                                // Going to NOT NULL needs confirmation only when at least one row
                                // holds null in that column.
                                if (prevItem.nullable && !new_item.nullable)
                                {
                                    string alter_query = string.Format(@"SELECT COUNT(*) FROM {0} WHERE {1} IS NULL;", datasourceInfo.Header.table_name, QuoteIdentifier(prevItem.field_name));
                                    int count = exec.Query<int>(alter_query).FirstOrDefault();

                                    if (count > 0)
                                    {
                                        show_confirm_message = true;
                                    }
                                }

                                // Any type change needs confirmation because the cast may fail,
                                // and then the column's values are dropped.
                                if (prevItem.fieldtype_id != new_item.fieldtype_id)
                                {
                                    show_confirm_message = true;
                                }

                                if (prevItem.maxlength != new_item.maxlength)
                                {
                                    // Numeric lengths are split at the comma into precision and
                                    // scale, with scale 0 when no comma is present. For example, a
                                    // change from "10,2" to "12,2" passes, while a change to "8,2"
                                    // or "10,1" needs confirmation.
                                    if (new_item.fieldtype_id == DatasourceFieldType.Numeric)
                                    {
                                        string max_integer = prevItem.maxlength;
                                        string max_decimal = "0";

                                        if (prevItem.maxlength.Contains(','))
                                        {
                                            max_integer = prevItem.maxlength.Substring(0, prevItem.maxlength.IndexOf(","));
                                            max_decimal = prevItem.maxlength.Substring(prevItem.maxlength.IndexOf(",") + 1);
                                        }

                                        string normax_integer = new_item.maxlength;
                                        string normax_decimal = "0";

                                        if (new_item.maxlength.Contains(','))
                                        {
                                            normax_integer = new_item.maxlength.Substring(0, new_item.maxlength.IndexOf(","));
                                            normax_decimal = new_item.maxlength.Substring(new_item.maxlength.IndexOf(",") + 1);
                                        }

                                        if (int.Parse(normax_integer) >= int.Parse(max_integer) && int.Parse(normax_decimal) >= int.Parse(max_decimal))
                                        {
                                            //Dont Show Confirmation Message
                                        }
                                        else
                                        {
                                            show_confirm_message = true;
                                        }
                                    }
                                    else if (new_item.fieldtype_id == DatasourceFieldType.Varchar)
                                    {
                                        // A varchar change needs confirmation when the new length
                                        // is bounded and either the old length was unbounded or
                                        // the new one is smaller. For example, 100 to 50 needs
                                        // confirmation, while 50 to 100 or any length to unbounded
                                        // does not.
                                        if (!IsUnboundedLength(new_item.maxlength) && (IsUnboundedLength(prevItem.maxlength) || int.Parse(new_item.maxlength) < int.Parse(prevItem.maxlength)))
                                        {
                                            show_confirm_message = true;
                                        }
                                        else
                                        {
                                            //Dont Show Confirmation Message
                                        }
                                    }
                                }

                                break;
                            }
                        }

                        // The outer loop stops at the first field needing confirmation. The
                        // new-field check below still runs.
                        if(show_confirm_message)
                            break;
                    }

                    // A field absent from the snapshot that is not nullable needs confirmation,
                    // because AlterDatasourceTable rebuilds the table for it and loses every row.
                    foreach (var item in datasourceInfo.Details)
                    {
                        if (!prevDatasource.Details.Select(d => d.detail_id).Contains(item.detail_id))
                        {
                            if (!item.nullable)
                            {
                                show_confirm_message = true;
                            }
                        }
                    }

                    return show_confirm_message;
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:AlterConfirmationNeeded", "");

                return false;
            }
        }

        #endregion

        #region Datasource Virtual Table Data Operations

        /// <summary>
        /// Deletes one row, identified by the "&lt;table&gt;_id" key of a dictionary, together with
        /// the files its blob columns point to. It returns 1 when the row is gone afterwards. It
        /// returns 0 when the row was not found, still exists afterwards, or anything throws.
        /// </summary>
        public int DeleteDatasourceData(int datasource_id, object obj)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var datasource = GetDatasource(datasource_id);
                    var dsDetails = GetDatasourceDetails(datasource_id);

                    // The object must be a Dictionary<string, object> that holds the "<table>_id"
                    // key. Any other object or a missing key throws and gives 0.
                    var item = obj as Dictionary<string, object>;

                    // An id of "0" marks a row that was never saved, so it counts as already
                    // deleted.
                    if (item[String.Format("{0}_id", datasource.table_name)].ToString() == "0")
                        return 1;

                    // The id is checked to be an integer before it is put into the SQL text.
                    string row_id = ToIntegerLiteral(item[String.Format("{0}_id", datasource.table_name)]);

                    string select_query = string.Format(@"select * from {0} where {0}_id = {1}", datasource.table_name, row_id);

                    if (exec.Query<object>(select_query).Count > 0)
                    {
                        foreach (DatasourceDetails detail in dsDetails)
                        {
                            // For each blob column, the file id found in the incoming dictionary,
                            // not in the stored row, is deleted from datasource_file. Non-numeric
                            // or zero values are skipped.
                            if (detail.fieldtype_id == DatasourceFieldType.Blob)
                            {
                                int blob_file_id = 0;
                                int.TryParse(Convert.ToString(item[detail.field_name]), out blob_file_id);

                                if(blob_file_id > 0)
                                    DeleteDatasourceFile(blob_file_id);
                            }
                        }

                        string delete_query = string.Format(@"delete from {0} where {0}_id = {1}", datasource.table_name, row_id);
                        exec.NonQuery(delete_query);

                        // The row is queried again after the delete, and success means the query
                        // finds nothing.
                        return exec.Query<object>(select_query).Count == 0 ? 1 : 0;
                    }
                }

                return 0;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:DeleteDatasource", "");

                return 0;
            }
        }

        /// <summary>
        /// Sets one column of an existing row to value. The value goes into the SQL text unquoted,
        /// so callers pass digits such as a file id. Returns the re-read row, or null when the row
        /// does not exist or the update returns no id.
        /// </summary>
        private object UpdateDatasourceData(Datasource datasource, int data_id, string field, string value)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var dsDetails = GetDatasourceDetails(datasource.datasource_id);

                    string dataQuery = String.Format(@"select * from {0} where {0}_id = {1}", datasource.table_name, data_id);
                    var item = exec.Query<object>(dataQuery);

                    if (item.Count > 0)
                    {
                        var curItem = item.FirstOrDefault();
                        string update_query = string.Format(@"UPDATE {0} SET ", datasource.table_name);

                        // The field name is quoted and folded, but the value is not escaped or
                        // quoted at all.
                        update_query += string.Format(@"{0} = {1}", QuoteIdentifier(field), value);

                        update_query += string.Format(@" WHERE {0}_id = {1} RETURNING {0}_id;", datasource.table_name, data_id);

                        if (exec.Query<string>(update_query).Count() > 0)
                        {
                            string select_query = String.Format(@"select * from {0} where {0}_id = {1}", datasource.table_name, data_id);
                            var updateddata = exec.Query<object>(select_query).FirstOrDefault();

                            foreach (DatasourceDetails detail in dsDetails)
                            {
                                // Date columns are rewritten to day/month/year text. That is the
                                // same format GetValue parses on writes, so a returned row can be
                                // sent back unchanged.
                                if (detail.fieldtype_id == DatasourceFieldType.Date)
                                {
                                    if((updateddata as IDictionary<string, object>)[detail.field_name] != null )
                                    {
                                        var sDate = DateTime.Parse((updateddata as IDictionary<string, object>)[detail.field_name].ToString());
                                        (updateddata as IDictionary<string, object>)[detail.field_name] = sDate.ToString("dd/MM/yyyy");
                                    }
                                }
                            }

                            return updateddata;
                        }
                        else
                            return null;

                    }
                    else
                        return null;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:warehouseManager:AddUpdateDatasourceData", "item");

                return null;
            }
        }

        /// <summary>
        /// Updates or inserts a row from a dictionary keyed by field name plus "&lt;table&gt;_id".
        /// When a row with that id exists, only the columns whose values differ are updated.
        /// Otherwise a new row is inserted and its id comes from the serial key. Returns the stored
        /// row with dates as day/month/year, or null on failure. The dictionary must hold a key for
        /// every detail field.
        /// </summary>
        public object AddUpdateDatasourceData(int datasource_id, object item)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var datasource = GetDatasource(datasource_id);
                    var dsDetails = GetDatasourceDetails(datasource_id);

                    var _item = item as Dictionary<string, object>;

                    // An id of 0, or any other id with no stored row, leads to an insert.
                    string row_id = ToIntegerLiteral(_item[String.Format("{0}_id", datasource.table_name)]);

                    string select_query = string.Format(@"select * from {0} where {0}_id = {1}", datasource.table_name, row_id);
                    var dbitem = exec.Query<object>(select_query);

                    if (dbitem.Count > 0)
                    {
                        bool diffValueAvailable = false;

                        IDictionary<string, object> curItem = dbitem.FirstOrDefault() as IDictionary<string, object>;

                        string update_query = string.Format(@"UPDATE {0} SET ", datasource.table_name);

                        foreach (DatasourceDetails detail in dsDetails)
                        {
                            // A column changes when both values are non-null with different text,
                            // or when exactly one of them is null. Values are compared through
                            // ToString, so 5 and "5" count as equal.
                            if (
                                    (
                                        _item[detail.field_name] != null && curItem[detail.field_name] != null && _item[detail.field_name].ToString() != curItem[detail.field_name].ToString() 
                                    )
                                    ||
                                    (
                                        _item[detail.field_name] == null && curItem[detail.field_name] != null 
                                        ||
                                        _item[detail.field_name] != null && curItem[detail.field_name] == null 
                                    )
                                )
                            {
                                update_query += string.Format(@"{0} = {1},", QuoteIdentifier(detail.field_name), GetValue(_item, detail));
                                diffValueAvailable = true;
                            }
                        }

                        // Removes the trailing comma left by the last SET item.
                        update_query = update_query.Substring(0, update_query.Length - 1);

                        update_query += string.Format(@" WHERE {0}_id = {1} RETURNING {0}_id;", datasource.table_name, row_id);

                        // When no column differs, no UPDATE runs and the stored row is returned as
                        // the database gave it, without the date reformatting.
                        if(diffValueAvailable)
                        {
                            if (exec.Query<string>(update_query).Count() > 0)
                            {
                                string data_query = String.Format(@"select * from {0} where {0}_id = {1}", datasource.table_name, row_id);
                                var updateddata = exec.Query<object>(data_query).FirstOrDefault();

                                foreach (DatasourceDetails detail in dsDetails)
                                {
                                    if (detail.fieldtype_id == DatasourceFieldType.Date)
                                    {
                                        if ((updateddata as IDictionary<string, object>)[detail.field_name] != null)
                                        {
                                            var sDate = DateTime.Parse((updateddata as IDictionary<string, object>)[detail.field_name].ToString());
                                            (updateddata as IDictionary<string, object>)[detail.field_name] = sDate.ToString("dd/MM/yyyy");
                                        }
                                    }
                                }

                                return updateddata;
                            }
                            else
                                return null;
                        }
                        else
                        {
                            return dbitem.FirstOrDefault();
                        }

                    }
                    else
                    {
                        // Only fields with non-empty values are listed, so omitted columns take
                        // their defaults or null.
                        string insert_query = string.Format(@"INSERT INTO {0} (", datasource.table_name);
                        string values_list = string.Empty;

                        foreach (DatasourceDetails detail in dsDetails)
                        {

                            if (!string.IsNullOrEmpty(Convert.ToString(_item[detail.field_name])))
                            {
                                insert_query += string.Format(@"{0},", QuoteIdentifier(detail.field_name));
                                values_list += string.Format(@"{0},", GetValue(_item, detail));
                            }
                        }

                        // Both lists lose their trailing comma here. With no non-empty field at
                        // all, the column list would lose its opening parenthesis and the INSERT
                        // would throw, giving null.
                        insert_query = insert_query.Substring(0, insert_query.Length - 1);
                        values_list = values_list.Substring(0, values_list.Length - 1);
                        insert_query += string.Format(@") VALUES({0}) RETURNING {1}_id;", values_list, datasource.table_name);

                        var inserted_id_list = exec.Query<string>(insert_query);
                        if (inserted_id_list.Count() > 0)
                        {
                            // The id returned by RETURNING is used to read back the full row,
                            // including the defaults filled in by the database.
                            string data_query = String.Format(@"select * from {0} where {0}_id = {1}", datasource.table_name, inserted_id_list.FirstOrDefault());
                            var updateddata = exec.Query<object>(data_query).FirstOrDefault();

                            foreach (DatasourceDetails detail in dsDetails)
                            {
                                if (detail.fieldtype_id == DatasourceFieldType.Date)
                                {
                                    if ((updateddata as IDictionary<string, object>)[detail.field_name] != null)
                                    {
                                        var sDate = DateTime.Parse((updateddata as IDictionary<string, object>)[detail.field_name].ToString());
                                        (updateddata as IDictionary<string, object>)[detail.field_name] = sDate.ToString("dd/MM/yyyy");
                                    }
                                }
                            }

                            return updateddata;
                        }
                        else
                            return null;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:warehouseManager:AddUpdateDatasourceData", "item");

                return null;
            }
        }

        /// <summary>
        /// Saves each item in turn through the single-item overload. A failed item shows up as a
        /// null entry at its position, and the remaining items are still processed.
        /// </summary>
        public List<object> AddUpdateDatasourceData(int datasource_id, List<object> items)
        {
            try
            {
                List<object> resultItems = new List<object>();

                foreach (dynamic item in items)
                {
                    var resItem = AddUpdateDatasourceData(datasource_id, item);

                    resultItems.Add(resItem);
                }

                return resultItems;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:warehouseManager:AddUpdateDatasourceData", "items");

                return null;
            }
        }

        /// <summary>
        /// Turns one dictionary value into a SQL literal for its field type. Empty or null values
        /// become NULL. Integers go through ToIntegerLiteral. Numerics accept a comma or a dot as
        /// the decimal mark, so "3,75" becomes 3.75. Text, blob and boolean values are escaped and
        /// single-quoted. Dates go from day/month/year to quoted year-month-day.
        /// </summary>
        private string GetValue(Dictionary<string, object> item, DatasourceDetails detail)
        {
            string val = string.Empty;
            // For a type id outside the switch, the raw text is returned unquoted.
            val = Convert.ToString(item[detail.field_name]);

            switch (detail.fieldtype_id)
            {
                case DatasourceFieldType.Integer:
                    if (item[detail.field_name] != null && !string.IsNullOrEmpty(item[detail.field_name].ToString()))
                    {
                        val = ToIntegerLiteral(item[detail.field_name]);
                    }
                    else
                        val = "NULL";
                    break;
                case DatasourceFieldType.Numeric:
                    if (item[detail.field_name] != null && !string.IsNullOrEmpty(item[detail.field_name].ToString()))
                    {
                        // Because the comma is replaced before invariant parsing, "1,234.5"
                        // becomes "1.234.5" and throws FormatException.
                        val = decimal.Parse(item[detail.field_name].ToString().Replace(",", "."), NumberStyles.Float, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                    }
                    else
                        val = "NULL";
                    break;
                case DatasourceFieldType.Varchar:
                    if (item[detail.field_name] != null && !string.IsNullOrEmpty(item[detail.field_name].ToString()))
                    {
                        val = string.Format("'{0}'", EscapeLiteral(item[detail.field_name].ToString()));
                    }
                    else
                        val = "NULL";
                    break;
                case DatasourceFieldType.Blob:
                    if (item[detail.field_name] != null && !string.IsNullOrEmpty(item[detail.field_name].ToString()))
                    {
                        // A blob value, normally a file id, is sent as quoted text, and PostgreSQL
                        // coerces it to the integer column.
                        val = string.Format("'{0}'", EscapeLiteral(item[detail.field_name].ToString()));
                    }
                    else
                        val = "NULL";
                    break;
                case DatasourceFieldType.Boolean:
                    if (item[detail.field_name] != null && !string.IsNullOrEmpty(item[detail.field_name].ToString()))
                    {
                        // Boolean text such as true or false is quoted, and PostgreSQL interprets
                        // it.
                        val = string.Format("'{0}'", EscapeLiteral(item[detail.field_name].ToString()));
                    }
                    else
                        val = "NULL";
                    break;
                case DatasourceFieldType.Date:
                    if (item[detail.field_name] != null && !string.IsNullOrEmpty(item[detail.field_name].ToString()))
                    {
                        // Parsing is strict: text not in day/month/year form throws
                        // FormatException.
                        DateTime date = DateTime.ParseExact(item[detail.field_name].ToString(), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                        val = string.Format("'{0}'", date.ToString("yyyy-MM-dd"));
                    }
                    else
                        val = "NULL";
                    break;
            }

            return val;
        }

        /// <summary>
        /// Fetches the datasource_file row referenced by one blob column of one table row. For
        /// table dts_00004, field Photo and id 12, it first runs select "photo" from "dts_00004"
        /// where "dts_00004_id" = 12, then reads the file row with that id. Returns null when no
        /// data row matches or on failure.
        /// </summary>
        public object GetDatasourceDataFile(string table_name, string field_name, object item)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var _item = item as Dictionary<string, object>;

                    // Quoting with lowercase folding makes the quoted key name match the unquoted
                    // <table>_ID column created with the table.
                    string dataQuery = string.Format(@"select {0} from {1} where {2} = {3}", QuoteIdentifier(field_name), QuoteIdentifier(table_name), QuoteIdentifier(table_name + "_id"), ToIntegerLiteral(_item[String.Format("{0}_id", table_name)]));

                    List<int> res = exec.Query<int>(dataQuery);

                    if (res.Count > 0)
                    {
                        string select_query = string.Format(@"select * from datasource_file where datasource_file_id = {0}", res.FirstOrDefault());
                        return exec.Query<object>(select_query).FirstOrDefault() ;
                    }
                    else
                        return null;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:warehouseManager:GetDatasourceDataFile", "item");

                return null;
            }
        }

        /// <summary>
        /// Stores an uploaded file for one blob column of an existing row. If the column already
        /// points at a file, that datasource_file row is overwritten in place. Otherwise a new
        /// datasource_file row is inserted, tagged with the table name, and its id is written into
        /// the column. Returns the updated data row or null.
        /// </summary>
        public object SaveDatasourceFile(int datasource_id, int data_id, string field, string filename, string filetype, byte[] data)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    int file_id = 0;
                    var datasource = GetDatasource(datasource_id);

                    //Get File ID
                    string dataQuery = string.Format(@"select {0} from {1} where {1}_id = {2}", QuoteIdentifier(field), datasource.table_name, data_id);
                    // A column value of 0 counts as no file, and a new datasource_file row is
                    // inserted.
                    List<string> fileRes = exec.Query<string>(dataQuery);

                    if (fileRes.Count > 0)
                    {
                        file_id = int.Parse(fileRes.FirstOrDefault());
                    }

                    if(file_id > 0)
                    {
                        // The file bytes are stored as base64 text, and the name and type are
                        // escaped literals.
                        string update_query = string.Format(@"UPDATE datasource_file SET filename = '{0}', filetype = '{1}', filedata = '{2}'
                                                           WHERE datasource_file_id = {3} RETURNING datasource_file_id", EscapeLiteral(filename), EscapeLiteral(filetype), Convert.ToBase64String(data), file_id);

                        var res1 = exec.Query<string>(update_query);

                        if (res1.Count() > 0)
                        {
                            //Update data id
                            return UpdateDatasourceData(datasource, data_id, field, file_id.ToString());
                        }
                        else
                            return null;
                    }

                    // The datasource_table tag links the file to its table, and
                    // DeleteDatasourceFiles deletes files by this tag.
                    string insert_query = string.Format(@"INSERT INTO datasource_file (datasource_table, filename, filetype, filedata)
                                                           VALUES ('{0}','{1}','{2}','{3}') RETURNING datasource_file_id", EscapeLiteral(datasource.table_name), EscapeLiteral(filename), EscapeLiteral(filetype), Convert.ToBase64String(data));

                    // RETURNING yields the new file id as text, and UpdateDatasourceData writes it
                    // unquoted into the blob column.
                    var res = exec.Query<string>(insert_query);

                    if (res.Count() > 0)
                    {
                        //Insert data id
                        return UpdateDatasourceData(datasource, data_id, field, res.FirstOrDefault());
                    }
                    else
                        return null;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:warehouseManager:GetDatasourceDataFile", "item");

                return null;
            }
        }

        /// <summary>
        /// Deletes one datasource_file row by id. An id of zero or less, or an id that does not
        /// exist, counts as success. Otherwise success means the row is gone on re-query.
        /// </summary>
        private bool DeleteDatasourceFile(int file_id)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    if (file_id > 0)
                    {
                        string select_query = string.Format(@"select * from datasource_file where datasource_file_id = {0}", file_id);
                        if (exec.Query<object>(select_query).Count > 0)
                        {
                            string delete_query = string.Format(@"delete from datasource_file where datasource_file_id = {0}", file_id);
                            exec.NonQuery(delete_query);

                            return exec.Query<object>(select_query).Count == 0;
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:DeleteDatasourceFile", "");

                return false;
            }
        }

        /// <summary>
        /// Deletes every datasource_file row tagged with the table name. An empty name or no
        /// matching rows counts as success. Otherwise success means the re-query finds none.
        /// </summary>
        private bool DeleteDatasourceFiles(string table_name)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    if (!string.IsNullOrEmpty(table_name))
                    {
                        string select_query = string.Format(@"select * from datasource_file where datasource_table = '{0}'", EscapeLiteral(table_name));
                        if (exec.Query<object>(select_query).Count > 0)
                        {
                            string delete_query = string.Format(@"delete from datasource_file where datasource_table = '{0}'", EscapeLiteral(table_name));
                            exec.NonQuery(delete_query);

                            return exec.Query<object>(select_query).Count == 0;
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:DeleteDatasourceFiles", "");

                return false;
            }
        }

        #endregion


        #region Datasource Component Group CRUD operations

        /// <summary>
        /// Finds one component group by id through a single equality filter. Returns the first row,
        /// or null when none matches or on failure.
        /// </summary>
        public DatasourceComponentGroup GetDatasourceComponentGroup(int component_group_id)
        {
            try
            {
                PagingExtender pex = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode(){key = "component_group_id", mark = "equals", value = component_group_id.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                dynamic item = new ExpandoObject();
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    item = exec.Select<DatasourceComponentGroup>(pex.GetExtender<DatasourceComponentGroup>(), false);
                }

                return (item as List<DatasourceComponentGroup>).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:DatasourceComponentGroup", component_group_id.ToString());

                return null;
            }
        }

        /// <summary>
        /// Deletes the group header and then its details. The detail lookup uses the id copied
        /// beforehand. Returns 1 on success or 0 after any exception, and steps already done are
        /// not undone.
        /// </summary>
        public int DeleteDatasourceComponentGroup(DatasourceComponentGroup obj)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    int component_group_id = obj.component_group_id;

                    exec.Delete<DatasourceComponentGroup>(obj);

                    var details = GetDatasourceComponentGroupDetails(component_group_id);
                    foreach (var detail in details)
                    {
                        exec.Delete<DatasourceComponentGroupDetail>(detail);
                    }
                }

                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:DeleteDatasource", "");

                return 0;
            }
        }

        /// <summary>
        /// Returns all detail rows of a component group in one page of up to one million rows, or
        /// null on failure.
        /// </summary>
        public List<DatasourceComponentGroupDetail> GetDatasourceComponentGroupDetails(int component_group_id)
        {
            try
            {
                PagingExtender pex = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 0,
                    pageIndex = 0,
                    pageSize = 1000000,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode(){key = "component_group_id", mark = "equals", value = component_group_id.ToString()}
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                dynamic item = new ExpandoObject();
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    item = exec.Select<DatasourceComponentGroupDetail>(pex.GetExtender<DatasourceComponentGroupDetail>(), false);
                }

                return item as List<DatasourceComponentGroupDetail>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:GetDatasourceComponentGroupDetails", component_group_id.ToString());

                return null;
            }
        }

        /// <summary>
        /// Reports true when a different component group has the same title. The group's own id is
        /// ignored, and any failure reports true. As with datasources, the company_id argument is
        /// not used in the filter.
        /// </summary>
        public bool DatasourceComponentGroupExists(DatasourceComponentGroupInfo datasourceInfo, int company_id)
        {
            try
            {
                PagingExtender pex = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode(){key = "title", mark = "equals", value = datasourceInfo.Header.title}
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                dynamic datasources = new ExpandoObject();
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    datasources = exec.Select<DatasourceComponentGroup>(pex.GetExtender<DatasourceComponentGroup>(), false);
                }

                foreach (var datasource in datasources as List<DatasourceComponentGroup>)
                {
                    if (datasource != null && !datasource.component_group_id.Equals(datasourceInfo.Header.component_group_id))
                        return true;
                }

                return false;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:DatasourceComponentGroupExists", "");

                return true;
            }
        }

        /// <summary>
        /// Follows the same record flow as SaveDatasource, but without a confirmation check or
        /// physical table. The header is upserted, each detail is stamped with its id and upserted,
        /// listed details are deleted, and the re-read details with the deletions filtered out are
        /// returned. Null means a failure, and writes made before it remain.
        /// </summary>
        public DatasourceComponentGroupInfo SaveDatasourceComponentGroup(DatasourceComponentGroupInfo datasourceInfo, int company_id, int person_id, string language)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    if (datasourceInfo.Header.company_id == 0) datasourceInfo.Header.company_id = company_id;

                    DatasourceComponentGroupInfo dbDatasourceInfo = new DatasourceComponentGroupInfo();
                    dbDatasourceInfo.Header = GetDatasourceComponentGroup(datasourceInfo.Header.component_group_id);
                    dbDatasourceInfo.Details = GetDatasourceComponentGroupDetails(datasourceInfo.Header.component_group_id);

                    DatasourceComponentGroup dbheader = exec.UpSert<DatasourceComponentGroup>(datasourceInfo.Header);

                    if (dbheader == null)
                        return null;

                    foreach (var detail in datasourceInfo.Details)
                    {
                        detail.component_group_id = dbheader.component_group_id;
                        if (exec.UpSert<DatasourceComponentGroupDetail>(detail) == null)
                        {
                            return null;
                        }
                    }

                    // The re-read gives newly inserted details their generated detail_id before
                    // the deletions are applied.
                    List<DatasourceComponentGroupDetail> details = GetDatasourceComponentGroupDetails(dbheader.component_group_id);

                    if (datasourceInfo.DetailIdsToDelete != null)
                    {
                        foreach (int itemToDelete in datasourceInfo.DetailIdsToDelete)
                        {
                            var inventory_detail = details.FirstOrDefault(d => d.detail_id == itemToDelete);

                            if (inventory_detail != null)
                                exec.Delete<DatasourceComponentGroupDetail>(inventory_detail);
                        }
                    }

                    // The deletions ran after the re-read, so the deleted ids are filtered out of
                    // the returned list.
                    details = details.Where(d => datasourceInfo.DetailIdsToDelete == null || !datasourceInfo.DetailIdsToDelete.Contains(d.detail_id)).ToList();
                    datasourceInfo.Header = dbheader;
                    datasourceInfo.Details = details;
                    datasourceInfo.DetailIdsToDelete = new List<int>();

                    return datasourceInfo;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:SaveDatasourceComponentGroup", "");

                return null;
            }
        }

        /// <summary>
        /// Returns every component group of the login's company, or null on failure.
        /// </summary>
        public List<DatasourceComponentGroup> GetAllDatasourceComponentGroups(LoginInfo LoginUser)
        {
            try
            {
                List<DatasourceComponentGroup> datasources = new List<DatasourceComponentGroup>();

                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string select = string.Format(@"select * from datasource_component_group where company_id = {0}", LoginUser.company.ToString());

                    datasources = exec.Query<DatasourceComponentGroup>(select);
                }

                return datasources;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:GetAllDatasourceComponentGroups", "");
                return null;
            }
        }

        /// <summary>
        /// Inserts or updates one entity parameter and returns what UpSert gives back, or null
        /// after an exception.
        /// </summary>
        public DatasourceEntityParameter SaveDatasourceEntityParameter(DatasourceEntityParameter obj)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return exec.UpSert<DatasourceEntityParameter>(obj);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:SaveDatasourceEntityParameter", "");
                return null;
            }
        }

        /// <summary>
        /// Saves each parameter in order. A failed one appears as a null entry at its position.
        /// </summary>
        public List<DatasourceEntityParameter> SaveDatasourceEntityParameters(List<DatasourceEntityParameter> obj)
        {
            List<DatasourceEntityParameter> res_params = new List<DatasourceEntityParameter>();
            foreach (var param in obj)
            {
                res_params.Add(SaveDatasourceEntityParameter(param));
            }

            return res_params;
        }

        /// <summary>
        /// Deletes one entity parameter, returning 1 on success and 0 after an exception.
        /// </summary>
        public int DeleteDatasourceEntityParameter(DatasourceEntityParameter obj)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    exec.Delete<DatasourceEntityParameter>(obj);
                }

                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:DeleteDatasourceEntityParameter", "");

                return 0;
            }
        }

        /// <summary>
        /// Inserts or updates one entity component and returns what UpSert gives back, or null
        /// after an exception.
        /// </summary>
        public DatasourceEntityComponent SaveDatasourceEntityComponent(DatasourceEntityComponent obj)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return exec.UpSert<DatasourceEntityComponent>(obj);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:SaveDatasourceEntityComponent", "");
                return null;
            }
        }

        /// <summary>
        /// Saves each component in order. A failed one appears as a null entry at its position.
        /// </summary>
        public List<DatasourceEntityComponent> SaveDatasourceEntityComponents(List<DatasourceEntityComponent> obj)
        {
            List<DatasourceEntityComponent> res_params = new List<DatasourceEntityComponent>();
            foreach (var param in obj)
            {
                res_params.Add(SaveDatasourceEntityComponent(param));
            }

            return res_params;
        }

        /// <summary>
        /// Deletes one entity component, returning 1 on success and 0 after an exception.
        /// </summary>
        public int DeleteDatasourceEntityComponent(DatasourceEntityComponent obj)
        {
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    exec.Delete<DatasourceEntityComponent>(obj);
                }

                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DatasourceManager:DeleteDatasourceEntityComponent", "");

                return 0;
            }
        }

        #endregion
    }
}

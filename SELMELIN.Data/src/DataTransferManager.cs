/*
 * Stores and runs data transfer definitions and prepares Excel imports. Connection strings,
 * transfers, executions and execution errors are read and upserted through a short-lived
 * SQLExecute connection per call. A transfer with a schedule is also tied to an action on a
 * Windows scheduled task. Saving a transfer validates it, upserts it, removes any earlier
 * scheduler action keyed by the transfer id and then adds a new one; executing a transfer saves it
 * and then writes a Ready execution row that points at fresh copies of its connection strings. For
 * imports, both the dialog options and the import template are chosen by SysEntityType, and each
 * template names one of the Validate methods below, which walk a C1 workbook and return a pass
 * flag, a headline and messages.
 */
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Extenders;
using C1.C1Excel;
using Microsoft.Win32.TaskScheduler;
using Npgsql;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.DataImport;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using static SELMELIN.POCOs.Enums;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using DatabaseTypeCode = SELMELIN.POCOs.DatabaseTypeCode;

namespace SELMELIN.Data
{
    /// <summary>
    /// Instances are built over one context. The constructor only stores that context and builds a
    /// CompanyManager over it, so creating an instance opens no connection. The CRUD methods ignore
    /// the context and open their own SQLExecute connection from
    /// ConnectionHelpers.GetConnectionInfo() on each call. The scheduler helpers and some
    /// validators do go through the context. Apart from SaveConnectionStrings, every CRUD and
    /// scheduling method catches all exceptions, logs them through ErrorHandler and returns null,
    /// false or 0 instead.
    /// </summary>
    public class DataTransferManager
    {
        /// <summary>
        /// Built in the constructor over the same context as db. The validators that need company
        /// stores create their own local CompanyManager rather than use this one.
        /// </summary>
        private CompanyManager cmpManager { get; set; }
        /// <summary>
        /// This context is handed to schedulerManager and CompanyManager, and it also runs the raw
        /// store-code query in ValidateTeamWallPostsExcel. The class never disposes it, so its
        /// lifetime stays with the caller that supplied it.
        /// </summary>
        private ApplicationDbContext db { get; set; }

        /// <summary>
        /// db is assigned first because the CompanyManager built on the next line receives it.
        /// </summary>
        public DataTransferManager(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
            cmpManager = new CompanyManager(db);
        }

        #region ConnectionString CRUD Operations

        /// <summary>
        /// Get a DataTransferConnectionString by id
        /// </summary>
        /// <param name="connection_string_id">DataTransferConnectionString id to retrieve</param>
        /// <returns>DataTransferConnectionString</returns>
        public DataTransferConnectionString GetConnectionString(int connection_string_id)
        {
            // Finds the row through the generic paged Select rather than a keyed fetch. The single
            // filter compares column id with the argument's text, so id 7 becomes the filter value
            // '7'. Any exception is logged with the id and turned into a null return, so callers
            // cannot tell a missing row from a failed query.
            try
            {
                // The paging values describe one first page of ten rows. Only the filter node
                // narrows the result, and both the sort list and the quick-filter list are left
                // empty.
                PagingExtender extender = new PagingExtender()
                {
                    totalPages = 1
                    ,
                    totalRows = 1
                    ,
                    pageIndex = 0
                    ,
                    pageSize = 10
                    ,
                    filter = new List<FilterNode>() { new FilterNode()
                       {
                          key = "id"
                             , mark = "equals"
                             , value = connection_string_id.ToString()
                       }
                    }
                    ,
                    sort = new List<SortNode>()
                    ,
                    quickFilter = new List<FilterNode>() { }
                };

                // Declared dynamic so that the Select result can be assigned without naming its
                // type here. The later 'as' cast restores the typed list.
                dynamic resultDTO = new System.Dynamic.ExpandoObject();
                // The connection exists only for this query and is disposed when the using block
                // ends, before the result is looked at.
                using (var coreQry = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    resultDTO = coreQry.Select<DataTransferConnectionString>(extender.GetExtender<DataTransferConnectionString>(), false);
                }

                // FirstOrDefault gives null when no row matched. If the result is not a
                // List<DataTransferConnectionString>, the 'as' cast gives null and the call
                // throws, and the catch then returns null as well.
                return (resultDTO as List<DataTransferConnectionString>).FirstOrDefault();
            }
            catch (Exception ex)
            {
                // The requested id is passed as the log detail, so a failed lookup can be traced
                // to the record asked for.
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:GetConnectionString", connection_string_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Save a DataTransferConnectionString
        /// </summary>
        /// <param name="connectionString">DataTransferConnectionString object</param>
        /// <param name="company_id">For identity column - company id</param>
        /// <param name="person_id">For identity column - user id</param>
        /// <returns>Saved DataTransferConnectionString</returns>
        public DataTransferConnectionString SaveConnectionString(DataTransferConnectionString connectionString, int company_id, int person_id)
        {
            // Whether the row is inserted or updated is decided inside SelmelinBaseEntity.UpSert.
            // This method only supplies a fresh connection and the acting ids, with person first
            // and company second, although the parameters arrive as company then person.
            try
            {
                DataTransferConnectionString resultObj = null;
                using (var cmd = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    resultObj = SelmelinBaseEntity.UpSert<DataTransferConnectionString>(cmd, person_id, company_id, connectionString);
                }

                // Callers get the object that UpSert returns, which is not necessarily the
                // instance they passed in.
                return resultObj;
            }
            catch (Exception ex)
            {
                // The log detail is empty here, so a failure entry does not identify which
                // connection string was being saved.
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:SaveConnectionString", "");
                return null;
            }

        }

        /// <summary>
        /// Save a list of DataTransferConnectionStrings
        /// </summary>
        /// <param name="connectionStrings">List of DataTransferConnectionString objects</param>
        /// <param name="company_id">For the identity column in the data transfer table - company id</param>
        /// <param name="person_id">For the identity column in the data transfer table - user id</param>
        /// <returns>Saved list of DataTransferConnectionStrings</returns>
        public List<DataTransferConnectionString> SaveConnectionStrings(List<DataTransferConnectionString> connectionStrings, int company_id, int person_id)
        {
            // No try block is used here, because SaveConnectionString already catches. A failed
            // item shows up as a null entry at its own position, so the result keeps the input's
            // count and order: three inputs with the second failing give [saved, null, saved]. A
            // null list throws from the foreach.
            List<DataTransferConnectionString> result = new List<DataTransferConnectionString>();
            foreach (DataTransferConnectionString connString in connectionStrings)
            {
                result.Add(this.SaveConnectionString(connString, company_id, person_id));
            }
            return result;
        }

        /// <summary>
        /// Delete a DataTransferConnectionString
        /// </summary>
        /// <param name="obj">DataTransferConnectionString object</param>
        /// <returns>Status</returns>
        public bool DeleteDataTransferConnectionString(DataTransferConnectionString obj)
        {
            // Returns true whenever no exception occurs, including when obj is null and nothing is
            // deleted. False only means that Delete threw.
            try
            {
                using (var cmd = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    if (obj != null)
                    {
                        // Which row is removed is decided by SQLExecute.Delete from the object as
                        // passed. The object is not reloaded or checked against the stored copy
                        // first.
                        cmd.Delete<DataTransferConnectionString>(obj);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:DeleteDataTransferConnectionString", "");
                return false;
            }
        }

        /// <summary>
        /// Test a connection
        /// </summary>
        /// <param name="connection">Connection object</param>
        /// <returns>Status</returns>
        public bool TestConnection(DataTransferConnectionString connection)
        {
            // Picks a probe from db_type_code. A code that matches none of the four cases falls
            // back to the SQL Server probe. A null connection throws on the switch, which the
            // catch logs and reports as false.
            try
            {
                bool result = false;
                switch ((DatabaseTypeCode)connection.db_type_code)
                {
                    case DatabaseTypeCode.MsSqlServer:
                        result = this.TestConnectionMSSQLServer(connection);
                        break;
                    case DatabaseTypeCode.PostgreSql:
                        result = this.TestConnectionPostgreSQL(connection);
                        break;
                    case DatabaseTypeCode.Oracle:
                        result = this.TestConnectionOracle(connection);
                        break;
                    case DatabaseTypeCode.MySql:
                        result = this.TestConnectionMySQL(connection);
                        break;
                    default:
                        result = this.TestConnectionMSSQLServer(connection);
                        break;
                }
                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:TestConnection", "");
                return false;
            }
        }

        /// <summary>
        /// Success means only that Open completed; no statement is run. A SqlException from Open
        /// gives false without logging. Any other exception, such as the ArgumentException
        /// SqlConnection raises for a malformed connection string, reaches the outer catch, where
        /// it is logged and also gives false.
        /// </summary>
        private bool TestConnectionMSSQLServer(DataTransferConnectionString connection)
        {
            try
            {
                bool result = false;
                // The using block closes and disposes the connection right after the attempt, so a
                // probe leaves no connection open.
                using (var con = new SqlConnection(connection.connection_string))
                {
                    try
                    {
                        // Open is the whole test. It returns normally only when the server can be
                        // reached and the login succeeds; otherwise it throws.
                        con.Open();
                        result = true;
                    }
                    catch (SqlException)
                    {
                        result = false;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:TestConnectionMSSQLServer", "");
                return false;
            }
        }

        /// <summary>
        /// Same open-only probe, built on NpgsqlConnection. Whatever Open throws, the caller
        /// receives false; exceptions other than SqlException are also logged by the outer catch.
        /// </summary>
        private bool TestConnectionPostgreSQL(DataTransferConnectionString connection)
        {
            try
            {
                bool result = false;
                using (var con = new NpgsqlConnection(connection.connection_string))
                {
                    try
                    {
                        con.Open();
                        result = true;
                    }
                    catch (SqlException)
                    {
                        result = false;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:TestConnectionMSSQLServer", "");
                return false;
            }
        }

        /// <summary>
        /// Same open-only probe as the others. True is returned only when Open returns without
        /// throwing.
        /// </summary>
        private bool TestConnectionOracle(DataTransferConnectionString connection)
        {
            try
            {
                bool result = false;
                using (var con = new SqlConnection(connection.connection_string))
                {
                    try
                    {
                        con.Open();
                        result = true;
                    }
                    catch (SqlException)
                    {
                        result = false;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:TestConnectionMSSQLServer", "");
                return false;
            }
        }

        /// <summary>
        /// Like the other probes, this reports only whether a connection opens and never runs a
        /// statement. Any exception leads to false.
        /// </summary>
        private bool TestConnectionMySQL(DataTransferConnectionString connection)
        {
            try
            {
                bool result = false;
                using (var con = new SqlConnection(connection.connection_string))
                {
                    try
                    {
                        con.Open();
                        result = true;
                    }
                    catch (SqlException)
                    {
                        result = false;
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:TestConnectionMSSQLServer", "");
                return false;
            }
        }

        #endregion

        #region DataTransfer CRUD Operations

        /// <summary>
        /// Delete a DataTransfer Object
        /// </summary>
        /// <param name="obj">DataTransfer object</param>
        /// <returns>Status</returns>
        public int DeleteDataTransfer(DataTransfer obj)
        {
            // The stored row is reloaded first because its schedule_id can differ from the one on
            // the passed object. The scheduler action is removed using the stored schedule when
            // there is one, otherwise the passed object's schedule, and only then is the row
            // deleted. Returns 1 on success and 0 after logging any exception.
            try
            {
                using (var cmd = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    int transferId = obj.transfer_id;
                    DataTransfer savedObj = this.GetDataTransfer(obj.transfer_id);
                    // The else branch runs only when no stored copy with a schedule was found. So
                    // a transfer whose stored row has no schedule, but whose passed copy has one,
                    // still gets that action cleared.
                    if (savedObj != null && savedObj.schedule_id > 0)
                    {
                        this.RemoveActionFromWindowsScheduledTask(
                            savedObj.schedule_id,
                            savedObj.transfer_id
                            );
                    }
                    else if (obj != null && obj.schedule_id > 0)
                    {
                        this.RemoveActionFromWindowsScheduledTask(
                            obj.schedule_id,
                            obj.transfer_id
                            );
                    }

                    // The boolean from the action removal is not acted on, so a false result there
                    // does not stop the delete; only an exception does.
                    cmd.Delete<DataTransfer>(obj);
                }
                return 1;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:DeleteDataTransfer", "");
                return 0;
            }
        }

        /// <summary>
        /// Get a DataTransfer by id
        /// </summary>
        /// <param name="transfer_id">DataTransfer id to retrieve</param>
        /// <returns>DataTransfer</returns>
        public DataTransfer GetDataTransfer(int transfer_id)
        {
            // Same single-filter lookup as GetConnectionString, keyed on transfer_id. It returns
            // null both when nothing matches and when the query fails. SaveDataTransfer and
            // DeleteDataTransfer use it to read the scheduling state as stored before they change
            // anything.
            try
            {
                PagingExtender extender = new PagingExtender()
                {
                    totalPages = 1
                    ,
                    totalRows = 1
                    ,
                    pageIndex = 0
                    ,
                    pageSize = 10
                    ,
                    filter = new List<FilterNode>() { new FilterNode()
                       {
                          key = "transfer_id"
                             , mark = "equals"
                             , value = transfer_id.ToString()
                       }
                    }
                    ,
                    sort = new List<SortNode>()
                    ,
                    quickFilter = new List<FilterNode>() { }
                };

                dynamic resultDTO = new System.Dynamic.ExpandoObject();
                using (var coreQry = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    resultDTO = coreQry.Select<DataTransfer>(extender.GetExtender<DataTransfer>(), false);
                }

                return (resultDTO as List<DataTransfer>).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:GetDataTransfer", transfer_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Save a DataTransfer object
        /// </summary>
        /// <param name="transfer">DataTransfer object</param>
        /// <param name="company_id">For identity column - company id</param>
        /// <param name="person_id">For identity column - user id</param>
        /// <returns>Saved DataTransfer object</returns>
        /// 
        public DataTransfer SaveDataTransfer(DataTransfer transfer, int company_id, int person_id,string executor_path,int batch_size, string language, string page_code)
        {
            // Validation runs before anything is written: first the UI rules from
            // ValidationHelpers, then the table-name rule. On failure the input object itself is
            // returned, carrying its ValidationResults. A non-null result therefore does not by
            // itself mean the row was saved.
            try
            {
                bool validationResult = ValidationHelpers.Validate(transfer, language, company_id, ValidationType.UI_Validation);
                // The pattern accepts one or more lower-case ASCII letters, digits and underscores
                // and nothing else, anchored at both ends. 'sales_01' passes, while 'Sales',
                // 'sales data' and an empty name fail. A null target_table_name makes Match throw,
                // and the catch then returns null instead of the transfer.
                Regex r = new Regex("^[a-z0-9_]+$");

                //check wheter the target table name contains special characters or upper case letters
                if (!r.Match(transfer.target_table_name).Success)
                {
                    // The error is attached to the target_table_name field, and both the object
                    // and the local flag are marked invalid. The caller therefore receives any
                    // errors from Validate together with this one.
                    transfer.ValidationResults.Add(new CustomValidationResult()
                    {
                        Field = "target_table_name",
                        ErrorMessage = "Target table name cannot contain upper case, white spaces or special characters"
                    });
                    transfer.IsValid = false;

                    validationResult = false;
                }
                if (!validationResult)
                {
                    // This early return skips the upsert and every scheduler change. A rejected
                    // transfer leaves the stored row and its scheduled action as they were.
                    return transfer;
                }

                DataTransfer resultObj = null;
                // The stored copy is read before the upsert so that its old schedule_id is still
                // known. After UpSert the row would already hold the new value.
                DataTransfer savedObj = this.GetDataTransfer(transfer.transfer_id);
                using (var cmd = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // person_id is passed before company_id, the same order every UpSert call in
                    // this class uses.
                    resultObj = SelmelinBaseEntity.UpSert<DataTransfer>(cmd, person_id, company_id, transfer);
                }

                // Whenever a schedule is known, the old action is removed before a new one is
                // added, so changing a transfer's schedule moves its action rather than leaving it
                // on both tasks. When there is no stored copy with a schedule, as for a new
                // transfer, the saved object's schedule is cleared of any action with the same id
                // instead.
                if (savedObj != null && savedObj.schedule_id > 0)
                {
                    this.RemoveActionFromWindowsScheduledTask(
                        savedObj.schedule_id,
                        savedObj.transfer_id
                        );
                }
                else if (resultObj != null && resultObj.schedule_id > 0)
                {
                    this.RemoveActionFromWindowsScheduledTask(
                        resultObj.schedule_id,
                        resultObj.transfer_id
                        );
                }

                // A scheduled transfer whose action cannot be added yields null, even though the
                // row is already saved and the old action already removed. A transfer whose
                // schedule_id is 0 or less skips this step and is returned as saved.
                if (resultObj != null && resultObj.schedule_id > 0 &&
                    !this.AddActionToWindowsScheduledTask(resultObj, executor_path))
                {
                    return null;
                }

                return resultObj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:SaveDataTransfer", "");
                return null;
            }

        }

        /// <summary>
        /// Execute DataTransfer object
        /// </summary>
        /// <param name="transfer">DataTransfer object</param>
        /// <param name="company_id">For identity column - company id</param>
        /// <param name="person_id">For identity column - user id</param>
        /// <returns>Saved DataTransfer object</returns>
        /// 
        public DataTransfer ExecuteDataTransfer(DataTransfer transfer, int company_id, int person_id, string executor_path,int batch_size,string language, string page_code)
        {
            // Runs the whole SaveDataTransfer path first, including the scheduler changes, and
            // only then creates an execution. Null from either step gives null, so a non-null
            // result means both steps returned something.
            try
            {
                DataTransfer result = this.SaveDataTransfer(transfer, company_id, person_id, executor_path,batch_size,language,page_code);
                if (result != null)
                {
                    // The created execution is not returned. Only whether it is null matters here,
                    // and the caller receives the transfer.
                    if (this.CreateDataTransferExecution(result) == null)
                    {
                        result = null;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:ExecuteDataTransfer", "");
                return null;
            }

        }

        /// <summary>
        /// The action runs executor_path with the arguments 'c' followed by the transfer id, so
        /// transfer 42 gets the argument string 'c 42'. No working directory is given. Which task
        /// receives the action is left to schedulerManager, based on transfer.schedule_id; its
        /// boolean result is passed through, and an exception is logged and reported as false.
        /// </summary>
        private bool AddActionToWindowsScheduledTask(DataTransfer transfer, string executor_path)
        {
            try
            {
                // A new schedulerManager over the shared context is built on each call, so no
                // scheduler state is kept on this class between calls.
                schedulerManager schedManager = new schedulerManager(db);
                // The action Id is built from the transfer id with the same format string that
                // RemoveActionFromWindowsScheduledTask uses. Both must stay identical, or removal
                // on save and delete would no longer find this action.
                ExecAction executor = new ExecAction(
                            executor_path,
                            string.Format("{0} {1}", "c", transfer.transfer_id),
                            null)
                { Id = string.Format("SELMELIN_Transfer_{0}", transfer.transfer_id) };

                return schedManager.AddActionToWindowsScheduledTask(transfer.schedule_id, executor);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:AddActionToWindowsScheduledTask", "");
                return false;
            }
        }

        /// <summary>
        /// Removes the action by schedule id plus the action Id derived from the transfer id. The
        /// boolean from schedulerManager is passed through unchanged, and an exception is logged
        /// and reported as false.
        /// </summary>
        private bool RemoveActionFromWindowsScheduledTask(int schedule_id, int transfer_id)
        {
            try
            {
                schedulerManager schedManager = new schedulerManager(db);
                return schedManager.RemoveActionFromWindowsScheduledTask(schedule_id, string.Format("SELMELIN_Transfer_{0}", transfer_id));
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:RemoveActionFromWindowsScheduledTask", "");
                return false;
            }
        }

        #endregion

        #region DataTransferExecution CRUD Operations

        /// <summary>
        /// Create a DataTransferExecution object from a DataTransfer object
        /// </summary>
        /// <param name="transfer">DataTransfer object</param>
        /// <returns>DataTransferExecution object</returns>
        public DataTransferExecution CreateDataTransferExecution(DataTransfer transfer)
        {
            // Takes a snapshot of the transfer. Each connection string it uses is copied into a
            // new execution connection-string object with id 0 and saved, and the execution stores
            // the ids that the save returns instead of the transfer's own connection-string ids.
            // Fields such as the query and the table name are copied as they are at this moment.
            try
            {
                int sourceConnStringID = 0;
                int targetConnStringID = 0;

                // A missing source connection string makes temp null, so the next property access
                // throws and the whole method logs and returns null. The same happens when the
                // save returns null before .id is read.
                DataTransferConnectionString temp = this.GetConnectionString(transfer.source_connection_string);
                // The copy is saved under the company and last user of the connection-string
                // record itself, not under those of the transfer.
                sourceConnStringID = this.SaveDataTransferExecutionConnectionString(
                    new DataTransferExecutionConnectionString()
                    {
                        id = 0
                        ,
                        company_id = temp.company_id
                        ,
                        connection_string = temp.connection_string
                        ,
                        db_type_code = temp.db_type_code
                        ,
                        description = temp.description
                        ,
                        active = true
                    }
                    ,
                    temp.company_id
                    ,
                    temp.last_user
                    ).id;

                // The target is optional. With a target id of 0 or less, no copy is made and the
                // execution's target_connection_string stays 0. For example, source 5 with target
                // 0 gives one copied row and an execution whose target is 0.
                if (transfer.target_connection_string > 0)
                {
                    // temp is reused, so from here on it refers to the target record, not the
                    // source.
                    temp = this.GetConnectionString(transfer.target_connection_string);
                    targetConnStringID = this.SaveDataTransferExecutionConnectionString(
                        new DataTransferExecutionConnectionString()
                        {
                            id = 0
                            ,
                            company_id = temp.company_id
                            ,
                            connection_string = temp.connection_string
                            ,
                            db_type_code = temp.db_type_code
                            ,
                            description = temp.description
                            ,
                            active = true
                        }
                        ,
                        temp.company_id
                        ,
                        temp.last_user
                        ).id;
                }


                // Counters start at 0 with an empty message, and the status is Ready, so
                // GetDataTransferExecutions(DataTransferExecutionStatus.Ready) can find the new
                // row. The execution is saved under the transfer's company and last_user.
                DataTransferExecution result = this.SaveDataTransferExecution(
                    new DataTransferExecution()
                    {
                        execution_id = 0
                        ,
                        transfer_id = transfer.transfer_id
                        ,
                        company_id = transfer.company_id
                        ,
                        transfer_description = transfer.description
                        ,
                        source_connection_string = sourceConnStringID
                        ,
                        target_connection_string = targetConnStringID
                        ,
                        target_table_name = transfer.target_table_name
                        ,
                        create_type = transfer.create_type
                        ,
                        query_string = transfer.query_string
                        ,
                        schedule_id = transfer.schedule_id
                        ,
                        total_records = 0
                        ,
                        records_copied = 0
                        ,
                        percentage = 0
                        ,
                        message = string.Empty
                        ,
                        status_id = (int)DataTransferExecutionStatus.Ready
                    },
                    transfer.company_id,
                    transfer.last_user
                    );

                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:CreateDataTransferExecution", "");
                return null;
            }
        }


        /// <summary>
        /// Get a DataTransferExecution by id
        /// </summary>
        /// <param name="execution_id">DataTransferExecution id to retrieve</param>
        /// <returns>DataTransferExecution</returns>
        public DataTransferExecution GetDataTransferExecution(int execution_id)
        {
            // Keyed lookup on execution_id. It behaves like the other getters: null when no row
            // matches, null after logging when the query fails.
            try
            {
                PagingExtender extender = new PagingExtender()
                {
                    totalPages = 1
                    ,
                    totalRows = 1
                    ,
                    pageIndex = 0
                    ,
                    pageSize = 10
                    ,
                    filter = new List<FilterNode>() { new FilterNode()
                       {
                          key = "execution_id"
                             , mark = "equals"
                             , value = execution_id.ToString()
                       }
                    }
                    ,
                    sort = new List<SortNode>()
                    ,
                    quickFilter = new List<FilterNode>() { }
                };

                dynamic resultDTO = new System.Dynamic.ExpandoObject();
                using (var coreQry = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    resultDTO = coreQry.Select<DataTransferExecution>(extender.GetExtender<DataTransferExecution>(), false);
                }

                return (resultDTO as List<DataTransferExecution>).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:GetDataTransferExecution", execution_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Get a list of DataTransferExecution objects by its status
        /// </summary>
        /// <param name="status">DataTransferExecutionStatus object</param>
        /// <returns>List of DataTransferExecution object(s)</returns>
        public List<DataTransferExecution> GetDataTransferExecutions(DataTransferExecutionStatus status)
        {
            // Returns all executions whose status_id equals the integer value of status. On
            // failure it returns null rather than an empty list, so callers must check for null
            // before iterating.
            try
            {
                PagingExtender extender = new PagingExtender()
                {
                    totalPages = 1
                    ,
                    totalRows = 1
                    ,
                    pageIndex = 0
                    ,
                    pageSize = 10
                    ,
                    filter = new List<FilterNode>() { new FilterNode()
                       {
                          // The enum is sent as its integer value in text form; a status whose
                          // value is 2 would be sent as '2'.
                          key = "status_id"
                             , mark = "equals"
                             , value = ((int)status).ToString()
                       }
                    }
                    ,
                    sort = new List<SortNode>()
                    ,
                    quickFilter = new List<FilterNode>() { }
                };

                dynamic resultDTO = new System.Dynamic.ExpandoObject();
                using (var coreQry = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    resultDTO = coreQry.Select<DataTransferExecution>(extender.GetExtender<DataTransferExecution>(), false);
                }

                // ToList builds a new list from the typed result. If the cast gives null, this
                // call throws and the catch returns null.
                return (resultDTO as List<DataTransferExecution>).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:GetDataTransferExecutions", ((int)status).ToString());
                return null;
            }
        }

        /// <summary>
        /// Save a DataTransferExecution object
        /// </summary>
        /// <param name="execution">DataTransferExecution object</param>
        /// <param name="company_id">For identity column - company id</param>
        /// <param name="person_id">For identity column - user id</param>
        /// <returns>Saved DataTransferExecution object</returns>
        public DataTransferExecution SaveDataTransferExecution(DataTransferExecution execution, int company_id, int person_id)
        {
            // CreateDataTransferExecution stores new executions through this method. Like the
            // other savers, it returns whatever UpSert returns, and null on any exception.
            try
            {
                DataTransferExecution resultObj = null;
                using (var cmd = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    resultObj = SelmelinBaseEntity.UpSert<DataTransferExecution>(cmd, person_id, company_id, execution);
                }

                return resultObj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:SaveDataTransferExecution", "");
                return null;
            }

        }

        /// <summary>
        /// Get a DataTransferExecutionConnectionString by id
        /// </summary>
        /// <param name="execution_connection_string_id">DataTransferExecutionConnectionString id to retrieve</param>
        /// <returns>DataTransferExecutionConnectionString</returns>
        public DataTransferExecutionConnectionString GetExecutionConnectionString(int execution_connection_string_id)
        {
            // Reads one of the copied connection-string rows that an execution points at, by its
            // id. Failures are logged under the GetConnectionString tag, with this id as the
            // detail.
            try
            {
                PagingExtender extender = new PagingExtender()
                {
                    totalPages = 1
                    ,
                    totalRows = 1
                    ,
                    pageIndex = 0
                    ,
                    pageSize = 10
                    ,
                    filter = new List<FilterNode>() { new FilterNode()
                       {
                          key = "id"
                             , mark = "equals"
                             , value = execution_connection_string_id.ToString()
                       }
                    }
                    ,
                    sort = new List<SortNode>()
                    ,
                    quickFilter = new List<FilterNode>() { }
                };

                dynamic resultDTO = new System.Dynamic.ExpandoObject();
                using (var coreQry = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    resultDTO = coreQry.Select<DataTransferExecutionConnectionString>(extender.GetExtender<DataTransferExecutionConnectionString>(), false);
                }

                return (resultDTO as List<DataTransferExecutionConnectionString>).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:GetConnectionString", execution_connection_string_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Save a DataTransferExecutionConnectionString
        /// </summary>
        /// <param name="connectionString">DataTransferConnectionString object</param>
        /// <param name="company_id">For identity column - company id</param>
        /// <param name="person_id">For identity column - user id</param>
        /// <returns>Saved DataTransferExecutionConnectionString</returns>
        public DataTransferExecutionConnectionString SaveDataTransferExecutionConnectionString (DataTransferExecutionConnectionString connectionString, int company_id, int person_id)
        {
            // CreateDataTransferExecution reads .id from this result without checking for null, so
            // a null here makes that whole method return null.
            try
            {
                DataTransferExecutionConnectionString resultObj = null;
                using (var cmd = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    resultObj = SelmelinBaseEntity.UpSert<DataTransferExecutionConnectionString>(cmd, person_id, company_id, connectionString);
                }

                return resultObj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:SaveDataTransferExecutionConnectionString", "");
                return null;
            }

        }

        /// <summary>
        /// Get a list of DataTransferExecutionError objects by execution id
        /// </summary>
        /// <param name="execution_id">DataTransferExecution id</param>
        /// <returns>List of DataTransferExecutionError object(s)</returns>
        public List<DataTransferExecutionError> GetDataTransferExecutionErrors(int execution_id)
        {
            // Returns every error row whose execution_id equals the argument, as a new list. An
            // empty list means no row matched; null means the query failed.
            try
            {
                PagingExtender extender = new PagingExtender()
                {
                    totalPages = 1
                    ,
                    totalRows = 1
                    ,
                    pageIndex = 0
                    ,
                    pageSize = 10
                    ,
                    filter = new List<FilterNode>() { new FilterNode()
                       {
                          key = "execution_id"
                             , mark = "equals"
                             , value = execution_id.ToString()
                       }
                    }
                    ,
                    sort = new List<SortNode>()
                    ,
                    quickFilter = new List<FilterNode>() { }
                };

                dynamic resultDTO = new System.Dynamic.ExpandoObject();
                using (var coreQry = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    resultDTO = coreQry.Select<DataTransferExecutionError>(extender.GetExtender<DataTransferExecutionError>(), false);
                }

                return (resultDTO as List<DataTransferExecutionError>).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:GetDataTransferExecutionErrors", execution_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Save a DataTransferExecutionError object
        /// </summary>
        /// <param name="error">DataTransferExecutionError object</param>
        /// <param name="company_id">For identity column - company id</param>
        /// <param name="person_id">For identity column - user id</param>
        /// <returns>Saved DataTransferExecutionError object</returns>
        public DataTransferExecutionError SaveDataTransferExecutionError(DataTransferExecutionError error, int company_id, int person_id)
        {
            // Same upsert path as the other savers, with the acting ids passed person first. It
            // returns null after logging if anything throws.
            try
            {
                DataTransferExecutionError resultObj = null;
                using (var cmd = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    resultObj = SelmelinBaseEntity.UpSert<DataTransferExecutionError>(cmd, person_id, company_id, error);
                }

                return resultObj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:DataTransferManager:SaveDataTransferExecutionError", "");
                return null;
            }

        }

        #endregion


        /// <summary>
        /// Populates a DataImportModalOptions object by the type of file that is about to be imported
        /// </summary>
        /// <param name="type">object type number (SysEntityType)</param>
        /// <param name="language"></param>
        /// <returns>DataImportModalOptions</returns>
        public DataImportModalOptions GetDIMOptionsByType(int type, string language)
        {
            // Builds the import dialog settings for one entity type: a display name, the step
            // list, the allowed import types, two flags and a template file path looked up by code
            // through SearchEngine. A type not listed here returns the default-constructed options
            // object with none of these fields set.
            SearchEngine searchEngine = new SearchEngine(db);
            // Starts from default values, and each case fills only the fields it needs.
            DataImportModalOptions returnValue = new DataImportModalOptions();

            //apply different number of file upload steps(modal view) upon selected type
            switch ((SysEntityType)type)
            {
                // The six SPIF condition variants share one body. Only the display name differs,
                // and all six use the same template file code.
                case SysEntityType.SPIFConditionItemIncluded:
                case SysEntityType.SPIFConditionItemExcluded:
                case SysEntityType.SPIFConditionItemBundleIncluded:
                case SysEntityType.SPIFConditionItemBundleExcluded:
                case SysEntityType.SPIFConditionItemExceedingSalesIncluded:
                case SysEntityType.SPIFConditionItemExceedingSalesExcluded:
                    // The type is tested again inside the shared case to choose the display name.
                    // Only these six values can reach this point.
                    if (type == (int)SysEntityType.SPIFConditionItemIncluded)
                    {
                        returnValue.EntityName = "SPIF Condition Item (Included)";
                    }
                    else if (type == (int)SysEntityType.SPIFConditionItemExcluded)
                    {
                        returnValue.EntityName = "SPIF Condition Item (Excluded)";
                    }
                    else if (type == (int)SysEntityType.SPIFConditionItemBundleIncluded)
                    {
                        returnValue.EntityName = "SPIF Condition Item (Bundle Included)";
                    }
                    else if (type == (int)SysEntityType.SPIFConditionItemBundleExcluded)
                    {
                        returnValue.EntityName = "SPIF Condition Item (Bundle Excluded)";
                    }
                    else if (type == (int)SysEntityType.SPIFConditionItemExceedingSalesIncluded)
                    {
                        returnValue.EntityName = "SPIF Condition Item (Excluding Sales Included)";
                    }
                    else if (type == (int)SysEntityType.SPIFConditionItemExceedingSalesExcluded)
                    {
                        returnValue.EntityName = "SPIF Condition Item (Excluding Sales Excluded)";
                    }
                    // Every case in this switch sets steps 1, 2 and 3 and import type 1. The cases
                    // differ only in name, template code and the two flags.
                    returnValue.requiredSteps = new List<int>() { 1, 2, 3 };
                    returnValue.allowedImportTypes = new List<int>() { 1 };
                    returnValue.downloadTemplateURL = searchEngine.GetFilePathByCode("SPIFConditionItem");
                    break;
                case SysEntityType.MasterListItem:
                    returnValue.EntityName = "Master list items";
                    // allowOldImportsDownload is set to true only for master list items, Poi,
                    // teams, store areas, store groups, operating hours, no-work days and wall
                    // posts. The other cases leave it at its default or set it to false
                    // explicitly.
                    returnValue.allowOldImportsDownload = true;
                    returnValue.requiredSteps = new List<int>() { 1, 2, 3 };
                    returnValue.allowedImportTypes = new List<int>() { 1 };
                    returnValue.downloadTemplateURL = searchEngine.GetFilePathByCode("MASTERListItems");
                    break;
                case SysEntityType.CompanyEmployeeWorkingHour:
                    returnValue.EntityName = "Employee WorkingHours";
                    returnValue.requiredSteps = new List<int>() { 1, 2, 3 };
                    returnValue.allowedImportTypes = new List<int>() { 1 };
                    returnValue.downloadTemplateURL = searchEngine.GetFilePathByCode("EmployeeWorkingHours");
                    break;
                case SysEntityType.CompanyCompetition:
                    returnValue.EntityName = "Company Competition";
                    returnValue.requiredSteps = new List<int>() { 1, 2, 3 };
                    returnValue.allowedImportTypes = new List<int>() { 1 };
                    returnValue.downloadTemplateURL = searchEngine.GetFilePathByCode("CompanyCompetition");
                    break;
                case SysEntityType.Poi:
                    returnValue.EntityName = "Poi";
                    returnValue.requiredSteps = new List<int>() { 1, 2, 3 };
                    returnValue.allowOldImportsDownload = true;
                    returnValue.allowedImportTypes = new List<int>() { 1 };
                    returnValue.downloadTemplateURL = searchEngine.GetFilePathByCode("Poi");
                    break;
                // Monthly budget is the only case with no template lookup, so downloadTemplateURL
                // keeps its default value.
                case SysEntityType.GrpMonthlyTargetBudget:
                    returnValue.EntityName = "Group Monthly Budget";
                    returnValue.requiredSteps = new List<int>() { 1, 2, 3 };
                    returnValue.allowedImportTypes = new List<int>() { 1 };
                    break;
                case SysEntityType.CompanyTeamsAdmin:
                    returnValue.EntityName = "Company Teams Admin";
                    returnValue.allowOldImportsDownload = true;
                    returnValue.requiredSteps = new List<int>() { 1, 2, 3 };
                    returnValue.allowedImportTypes = new List<int>() { 1 };
                    returnValue.downloadTemplateURL = searchEngine.GetFilePathByCode("Teams");
                    break;
                case SysEntityType.CompanyStoreAreas:
                    returnValue.EntityName = "Company Stores Area";
                    returnValue.allowOldImportsDownload = true;
                    returnValue.requiredSteps = new List<int>() { 1, 2, 3 };
                    returnValue.allowedImportTypes = new List<int>() { 1 };
                    returnValue.downloadTemplateURL = searchEngine.GetFilePathByCode("Team Areas");
                    break;
                case SysEntityType.CompanyStoreGroups:
                    returnValue.EntityName = "Company Stores Group";
                    returnValue.allowOldImportsDownload = true;
                    returnValue.requiredSteps = new List<int>() { 1, 2, 3 };
                    returnValue.allowedImportTypes = new List<int>() { 1 };
                    returnValue.downloadTemplateURL = searchEngine.GetFilePathByCode("Team Groups");
                    break;
                case SysEntityType.CompanyStoreOperatingHour:
                    returnValue.EntityName = "Company Store Operating Hours";
                    returnValue.allowOldImportsDownload = true;
                    returnValue.requiredSteps = new List<int>() { 1, 2, 3 };
                    returnValue.allowedImportTypes = new List<int>() { 1 };
                    returnValue.downloadTemplateURL = searchEngine.GetFilePathByCode("CompanyOperatingHours");
                    break;
                case SysEntityType.CompanyNoWorkingDays:
                    returnValue.EntityName = "Company No Work Days";
                    returnValue.allowOldImportsDownload = true;
                    returnValue.requiredSteps = new List<int>() { 1, 2, 3 };
                    returnValue.allowedImportTypes = new List<int>() { 1 };
                    returnValue.downloadTemplateURL = searchEngine.GetFilePathByCode("CompanyNoWorkDays");
                    break;
                case SysEntityType.TeamWallPosts:
                    returnValue.EntityName = "Team Wall Posts";
                    returnValue.allowOldImportsDownload = true;
                    returnValue.requiredSteps = new List<int>() { 1, 2, 3 };
                    returnValue.allowedImportTypes = new List<int>() { 1 };
                    returnValue.downloadTemplateURL = searchEngine.GetFilePathByCode("TeamWallPosts");
                    break;
                case SysEntityType.QuestionnairePool:
                    returnValue.EntityName = "Questionnaire Pools";
                    returnValue.allowOldImportsDownload = false;
                    returnValue.requiredSteps = new List<int>() { 1, 2, 3 };
                    returnValue.allowedImportTypes = new List<int>() { 1 };
                    returnValue.downloadTemplateURL = searchEngine.GetFilePathByCode("QuestionnairePools");
                    // delete_all_previous_data is set explicitly only for questionnaire pools,
                    // batch users and products, and it is false for all three.
                    returnValue.delete_all_previous_data = false;
                    break;
                case SysEntityType.UserBatchImport:
                    returnValue.EntityName = "User Batch Import";
                    returnValue.allowOldImportsDownload = false;
                    returnValue.requiredSteps = new List<int>() { 1, 2, 3 };
                    returnValue.allowedImportTypes = new List<int>() { 1 };
                    returnValue.downloadTemplateURL = searchEngine.GetFilePathByCode("UserBatchImport");
                    returnValue.delete_all_previous_data = false;
                    break;
                case SysEntityType.CompanyProduct:
                    returnValue.EntityName = "Products";
                    returnValue.allowOldImportsDownload = false;
                    returnValue.requiredSteps = new List<int>() { 1, 2, 3 };
                    returnValue.allowedImportTypes = new List<int>() { 1 };
                    returnValue.downloadTemplateURL = searchEngine.GetFilePathByCode("ProductExcelImport");
                    returnValue.delete_all_previous_data = false;
                    break;
            }

            return returnValue;
        }
        /// <summary>
        /// Builds, for each entity type, the template handed to the Excel importer: three object
        /// names, a map from sheet column index to a (parameter name, DbType) pair, and a validator
        /// from this class. The monthly budget type also gets a row parser. A type not listed
        /// returns null. The listed types are the same ones GetDIMOptionsByType configures, so
        /// every type with dialog options also has a template.
        /// </summary>
        public DataImport.ExcelImportTemplate GetExcelDataImportTemplateByTypeID(int entityType)
        {
            DataImport.ExcelImportTemplate returnTemplate = null;

            switch ((SysEntityType)entityType)
            {
                case SysEntityType.MasterListItem:
                    // Columns 0 to 3 map to code, title, description and comments, all strings.
                    // ValidateMasterListExcel requires columns 0 and 1.
                    Dictionary<int, Tuple<string, DbType>> mlImportMapping = new Dictionary<int, Tuple<string, DbType>>();
                    mlImportMapping.Add(0, new Tuple<string, DbType>("code", DbType.String));
                    mlImportMapping.Add(1, new Tuple<string, DbType>("title", DbType.String));
                    mlImportMapping.Add(2, new Tuple<string, DbType>("description", DbType.String));
                    mlImportMapping.Add(3, new Tuple<string, DbType>("comments", DbType.String));

                    // The last argument is a method group converted to the delegate type the
                    // template expects. A new template and map are built on every call; nothing is
                    // cached.
                    returnTemplate = new DataImport.ExcelImportTemplate("import_header_master_list", "import_master_list_items", "import_master_list_items_function", mlImportMapping, ValidateMasterListExcel);
                    break;
                case SysEntityType.SPIFConditionItemIncluded:
                case SysEntityType.SPIFConditionItemExcluded:
                case SysEntityType.SPIFConditionItemBundleIncluded:
                case SysEntityType.SPIFConditionItemBundleExcluded:
                case SysEntityType.SPIFConditionItemExceedingSalesIncluded:
                case SysEntityType.SPIFConditionItemExceedingSalesExcluded:
                    // All six variants read only column 0, as item_code, and share the SPIF
                    // validator. They differ only in the three names given to the template, so
                    // adding a variant means adding both a case label and a branch below.
                    Dictionary<int, Tuple<string, DbType>> conditionItemImportMapping = new Dictionary<int, Tuple<string, DbType>>();
                    conditionItemImportMapping.Add(0, new Tuple<string, DbType>("item_code", DbType.String));
                    if (entityType == (int)SysEntityType.SPIFConditionItemIncluded)
                    {
                        returnTemplate = new DataImport.ExcelImportTemplate("import_header_spif_condition_item_include", "import_spif_condition_item_include", "import_spif_condition_items_inc_procedure", conditionItemImportMapping,ValidateSPIFConditionItemExcel);
                    }
                    else if (entityType == (int)SysEntityType.SPIFConditionItemExcluded)
                    {
                        returnTemplate = new DataImport.ExcelImportTemplate("import_header_spif_condition_item_exclude", "import_spif_condition_item_exclude", "import_spif_condition_items_exc_procedure", conditionItemImportMapping,ValidateSPIFConditionItemExcel);
                    }
                    else if (entityType == (int)SysEntityType.SPIFConditionItemBundleIncluded)
                    {
                        returnTemplate = new DataImport.ExcelImportTemplate("import_header_spif_condition_item_bundle_include", "import_spif_condition_item_bundle_include", "import_spif_condition_items_bundInc_procedure", conditionItemImportMapping,ValidateSPIFConditionItemExcel);
                    }
                    else if (entityType == (int)SysEntityType.SPIFConditionItemBundleExcluded)
                    {
                        returnTemplate = new DataImport.ExcelImportTemplate("import_header_spif_condition_item_bundle_exclude", "import_spif_condition_item_bundle_exclude", "import_spif_condition_items_bundExc_procedure", conditionItemImportMapping,ValidateSPIFConditionItemExcel);
                    }
                    else if (entityType == (int)SysEntityType.SPIFConditionItemExceedingSalesIncluded)
                    {
                        returnTemplate = new DataImport.ExcelImportTemplate("import_header_spif_condition_item_excludesales_include", "import_spif_condition_item_excludesales_include", "import_spif_condition_items_ExcllSalesInc_procedure", conditionItemImportMapping,ValidateSPIFConditionItemExcel);
                    }
                    else if (entityType == (int)SysEntityType.SPIFConditionItemExceedingSalesExcluded)
                    {
                        returnTemplate = new DataImport.ExcelImportTemplate("import_header_spif_condition_item_excludesales_exclude", "import_spif_condition_item_excludesales_exclude", "import_spif_condition_items_ExclSalesExc_procedure", conditionItemImportMapping,ValidateSPIFConditionItemExcel);
                    }
                    break;

                case SysEntityType.CompanyEmployeeWorkingHour:
                    Dictionary<int, Tuple<string, DbType>> mlImportMappingcompanyEmployeeWorkingHour = new Dictionary<int, Tuple<string, DbType>>();
                    // This column order must match the checks in ValidateEmployeeWorklogExcel,
                    // which requires columns 0 to 4 and leaves column 5, comments, optional.
                    mlImportMappingcompanyEmployeeWorkingHour.Add(0, new Tuple<string, DbType>("employee_code", DbType.String));
                    mlImportMappingcompanyEmployeeWorkingHour.Add(1, new Tuple<string, DbType>("action_date", DbType.Date));
                    mlImportMappingcompanyEmployeeWorkingHour.Add(2, new Tuple<string, DbType>("action_type", DbType.String));
                    mlImportMappingcompanyEmployeeWorkingHour.Add(3, new Tuple<string, DbType>("action_time", DbType.DateTimeOffset));
                    mlImportMappingcompanyEmployeeWorkingHour.Add(4, new Tuple<string, DbType>("has_record", DbType.String));
                    mlImportMappingcompanyEmployeeWorkingHour.Add(5, new Tuple<string, DbType>("comments", DbType.String));

                    returnTemplate = new DataImport.ExcelImportTemplate("import_header_company_employee_working_hours", "import_company_employee_working_hours", "import_company_employee_working_hours_function", mlImportMappingcompanyEmployeeWorkingHour, ValidateEmployeeWorklogExcel);
                    break;
                case SysEntityType.CompanyCompetition:
                    // Eighteen columns, 0 to 17. The competition validator requires eleven of them
                    // (0 to 6, 12, 13, 15 and 16) and leaves the others optional.
                    Dictionary<int, Tuple<string, DbType>> mlImportMappingcompanyCompetition = new Dictionary<int, Tuple<string, DbType>>();
                    mlImportMappingcompanyCompetition.Add(0, new Tuple<string, DbType>("action_date_from", DbType.Date));
                    mlImportMappingcompanyCompetition.Add(1, new Tuple<string, DbType>("action_date_to", DbType.Date));
                    mlImportMappingcompanyCompetition.Add(2, new Tuple<string, DbType>("rival", DbType.String));
                    mlImportMappingcompanyCompetition.Add(3, new Tuple<string, DbType>("ship", DbType.String));
                    mlImportMappingcompanyCompetition.Add(4, new Tuple<string, DbType>("port_from", DbType.String));
                    mlImportMappingcompanyCompetition.Add(5, new Tuple<string, DbType>("port_to", DbType.String));
                    mlImportMappingcompanyCompetition.Add(6, new Tuple<string, DbType>("number_of_routes", DbType.Int32));
                    mlImportMappingcompanyCompetition.Add(7, new Tuple<string, DbType>("number_of_passengers", DbType.Int32));
                    mlImportMappingcompanyCompetition.Add(8, new Tuple<string, DbType>("number_of_small_cars", DbType.Int32));
                    mlImportMappingcompanyCompetition.Add(9, new Tuple<string, DbType>("number_of_tracks", DbType.Int32));
                    mlImportMappingcompanyCompetition.Add(10, new Tuple<string, DbType>("number_of_bikes", DbType.Int32));
                    mlImportMappingcompanyCompetition.Add(11, new Tuple<string, DbType>("number_of_route", DbType.String));
                    mlImportMappingcompanyCompetition.Add(12, new Tuple<string, DbType>("scheduled_date", DbType.Date));
                    mlImportMappingcompanyCompetition.Add(13, new Tuple<string, DbType>("real_date", DbType.Date));
                    mlImportMappingcompanyCompetition.Add(14, new Tuple<string, DbType>("scheduled_depart_time", DbType.Time));
                    mlImportMappingcompanyCompetition.Add(15, new Tuple<string, DbType>("scheduled_arrive_time", DbType.Time));
                    mlImportMappingcompanyCompetition.Add(16, new Tuple<string, DbType>("real_depart_time", DbType.Time));
                    mlImportMappingcompanyCompetition.Add(17, new Tuple<string, DbType>("real_arrive_time", DbType.Time));

                    returnTemplate = new DataImport.ExcelImportTemplate("import_header_company_competition", "import_company_competition", "import_company_competition_function", mlImportMappingcompanyCompetition, ValidateCompamyCompetitionExcel);
                    break;
                case SysEntityType.Poi:
                    // The keys are not contiguous: columns 0, 1, 12 and 13 have no entry, so those
                    // sheet columns are not mapped. Latitude and longitude are read as decimals,
                    // and several numbered parameter columns as integers.
                    Dictionary<int, Tuple<string, DbType>> mlImportMappingPois = new Dictionary<int, Tuple<string, DbType>>();
                    mlImportMappingPois.Add(2, new Tuple<string, DbType>("parametre_12", DbType.Int32));
                    mlImportMappingPois.Add(3, new Tuple<string, DbType>("parametre_13", DbType.Int32));
                    mlImportMappingPois.Add(4, new Tuple<string, DbType>("description", DbType.String));
                    mlImportMappingPois.Add(5, new Tuple<string, DbType>("address", DbType.String));
                    mlImportMappingPois.Add(6, new Tuple<string, DbType>("parametre_1", DbType.String));
                    mlImportMappingPois.Add(7, new Tuple<string, DbType>("postal_code", DbType.String));
                    mlImportMappingPois.Add(8, new Tuple<string, DbType>("phone", DbType.String));
                    mlImportMappingPois.Add(9, new Tuple<string, DbType>("type", DbType.Int32));
                    mlImportMappingPois.Add(10, new Tuple<string, DbType>("parametre_2", DbType.String));
                    mlImportMappingPois.Add(11, new Tuple<string, DbType>("parametre_11", DbType.Int32));
                    mlImportMappingPois.Add(14, new Tuple<string, DbType>("comments", DbType.String));
                    mlImportMappingPois.Add(15, new Tuple<string, DbType>("parametre_3", DbType.String));
                    mlImportMappingPois.Add(16, new Tuple<string, DbType>("latitude", DbType.Decimal));
                    mlImportMappingPois.Add(17, new Tuple<string, DbType>("longitude", DbType.Decimal));
                    mlImportMappingPois.Add(18, new Tuple<string, DbType>("parametre_4", DbType.String));
                    mlImportMappingPois.Add(19, new Tuple<string, DbType>("municipality", DbType.String));
                    mlImportMappingPois.Add(20, new Tuple<string, DbType>("area", DbType.String));
                    mlImportMappingPois.Add(21, new Tuple<string, DbType>("district", DbType.String));
                    returnTemplate = new DataImport.ExcelImportTemplate("import_pois", "import_poi_items", "import_poi_items_function", mlImportMappingPois, ValidatePoisExcel);
                    break;
                case SysEntityType.GrpMonthlyTargetBudget:
                    // The map starts at column 1 with the code and leaves column 0 out. Columns 3
                    // to 14 hold the twelve months in calendar order, and column 15 holds
                    // total_pnl. ParseMonthlyBudgetData treats column 1 as the marker of a data
                    // row.
                    Dictionary<int, Tuple<string, DbType>> monthlyBudgetMapping = new Dictionary<int, Tuple<string, DbType>>();
                    monthlyBudgetMapping.Add(1, new Tuple<string, DbType>("code", DbType.String));
                    monthlyBudgetMapping.Add(2, new Tuple<string, DbType>("description", DbType.String));
                    monthlyBudgetMapping.Add(3, new Tuple<string, DbType>("january", DbType.Decimal));
                    monthlyBudgetMapping.Add(4, new Tuple<string, DbType>("february", DbType.Decimal));
                    monthlyBudgetMapping.Add(5, new Tuple<string, DbType>("march", DbType.Decimal));
                    monthlyBudgetMapping.Add(6, new Tuple<string, DbType>("april", DbType.Decimal));
                    monthlyBudgetMapping.Add(7, new Tuple<string, DbType>("may", DbType.Decimal));
                    monthlyBudgetMapping.Add(8, new Tuple<string, DbType>("june", DbType.Decimal));
                    monthlyBudgetMapping.Add(9, new Tuple<string, DbType>("july", DbType.Decimal));
                    monthlyBudgetMapping.Add(10, new Tuple<string, DbType>("august", DbType.Decimal));
                    monthlyBudgetMapping.Add(11, new Tuple<string, DbType>("september", DbType.Decimal));
                    monthlyBudgetMapping.Add(12, new Tuple<string, DbType>("october", DbType.Decimal));
                    monthlyBudgetMapping.Add(13, new Tuple<string, DbType>("november", DbType.Decimal));
                    monthlyBudgetMapping.Add(14, new Tuple<string, DbType>("december", DbType.Decimal));
                    monthlyBudgetMapping.Add(15, new Tuple<string, DbType>("total_pnl", DbType.Decimal));

                    // Only this case passes a sixth argument, the row parser
                    // ParseMonthlyBudgetData. Its validator always passes.
                    returnTemplate = new DataImport.ExcelImportTemplate("import_header_group_monthly_budget", "import_group_monthly_budget", "import_group_monthly_budget_procedure", monthlyBudgetMapping, ValidateMonthlyBudgetExcel, ParseMonthlyBudgetData);
                    break;
                case SysEntityType.CompanyTeamsAdmin:
                    // Column 2 is mapped as Boolean. ValidateTeamsExcel writes 'true' into a blank
                    // Active cell on every row it examines, so those rows reach the import with a
                    // value there.
                    Dictionary<int, Tuple<string, DbType>> mlImportMappingcompanyStore = new Dictionary<int, Tuple<string, DbType>>();
                    mlImportMappingcompanyStore.Add(0, new Tuple<string, DbType>("store_code", DbType.String));
                    mlImportMappingcompanyStore.Add(1, new Tuple<string, DbType>("description", DbType.String));
                    mlImportMappingcompanyStore.Add(2, new Tuple<string, DbType>("active", DbType.Boolean));
                    mlImportMappingcompanyStore.Add(3, new Tuple<string, DbType>("erp_store_code", DbType.String));

                    returnTemplate = new DataImport.ExcelImportTemplate("import_header_company_store", "import_company_store", "import_company_store_function", mlImportMappingcompanyStore, ValidateTeamsExcel);
                    break;
                case SysEntityType.CompanyStoreAreas:
                    // Column 3 holds one string with a comma-separated list of store codes.
                    // Splitting and checking that list happens only in ValidateTeamAreasExcel.
                    Dictionary<int, Tuple<string, DbType>> mlImportMappingcompanyTeamArea = new Dictionary<int, Tuple<string, DbType>>();
                    mlImportMappingcompanyTeamArea.Add(0, new Tuple<string, DbType>("area_code", DbType.String));
                    mlImportMappingcompanyTeamArea.Add(1, new Tuple<string, DbType>("description", DbType.String));
                    mlImportMappingcompanyTeamArea.Add(2, new Tuple<string, DbType>("comment", DbType.String));
                    mlImportMappingcompanyTeamArea.Add(3, new Tuple<string, DbType>("stores", DbType.String));

                    returnTemplate = new DataImport.ExcelImportTemplate("import_header_company_team_area", "import_company_team_area", "import_company_team_area_function", mlImportMappingcompanyTeamArea, ValidateTeamAreasExcel);
                    break;
                case SysEntityType.CompanyStoreGroups:
                    // Same layout as areas. The store list in column 3 is split and checked by
                    // ValidateTeamGroupsExcel.
                    Dictionary<int, Tuple<string, DbType>> mlImportMappingcompanyTeamGroup = new Dictionary<int, Tuple<string, DbType>>();
                    mlImportMappingcompanyTeamGroup.Add(0, new Tuple<string, DbType>("group_code", DbType.String));
                    mlImportMappingcompanyTeamGroup.Add(1, new Tuple<string, DbType>("description", DbType.String));
                    mlImportMappingcompanyTeamGroup.Add(2, new Tuple<string, DbType>("comment", DbType.String));
                    mlImportMappingcompanyTeamGroup.Add(3, new Tuple<string, DbType>("stores", DbType.String));

                    returnTemplate = new DataImport.ExcelImportTemplate("import_header_company_team_group", "import_company_team_group", "import_company_team_group_function", mlImportMappingcompanyTeamGroup, ValidateTeamGroupsExcel);
                    break;
                case SysEntityType.CompanyStoreOperatingHour:
                    // Columns 3 and 5 hold minutes. ValidateOperatingHoursExcel compares intervals
                    // and checks for overlap using only the hour columns, 2 and 4.
                    Dictionary<int, Tuple<string, DbType>> mlImportMappingcompanyOperatingHours = new Dictionary<int, Tuple<string, DbType>>();
                    mlImportMappingcompanyOperatingHours.Add(0, new Tuple<string, DbType>("store_code", DbType.String));
                    mlImportMappingcompanyOperatingHours.Add(1, new Tuple<string, DbType>("operating_date", DbType.Date));
                    mlImportMappingcompanyOperatingHours.Add(2, new Tuple<string, DbType>("interval_start_hour", DbType.Int32));
                    mlImportMappingcompanyOperatingHours.Add(3, new Tuple<string, DbType>("interval_start_minute", DbType.Int32));
                    mlImportMappingcompanyOperatingHours.Add(4, new Tuple<string, DbType>("interval_end_hour", DbType.Int32));
                    mlImportMappingcompanyOperatingHours.Add(5, new Tuple<string, DbType>("interval_end_minute", DbType.Int32));

                    returnTemplate = new DataImport.ExcelImportTemplate("import_header_company_operatinghours", "import_company_operatinghours", "import_company_operatinghours_function", mlImportMappingcompanyOperatingHours, ValidateOperatingHoursExcel);
                    break;
                case SysEntityType.CompanyNoWorkingDays:
                    Dictionary<int, Tuple<string, DbType>> mlImportMappingcompanyNoWorkingDays = new Dictionary<int, Tuple<string, DbType>>();
                    // Date in column 0 and description in column 1; ValidateCompanyNoWorkDaysExcel
                    // requires both.
                    mlImportMappingcompanyNoWorkingDays.Add(0, new Tuple<string, DbType>("date", DbType.Date));
                    mlImportMappingcompanyNoWorkingDays.Add(1, new Tuple<string, DbType>("description", DbType.String));

                    returnTemplate = new DataImport.ExcelImportTemplate("import_header_company_noworkdays", "import_company_noworkdays", "import_company_noworkdays_function", mlImportMappingcompanyNoWorkingDays, ValidateCompanyNoWorkDaysExcel);
                    break;
                case SysEntityType.TeamWallPosts:
                    // Column 0 holds a store code, which ValidateTeamWallPostsExcel checks against
                    // company_stores. Column 3 holds a rating that it limits to 1 to 5. Columns 4
                    // to 6 are not validated.
                    Dictionary<int, Tuple<string, DbType>> mlImportMappingcompanyTeamWallPost = new Dictionary<int, Tuple<string, DbType>>();
                    mlImportMappingcompanyTeamWallPost.Add(0, new Tuple<string, DbType>("store_code", DbType.String));
                    mlImportMappingcompanyTeamWallPost.Add(1, new Tuple<string, DbType>("subject", DbType.String));
                    mlImportMappingcompanyTeamWallPost.Add(2, new Tuple<string, DbType>("message", DbType.String));
                    mlImportMappingcompanyTeamWallPost.Add(3, new Tuple<string, DbType>("rating", DbType.Int32));
                    mlImportMappingcompanyTeamWallPost.Add(4, new Tuple<string, DbType>("post_source_media", DbType.String));
                    mlImportMappingcompanyTeamWallPost.Add(5, new Tuple<string, DbType>("original_post_date", DbType.DateTimeOffset));
                    mlImportMappingcompanyTeamWallPost.Add(6, new Tuple<string, DbType>("original_post_url", DbType.String));

                    returnTemplate = new DataImport.ExcelImportTemplate("import_header_team_wall_post", "import_team_wall_post", "import_team_wall_post_function", mlImportMappingcompanyTeamWallPost, ValidateTeamWallPostsExcel);
                    break;
                case SysEntityType.QuestionnairePool:
                    // Columns 8 to 42 repeat a block of seven fields for each of five choices, so
                    // choice n starts at column 8 + 7·(n − 1); choice 3, for example, starts at
                    // 22. ValidateQuestionnairePoolExcel depends on this layout when it checks
                    // choice blocks.
                    Dictionary<int, Tuple<string, DbType>> qnImportMapping = new Dictionary<int, Tuple<string, DbType>>();
                    qnImportMapping.Add(0, new Tuple<string, DbType>("question_description", DbType.String));
                    qnImportMapping.Add(1, new Tuple<string, DbType>("question_hint", DbType.String));
                    qnImportMapping.Add(2, new Tuple<string, DbType>("question_type", DbType.String));
                    qnImportMapping.Add(3, new Tuple<string, DbType>("question_extra_hint", DbType.String));
                    qnImportMapping.Add(4, new Tuple<string, DbType>("question_mandatory", DbType.Boolean));
                    qnImportMapping.Add(5, new Tuple<string, DbType>("question_photo_required", DbType.Boolean));
                    qnImportMapping.Add(6, new Tuple<string, DbType>("question_order_no", DbType.Int32));
                    qnImportMapping.Add(7, new Tuple<string, DbType>("question_points", DbType.Int32));
                    qnImportMapping.Add(8, new Tuple<string, DbType>("choice_1_desc", DbType.String));
                    qnImportMapping.Add(9, new Tuple<string, DbType>("choice_1_comments", DbType.String));
                    qnImportMapping.Add(10, new Tuple<string, DbType>("choice_1_points", DbType.Int32));
                    qnImportMapping.Add(11, new Tuple<string, DbType>("choice_1_order_no", DbType.Int32));
                    qnImportMapping.Add(12, new Tuple<string, DbType>("choice_1_default_selection", DbType.Boolean));
                    qnImportMapping.Add(13, new Tuple<string, DbType>("choice_1_exclude_question_from_points", DbType.Boolean));
                    qnImportMapping.Add(14, new Tuple<string, DbType>("choice_1_require_comment_on_selection", DbType.Boolean));
                    qnImportMapping.Add(15, new Tuple<string, DbType>("choice_2_desc", DbType.String));
                    qnImportMapping.Add(16, new Tuple<string, DbType>("choice_2_comments", DbType.String));
                    qnImportMapping.Add(17, new Tuple<string, DbType>("choice_2_points", DbType.Int32));
                    qnImportMapping.Add(18, new Tuple<string, DbType>("choice_2_order_no", DbType.Int32));
                    qnImportMapping.Add(19, new Tuple<string, DbType>("choice_2_default_selection", DbType.Boolean));
                    qnImportMapping.Add(20, new Tuple<string, DbType>("choice_2_exclude_question_from_points", DbType.Boolean));
                    qnImportMapping.Add(21, new Tuple<string, DbType>("choice_2_require_comment_on_selection", DbType.Boolean));
                    qnImportMapping.Add(22, new Tuple<string, DbType>("choice_3_desc", DbType.String));
                    qnImportMapping.Add(23, new Tuple<string, DbType>("choice_3_comments", DbType.String));
                    qnImportMapping.Add(24, new Tuple<string, DbType>("choice_3_points", DbType.Int32));
                    qnImportMapping.Add(25, new Tuple<string, DbType>("choice_3_order_no", DbType.Int32));
                    qnImportMapping.Add(26, new Tuple<string, DbType>("choice_3_default_selection", DbType.Boolean));
                    qnImportMapping.Add(27, new Tuple<string, DbType>("choice_3_exclude_question_from_points", DbType.Boolean));
                    qnImportMapping.Add(28, new Tuple<string, DbType>("choice_3_require_comment_on_selection", DbType.Boolean));
                    qnImportMapping.Add(29, new Tuple<string, DbType>("choice_4_desc", DbType.String));
                    qnImportMapping.Add(30, new Tuple<string, DbType>("choice_4_comments", DbType.String));
                    qnImportMapping.Add(31, new Tuple<string, DbType>("choice_4_points", DbType.Int32));
                    qnImportMapping.Add(32, new Tuple<string, DbType>("choice_4_order_no", DbType.Int32));
                    qnImportMapping.Add(33, new Tuple<string, DbType>("choice_4_default_selection", DbType.Boolean));
                    qnImportMapping.Add(34, new Tuple<string, DbType>("choice_4_exclude_question_from_points", DbType.Boolean));
                    qnImportMapping.Add(35, new Tuple<string, DbType>("choice_4_require_comment_on_selection", DbType.Boolean));
                    qnImportMapping.Add(36, new Tuple<string, DbType>("choice_5_desc", DbType.String));
                    qnImportMapping.Add(37, new Tuple<string, DbType>("choice_5_comments", DbType.String));
                    qnImportMapping.Add(38, new Tuple<string, DbType>("choice_5_points", DbType.Int32));
                    qnImportMapping.Add(39, new Tuple<string, DbType>("choice_5_order_no", DbType.Int32));
                    qnImportMapping.Add(40, new Tuple<string, DbType>("choice_5_default_selection", DbType.Boolean));
                    qnImportMapping.Add(41, new Tuple<string, DbType>("choice_5_exclude_question_from_points", DbType.Boolean));
                    qnImportMapping.Add(42, new Tuple<string, DbType>("choice_5_require_comment_on_selection", DbType.Boolean));

                    returnTemplate = new DataImport.ExcelImportTemplate("import_header_questionnaire_pool", "import_questionnaire_pool", "import_questionnaire_pool_question_function", qnImportMapping, ValidateQuestionnairePoolExcel);
                    break;
                case SysEntityType.UserBatchImport:
                    Dictionary<int, Tuple<string, DbType>> userImportMapping = new Dictionary<int, Tuple<string, DbType>>();
                    // The validator argument is null, so this type has no sheet check in this
                    // class.
                    userImportMapping.Add(0, new Tuple<string, DbType>("username", DbType.String));
                    userImportMapping.Add(1, new Tuple<string, DbType>("firstname", DbType.String));
                    userImportMapping.Add(2, new Tuple<string, DbType>("lastName", DbType.String));
                    userImportMapping.Add(3, new Tuple<string, DbType>("storecode", DbType.String));
                    userImportMapping.Add(4, new Tuple<string, DbType>("email", DbType.String));
                    userImportMapping.Add(5, new Tuple<string, DbType>("employeecode", DbType.String));
                    userImportMapping.Add(6, new Tuple<string, DbType>("role", DbType.String));
                    userImportMapping.Add(7, new Tuple<string, DbType>("password", DbType.String));
                    userImportMapping.Add(8, new Tuple<string, DbType>("phone", DbType.String));
                    returnTemplate = new DataImport.ExcelImportTemplate("import_header_batchuserimport", "import_batch_user", "import_batch_users_function", userImportMapping, null);
                    break;
                case SysEntityType.CompanyProduct:
                    // The two price columns, 5 and 6, are mapped as strings, not decimals. As with
                    // batch users, no validator is passed.
                    Dictionary<int, Tuple<string, DbType>> productsMapping = new Dictionary<int, Tuple<string, DbType>>();
                    productsMapping.Add(0, new Tuple<string, DbType>("product_code", DbType.String));
                    productsMapping.Add(1, new Tuple<string, DbType>("description", DbType.String));
                    productsMapping.Add(2, new Tuple<string, DbType>("product_category", DbType.String));
                    productsMapping.Add(3, new Tuple<string, DbType>("product_subcategory", DbType.String));
                    productsMapping.Add(4, new Tuple<string, DbType>("product_brand", DbType.String));
                    productsMapping.Add(5, new Tuple<string, DbType>("avg_price", DbType.String));
                    productsMapping.Add(6, new Tuple<string, DbType>("gross_price", DbType.String));
                    productsMapping.Add(7, new Tuple<string, DbType>("uom", DbType.String));
                    productsMapping.Add(8, new Tuple<string, DbType>("group_description", DbType.String));

                    returnTemplate = new DataImport.ExcelImportTemplate("import_header_product", "import_product", "import_company_product_function", productsMapping, null);
                    break;
            }
            return returnTemplate;
        }

        /// <summary>
        /// Checks every sheet from row 1, taking row 0 as the header, down to the first row whose
        /// column 0 is empty. Each item code must be an integer, and all accepted codes are then
        /// looked up in company_product for the company. The headline is 'Validation Failed!'
        /// whatever the outcome, so only Item1 tells whether the check passed.
        /// </summary>
        public Tuple<bool, string, List<string>> ValidateSPIFConditionItemExcel(C1XLBook excelData, int companyID)
        {
            XLSheet currentSheet = null;
            bool result = true;
            List<string> validationResults = new List<string>();

            int x = 0;
            List<string> codeList = new List<string>();
            // codeList is shared across sheets, so the single database lookup after the loop
            // covers the codes from every sheet.
            foreach (XLSheet sheet in excelData.Sheets)
            {
                validationResults.Add("Loading excel sheet : " + sheet.Name);
                currentSheet = sheet;
                // Rows are read from index 1 up to Rows.Count − 1.
                for (int j = 1, rangeRow = currentSheet.Rows.Count; j < rangeRow; j++)
                {
                    // COLUMNS CHECK
                    if (currentSheet[j, 0].Value == null)
                    {
                        // An empty cell ends only the current sheet. Later rows on that sheet are
                        // not read, even if they hold codes.
                        break;
                    }

                    // Numeric cells arrive as double. Convert.ToInt32 rounds to the nearest
                    // integer, with ties to even, so 1204.0 becomes '1204' and 12.5 becomes '12'.
                    // The rounded text is what gets stored and looked up.
                    if (currentSheet[j, 0].Value.GetType() == typeof(double))
                    {
                        if (!int.TryParse(Convert.ToInt32(currentSheet[j, 0].Value).ToString(), out x))
                        {
                            validationResults.Add(string.Format("Value of row {0} is not a valid item code!", j));
                            result = false;
                        }
                        else
                        {
                            // Each code is wrapped in single quotes because codeList is joined
                            // directly into the IN list below. The quotes are stripped again when
                            // comparing with the query result.
                            codeList.Add("'" + Convert.ToInt32(currentSheet[j, 0].Value).ToString() + "'");
                        }
                    }
                    else if (!int.TryParse((string)currentSheet[j, 0].Value, out x))
                    {
                        // Text cells must parse as a 32-bit integer. '0042' is accepted and kept
                        // as typed, with its leading zeros, while 'A12' is rejected. The message
                        // reports j, the zero-based row index.
                        validationResults.Add(string.Format("Value of row {0} is not a valid item code!", j));
                        result = false;
                    }
                    else
                    {
                        codeList.Add("'" + (string)currentSheet[j, 0].Value + "'");
                    }

                }
            }

            //DB CHECK

            validationResults.Add("Looking up product codes...");
            // Codes are compared as text. The query returns the codes that exist for the company,
            // and each accepted code, without its quotes, must be among them. For example, with
            // codes 10 and 11 where only 10 exists, one message is produced, for 11.
            string query = string.Format("select code from company_product where company_id={1} AND code in ({0});", string.Join(",", codeList), companyID);
            List<string> queryResult = null;
            using (var fetch = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                queryResult = fetch.Query<string>(query);
            }
            foreach (string productCode in codeList)
            {
                if (!queryResult.Contains(productCode.Replace("'", "")))
                {
                    result = false;
                    // productCode still carries its quotes here, so the message reads, for
                    // example, No item found with product code:'11'.
                    validationResults.Add("No item found with product code:" + productCode);
                }
            }



            return new Tuple<bool, string, List<string>>(result, "Validation Failed!", validationResults);
        }


        /// <summary>
        /// Checks all sheets from row 1. A row whose code (column 0) and title (column 1) are both
        /// null is skipped. Otherwise the code must be present, then the title, with at most one
        /// message per row because each failure moves straight to the next row. Messages report the
        /// zero-based index j.
        /// </summary>
        public Tuple<bool, string, List<string>> ValidateMasterListExcel(C1XLBook excelData, int companyID = 0)
        {
            XLSheet currentSheet = null;
            bool result = true;
            List<string> validationResults = new List<string>();

            foreach (XLSheet sheet in excelData.Sheets)
            {
                validationResults.Add("Validating item codes on sheet : " + sheet.Name);
                currentSheet = sheet;

                int range = currentSheet.Rows.Count;

                for (int j = 1, rangeRow = range; j < rangeRow; j++)
                {
                    if (currentSheet[j, 0].Value == null && currentSheet[j, 1].Value == null)
                    {
                        // Skipping a blank row, rather than stopping there, lets blank rows sit
                        // between data rows.
                        continue;
                    }

                    // COLUMNS CHECK
                    if (currentSheet[j, 0].Value == null || string.IsNullOrEmpty(currentSheet[j, 0].Value.ToString()))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, Code field not valid!", j));
                        result = false;
                        continue;
                    }
                    else if (currentSheet[j, 1].Value == null || string.IsNullOrEmpty(currentSheet[j, 1].Value.ToString()))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, Title field not valid!", j));
                        result = false;
                        continue;
                    }

                }
            }

            return new Tuple<bool, string, List<string>>(result, "Validation Failed!", validationResults);
        }

        /// <summary>
        /// Each of columns 0 to 4 must be non-null. A non-null cell passes whatever its text, so
        /// whitespace is not treated as missing. One message is added per null cell, so a single
        /// row can produce up to five.
        /// </summary>
        public Tuple<bool, string, List<string>> ValidateEmployeeWorklogExcel(C1XLBook excelData, int companyID = 0)
        {
            // Sheets[0] is the only sheet read; any further sheets in the workbook are not
            // validated.
            XLSheet currentSheet = excelData.Sheets[0];
            bool result = true;
            List<string> validationResults = new List<string>();
            // Counts the null cells of the current row. It is reset at the start of each row and
            // compared with 5 below to detect a completely empty row.
            int ignorableRows = 0;
            validationResults.Add("Loading excel sheet : " + currentSheet.Name);
            for (int j = 1, rangeRow = currentSheet.Rows.Count; j < rangeRow; j++)
            {
                ignorableRows = 0;

                if (currentSheet[j, 0].Value != null)
                {
                    string.IsNullOrWhiteSpace(currentSheet[j, 0].Value.ToString());
                }
                else
                {
                    validationResults.Add(string.Format("Value of row {0} is not a valid working hour employee code!", j));
                    result = false;
                    ignorableRows++;
                }


                if (currentSheet[j, 1].Value != null)
                {
                    string.IsNullOrWhiteSpace(currentSheet[j, 1].Value.ToString());
                }
                else
                {
                    validationResults.Add(string.Format("Value of row {0} is not a valid working hour date!", j));
                    result = false;
                    ignorableRows++;
                }

                if (currentSheet[j, 2].Value != null)
                {
                    string.IsNullOrWhiteSpace(currentSheet[j, 2].Value.ToString());
                }
                else
                {
                    validationResults.Add(string.Format("Value check in/check out of row {0} is not a valid working hour item!", j));
                    result = false;
                    ignorableRows++;
                }

                if (currentSheet[j, 3].Value != null)
                {
                    string.IsNullOrWhiteSpace(currentSheet[j, 3].Value.ToString());
                }
                else
                {
                    validationResults.Add(string.Format("Value of row {0} is not a valid working hour time!", j));
                    result = false;
                    ignorableRows++;
                }

                if (currentSheet[j, 4].Value != null)
                {
                    string.IsNullOrWhiteSpace(currentSheet[j, 4].Value.ToString());
                }
                else
                {
                    validationResults.Add(string.Format("Value has record of row {0} is not a valid working hour item!", j));
                    result = false;
                    ignorableRows++;
                }

                // A row with all five cells empty is taken as the end of the data. Five messages
                // are removed starting at index 1, just after the sheet-name line, and the loop
                // stops. If only the sheet-name line is left, result is reset to true. For
                // example: rows 1 and 2 valid and row 3 empty gives six entries, the removal
                // leaves one, and the sheet passes.
                if (ignorableRows == 5)
                {
                    validationResults.RemoveRange(1, 5);
                    if (validationResults.Count == 1)
                    {
                        result = true;
                    }
                    break;
                }
            }

            return new Tuple<bool, string, List<string>>(result, "Validation Failed!", validationResults);
        }

        /// <summary>
        /// Performs no checks: it returns success with an empty message list, so every Poi workbook
        /// passes this step.
        /// </summary>
        public Tuple<bool, string, List<string>> ValidatePoisExcel(C1XLBook excelData, int companyID = 0)
        {
            XLSheet currentSheet = excelData.Sheets[0];
            bool result = true;
            List<string> validationResults = new List<string>();

            return new Tuple<bool, string, List<string>>(result, "Validation Success!", validationResults);
        }

        /// <summary>
        /// Same scheme as the working-hours check, applied to eleven required columns of the first
        /// sheet: 0 to 6, 12, 13, 15 and 16. Only null cells count as missing, and each one adds a
        /// message.
        /// </summary>
        public Tuple<bool, string, List<string>> ValidateCompamyCompetitionExcel(C1XLBook excelData, int companyID = 0)
        {
            XLSheet currentSheet = excelData.Sheets[0];
            bool result = true;
            List<string> validationResults = new List<string>();
            int ignorableRows = 0;
            validationResults.Add("Loading excel sheet : " + currentSheet.Name);
            for (int j = 1, rangeRow = currentSheet.Rows.Count; j < rangeRow; j++)
            {
                ignorableRows = 0;

                if (currentSheet[j, 0].Value != null)
                {
                    string.IsNullOrWhiteSpace(currentSheet[j, 0].Value.ToString());
                }
                else
                {
                    validationResults.Add(string.Format("Value of row {0} is not a valid company competition date!", j));
                    result = false;
                    ignorableRows++;
                }


                if (currentSheet[j, 1].Value != null)
                {
                    string.IsNullOrWhiteSpace(currentSheet[j, 1].Value.ToString());
                }
                else
                {
                    validationResults.Add(string.Format("Value of row {0} is not a valid company competition date!", j));
                    result = false;
                    ignorableRows++;
                }

                if (currentSheet[j, 2].Value != null)
                {
                    string.IsNullOrWhiteSpace(currentSheet[j, 2].Value.ToString());
                }
                else
                {
                    validationResults.Add(string.Format("Value of row {0} is not a valid company competition rival name!", j));
                    result = false;
                    ignorableRows++;
                }

                if (currentSheet[j, 3].Value != null)
                {
                    string.IsNullOrWhiteSpace(currentSheet[j, 3].Value.ToString());
                }
                else
                {
                    validationResults.Add(string.Format("Value of row {0} is not a valid company competition name of ship!", j));
                    result = false;
                    ignorableRows++;
                }

                if (currentSheet[j, 4].Value != null)
                {
                    string.IsNullOrWhiteSpace(currentSheet[j, 4].Value.ToString());
                }
                else
                {
                    validationResults.Add(string.Format("Value of row {0} is not a valid company competition port!", j));
                    result = false;
                    ignorableRows++;
                }

                if (currentSheet[j, 5].Value != null)
                {
                    string.IsNullOrWhiteSpace(currentSheet[j, 5].Value.ToString());
                }
                else
                {
                    validationResults.Add(string.Format("Value of row {0} is not a valid company competition port!", j));
                    result = false;
                    ignorableRows++;
                }

                if (currentSheet[j, 6].Value != null)
                {
                    string.IsNullOrWhiteSpace(currentSheet[j, 6].Value.ToString());
                }
                else
                {
                    validationResults.Add(string.Format("Value of row {0} is not a valid company competition number of routes!", j));
                    result = false;
                    ignorableRows++;
                }

                if (currentSheet[j, 12].Value != null)
                {
                    string.IsNullOrWhiteSpace(currentSheet[j, 12].Value.ToString());
                }
                else
                {
                    validationResults.Add(string.Format("Value of row {0} is not a valid company competition route number!", j));
                    result = false;
                    ignorableRows++;
                }

                if (currentSheet[j, 13].Value != null)
                {
                    string.IsNullOrWhiteSpace(currentSheet[j, 13].Value.ToString());
                }
                else
                {
                    validationResults.Add(string.Format("Value of row {0} is not a valid company competition date!", j));
                    result = false;
                    ignorableRows++;
                }

                if (currentSheet[j, 15].Value != null)
                {
                    string.IsNullOrWhiteSpace(currentSheet[j, 15].Value.ToString());
                }
                else
                {
                    validationResults.Add(string.Format("Value of row {0} is not a valid company competition depart time!", j));
                    result = false;
                    ignorableRows++;
                }

                if (currentSheet[j, 16].Value != null)
                {
                    string.IsNullOrWhiteSpace(currentSheet[j, 16].Value.ToString());
                }
                else
                {
                    validationResults.Add(string.Format("Value of row {0} is not a valid company competition arrive time!", j));
                    result = false;
                    ignorableRows++;
                }

                // An all-empty row ends the scan. Its eleven messages, counted from index 1, are
                // removed, and if only the sheet-name line remains, result is reset to true. The
                // number 11 must stay equal to the count of column checks above if a column is
                // added or dropped.
                if (ignorableRows == 11)
                {
                    validationResults.RemoveRange(1, 11);
                    if (validationResults.Count == 1)
                    {
                        result = true;
                    }
                    break;
                }
            }

            return new Tuple<bool, string, List<string>>(result, "Validation Failed!", validationResults);
        }

        /// <summary>
        /// Always passes, and returns null as the message list where the other validators return a
        /// list, so anything reading Item3 has to allow for null. Row handling for this type is
        /// done in ParseMonthlyBudgetData.
        /// </summary>
        public Tuple<bool, string, List<string>> ValidateMonthlyBudgetExcel(C1XLBook excelData, int companyID = 0)
        {
            return new Tuple<bool, string, List<string>>(true, "Validation completed.", null);
        }

        /// <summary>
        /// Checks every sheet except one named exactly 'References' (the comparison is
        /// case-sensitive), from row 1 to the first row whose column 0 is empty. Column 2, the
        /// question type, is required. Otherwise, the first choice whose description cell (8, 15,
        /// 22, 29 or 36) is empty must also have its six following cells empty. Messages give j +
        /// 1, the row number as a spreadsheet displays it.
        /// </summary>
        public Tuple<bool, string, List<string>> ValidateQuestionnairePoolExcel(C1XLBook excelData, int companyID = 0)
        {
            XLSheet currentSheet = null;
            bool result = true;
            List<string> validationResults = new List<string>();

            foreach (XLSheet sheet in excelData.Sheets)
            {
                if (sheet.Name != "References")
                {
                    validationResults.Add("Validating item on sheet : " + sheet.Name);
                    currentSheet = sheet;

                    int range = currentSheet.Rows.Count;

                    for (int j = 1, rangeRow = range; j < rangeRow; j++)
                    {
                        // An empty column 0 ends this sheet's scan, even if later rows hold
                        // questions.
                        if (currentSheet[j, 0].Value == null)
                        {
                            break;
                        }
                        // COLUMNS CHECK
                        if (currentSheet[j, 2].Value == null || string.IsNullOrEmpty(currentSheet[j, 2].Value.ToString()))
                        {
                            // A missing question type ends the checks for this row, so none of its
                            // choice blocks are examined.
                            validationResults.Add(string.Format("Error at Row:{0}, Question Type field not valid!", (j + 1)));
                            result = false;
                        }
                        else if (currentSheet[j, 8].Value == null || string.IsNullOrEmpty(currentSheet[j, 8].Value.ToString()))
                        {
                            // Only the first choice with an empty description is checked, because
                            // the branches form one else-if chain. One message is added per filled
                            // cell, so choice 1 with an empty description but points (10) and
                            // order (11) filled yields two identical messages.
                            for (int k = 9; k <= 14; k++)
                            {
                                if (currentSheet[j, k].Value != null)
                                {
                                    validationResults.Add(string.Format("Error at Row:{0},Choice 1 Description field is not valid!", (j + 1)));
                                    result = false;
                                }
                            }
                        }
                        else if (currentSheet[j, 15].Value == null || string.IsNullOrEmpty(currentSheet[j, 15].Value.ToString()))
                        {
                            for (int k = 16; k <= 21; k++)
                            {
                                if (currentSheet[j, k].Value != null)
                                {
                                    validationResults.Add(string.Format("Error at Row:{0},Choice 2 Description field is not valid!", (j + 1)));
                                    result = false;
                                }
                            }
                        }
                        else if (currentSheet[j, 22].Value == null || string.IsNullOrEmpty(currentSheet[j, 22].Value.ToString()))
                        {
                            for (int k = 23; k <= 28; k++)
                            {
                                if (currentSheet[j, k].Value != null)
                                {
                                    validationResults.Add(string.Format("Error at Row:{0},Choice 3 Description field is not valid!", (j + 1)));
                                    result = false;
                                }
                            }
                        }
                        else if (currentSheet[j, 29].Value == null || string.IsNullOrEmpty(currentSheet[j, 29].Value.ToString()))
                        {
                            for (int k = 30; k <= 35; k++)
                            {
                                if (currentSheet[j, k].Value != null)
                                {
                                    validationResults.Add(string.Format("Error at Row:{0},Choice 4 Description field is not valid!", (j + 1)));
                                    result = false;
                                }
                            }
                        }
                        else if (currentSheet[j, 36].Value == null || string.IsNullOrEmpty(currentSheet[j, 36].Value.ToString()))
                        {
                            for (int k = 37; k <= 42; k++)
                            {
                                if (currentSheet[j, k].Value != null)
                                {
                                    validationResults.Add(string.Format("Error at Row:{0},Choice 5 Description field is not valid!", (j + 1)));
                                    result = false;
                                }
                            }
                        }
                    }
                }
            }

            return new Tuple<bool, string, List<string>>(result, "Validation Completed!", validationResults);
        }

        /// <summary>
        /// Checks every sheet from row 1. Store code is required, then description, and only the
        /// first of the two that is missing is reported. Column 2 must be empty or read 'true' or
        /// 'false' in any letter case. Messages give j + 1.
        /// </summary>
        public Tuple<bool, string, List<string>> ValidateTeamsExcel(C1XLBook excelData, int companyID = 0)
        {
            XLSheet currentSheet = null;
            bool result = true;
            List<string> validationResults = new List<string>();
            // Lower-case reference values; the cell text is lowercased before it is compared with
            // them.
            string[] booleanValues = new string[] { "true", "false" };

            foreach (XLSheet sheet in excelData.Sheets)
            {
                validationResults.Add("Validating item on sheet : " + sheet.Name);
                currentSheet = sheet;

                int range = currentSheet.Rows.Count;

                for (int j = 1, rangeRow = range; j < rangeRow; j++)
                {

                    // A row whose store code and description are both null is skipped, so its
                    // Active cell is left untouched.
                    if (currentSheet[j, 0].Value == null && currentSheet[j, 1].Value == null)
                    {
                        continue;
                    }


                    // COLUMNS CHECK
                    if (currentSheet[j, 0].Value == null || string.IsNullOrEmpty(currentSheet[j, 0].Value.ToString()))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, Store Code field not valid!", (j + 1)));
                        result = false;
                    }
                    else if (currentSheet[j, 1].Value == null || string.IsNullOrEmpty(currentSheet[j, 1].Value.ToString()))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, Description field not valid!", (j + 1)));
                        result = false;
                    }

                    // A blank Active cell is filled with 'true' in the workbook itself. This
                    // validator therefore changes the data that is imported later, not only
                    // reports on it.
                    if (currentSheet[j, 2].Value == null || string.IsNullOrEmpty(currentSheet[j, 2].Value.ToString()))
                    {
                        currentSheet[j, 2].Value = "true".ToString();
                    }
                    else if (!booleanValues.Any(x => x == currentSheet[j, 2].Value.ToString().ToLower()))
                    {
                        // The cell text is lowercased before comparison, so 'TRUE' and a Boolean
                        // cell (whose text is 'True') pass, while 'yes' or '1' are reported.
                        validationResults.Add(string.Format("Error at Row:{0}, Active field not valid!", (j + 1)));
                        result = false;
                    }

                }
            }

            return new Tuple<bool, string, List<string>>(result, "Validation Completed!", validationResults);
        }

        /// <summary>
        /// Checks area rows against the company's stores and its existing area assignments. Code
        /// and description are checked as in the teams check. The comma-separated store list in
        /// column 3 is then checked for empty entries, unknown codes, stores that belong to a
        /// different area and stores already listed on an earlier row of the workbook. Messages
        /// give j + 1.
        /// </summary>
        public Tuple<bool, string, List<string>> ValidateTeamAreasExcel(C1XLBook excelData, int companyID = 0)
        {
            CompanyManager cmpManager = new CompanyManager(db);
            XLSheet currentSheet = null;
            bool result = true;
            List<string> validationResults = new List<string>();

            // Loaded once per call and reused for every row. Rows earlier in this workbook are not
            // reflected in it, which is why repeats within the workbook are tracked separately in
            // allCellStores.
            List<CompanyStore> comp_stores = cmpManager.getCompanyStoresByCompanyId(companyID);
            // Existing area_code and store_code pairs for the company, used to find stores that
            // already belong to another area.
            var comp_areas = cmpManager.getCompanyStoreAreasDTO(companyID);

            // Store codes from every earlier row of every sheet; a code already in this list is
            // reported as repeated.
            List<string> allCellStores = new List<string>();
            List<string> cell_stores = new List<string>();

            foreach (XLSheet sheet in excelData.Sheets)
            {
                validationResults.Add("Validating item on sheet : " + sheet.Name);
                currentSheet = sheet;

                int range = currentSheet.Rows.Count;

                for (int j = 1, rangeRow = range; j < rangeRow; j++)
                {
                    if (currentSheet[j, 0].Value == null && currentSheet[j, 1].Value == null)
                    {
                        continue;
                    }


                    // COLUMNS CHECK
                    if (currentSheet[j, 0].Value == null || string.IsNullOrEmpty(currentSheet[j, 0].Value.ToString()))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, Code field not valid!", (j + 1)));
                        result = false;
                    }
                    else if (currentSheet[j, 1].Value == null || string.IsNullOrEmpty(currentSheet[j, 1].Value.ToString()))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, Description field not valid!", (j + 1)));
                        result = false;
                    }

                    // The list is split on commas without trimming, so entries must match store
                    // codes exactly. 'S1,S2' gives S1 and S2; 'S1,,S2' contains an empty entry;
                    // 'S1, S2' gives ' S2', which matches only a store code that itself starts
                    // with a space.
                    if (currentSheet[j, 3].Value != null && !string.IsNullOrWhiteSpace(currentSheet[j, 3].Value.ToString())) //stores
                        cell_stores = currentSheet[j, 3].Value.ToString().Split(',').ToList();
                    else
                        cell_stores = null;

                    if (cell_stores != null)
                    {
                        // An empty or all-space entry comes from a leading, trailing or doubled
                        // comma, or from spaces alone between commas; 'S1,' yields 'S1' and ''.
                        if (cell_stores.Any(x => string.IsNullOrWhiteSpace(x)))
                        {
                            validationResults.Add(string.Format("Error at Row:{0}, syntax error to Stores field!", (j + 1)));
                            result = false;
                        }
                    }

                    // The unknown-code check runs only when the list has no blank entries, so a
                    // row with a syntax error is not also reported for unknown codes.
                    if (cell_stores != null && !cell_stores.Any(x => string.IsNullOrWhiteSpace(x)))
                    {
                        if (cell_stores.Any(x => !comp_stores.Any(s => s.store_code == x)))
                        {
                            var not_comp_stores = string.Join(",", cell_stores.Where(x => !comp_stores.Any(s => s.store_code == x)));

                            validationResults.Add(string.Format("Error at Row:{0}, no matching store with code(s) " + not_comp_stores + "!", (j + 1)));
                            result = false;
                        }
                    }

                    //check wheter a store already exists to another area
                    if (cell_stores != null && comp_areas.Any(x => x.area_code != Convert.ToString(currentSheet[j, 0].Value) && cell_stores.Any(y => y == x.store_code)))
                    {
                        // A store assigned to this same area code is allowed, so re-importing an
                        // area with its current stores passes; only assignments under a different
                        // area_code are reported. For example, a row for area A1 listing S5, where
                        // S5 belongs to A2, is reported as S5 existing in another area.
                        var bypassExistingStores = string.Join(",", comp_areas.Where(x => x.area_code != Convert.ToString(currentSheet[j, 0].Value) && cell_stores.Any(y => y == x.store_code)).Select(x => x.store_code).ToList());
                        validationResults.Add(string.Format("Error at Row:{0}, store code(s) " + bypassExistingStores + " exists to another area!", (j + 1)));
                        result = false;
                    }

                    if (cell_stores != null)
                    {
                        if (cell_stores.Any(x => allCellStores.Any(y => y == x)))
                        {
                            var bypassCurrentStores = string.Join(",", cell_stores.Where(x => allCellStores.Any(y => y == x)));
                            validationResults.Add(string.Format("Error at Row:{0}, store code(s) " + bypassCurrentStores + " already exists to a previous row!", (j + 1)));
                            result = false;
                        }
                    }

                    // Added only after the checks, so each row is compared only with earlier rows.
                    if (cell_stores != null)
                        allCellStores.AddRange(cell_stores);
                }
            }

            return new Tuple<bool, string, List<string>>(result, "Validation Completed!", validationResults);
        }
        /// <summary>
        /// Works in two passes per sheet. The first pass checks store code, date, start hour
        /// (column 2) and end hour (column 4), requires both hours to parse as integers with start
        /// below end, and reports at most one problem per row. It also collects the distinct store
        /// codes. The second pass checks that the hour intervals of each store on each date do not
        /// overlap.
        /// </summary>
        public Tuple<bool, string, List<string>> ValidateOperatingHoursExcel(C1XLBook excelData, int companyID = 0)
        {
            CompanyManager cmpManager = new CompanyManager(db);
            XLSheet currentSheet = null;
            int range = 0;
            bool result = true;
            List<string> validationResults = new List<string>();

            foreach (XLSheet sheet in excelData.Sheets)
            {
                validationResults.Add("Validating item on sheet : " + sheet.Name);
                currentSheet = sheet;

                range = currentSheet.Rows.Count;
                // codes is kept per sheet but result is not, so once a column error appears on any
                // sheet, the overlap pass is skipped for that sheet and every later one.
                List<string> codes = new List<string>();
                for (int j = 1, rangeRow = range; j < rangeRow; j++)
                {
                    #region COLUMNS CHECK

                    if (currentSheet[j, 0].Value == null && currentSheet[j, 1].Value == null)
                    {
                        continue;
                    }

                    // The hours parsed here are used only for the start-versus-end check; the
                    // overlap pass parses them again from the cells.
                    int j_start = 0;
                    int j_end = 0;

                    if (currentSheet[j, 0].Value == null || string.IsNullOrEmpty(currentSheet[j, 0].Value.ToString()))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, Store_Code field not valid!", (j + 1)));
                        result = false;
                        continue;
                    }
                    else if (currentSheet[j, 1].Value == null || string.IsNullOrEmpty(currentSheet[j, 1].Value.ToString()))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, Date field not valid!", (j + 1)));
                        result = false;
                        continue;
                    }
                    else if (currentSheet[j, 2].Value == null || string.IsNullOrEmpty(currentSheet[j, 2].Value.ToString()))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, Start hour field not valid!", (j + 1)));
                        result = false;
                        continue;
                    }
                    else if (currentSheet[j, 4].Value == null || string.IsNullOrEmpty(currentSheet[j, 4].Value.ToString()))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, End hour field not valid!", (j + 1)));
                        result = false;
                        continue;
                    }
                    else if (!int.TryParse(currentSheet[j, 2].Value.ToString(), out j_start))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, field Start Hour is not a valid number!", (j + 1)));
                        result = false;
                        continue;
                    }
                    else if (!int.TryParse(currentSheet[j, 4].Value.ToString(), out j_end))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, field End Hour is not a valid number!", (j + 1)));
                        result = false;
                        continue;
                    }
                    else if (j_start >= j_end)
                    {
                        // Equal hours fail as well: start 9 with end 9 is reported, while start 9
                        // with end 10 passes.
                        validationResults.Add(string.Format("Error at Row {0}, field Start Hour must be less than field End Hour!", (j + 1)));
                        result = false;
                        continue;
                    }

                    #endregion COLUMNS CHECK

                    // Codes are compared as cell text, so 'S1' and 's1' count as two different
                    // stores.
                    if (!codes.Exists(s => s.Equals(currentSheet[j, 0].Value.ToString())))
                    {
                        var code = currentSheet[j, 0].Value.ToString();
                        codes.Add(code);
                    }
                }

                //if no errors found with columns 
                if (result == true)
                {
                    //foreach code found
                    foreach (var code in codes)
                    {
                        DateTime currentDate;
                        List<DateTime> vsDates = new List<DateTime>();

                        //find the corresponding row's date
                        for (int j = 1; j < range; j++)
                        {
                            // DateTime.Parse uses the current culture, so the same cell text can
                            // give different dates on machines with different regional settings.
                            currentDate = DateTime.Parse(currentSheet[j, 1].Value.ToString());

                            //check if the code is correspondign
                            if (currentSheet[j, 0].Value.ToString() == code)
                            {
                                //unique date to avoid multiple scans
                                if (!vsDates.Exists(d => d.Equals(currentDate)))
                                {
                                    // vsDates stops a store and date pair from being scanned more
                                    // than once. Without it, the inner scan and its messages would
                                    // repeat for every row of that pair.
                                    vsDates.Add(currentDate);

                                    //find all rows that have this date
                                    var currentIntervals = new List<Tuple<int, int>>();
                                    int j_start = 0;
                                    int j_end = 0;
                                    // Scans the whole sheet again for rows with this code and date
                                    // and collects their start-hour and end-hour pairs. int.Parse
                                    // is used here because the first pass has already checked that
                                    // these cells parse.
                                    for(int i = 1; i < range; i ++)
                                    {
                                        if(currentSheet[i, 0].Value.ToString() == code && DateTime.Parse(currentSheet[i, 1].Value.ToString()) == currentDate)
                                        {
                                            j_start = int.Parse(currentSheet[i, 2].Value.ToString());
                                            j_end = int.Parse(currentSheet[i, 4].Value.ToString());

                                            currentIntervals.Add(new Tuple<int, int>(j_start, j_end));
                                        }
                                    }
                                    // Sorting by start hour lets a single pass find overlaps. An
                                    // interval is accepted only if it starts strictly after the
                                    // end of the last accepted interval, whose end it then
                                    // replaces. Examples: 8–12 and 13–17 pass; 8–12 and 12–16
                                    // fail, because 12 is not greater than 12; with 8–12, 10–11
                                    // and 11–15, both later intervals are reported, since the end
                                    // stays at 12 after each rejection.
                                    List<Tuple<int, int>> sortedIntervals = currentIntervals.OrderBy(intr => intr.Item1).ToList();
                                    var previousStart = sortedIntervals[0].Item1;
                                    var previousEnd = 0;
                                    foreach (var sortedInterval in sortedIntervals)
                                    {   
                                        if(sortedInterval.Item1 > previousEnd)
                                        {
                                            previousEnd = sortedInterval.Item2;
                                        }
                                        else
                                        {
                                            // One message per rejected interval, each naming the
                                            // store code and the parsed date.
                                            validationResults.Add(string.Format("Error at Rows with Store Code:{0} and Date {1}, the intervals must not overlap!", code, currentDate));
                                            result = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            return new Tuple<bool, string, List<string>>(result, "Validation Completed!", validationResults);
        }
        /// <summary>
        /// Checks all sheets from row 1. A row with both cells null is skipped; otherwise the date
        /// (column 0) must be present, then the description (column 1), with at most one message
        /// per row. The date text is only checked for presence; it is not parsed.
        /// </summary>
        public Tuple<bool, string, List<string>> ValidateCompanyNoWorkDaysExcel(C1XLBook excelData, int companyID = 0)
        {
            CompanyManager cmpManager = new CompanyManager(db);
            XLSheet currentSheet = null;
            bool result = true;
            List<string> validationResults = new List<string>();

            foreach (XLSheet sheet in excelData.Sheets)
            {
                validationResults.Add("Validating item on sheet : " + sheet.Name);
                currentSheet = sheet;

                int range = currentSheet.Rows.Count;

                for (int j = 1, rangeRow = range; j < rangeRow; j++)
                {
                    if (currentSheet[j, 0].Value == null && currentSheet[j, 1].Value == null)
                    {
                        continue;
                    }

                    // COLUMNS CHECK
                    if (currentSheet[j, 0].Value == null || string.IsNullOrEmpty(currentSheet[j, 0].Value.ToString()))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, Date field not valid!", (j + 1)));
                        result = false;
                    }
                    else if (currentSheet[j, 1].Value == null || string.IsNullOrEmpty(currentSheet[j, 1].Value.ToString()))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, Description field not valid!", (j + 1)));
                        result = false;
                    }
                }
            }


            return new Tuple<bool, string, List<string>>(result, "Validation Completed!", validationResults);
        }

        /// <summary>
        /// Checks every row of every sheet from row 1: store code, subject and rating are required,
        /// and the rating must be an integer from 1 to 5. After each sheet, the store codes
        /// collected so far are checked in one query against the company's stores, and any unknown
        /// ones are listed.
        /// </summary>
        public Tuple<bool, string, List<string>> ValidateTeamWallPostsExcel(C1XLBook excelData, int companyID = 0)
        {
            List<string> validationResults = new List<string>();
            bool result = true;
            XLSheet currentSheet = null;
            // Not cleared between sheets. The lookup after sheet two therefore covers the codes of
            // sheets one and two, and an unknown code from sheet one is reported again.
            List<string> stores_on_excel = new List<string>();
            List<string> comp_stores = new List<string>();
            foreach (XLSheet sheet in excelData.Sheets)
            {
                validationResults.Add("Validating sheet : " + sheet.Name);
                currentSheet = sheet;

                for (int j = 1, rangeRow = currentSheet.Rows.Count; j < rangeRow; j++)
                {

                    // Blank rows are not skipped here, so a row below Rows.Count that holds no
                    // values produces code, subject and rating messages.
                    if (currentSheet[j, 0].Value == null || string.IsNullOrEmpty(currentSheet[j, 0].Value.ToString()))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, field Code is not valid!", j + 1));
                        result = false;
                    }
                    else
                    {
                        stores_on_excel.Add(currentSheet[j, 0].Value.ToString());
                    }

                    if (currentSheet[j, 1].Value == null || string.IsNullOrEmpty(currentSheet[j, 1].Value.ToString()))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, field Subject is not valid!", j + 1));
                        result = false;
                    }

                    if (currentSheet[j, 3].Value == null || string.IsNullOrEmpty(currentSheet[j, 3].Value.ToString()))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, field Rating is not valid!", j + 1));
                        result = false;
                    }
                    else
                    {
                        // TryParse reads the cell text. A numeric cell holding 4 has the text '4'
                        // and passes; '4.5' and 'four' fail as not a number; 0 and 6 fail the
                        // range check.
                        int res = 0;
                        if (!int.TryParse(currentSheet[j, 3].Value.ToString(), out res))
                        {
                            validationResults.Add(string.Format("Error at Row:{0}, field Rating is not a valid number!", j + 1));
                            result = false;
                        }
                        else if (res < 1 || res > 5)
                        {
                            validationResults.Add(string.Format("Error at Row:{0}, field Rating must be an integer between 1 and 5!", j + 1));
                            result = false;
                        }
                    }
                }

                if (stores_on_excel.Count() > 0)
                {
                    // Distinct drops repeated codes before they are sent as one array parameter,
                    // so each unknown code is listed once per lookup.
                    string[] distinctStores = stores_on_excel.Distinct().ToArray();


                    // PostgreSQL query: unnest turns the array of codes into rows and returns
                    // those not found among the company's store codes, compared as exact text. For
                    // example, codes S1 and S9 with only S1 in company_stores return S9, which is
                    // then reported as not found in the database.
                    string query = @"select * from unnest(CAST(@codes AS character varying[])) x
							where x not in ( select distinct store_code from company_stores where company_id = @companyId );";

                    List<string> storesThatShouldNotBeInExcel = new List<string>();
                    // Runs through the context's raw SQL query with named Npgsql parameters. The
                    // codes are sent as a single string array, and the company id as an integer.
                    storesThatShouldNotBeInExcel = db.Database.SqlQuery<string>(query,
                        new NpgsqlParameter("codes", distinctStores),
                        new NpgsqlParameter("companyId", companyID)).ToList();


                    if (storesThatShouldNotBeInExcel.Count > 0)
                    {
                        validationResults.Add("Invalid Store Codes detected:");
                        storesThatShouldNotBeInExcel.ForEach((string r) =>
                        {
                            validationResults.Add(string.Format("{0} not found in the database!", r));
                        });
                        result = false;
                    }
                    else
                    {
                        // Added after each sheet whose cumulative lookup found no unknown code. It
                        // is not added when no codes have been collected at all.
                        validationResults.Add("Everything looks good!");
                    }
                }
            }

            return new Tuple<bool, string, List<string>>(result, "Validation Completed!", validationResults);
        }

        /// <summary>
        /// Same column checks and store-list checks as the area validator, without the checks for
        /// stores already in another group or repeated on earlier rows. Messages give j + 1.
        /// </summary>
        public Tuple<bool, string, List<string>> ValidateTeamGroupsExcel(C1XLBook excelData, int companyID = 0)
        {
            CompanyManager cmpManager = new CompanyManager(db);
            XLSheet currentSheet = null;
            bool result = true;
            List<string> validationResults = new List<string>();

            // Stores are loaded once for the whole workbook, and matching on store_code is exact.
            List<CompanyStore> comp_stores = cmpManager.getCompanyStoresByCompanyId(companyID);
            List<string> cell_stores = new List<string>();

            foreach (XLSheet sheet in excelData.Sheets)
            {
                validationResults.Add("Validating item on sheet : " + sheet.Name);
                currentSheet = sheet;

                int range = currentSheet.Rows.Count;

                for (int j = 1, rangeRow = range; j < rangeRow; j++)
                {
                    if (currentSheet[j, 0].Value == null && currentSheet[j, 1].Value == null)
                    {
                        continue;
                    }

                    // COLUMNS CHECK
                    if (currentSheet[j, 0].Value == null || string.IsNullOrEmpty(currentSheet[j, 0].Value.ToString()))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, Code field not valid!", (j + 1)));
                        result = false;
                    }
                    else if (currentSheet[j, 1].Value == null || string.IsNullOrEmpty(currentSheet[j, 1].Value.ToString()))
                    {
                        validationResults.Add(string.Format("Error at Row:{0}, Description field not valid!", (j + 1)));
                        result = false;
                    }

                    // Split on commas without trimming, as in the area check, so ' S2' does not
                    // match 'S2'.
                    if (currentSheet[j, 3].Value != null && !string.IsNullOrWhiteSpace(currentSheet[j, 3].Value.ToString())) //stores
                        cell_stores = currentSheet[j, 3].Value.ToString().Split(',').ToList();
                    else
                        cell_stores = null;

                    if (cell_stores != null)
                    {
                        if (cell_stores.Any(x => string.IsNullOrWhiteSpace(x)))
                        {
                            validationResults.Add(string.Format("Error at Row:{0}, syntax error to Stores field!", (j + 1)));
                            result = false;
                            // A row with an empty store entry moves to the next row here, so it is
                            // not also checked for unknown codes.
                            continue;
                        }
                    }

                    if (cell_stores != null)
                    {
                        if (cell_stores.Any(x => !comp_stores.Any(s => s.store_code == x)))
                        {
                            var not_comp_stores = string.Join(",", cell_stores.Where(x => !comp_stores.Any(s => s.store_code == x)));

                            validationResults.Add(string.Format("Error at Row:{0}, no matching store with code(s) " + not_comp_stores + "!", (j + 1)));
                            result = false;
                        }
                    }
                }
            }

            return new Tuple<bool, string, List<string>>(result, "Validation Completed!", validationResults);
        }


        /// <summary>
        /// Turns budget rows into parameterised commands without running them. Each row with text
        /// in column 1 becomes one command on dbConn, with baseQuery as its text, one parameter per
        /// mapped column, plus batchID and companyID. It always reports success with an empty
        /// message; running and disposing the commands is left to the caller.
        /// </summary>
        public Tuple<bool, string, List<IDbCommand>> ParseMonthlyBudgetData(IDbConnection dbConn, XLSheet sheet, Dictionary<int, Tuple<string, DbType>> columnsMap, List<int> sortedMapKeys, string baseQuery, string dbDelimetre, Guid batchID, int companyID, DbProviderFactory dbFact)
        {
            // Rows.Count bounds both scans. In the first scan, row 0 is not considered.
            int rangeRow = sheet.Rows.Count;
            // One dictionary, reused for every row and cleared before each, maps column index to
            // the value read from that row.
            Dictionary<int, object> lookup = new Dictionary<int, object>();
            List<IDbCommand> commands = new List<IDbCommand>();

            // Finds the first row from 1 whose column 1 shows text, so blank rows at the top of
            // the sheet are passed over.
            int rowIndex = 0;
            for (int i = 1; i < rangeRow; i++)
            {
                if (!string.IsNullOrEmpty(sheet[i, 1].Text))
                {
                    rowIndex = i;
                    break;
                }
            }
            
            for (int i = rowIndex; i < rangeRow; i++)
            {
                // Rows whose column 1 text is empty are skipped anywhere in the range, so gaps
                // between data rows do not end the scan.
                if (!string.IsNullOrEmpty(sheet[i, 1].Text))
                {
                    lookup.Clear();
                    foreach (var key in sortedMapKeys)
                    {
                        // String columns take the cell's display Text and all other types its raw
                        // Value. A code typed as 101 is therefore sent as the text '101', while a
                        // month amount stays a number.
                        if (columnsMap[key].Item2 == DbType.String)
                        {
                            lookup.Add(key, sheet[i, key].Text);
                        }
                        else
                        {
                            lookup.Add(key, sheet[i, key].Value);
                        }
                    }

                    // Each command is created from the caller's connection and is not disposed
                    // here.
                    IDbCommand cmd = dbConn.CreateCommand();
                    cmd.CommandText = baseQuery;
                    // The loop runs over a ToList copy of the lookup. A null cell is sent as
                    // DBNull.Value, because ADO.NET expects DBNull.Value rather than null to mean
                    // SQL NULL.
                    lookup.ToList().ForEach(x =>
                    {
                        if (lookup[x.Key] == null)
                        {
                            // Each parameter name is the delimiter plus the mapped column name:
                            // with the delimiter '@', column 3 becomes '@january', typed Decimal.
                            // baseQuery must use the same names.
                            var param = this.AddParameter(cmd, dbDelimetre + columnsMap[x.Key].Item1, columnsMap[x.Key].Item2, dbFact);
                            param.Value = System.DBNull.Value;
                        }
                        else
                        {
                            var param = this.AddParameter(cmd, dbDelimetre + columnsMap[x.Key].Item1, columnsMap[x.Key].Item2, dbFact);
                            param.Value = lookup[x.Key];
                        }
                    }
                    );

                    // batchID and companyID are added to every row's command with the same
                    // delimiter, so baseQuery must reference them as well.
                    var paramBatch = this.AddParameter(cmd, dbDelimetre + "batchID", DbType.Guid, dbFact);
                    paramBatch.Value = batchID;

                    var paramComp = this.AddParameter(cmd, dbDelimetre + "companyID", DbType.Int32, dbFact);
                    paramComp.Value = companyID;


                    // Commands are collected in sheet row order, one for each accepted row.
                    commands.Add(cmd);
                }
            }

            return new Tuple<bool, string, List<IDbCommand>>(true, "", commands);
        }


        /// <summary>
        /// Creates a provider-specific parameter through the factory, sets its name and DbType,
        /// appends it to cmd.Parameters and returns it with no value set. Callers assign Value
        /// afterwards, as ParseMonthlyBudgetData does.
        /// </summary>
        public DbParameter AddParameter(IDbCommand cmd, string paramName, DbType paramType, DbProviderFactory dbFact)
        {
            var param = dbFact.CreateParameter();
            param.ParameterName = paramName;
            param.DbType = paramType;
            cmd.Parameters.Add(param);

            return param;
        }

    }
}

/*
 * Runs one Excel upload through a fixed pipeline driven by HandleDataImport. The pipeline creates
 * a new batch Guid, looks up the template by entity type, loads the workbook and validates it,
 * writes a backup copy under the site's upload folder, and inserts a header row. It then inserts
 * one row per sheet row into the intermediate table inside a single transaction, runs the
 * post-import stored procedure whose counts and messages fill the response, and finally stores a
 * status and the accumulated message log on the header row. Every step shares the instance's
 * request, response, template, workbook and a single provider connection, which each database step
 * opens and closes itself. Steps signal failure mostly by returning false and adding to
 * response.messages or failReason. LoadImportTemplate must run before validation and insertion,
 * and CreateImportHeader must run before logging or status updates.
 */
using C1.C1Excel;
using SELMELIN.Data.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Hosting;

namespace SELMELIN.Data.DataImport
{

    /// <summary>
    /// The response is created once in the constructor and never reset, so calling HandleDataImport
    /// again on the same instance appends to the previous messages.
    /// </summary>
    public class ExcelImportService : IDataImportService
    {
        private string _dbConnectionString { get; set; }
        public string dbConnectionString { get { return this._dbConnectionString; } }

        private string _dbProviderName { get; set; }
        public string dbProviderName { get { return this._dbProviderName; } }
        private ApplicationDbContext db { get; set; }
        /// <summary>
        /// Created eagerly and filled by LoadExcel. Custom validation receives it, and
        /// GetIntermediateInsertCommand reads only its first sheet.
        /// </summary>
        public C1XLBook excel = new C1XLBook();
        public DataImportResponse response { get; set; }
        public DataImportRequest request { get; set; }

        public ExcelImportTemplate template { get; set; }
        /// <summary>
        /// Set by CreateImportHeader. UpdateImportHeaderStatus reads batch_id from it, so status
        /// updates made before it is set fall into that method's catch and return false.
        /// </summary>
        protected DataImportHeader importHeader { get; set; }
        public int requestingPersonID { get; set; }
        public int companyID { get; set; }
        public string filename { get; set; }

        /// <summary>
        /// One connection shared by every database step, each of which opens and then closes it in
        /// a finally block. dbCommandParamDelimiter prefixes every parameter name built with
        /// AddParameter, except in ExecuteImportProcedure.
        /// </summary>
        DbProviderFactory dbFact { get; set; }
        IDbConnection dbconn { get; set; }
        string dbCommandParamDelimiter { get; set; }

        /// <summary>
        /// The connection string is assigned to the connection and to the backing field in one
        /// chained assignment. GetFactory throws if the provider name is not registered.
        /// </summary>
        public ExcelImportService(DataImportRequest request, int personID, int companyID, string filename,string dbConnStr,string dbProvider,string dbCommandParamDelimiter, ApplicationDbContext dbCtx)
        {
            db = dbCtx;
            response = new DataImportResponse();
            this.request = request;
            this.requestingPersonID = personID;
            this.companyID = companyID;
            this.filename = filename;
            dbFact = DbProviderFactories.GetFactory(dbProvider);
            this._dbProviderName = dbProvider;
            dbconn = dbFact.CreateConnection();
            dbconn.ConnectionString = this._dbConnectionString = dbConnStr;
            this.dbCommandParamDelimiter = dbCommandParamDelimiter;
        }

        /// <summary>
        /// Nothing here is caught, so an exception from the header constructor propagates out of
        /// HandleDataImport. Otherwise the method returns true once the header is built.
        /// </summary>
        public bool CreateImportHeader(bool deletePreviousData)
        {

            // The stored filename comes from the current HTTP request's file posted as
            // "excelFile", not from the filename field, so this needs a live HttpContext carrying
            // that upload.
            importHeader = new DataImportHeader(request.batchGuid, request.excelFile, 2, 1, request.entityID, requestingPersonID, companyID, HttpContext.Current.Request.Files["excelFile"].FileName, deletePreviousData, dbConnectionString, dbProviderName, "@");
            if (importHeader == null) { return false; }
            return true;
        }

        /// <summary>
        /// Checks run in order: file bytes present, then a non-zero entity type, then a non-zero
        /// entity id, then the template's optional custom validation. Without a custom function,
        /// the preset true result is returned. Any exception is logged and yields false without
        /// touching failReason.
        /// </summary>
        public bool ValidateImportData()
        {
            try
            {
                var result = new Tuple<bool, string, List<string>>(true, "", new List<string>());
                if (request.excelFile == null) { response.failReason = "Excel file not loaded correctly!"; return false; }
                if (request.entityType == 0) { response.failReason = "Invalid Entity Type detected!"; return false; }
                if (request.entityID == 0) { response.failReason = "Invalid Entity detected!"; return false; }
                // template must already be loaded; if it is null, the access throws and the catch
                // returns false.
                if (template.validationFunction != null)
                {
                    response.messages.Add("Initializing custom validations...");
                    // The workbook must already be loaded by LoadExcel, since the custom
                    // validation reads this.excel rather than the raw bytes.
                    result = template.validationFunction.Invoke(this.excel, this.companyID);
                    if (result != null)
                    {
                        // failReason takes Item2 even when validation succeeds, for example an
                        // empty string.
                        response.failReason = result.Item2;
                        if (result.Item3 != null)
                        {
                            response.messages.AddRange(result.Item3);
                        }
                    }
                    else
                    {
                        response.failReason = "Custom validation failed to return!";
                        return false;
                    }
                }
                return result.Item1;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, $"DataImport:ExcelImportService:ValidateImportData", String.Empty);
                return false;
            }
        }

        /// <summary>
        /// Writes the uploaded bytes to UserExcel_&lt;batchGuid&gt;.xlsx under the upload folder.
        /// For example, batch 1b2c…, gives UserExcel_1b2c….xlsx. A name clash or zero-length data
        /// returns false with a message but no failReason.
        /// </summary>
        public bool SaveImportDataAsTempFile()
        {
            try
            {
                // MapPath resolves the rooted virtual folder against the current request, so this
                // step also needs a live HttpContext.
                string serverPath = HttpContext.Current.Request.MapPath("/Files/UserUploadedFiles/ExcelUploads/");
                try
                {
                    // CreateDirectory creates any missing parent folders and does nothing when the
                    // folder already exists.
                    System.IO.Directory.CreateDirectory(serverPath);//Just to make sure we have all the required directories in place (in case we don't) out chosen server location within public files
                }
                catch
                {
                    response.failReason = "Failed to find/create the required directories";
                    return false;
                }

                // fileName is stored on the request before the checks below, so it keeps this
                // value even if saving fails.
                request.fileName = "UserExcel_" + request.batchGuid + ".xlsx";
                string filename = serverPath + request.fileName;
                if (File.Exists(filename)) { response.messages.Add("Import ID conflict.Please try again."); return false; }
                if (request.excelFile.Length == 0) { response.messages.Add("The specified Excel appears to be empty."); return false; }
                // FileMode.Create would overwrite an existing file, but the existence check above
                // returns first.
                using (FileStream tempFile = new FileStream(filename, FileMode.Create))
                {
                    tempFile.Write(request.excelFile, 0, request.excelFile.Length);
                }
                return true;

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, $"DataImport:ExcelImportService:SaveImportDataAsTempFile", String.Empty);
                return false;
            }
        }
        /// <summary>
        /// The table name is taken from the template with single quotes removed and whitespace
        /// trimmed, and the values are bound as parameters. The SQL text uses @ placeholders while
        /// parameter names use dbCommandParamDelimiter, so the two match when that prefix is "@".
        /// </summary>
        public bool LogDataImportHeader(DataImportHeader importHeader)
        {
            try
            {
                dbconn.Open();
                using (IDbCommand cmd = dbconn.CreateCommand())
                {
                    cmd.CommandText = "INSERT INTO " + template.import_header_table.Replace("'","").Trim() + " (batch_id,imported_file,origin,import_type,import_entity_target_id,import_person_id,company_id,filename,delete_all) VALUES (@batchID,@importFile,@orig,@importType,@entityID,@person,@company,@filename,@delete_all);";
                    AddParameter(cmd, this.dbCommandParamDelimiter + "batchID", DbType.Guid).Value = importHeader.batch_id;
                    AddParameter(cmd, this.dbCommandParamDelimiter + "importFile", DbType.Binary).Value = importHeader.imported_file;
                    AddParameter(cmd, this.dbCommandParamDelimiter + "orig", DbType.Int32).Value = importHeader.origin;
                    AddParameter(cmd, this.dbCommandParamDelimiter + "importType", DbType.Int32).Value = importHeader.import_type;
                    AddParameter(cmd, this.dbCommandParamDelimiter + "entityID", DbType.Int32).Value = importHeader.import_entity_target_id;
                    AddParameter(cmd, this.dbCommandParamDelimiter + "person", DbType.Int32).Value = importHeader.import_person_id;
                    AddParameter(cmd, this.dbCommandParamDelimiter + "company", DbType.Int32).Value = importHeader.company_id;
                    AddParameter(cmd, this.dbCommandParamDelimiter + "filename", DbType.String).Value = importHeader.filename;
                    AddParameter(cmd, this.dbCommandParamDelimiter + "delete_all", DbType.Boolean).Value = importHeader.delete_all;
                    // True only when at least one row was inserted; the finally block still closes
                    // the connection after this return.
                    return (cmd.ExecuteNonQuery() > 0);
                }

            }
            catch (Exception e)
            {
                response.messages.Add($"Failed to insert Import Header information.Please contact an Administrator.");
                ErrorHandler.ErrorLog(e.Message, $"DataImport:ExcelImportService:LogDataImportHeader", "");
                return false;
            }
            finally
            {
                dbconn.Close();
            }

        }
        /// <summary>
        /// If command building returns null, ExecuteBatchImport throws on the null list inside its
        /// own try and returns false. An empty list commits an empty transaction and counts as
        /// success.
        /// </summary>
        public bool InsertToIntermediate()
        {
            try
            {

                var targetCommands = GetIntermediateInsertCommand();
                if (ExecuteBatchImport(targetCommands))
                {
                    return true;
                }
                response.messages.Add($"Failed to insert data to database.");
                return false;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, $"DataImport:ExcelImportService:InsertToIntermediate", String.Empty);
                return false;
            }
        }
        /// <summary>
        /// Parses the bytes as OpenXml (.xlsx) only. Null data throws in the MemoryStream
        /// constructor and is logged with a size of 0.
        /// </summary>
        public bool LoadExcel(byte[] fileData)
        {
            try
            {
               
                // Recreates the workbook if the public field was set to null from outside.
                if (this.excel == null)
                {
                    this.excel = new C1XLBook();
                }
                excel.Load(new MemoryStream(fileData), FileFormat.OpenXml);
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, $"DataImport:ExcelImportService:LoadExcel", $"FileData Size: {fileData?.Length ?? 0}");
                return false;
            }
        }

        /// <summary>
        /// Runs the template's stored procedure with the batch Guid and the update_used flag, and
        /// reads only the first result row. That row must supply int columns updatedCount,
        /// importedCount and insertedCount and a string column messages. A missing row, missing
        /// column, DBNull or wrong type throws, setting failReason and returning false.
        /// </summary>
        public bool ExecuteImportProcedure(bool update_used=false)
        {
            DataImportProcedureResult result=null;
            IDataReader reader = null;
            try
            {
                dbconn.Open();
                using (IDbCommand cmd = dbconn.CreateCommand())
                {
                    cmd.Connection = this.dbconn;
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = template.postImportProcedure;
                    // These parameter names carry no dbCommandParamDelimiter prefix, unlike every
                    // other command in this class.
                    AddParameter(cmd, "batchguid", DbType.Guid).Value = request.batchGuid;
                    AddParameter(cmd, "update_used", DbType.Boolean).Value = update_used;
                    reader = cmd.ExecuteReader();
                    reader.Read();
                    result = new DataImportProcedureResult
                    {
                        updatedCount = (int)reader["updatedCount"],
                        importedCount = (int)reader["importedCount"],
                        insertedCount = (int)reader["insertedCount"],
                        messages = (string)reader["messages"],
                        success = true
                    };
                }
            }
            catch (Exception)
            {
                response.failReason = "Post Import procedure failed!";
                response.messages.Add("Error encountered when executing post import procedure!");
                return false;
            }
            finally
            {
                // The reader is closed before the connection because an open reader keeps its
                // connection busy.
                if (reader != null)
                    reader.Close();
                dbconn.Close();
            }
            try
            {
                response.importSuccess = result.success;
                response.importedCount = result.importedCount;
                response.insertedCount = result.insertedCount;
                response.updatedCount = result.updatedCount;
                // The procedure's single message string is split at every comma. For example, "3
                // rows, 1 skipped" becomes "3 rows" and " 1 skipped".
                response.messages.AddRange(result.messages.Split(',').ToList());
            }catch
            {
                response.failReason = "Failed to read procedure results!";
                response.messages.Add("Error encountered when reading post import procedure results!");
                return false;
            }
           
            // success is always set to true when the result is built, so reaching this point
            // returns true.
            return response.importSuccess;
        }
        /// <summary>
        /// Each step runs only if the previous one succeeded, and every failure returns the
        /// response early with messages added. Failures after validation also try to mark the
        /// header as failed. Once the procedure has run, importSuccess reflects its outcome and the
        /// header is updated to ImportSucceded or ImportFailed accordingly.
        /// </summary>
        public DataImportResponse HandleDataImport(bool deletePreviousData,bool update_used=false)
        {
            // A fresh Guid per call. It names the backup file, keys the header row, is stamped on
            // every intermediate row, and is passed to the procedure.
            request.batchGuid = Guid.NewGuid();
            response.messages.Add($"Batch ID: {request.batchGuid}");
            response.messages.Add($"Loading import template...");
            if (LoadImportTemplate() == false) { return response; }
            response.messages.Add($"Import template loaded succesfully!");
            response.messages.Add($"Loading Excel file...");
            if (LoadExcel(request.excelFile) == false) { response.messages.Add($"Failed to load the imported Excel File to memory!"); response.failReason = "Failed to load the Excel file."; return response; }
            response.messages.Add($"File loaded successfully!");

            response.messages.Add($"Initializing validations...");
            if (ValidateImportData())
            {
                response.messages.Add($"Validations completed successfully!");
                response.messages.Add($"Creating a back-up file...");
                if (SaveImportDataAsTempFile())
                {
                    response.messages.Add($"Backup file created successfully!");

                    if (CreateImportHeader(deletePreviousData))
                    {
                        response.messages.Add($"Logging import information...");
                        if (LogDataImportHeader(importHeader))
                        {
                            response.messages.Add($"Import information logged successfully!");
                            response.messages.Add($"Inserting data to intermediate table...");
                            if (InsertToIntermediate())
                            {
                                response.messages.Add($"Data inserted successfully!");
                                response.messages.Add($"Executing post import procedure:\"{template.postImportProcedure}\"");
                                if (ExecuteImportProcedure(update_used))
                                {
                                    response.messages.Add($"Updating import header information...");
                                    // The whole message list gathered so far, including this
                                    // call's lines, is written to the header as its log file.
                                    if (UpdateImportHeaderStatus(response.messages, POCOs.Enums.DataImportStatusResult.ImportSucceded))
                                    {
                                        response.messages.Add($"Import header information updated successfully!");
                                    }
                                    else
                                    {
                                        response.messages.Add($"Failed to update import header information!");
                                    }
                                }
                                else {
                                    response.messages.Add($"Updating import header information...");
                                    if (UpdateImportHeaderStatus(response.messages, POCOs.Enums.DataImportStatusResult.ImportFailed))
                                    {
                                        response.messages.Add($"Import header information updated successfully!");
                                    }
                                    else
                                    {
                                        response.messages.Add($"Failed to update import header information!");
                                    }
                                }
                                
                                return response;
                            }
                            response.messages.Add($"Failed to insert intermediate data.");
                            response.messages.Add($"Import cancelled.Please review the import log!");
                            UpdateImportHeaderStatus(response.messages, POCOs.Enums.DataImportStatusResult.ImportFailed);
                            return response;
                        }
                        response.messages.Add($"Failed to log import information.");
                        response.messages.Add($"Import cancelled.Please review the import log!");
                        UpdateImportHeaderStatus(response.messages, POCOs.Enums.DataImportStatusResult.ImportFailed);
                        return response;
                    }
                    response.failReason = "Failed to create a Data Import Header.";
                    response.messages.Add($"Import cancelled.Please review the import log!");
                    UpdateImportHeaderStatus(response.messages, POCOs.Enums.DataImportStatusResult.ImportFailed);
                    return response;
                }
                response.failReason = "Failed to create a backup file.";
                response.messages.Add($"Import cancelled.Please review the import log!");
                UpdateImportHeaderStatus(response.messages, POCOs.Enums.DataImportStatusResult.ImportFailed);
                return response;
            }
            // Validation failures return without touching the header, which has not been created
            // at this point.
            response.failReason = "Validation failed";
            response.messages.Add($"Import cancelled.Please review the import log!");
            return response;
        }
        /// <summary>
        /// Looks the template up by the request's entity type. Exceptions are logged but add no
        /// response message, unlike a null result.
        /// </summary>
        private bool LoadImportTemplate()
        {
            try
            {
                DataTransferManager dMan = new DataTransferManager(this.db);
                this.template = dMan.GetExcelDataImportTemplateByTypeID(request.entityType);
                if (this.template == null) { response.messages.Add($"Failed to load import template...Cancelling import!"); return false; }
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, $"DataImport:ExcelImportService:LoadImportTemplate", String.Empty);
                return false;
            }
        }

        /// <summary>
        /// Dynamically generates a C# sqlCommand object for inserting the stream of data from Excel file to the intermediate data table
        /// -the excel file is loaded to memory with the C1XLBook component.
        /// -the key of Column map is used as the column id of the excel doc
        /// -The rest of the validation and formatting is done by the procedure
        /// </summary>
        /// <returns></returns>
        public List<IDbCommand> GetIntermediateInsertCommand()
        {
            // Any exception below returns null, discarding commands already built.
            try
            {
                if (this.excel == null) { return null; }

                // Counts null cells in the current row and is reset for each row.
                int emptyRowsCounter = 0;
                var queryBuilder = new StringBuilder("");
                var cmds = new List<IDbCommand>();
                // Sorting the keys fixes one column order for the column list, the placeholder
                // list and the parameter-building loop.
                var sortedKeys = template.columnsMap.Keys.ToList();
                sortedKeys.Sort();

                // Every intermediate row starts with these two fixed columns, followed by one
                // column per map entry.
                string columnsPart = "batch_id,company_id,", parametersPart = "@batchID,@companyID,";
                string insertCmd = "";
                foreach (var key in sortedKeys)
                {
                    parametersPart += "@" + template.columnsMap[key].Item1 + ",";
                    columnsPart += template.columnsMap[key].Item1 + ",";
                }

                // Removes the trailing comma. With an empty map this leaves "batch_id,company_id"
                // and "@batchID,@companyID".
                parametersPart = parametersPart.Remove(parametersPart.Length - 1);
                columnsPart = columnsPart.Remove(columnsPart.Length - 1);
                // For example, map {2:("name",String), 0:("code",String)} and table T give "INSERT
                // INTO T (batch_id,company_id,code,name)  VALUES
                // (@batchID,@companyID,@code,@name);".
                insertCmd = queryBuilder.Append("INSERT INTO ")
                                               .Append(template.intermediate_table)
                                               .Append(" (").Append(columnsPart).Append(") ")
                                               .Append(" VALUES (")
                                               .Append(parametersPart).Append(");").ToString();
                XLSheet sheet = this.excel.Sheets[0];
                Dictionary<int, object> lookup = new Dictionary<int, object>();
                int rowCount = sheet.Rows.Count;
                // A custom reader replaces the loop below entirely. When it reports failure, a
                // message is added and the caller still receives the empty list.
                if (template.dataReaderFunction != null)
                {
                    Tuple<bool, string, List<IDbCommand>> result = template.dataReaderFunction.Invoke(this.dbconn, sheet, template.columnsMap, sortedKeys, insertCmd, dbCommandParamDelimiter, request.batchGuid, companyID, dbFact);
                    if (result.Item1) { cmds.AddRange(result.Item3); } else { response.messages.Add("Failed to create the required insert commands!"); }
                }
                else
                {
                    // Row 0 is never read, so the first sheet row is treated as headings; data is
                    // read from row 1 up to Rows.Count - 1.
                    for (int i = 1; i < rowCount; i++)
                    {
                        lookup.Clear();
                        emptyRowsCounter = 0;
                        foreach (var item in sortedKeys)
                        {
                            // String columns take the cell's displayed Text and other columns take
                            // its raw Value, so a date cell mapped as String is inserted as its
                            // formatted text.
                            if (template.columnsMap[item].Item2 == DbType.String) { lookup.Add(item, sheet[i, item].Text); } else { lookup.Add(item, sheet[i, item].Value); }
                            // The first row whose mapped cells all have a null Value ends reading,
                            // and rows after it are ignored. For keys [0,2], if row 5 is empty in
                            // both columns, only rows 1 to 4 produce commands.
                            if (sheet[i, item].Value == null)
                            {
                                emptyRowsCounter++;
                                if (emptyRowsCounter == sortedKeys.Count) { return cmds; }
                            }
                        }

                        // The command is only built here; ExecuteBatchImport later sets its
                        // connection and transaction and executes it.
                        IDbCommand cmd = dbconn.CreateCommand();
                        cmd.CommandText = insertCmd;
                        lookup.ToList().ForEach(x =>
                        {
                            // ADO.NET sends SQL NULL only for DBNull.Value, so null cells are
                            // converted before binding.
                            if (lookup[x.Key] == null)
                            {
                                AddParameter(cmd, this.dbCommandParamDelimiter + template.columnsMap[x.Key].Item1, template.columnsMap[x.Key].Item2).Value = DBNull.Value;
                            }
                            else
                            {
                                AddParameter(cmd, this.dbCommandParamDelimiter + template.columnsMap[x.Key].Item1, template.columnsMap[x.Key].Item2).Value = lookup[x.Key];
                            }
                        });
                        // Every row carries the same batch Guid and company id.
                        AddParameter(cmd, this.dbCommandParamDelimiter + "batchID", DbType.Guid).Value = request.batchGuid;
                        AddParameter(cmd, this.dbCommandParamDelimiter + "companyID", DbType.Int32).Value = companyID;
                        cmds.Add(cmd);
                    }
                }

                return cmds;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, $"DataImport:ExcelImportService:GetIntermediateInsertCommand", String.Empty);
                return null;
            }

        }
        /// <summary>
        /// Runs all commands in one transaction. The first failing command adds its exception
        /// message to the response and rolls back every row, and commit happens only after all
        /// commands succeed.
        /// </summary>
        public bool ExecuteBatchImport(List<IDbCommand> commands)
        {
            try
            {
                // Each command gets the shared connection before it is opened, and the transaction
                // is then begun on that same connection so the assignment below is accepted.
                commands.ForEach(c => c.Connection = this.dbconn);
                this.dbconn.Open();

                using (IDbTransaction trans = this.dbconn.BeginTransaction())
                {
                    try
                    {
                        commands.ForEach(c => c.Transaction = trans);
                        commands.ForEach(cmd => { cmd.ExecuteNonQuery(); });
                        trans.Commit();

                    }
                    catch (Exception ex)
                    {
                        response.messages.Add(ex.Message);
                        trans.Rollback();
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, $"DataImport:ExcelImportService:ExecuteBatchImport", String.Empty);
                return false;
            }
            finally
            {
                this.dbconn.Close();
            }

        }
        public bool ReadImportData()
        {

            return true;
        }
        /// <summary>
        /// Stores the message list as a text file and sets the status on the header row matching
        /// this batch and company. It returns true only when a row was updated; a null or empty
        /// list returns false before any database work.
        /// </summary>
        public bool UpdateImportHeaderStatus(List<string> logFileText, POCOs.Enums.DataImportStatusResult status)
        {
            try
            {
                if (logFileText == null || logFileText.Count == 0)
                {
                    response.messages.Add($"Failed to create import log file on server.");
                    return false;
                }
                byte[] fileData = null;
                using (var ms = new MemoryStream())
                {
                    // StreamWriter over a MemoryStream writes UTF-8. Flush pushes the buffered
                    // lines into the stream so ToArray, which ignores Position, returns all of
                    // them.
                    TextWriter tw = new StreamWriter(ms);
                    logFileText.ForEach(s => tw.WriteLine(s));
                    tw.Flush();
                    ms.Position = 0;
                    fileData = ms.ToArray();
                }

                if (fileData != null)
                {
                    dbconn.Open();
                    using (IDbCommand cmd = dbconn.CreateCommand())
                    {
                        cmd.Connection = this.dbconn;
                        // The same quote-stripped table name as the insert. Matching on company_id
                        // as well limits the update to this company's row for the batch.
                        cmd.CommandText = "UPDATE " + template.import_header_table.Replace("'", "").Trim() + " SET result_status=@status,log_file=@logFile WHERE batch_id=@batchID AND company_id=@companyID; ";
                        // Reads importHeader, so it must have been created first; a null header
                        // throws here and the catch returns false.
                        AddParameter(cmd, this.dbCommandParamDelimiter + "batchID", DbType.Guid).Value = importHeader.batch_id;
                        AddParameter(cmd, this.dbCommandParamDelimiter + "logFile", DbType.Binary).Value = fileData;
                        AddParameter(cmd, this.dbCommandParamDelimiter + "status", DbType.Int32).Value = (int)status;
                        AddParameter(cmd, this.dbCommandParamDelimiter + "companyID", DbType.Int32).Value = this.companyID;
                        return (cmd.ExecuteNonQuery() > 0);
                    }
                }
                response.messages.Add($"Failed to create import log file on server.");
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, $"DataImport:ExcelImportService:UpdateImportHeaderStatus", String.Empty);
                return false;
            }
            finally
            {
                dbconn.Close();
            }
        }
        /// <summary>
        /// Creates a provider-specific parameter through the factory, attaches it to the command,
        /// and returns it so callers can set Value in the same expression. The name is used exactly
        /// as given, so callers add any prefix.
        /// </summary>
        public DbParameter AddParameter(IDbCommand cmd, string paramName, DbType paramType)
        {
            DbParameter param = this.dbFact.CreateParameter();
            param.ParameterName = paramName;
            param.DbType = paramType;
            cmd.Parameters.Add(param);
            return param;
        }
        /// <summary>
        /// Same as AddParameter but marks the parameter as output and records the source column
        /// name it maps to.
        /// </summary>
        public DbParameter AddOutputParameter(IDbCommand cmd, string paramName, DbType paramType, string colName)
        {
            DbParameter param = this.dbFact.CreateParameter();
            param.Direction = ParameterDirection.Output;
            param.ParameterName = paramName;
            param.DbType = paramType;
            param.SourceColumn = colName;
            cmd.Parameters.Add(param);
            return param;
        }
    }
}

/*
 * Data holders for the Excel import pipeline that ExcelImportService drives. DataImportRequest
 * carries the uploaded bytes or SQL text and the target entity. ExcelImportTemplate tells the
 * service which header table, intermediate table and post-import procedure to use, which sheet
 * columns map to which database columns, and which optional custom validation and row-reading
 * delegates replace the built-in steps. DataImportHeader is the row logged per batch.
 * DataImportProcedureResult and DataImportResponse carry counts and messages back to the caller.
 */
using C1.C1Excel;
using SELMELIN.Data.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Web;
using System.Web.Hosting;
using static SELMELIN.Data.DataImport.ExcelImportTemplate;

namespace SELMELIN.Data.DataImport
{
    /// <summary>
    /// Filled by ExcelImportService.ExecuteImportProcedure from the first row the post-import
    /// procedure returns; messages arrives as one comma-separated string and is split when copied
    /// into the response.
    /// </summary>
    public class DataImportProcedureResult
    {
        public int importedCount { get; set; }
        public int insertedCount { get; set; }
        public int updatedCount { get; set; }
        public bool success { get; set; }
        public string messages { get; set; }
        public DataImportProcedureResult() { }
    }
    /// <summary>
    /// Its public fields match the columns LogDataImportHeader inserts; result_status and log_file
    /// are written afterwards by UpdateImportHeaderStatus, which finds the row by batch_id and
    /// company_id.
    /// </summary>
    public class DataImportHeader
    {
        public string dbConnectionString { get; set; }
        public string dbProviderName { get; set; }
        public Guid batch_id { get; set; }
        public byte[] imported_file { get; set; }
        public byte[] log_file { get; set; }
        public int result_status { get; set; }
        public int origin { get; set; }
        public int import_type { get; set; }
        public int import_entity_target_id { get; set; }
        public int import_person_id { get; set; }
        public int company_id { get; set; }
        public string filename { get; set; }
        public bool delete_all { get; set; }

        /// <summary>
        /// Private provider factory, connection and parameter-name prefix built by the constructor;
        /// this class only configures the connection and never opens it.
        /// </summary>
        DbProviderFactory dbFact { get; set; }
        IDbConnection dbconn { get; set; }
        string dbCommandParamDelimiter { get; set; }
        /// <summary>
        /// DbProviderFactories.GetFactory throws ArgumentException for a provider name that is not
        /// registered, so a bad name makes construction throw instead of yielding a half-built
        /// header.
        /// </summary>
        public DataImportHeader(Guid batchID, byte[] importFile, int origin, int importType, int entityTargetID, int importPerson, int companyID, string filename, bool delete_all, string dbconnstr, string dbprovname, string dbCCmdDelimeter)
        {
            this.batch_id = batchID;
            this.imported_file = importFile;
            this.result_status = 0;
            this.origin = origin;
            this.import_type = importType;
            this.import_entity_target_id = entityTargetID;
            this.import_person_id = importPerson;
            this.company_id = companyID;
            this.filename = filename;
            this.delete_all = delete_all;
            dbFact = DbProviderFactories.GetFactory(dbprovname);
            dbconn = dbFact.CreateConnection();
            dbconn.ConnectionString = dbconnstr;
            this.dbCommandParamDelimiter = dbCCmdDelimeter;
        }


    }
    public class ExcelImportTemplate
    {
        /// <summary>
        /// Replaces the built-in row loop in GetIntermediateInsertCommand: it receives the first
        /// sheet, the column map with its keys sorted ascending, and the prebuilt INSERT text.
        /// Item3 is used only when Item1 is true.
        /// </summary>
        public delegate Tuple<bool, string, List<IDbCommand>> customDataReader(IDbConnection dbConn, XLSheet sheet, Dictionary<int, Tuple<string, DbType>> columnsMap, List<int> sortedMapKeys, string baseQuery, string dbDelimetre, Guid batchID, int companyID, DbProviderFactory dbFact);
        /// <summary>
        /// Item1 becomes ValidateImportData's result, Item2 is copied to failReason, and Item3,
        /// when not null, is appended to the response messages.
        /// </summary>
        public delegate Tuple<bool, string, List<string>> customValidation(C1XLBook data, int companyID = 0);
        public string import_header_table { get; set; }
        public string intermediate_table { get; set; }
        /// <summary>
        /// Key is the sheet column index passed to the sheet indexer; Item1 is both the
        /// intermediate-table column name and the parameter name, and Item2 is the parameter type.
        /// String-typed columns are read from the cell text rather than its raw value.
        /// </summary>
        public Dictionary<int, Tuple<string, DbType>> columnsMap { get; set; }
        public string postImportProcedure { get; set; }

        public customValidation validationFunction { get; set; } = null;
        public customDataReader dataReaderFunction { get; set; } = null;

        public ExcelImportTemplate(
                    string importHeaderTable,
                    string intermediateTable,
                    string postImportProc,
                    Dictionary<int, Tuple<string, DbType>> colMapper,
                    customValidation validationFunc = null,
                    customDataReader dataReaderFunc = null)
        {
            this.import_header_table = importHeaderTable;
            this.intermediate_table = intermediateTable;
            this.postImportProcedure = postImportProc;
            this.columnsMap = colMapper;
            // Stores a new delegate bound to the argument's Invoke, so calling it runs the same
            // target methods as the delegate passed in.
            if (validationFunc != null) { this.validationFunction = new customValidation(validationFunc.Invoke); };
            if (dataReaderFunc != null) { this.dataReaderFunction = new customDataReader(dataReaderFunc.Invoke); }
        }
    }
    public class DataImportRequest
    {
        public int entityID { get; set; }
        public int entityType { get; set; }
        public byte[] excelFile { get; set; }
        public string sqlQuery { get; set; }
        public Guid batchGuid { get; set; }
        public string fileName { get; set; }
        public DataImportRequest() { }
        /// <summary>
        /// Reads exactly ContentLength bytes from the upload stream; disposing the BinaryReader
        /// also disposes that stream. batchGuid and fileName stay unset here and are filled in
        /// later by the import service.
        /// </summary>
        public DataImportRequest(int entityID, int entityType, HttpPostedFile excelFile)
        {
            this.entityID = entityID;
            this.entityType = entityType;
            using (BinaryReader rdr = new BinaryReader(excelFile.InputStream))
            {
                byte[] fileBytes = rdr.ReadBytes(excelFile.ContentLength);
                this.excelFile = fileBytes;
            }
        }
        /// <summary>
        /// Leaves excelFile null, which ValidateImportData rejects before any Excel import can run.
        /// </summary>
        public DataImportRequest(int entityID, int entityType, string sqlQuery)
        {
            this.entityID = entityID;
            this.entityType = entityType;
            this.sqlQuery = sqlQuery;
        }
    }
    public class DataImportResponse
    {
        public bool importSuccess { get; set; }
        public List<string> messages { get; set; }
        public int insertedCount { get; set; }
        public int updatedCount { get; set; }
        public int importedCount { get; set; }
        public string failReason { get; set; }
        /// <summary>
        /// Starts as unsuccessful with an empty message list, so each import step can append
        /// messages without checking for null.
        /// </summary>
        public DataImportResponse()
        {
            this.importSuccess = false;
            this.messages = new List<string>();
        }

        /// <summary>
        /// Keeps the caller's list itself, so later additions by either side show up in both.
        /// </summary>
        public DataImportResponse(bool success, List<string> msgs)
        {
            this.importSuccess = success;
            this.messages = msgs;
        }
    }
}

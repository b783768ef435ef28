/*
 * Loads an Excel workbook with C1Excel and copies rows from chosen sheets into a SQL Server table,
 * one parameterized INSERT per row. ImportToDB drives a fixed chain of steps that share instance
 * fields. The table schema is read into dTable, stripped of constraints and unmapped columns,
 * colNames is built and batch codes are checked. Then each sheet is parsed into dTable and turned
 * into queries, all queries run in one transaction, and an optional post-import SQL statement runs
 * last. Each step puts its reason in resMessage and clears done before returning false, and
 * ImportToDB stops at the first false.
 */
using C1.C1Excel;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using SELMELIN.Utilities;
using System.Linq;

namespace SELMELIN.Data
{
    public class ExcelImport
    {

        #region Fields

        /// <summary>
        /// Starts true and is only set false, by failing steps; it becomes
        /// ExcelImportResult.succeeded.
        /// </summary>
        protected bool done = true;
        /// <summary>
        /// Holds the error text of the failing step, or on success the scalar returned by the
        /// post-import statement.
        /// </summary>
        protected string resMessage = String.Empty;
        /// <summary>
        /// Read when the object is constructed, so a missing MSSQLServices entry throws from the
        /// constructor.
        /// </summary>
        string connString = System.Configuration.ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString();
        protected int rowsImported = 0;
        public Dictionary<int,string> currentSchem = new Dictionary<int, string>();
        /// <summary>
        /// Quoted column list for the INSERT, appended to by initColNamesString and never reset;
        /// its order must match the value order built in buildInsertQueries.
        /// </summary>
        protected string colNames = String.Empty;
        /// <summary>
        /// Holds the target table's schema and, per sheet, the parsed rows. The rows are cleared
        /// for each sheet, but the columns persist.
        /// </summary>
        protected DataTable dTable = new DataTable();
        public Dictionary<int, ExcelImportColumnSettings> columnSettings;
        public ExcelImportTemplate thisTemplate;
        protected string filePath;
        protected string query;
        /// <summary>
        /// queries and queryParameters are parallel lists: queryParameters[q] holds the parameters
        /// named in queries[q].
        /// </summary>
        List<string> queries = new List<string>();
        List<SqlParameter[]> queryParameters = new List<SqlParameter[]>();
        private String[] importSheetsArray;

        protected System.Data.SqlClient.SqlDataAdapter reader;
        private DataRow _tmpRow;
        
        protected SqlCommandBuilder cmb;
        private XLSheet currentSheet;
        private System.Globalization.NumberFormatInfo nf;
        public int createUserPid;


        /// <summary>
        /// A value of -1 means there is no stop column; otherwise the first row with an empty cell
        /// in this column ends a sheet.
        /// </summary>
        public  int stopIfNullColumn = 0;
        /// <summary>
        /// Replaced on each ImportToDB call. It is written to every inserted row and passed to the
        /// post-import statement.
        /// </summary>
        public Guid batchGuid = Guid.Empty;

        private C1XLBook file;
       
        #endregion

        #region Methods


        /// <summary>
        /// Imports an Import Template in the matching database table.
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="ImportTemplate"></param>
        /// <returns >An new <see cref="ExcelImportResult"/></returns>
        public ExcelImportResult ImportToDB(string FilePath, ExcelImportTemplate ImportTemplate, Boolean setAsDefVers)
        {
            try
            {
                // Template settings are copied into fields first because the step methods read
                // them from there.
                thisTemplate = ImportTemplate;
                stopIfNullColumn = thisTemplate.stopIfNullColumn;
                filePath = FilePath;
                columnSettings = thisTemplate.ColumnSettings;
                nf = new System.Globalization.NumberFormatInfo();
                nf.NumberDecimalSeparator = ".";

                file = new C1XLBook();

                createUserPid = CurrentProfile.LoginUser.person_id;
                // A fresh GUID per call tags every row of this import as one batch.
                batchGuid = Guid.NewGuid();
                

                file.Load(filePath);
                // Sheet names are resolved against the loaded workbook, so file.Load must come
                // first.
                importSheetsArray = parseSheetsToImport(thisTemplate.importSheets, thisTemplate.excludedSheets);

                int sheetIndex = 0;
                // The first entry picks the starting sheet. An empty list makes
                // importSheetsArray[0] throw, which ends in the catch below with an "Exception:"
                // message.
                if (int.TryParse(importSheetsArray[0], out sheetIndex))
                {
                    currentSheet = file.Sheets[sheetIndex];
                }
                else
                {
                    currentSheet = file.Sheets[importSheetsArray[0]];
                }

                 // The order matters. Columns must be trimmed before colNames is built from them,
                 // and batch codes are checked on all sheets before any query exists.
                 if (!getTargetSchema(thisTemplate.targetTableName)) return new ExcelImportResult(resMessage, done, 0);
                 if (!removeConstraints()) return new ExcelImportResult(resMessage, done, 0);
                 if (!removeMissingColumns())    return new ExcelImportResult(resMessage, done, 0);
                 if (!initColNamesString()) return new ExcelImportResult(resMessage, done, 0);
                 if (!validateBatchCodes()) return new ExcelImportResult(resMessage, done, 0);


                 // Each sheet refills dTable and appends its rows' queries, so queries holds every
                 // row of every sheet before anything is written.
                 queries.Clear();
                 queryParameters.Clear();
                 int importSheetInt = 0;
                 foreach (String importSheetString in importSheetsArray)
                 {
                     if (int.TryParse(importSheetString, out importSheetInt))
                     {
                         currentSheet = file.Sheets[importSheetInt];
                     }
                     else
                     {
                         currentSheet = file.Sheets[importSheetString];
                     }
                     if (!parseDataToDataTable()) return new ExcelImportResult(resMessage, done, 0);
                     if (!buildInsertQueries()) return new ExcelImportResult(resMessage, done, 0);
                     
                 }

                 // Nothing reaches the table before this point, and a failure here rolls back all
                 // sheets.
                 if (!ExecuteInserts()) return new ExcelImportResult(resMessage, done, 0);
                if(thisTemplate.postImportProcedure!=null)
                {
                    // postImportProcedure is a format string: {0} gets the batch GUID and {1} gets
                    // 1 when setAsDefVers is true, else 0. Exceptions it throws are caught below.
                    int makeDefault = setAsDefVers ? 1 : 0;
                    if (!ExecutePostImportProcedure(string.Format(thisTemplate.postImportProcedure, batchGuid.ToString(),makeDefault))) return new ExcelImportResult(resMessage, done, 0);    
                }
                
                // rowsImported is the count of inserted rows across all sheets.
                return new ExcelImportResult(resMessage, done, rowsImported);
            }
            catch (Exception x)
            {
                // Any exception a step does not catch, such as a bad sheet lookup or a post-import
                // error, also yields zero rows.
                done = false;
                resMessage = resMessage + "Exception: " + x.Message;
                return new ExcelImportResult(resMessage, done, 0);
            }

        }

        /// <summary>
        /// Checks that each row up to the stop row carries the same batch code as the row after it;
        /// an empty next cell is accepted, and codes are not compared across sheets. For example,
        /// codes A, A, B on zero-based rows 3, 4, 5 fail at i = 4 with the message "row 5".
        /// </summary>
        protected bool validateBatchCodes()
        {
            try
            {
                // This local hides the currentSheet field, so the check leaves the field as
                // ImportToDB set it.
                XLSheet currentSheet;
                int importSheetInt = 0;
                string thisBatchCode;
                string nextBatchCode;

                foreach (String importSheetString in importSheetsArray)
                {
                    if (int.TryParse(importSheetString, out importSheetInt))
                    {
                        currentSheet = file.Sheets[importSheetInt];
                    }
                    else
                    {
                        currentSheet = file.Sheets[importSheetString];
                    }

                    for (int i=thisTemplate.startingRow;i<currentSheet.Rows.Count;i++)
                    {
                        if (stopIfNullColumn == -1 || currentSheet[i, stopIfNullColumn].Value != null)
                        {
                            // An empty batch code on a row that passes the stop test throws here,
                            // and the catch reports it.
                            thisBatchCode = currentSheet[i, thisTemplate.excelBatchCode].Value.ToString();
                            if (currentSheet[i + 1, thisTemplate.excelBatchCode].Value == null)
                            {
                                nextBatchCode = null;
                            }
                            else
                            {
                                nextBatchCode = currentSheet[i + 1, thisTemplate.excelBatchCode].Value.ToString();
                            }

                            if (thisBatchCode != nextBatchCode && nextBatchCode != null)
                            {
                                resMessage = "Different Batch ID Found at row " + (i + 1);
                                done = false;
                                return false;
                            }
                        }    
                        else
                        {
                            // Rows after the first stop row are not checked.
                            break;
                        }
                    }
                }
                return true;
            }
            catch (System.Exception x)
            {
                resMessage = x.Message;
                done = false;
                return false;
            }

        }

        /// <summary>
        /// Turns comma lists of sheet names or indexes into zero-based index strings, resolving
        /// names with file.Sheets.IndexOf. An empty include list means every sheet not excluded;
        /// otherwise included entries keep their order, minus the excluded ones. For example, with
        /// sheets Data, Notes, Extra, include "" and exclude "Notes" give ["0","2"], while include
        /// "Extra,0" and exclude "2" give ["0"].
        /// </summary>
        protected String[] parseSheetsToImport(string include, string exclude)
        {
            int importSheetInt = 0;
            String[] excludedSheets = exclude.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            String[] included = include.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            List<string> _result = new List<string>();

            for(int i=0;i<excludedSheets.Length;i++)
            {
                if(!int.TryParse(excludedSheets[i], out importSheetInt))
                {
                    excludedSheets[i] = file.Sheets.IndexOf(excludedSheets[i]).ToString();
                }
            }
            for (int i = 0; i < included.Length; i++)
            {
                if (!int.TryParse(included[i], out importSheetInt))
                {
                    included[i] = file.Sheets.IndexOf(included[i]).ToString();
                }
            }

            if (included.Length==0)
            {
                for (int i = 0; i < file.Sheets.Count; i++)
                {
                    if (!excludedSheets.Any(x=>x == i.ToString()) && !excludedSheets.Any(x=>x == file.Sheets[i].Name))
                    {
                        _result.Add(i.ToString());
                    }
                }

            }
            else
            {
                for (int i = 0; i < included.Length; i++)
                {
                    if (!excludedSheets.Any(xS => xS == included[i]))
                    {
                        _result.Add(included[i]);
                    }
                }
            }

            return _result.ToArray();
        }

        /// <summary>
        /// Gets the Predefined Target Schema.
        /// Creates and Initializes the <see cref="dTable"/> DataTable.
        /// </summary>
        /// <returns>True if no exception ocurred</returns>
        protected bool getTargetSchema(String tableName)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(connString))
                {
                    conn.Open();
                    // The where 1=0 query returns no rows, only metadata. FillSchema copies column
                    // names, types, keys and constraints into dTable, and those column types later
                    // govern how cell values are stored.
                    SqlCommand cmd = new SqlCommand(String.Format("select * from {0} where 1=0;", tableName), conn);
                    reader = new System.Data.SqlClient.SqlDataAdapter(cmd);
                    cmb = new SqlCommandBuilder(reader);
                    reader.FillSchema(dTable, SchemaType.Mapped);
                    // Schema rules are dropped right away so that adding partial or null rows does
                    // not fail.
                    removeConstraints();
                    conn.Close();
                    return true;
                }
            }
            catch (Exception x)
            {
                done = false;
                resMessage = x.Message;
                return false;
            }
        }

        /// <summary>
        /// Removes any constraints and makes every column nullable, non unique and writable.
        /// Sets the done flag to False on failure.
        /// </summary>
        /// <returns>Returns True if no exception Occured</returns>
        protected bool removeConstraints()
        {
            // Parsed rows hold only mapped columns and may contain nulls. Without this, dTable
            // would reject them on the primary key, unique, not-null or read-only rules copied
            // from the table.
            try
            {
                dTable.Constraints.Clear();
                dTable.PrimaryKey = null;

                foreach (DataColumn col in dTable.Columns)
                {
                    col.AllowDBNull = true;
                    col.Unique = false;
                    col.ReadOnly = false;
                }
                return true;
            }
            catch (Exception x)
            {
                done = false;
                resMessage = x.Message;
                return false;
            }
        }

        /// <summary>
        /// Removes any extra columns based on the "ExcelColumnsMapper" list
        /// </summary>
        /// <returns>Returns True if no exception Occured</returns>
        protected bool removeMissingColumns()
        {

            try
            {
                // Keeps only table columns named as a value in columnsMapper. Names are gathered
                // first and removed afterwards because removing from dTable.Columns while
                // enumerating it throws.
                List<string> remCol = new List<string>(); 
                foreach (DataColumn col in dTable.Columns)
                {
                    if (!thisTemplate.columnsMapper.ContainsValue(col.ColumnName))
                    {
                       remCol.Add(col.ColumnName);
                    }
                }

                foreach (string colToRemove in remCol)
                {
                    dTable.Columns.Remove(colToRemove);
                }


                return true;
            }
            catch (Exception x)
            {
                done = false;
                resMessage = x.Message;
                return false;
            }
        }

        /// <summary>
        /// Parses the matching data to the predifined schema mappings.
        /// <para>Reads the source and the target column from the Import Template</para>
        /// </summary>
        /// <returns>Returns True if no exception occured.</returns>
        protected bool parseDataToDataTable()
        {
            try
            {
                // Drops rows left from the previous sheet, whose queries are already built.
                dTable.Clear();
                for (int row = thisTemplate.startingRow; row < currentSheet.Rows.Count; row++)
                {
                    // The first row whose stop-column cell is empty ends the sheet; reading also
                    // ends at the sheet's last row.
                    if (thisTemplate.stopIfNullColumn == -1 || currentSheet[row, thisTemplate.stopIfNullColumn].Value != null  )
                    {
                        _tmpRow = dTable.NewRow();
                        foreach (KeyValuePair<int, string> key in thisTemplate.columnsMapper)
                        {
                            object checkForValue = currentSheet[row, key.Key].Value;
                            // Empty cells become DBNull only when allowNulls is set for that Excel
                            // column. Otherwise the import stops, reporting row and column as
                            // zero-based indexes.
                            if (checkForValue == null || checkForValue.GetType() == typeof(System.DBNull))
                            {
                                if (columnSettings[key.Key].allowNulls)
                                {
                                    _tmpRow[key.Value] = DBNull.Value;
                                    continue;
                                }
                                else
                                {
                                    done = false;
                                    resMessage = string.Format("No Data Found at Row {0}, Column{1}", row, key.Key);
                                    return false;
                                }

                            }

                            // The raw cell value is converted by DataRow to the schema column
                            // type. A value it cannot convert, or a mapped name the table lacks,
                            // throws into the catch.
                            _tmpRow[key.Value] = currentSheet[row, key.Key].Value;
                        }
                        dTable.Rows.Add(_tmpRow);

                    }
                    else
                    {
                        // A stop row ends the sheet as a success, and the rows after it are
                        // ignored.
                        return true;
                    }
                }
                return true;
            }
            catch (Exception x)
            {
                resMessage = x.Message;
                done = false;
                return false;
            }

        }


        /// <summary>
        /// Initializes the <see cref="colNames"/> string.
        /// </summary>
        /// <returns>true if no exception occurs</returns>
        protected bool initColNamesString()
        {
            try{
            // With columns Code and Qty and default names, the result is
            // "Code","Qty",bt_import_sheet_name,bt_import_sheet_index,"bt_import_create_user","bt_import_batch_id".
            foreach (DataColumn col in dTable.Columns)
            {
                colNames = colNames + "\"" + col.ColumnName + "\",";
            }

            colNames = colNames + "bt_import_sheet_name,bt_import_sheet_index,\"" + thisTemplate.createUserColName + "\",\"" + thisTemplate.batchIDColName + "\"";

            return true;
            }
            catch(Exception x){
                resMessage = x.Message;
                done = false;
                return false;
            }
        }

        protected bool buildInsertQueries()
        {
            try
            {
                string oneInsertSubQuery = "";
                int colNum = 0;
                int thisSheetNumber = file.Sheets.IndexOf(currentSheet.Name);

                foreach (DataRow row in dTable.Rows)
                { 
                    
                    oneInsertSubQuery = String.Empty;
                    List<SqlParameter> rowParameters = new List<SqlParameter>();

                    for (int i = 0; i < dTable.Columns.Count; i++)
                    {
                        // Reverse lookup from table column to Excel column number; if two Excel
                        // columns map to one table column, the first in the dictionary wins.
                        // columnSettings must contain that number, or the lookup throws and the
                        // build fails.
                        colNum = thisTemplate.columnsMapper.FirstOrDefault(s => s.Value == dTable.Columns[i].ColumnName).Key;
                        Type thisColType = columnSettings[colNum].TargetType;
                        object paramValue;

                        if (row[dTable.Columns[i].ColumnName].GetType() == typeof(DBNull))
                        {
                            // An empty cell uses the column's defaultValue, converted to
                            // TargetType with Convert.ChangeType, or DBNull when there is no
                            // default. A default that cannot be converted throws.
                            object defaultValue = columnSettings[colNum].defaultValue == null ? null : Convert.ChangeType(columnSettings[colNum].defaultValue, thisColType);
                            paramValue = defaultValue ?? DBNull.Value;
                        }
                        else if (thisColType == typeof(string))
                        {
                            paramValue = row[dTable.Columns[i].ColumnName].ToString();
                        }
                        else if (thisColType == typeof(DateTime))
                        {
                            // The DateTime and decimal branches are unboxing casts, so they
                            // succeed only when the stored value already has exactly that type.
                            paramValue = (DateTime)row[dTable.Columns[i].ColumnName];
                        }
                        else if (thisColType == typeof(decimal))
                        {
                            paramValue = (decimal)row[dTable.Columns[i].ColumnName];
                        }
                        else
                        {
                            paramValue = row[dTable.Columns[i].ColumnName];
                        }

                        oneInsertSubQuery += addInsertParameter(rowParameters, paramValue) + ",";
                    }

                    // The user id is read from the current profile again for each row.
                    oneInsertSubQuery = oneInsertSubQuery + addInsertParameter(rowParameters, currentSheet.Name) + "," + addInsertParameter(rowParameters, thisSheetNumber) + "," + addInsertParameter(rowParameters, CurrentProfile.LoginUser.person_id) + "," + addInsertParameter(rowParameters, batchGuid.ToString());
                    query = "INSERT INTO " + thisTemplate.targetTableName + " (" + colNames + ") VALUES (" + oneInsertSubQuery + ");";
                    // Both lists are appended together, so index q refers to the same row in each.
                    queries.Add(query);
                    queryParameters.Add(rowParameters.ToArray());
                }

                return true;
            }
            catch (System.Exception x)
            {
                resMessage = x.Message;
                done = false;
                return false;
            }
        }

        private static string addInsertParameter(List<SqlParameter> parameters, object value)
        {
            // The name comes from the count before adding, so a row's parameters are numbered @p0,
            // @p1, and so on in the order added.
            string name = "@p" + parameters.Count;
            parameters.Add(new SqlParameter(name, value));
            return name;
        }

        /// <summary>
        /// Runs every queued INSERT on one connection inside one transaction, so rows from all
        /// sheets are committed together or not at all.
        /// </summary>
        protected bool ExecuteInserts()
        {
            try
            {
                using (SqlConnection cnn = new SqlConnection(connString))
                {
                    cnn.Open();
                    using (System.Data.SqlClient.SqlTransaction sqlTran = cnn.BeginTransaction())
                    {
                        using (var command = new System.Data.SqlClient.SqlCommand())
                        {
                            command.Transaction = sqlTran;
                            command.Connection = cnn;

                            try
                            {
                                for (int q = 0; q < queries.Count; q++)
                                {
                                    command.CommandText = queries[q];
                                    // Clearing first detaches the previous row's parameters, since
                                    // a SqlParameter can belong to only one collection at a time.
                                    command.Parameters.Clear();
                                    command.Parameters.AddRange(queryParameters[q]);
                                    command.ExecuteNonQuery();
                                }

                                sqlTran.Commit();
                                // Set only after the commit, so a rollback leaves rowsImported at
                                // zero.
                                rowsImported = queries.Count;

                            }
                            catch (System.Exception sqlEx)
                            {
                                sqlTran.Rollback();
                                resMessage = sqlEx.Message;
                                done = false;
                                return false;

                            }
                        }
                    }

                    cnn.Close();

                }
                return true;
            }
            catch(System.Exception x){
                // Connection or transaction errors are appended after "~~~" to any earlier
                // message.
                resMessage = resMessage + "~~~" + x.Message;
                done = false;
                return false;
            }

        }

       /// <summary>
       /// Writes into whatever template thisTemplate holds. ImportToDB replaces that field with its
       /// argument, so the name is used only if it is on that template before colNames is built.
       /// </summary>
       public bool setBatchIDColName(string bidColName)
       {
           thisTemplate.batchIDColName = bidColName; return true;
       }

       public bool setCreateUserColName( string crUsrColName)
       {
           thisTemplate.createUserColName = crUsrColName; return true;
       }

       /// <summary>
       /// Runs the formatted SQL with a 300-second timeout and appends the first column of the
       /// first returned row to resMessage. Success needs resMessage to equal "ok" exactly, so it
       /// must have been empty before; no result adds nothing and counts as a failure. Errors are
       /// not caught here and reach ImportToDB's catch.
       /// </summary>
       public bool ExecutePostImportProcedure(string procedure)
       {
           using (SqlConnection cnn = new SqlConnection(connString))
           {
               cnn.Open();
               using (var command = new System.Data.SqlClient.SqlCommand(procedure, cnn))
               {
                   command.CommandTimeout = 300;
                   command.CommandType=CommandType.Text;
                   object execInsert = command.ExecuteScalar();
                   resMessage += execInsert;
               }
               cnn.Close();

           }
           if (resMessage!="ok")
           {
               done = false;
               return false;
           }

           return true;
           
       }

        #endregion

    }
}

/*
 * Feeds two automated sources into the same Excel import path. One picks the newest matching file
 * from a drop folder; the other runs a SQL query and writes its result into an in-memory workbook.
 * Both set the scenario's excel_source_file and filename and call ImportBatch_ExcelFile while the
 * stream is still open, so that call must finish reading before it returns.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using C1.C1Excel;
using Npgsql;
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using static SELMELIN.POCOs.Enums;

namespace SELMELIN.Data.Services
{
    public partial class ScorecardDataImportService
    {
        #region Private Methods

        /// <summary>
        /// Imports the newest file of the scenario's drop folder (base folder plus custom path)
        /// whose name matches the filename expression (a file-name pattern such as
        /// "kpi_values_*.xlsx"), as a manual Excel import of that file would.
        /// </summary>
        private ScorecardBatchImportResult ImportBatch_AutomatedExcelFile(ScorecardDataImportScenario scenario, int company_id, int person_id)
        {
            // Null folder parts become empty strings, so a missing custom path leaves just the
            // base folder; if the custom path is rooted, Path.Combine returns it alone.
            string folder = Path.Combine(scenario.autoimport_base_drop_folder ?? "", scenario.autoimport_custom_path_folder ?? "");
            // A blank expression falls back to "*.xls*", which matches both .xls and .xlsx names.
            string pattern = string.IsNullOrWhiteSpace(scenario.autoimport_filename_expression) ? "*.xls*" : scenario.autoimport_filename_expression;

            // GetFiles searches only the top folder; of two matching files, the one written later
            // is imported.
            FileInfo file = Directory.Exists(folder)
                ? new DirectoryInfo(folder).GetFiles(pattern).OrderByDescending(f => f.LastWriteTime).FirstOrDefault()
                : null;
            // A missing folder and a folder with no match both end here with an
            // InvalidDataFoundError and an empty batch.
            if (file == null)
            {
                return new ScorecardBatchImportResult
                {
                    status = ScorecardBatchImportScenarioExecutionStatus.InvalidDataFoundError,
                    response_msg = "InvalidDataFoundError: No file matching '" + pattern + "' in " + folder,
                    batch_guid = Guid.Empty,
                    invalid_row_count = 0,
                    batch_rows = new List<ScorecardImportedValuesPreImportStage>()
                };
            }

            using (FileStream stream = file.OpenRead())
            {
                // The scenario is changed in place; after the using block ends it still refers to
                // the closed stream.
                scenario.excel_source_file = stream;
                scenario.filename = file.Name;
                return ImportBatch_ExcelFile(scenario, company_id, person_id);
            }
        }

        /// <summary>
        /// Runs the scenario's SQL expression on its connection (SQL Server or PostgreSQL) and
        /// imports the rows as a sheet of the same template: the first column holds the entity
        /// code and the column names are the template headers ("Value", "Target" or the ranking
        /// mapping names).
        /// </summary>
        private ScorecardBatchImportResult ImportBatch_SqlImport(ScorecardDataImportScenario scenario, int company_id, int person_id)
        {
            try
            {
                DbConnection connection;
                // Only SQL Server and PostgreSQL get a connection; any other type throws, and the
                // catch below turns that into an ExecutionExceptionError.
                switch (scenario.sqlimport_databasetype)
                {
                    case Enums.DatabaseTypeCode.MSSQLServer:
                        connection = new SqlConnection(scenario.sqlimport_sqlconnectionstring);
                        break;
                    case Enums.DatabaseTypeCode.PostgreSQL:
                        connection = new NpgsqlConnection(scenario.sqlimport_sqlconnectionstring);
                        break;
                    default:
                        throw new NotSupportedException("SQL import from " + scenario.sqlimport_databasetype + " is not supported.");
                }

                C1XLBook book = new C1XLBook();
                // Rows are written to the first sheet of a new workbook.
                XLSheet sheet = book.Sheets[0];
                using (connection)
                {
                    connection.Open();
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = scenario.sqlimport_sql_expression;
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            for (int col = 0; col < reader.FieldCount; col++)
                            {
                                // Row 0 takes the reader's column names, so the query's column
                                // aliases must match the template headers.
                                sheet[0, col].Value = reader.GetName(col);
                            }
                            // Data starts one row below the headers; a query with 3 records fills
                            // rows 1 to 3.
                            int row = 1;
                            while (reader.Read())
                            {
                                for (int col = 0; col < reader.FieldCount; col++)
                                {
                                    // Database nulls are written as empty cells rather than as
                                    // DBNull values.
                                    sheet[row, col].Value = reader.IsDBNull(col) ? null : reader.GetValue(col);
                                }
                                row++;
                            }
                        }
                    }
                }

                using (MemoryStream stream = new MemoryStream())
                {
                    book.Save(stream, FileFormat.OpenXml);
                    // Save leaves the position at the end of the stream, so it is rewound here for
                    // the Excel import to read from the start.
                    stream.Position = 0;
                    scenario.excel_source_file = stream;
                    // A fixed name is set because no real file stands behind the workbook.
                    scenario.filename = "sqlimport.xlsx";
                    return ImportBatch_ExcelFile(scenario, company_id, person_id);
                }
            }
            catch (Exception ex)
            {
                // Covers connection, query, workbook and import errors alike, including those
                // thrown inside ImportBatch_ExcelFile.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ScorecardDataImportService:ImportBatch_SqlImport", "CompanyID: " + company_id + " |ScorecardID: " + scenario.selected_scorecard_id);
                return new ScorecardBatchImportResult
                {
                    status = ScorecardBatchImportScenarioExecutionStatus.ExecutionExceptionError,
                    response_msg = "ExecutionExceptionError: " + ex.Message,
                    batch_guid = Guid.Empty,
                    invalid_row_count = 0,
                    batch_rows = new List<ScorecardImportedValuesPreImportStage>()
                };
            }
        }

        #endregion
    }
}

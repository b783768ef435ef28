/*
 * Moves uploaded spreadsheet rows and what-if lists into scorecard values and targets, and removes
 * one company's scorecard role-period record. Most public entry points read the scorecard header,
 * pick the Person, Store or Group path from its target_type, and pass the data to a private
 * helper. That helper creates a fresh batch GUID, stages rows under it and then runs the matching
 * PerformImport step on that same batch. Preview entry points first require the CopyImport preview
 * step for the type to succeed. ImportScorecardValues is a separate path: it checks a KPI's import
 * flags, stages each sheet's rows into SCORE_Import_ScoreCard_Values and runs a stored procedure
 * on the batch. The import methods catch their exceptions and report failure as a
 * ScorecardExcelImportResult with a fail response.
 */
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Web;
using System.IO;
using C1.C1Excel;
using Dapper;
using Binarytree.Data;
using Binarytree.Data.Enums;
using Newtonsoft.Json;
using System.Configuration;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data
{
    public partial class ScorecardManager
    {
        #region Delete
        /// <summary>
        /// Returns true only when a matching row-period record is found for this company and
        /// deleted. Returns false if none matches or on any error, which is logged.
        /// </summary>
        public bool DeleteScoreCardRolePeriod(ScoreScoreCardRolePeriod obj, int companyID)
        {
            try
            {
                // The SQLExecute wrapper is opened from ConnectionHelpers' connection info and
                // disposed when the using block ends, both on the false return and on the normal
                // path.
                using (SQLExecute sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The extender only carries the filters into the single-record Select below;
                    // the paging fields describe a first page of size 10.
                    PagingExtender pe = new PagingExtender();
                    pe.totalPages = 1;
                    pe.totalRows = 1;
                    pe.pageIndex = 0;
                    pe.pageSize = 10;
                    // All four filters must match, so a scorecard/role/period belonging to another
                    // company is never deleted through this companyID.
                    pe.filter = new List<FilterNode>
                        {
                            new FilterNode { key = "company_id", mark = "equals", value = companyID.ToString() },
                            new FilterNode { key = "scorecard_id", mark = "equals", value = obj.scorecard_id.ToString() },
                            new FilterNode { key = "role_id", mark = "equals", value = obj.role_id.ToString() },
                            new FilterNode { key = "fiscal_period_id", mark = "equals", value = obj.fiscal_period_id.ToString() }
                        };

                    // No sort or quick filter is given, so the four filters above are the only
                    // conditions set for the lookup.
                    pe.sort = new List<SortNode>();
                    pe.quickFilter = new List<FilterNode>();
                    // Select returns a single ScoreScoreCardRolePeriod; a null result means no
                    // record matched all four values for this company.
                    ScoreScoreCardRolePeriod tplt = sql.Select<ScoreScoreCardRolePeriod>(pe.GetExtender<ScoreScoreCardRolePeriod>(dbType.pgsql), true);

                    if (tplt != null)
                    {
                        // The delete uses the caller's obj and not the row just fetched; the
                        // lookup serves only as an existence and company check.
                        sql.Delete<ScoreScoreCardRolePeriod>(obj);
                    }
                    else
                    {
                        // False here means nothing was deleted; the using block still disposes the
                        // connection wrapper on this early return.
                        return false;
                    }
                }
                // Reached only after Delete returned without throwing. An exception from Select or
                // Delete lands in the catch, is logged with the company ID, and yields false
                // instead.
                return true;
            }
            catch (Exception ex) { ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:DeleteScoreCardRolePeriod", "companyID |" + companyID.ToString()); return false; }
        }
        #endregion

        #region Import WhatIf
        /// <summary>
        /// The what-if data is staged and applied twice in a row: first as values, then as targets,
        /// each with its own batch. Only the result of the target pass is returned. If the copy
        /// step fails, or the type is unknown, an empty result is returned.
        /// </summary>
        public ScorecardExcelImportResult ImportWhatIfScenario(int scorecard_id, List<ScorecardWhatIfImport> WhatIfImportData)
        {
            try
            {
                ScorecardExcelImportResult mr = new ScorecardExcelImportResult();
                ScorecardExcelImportResult result = new ScorecardExcelImportResult();
                // A null header makes the target_type read throw, which the catch below turns into
                // "Unknown error". Only target_type is read from the header.
                Scorecard theScorecard = GetScorecardHeader(scorecard_id, "en");
                // A Person/Store/Group enum value not listed falls to default and returns an empty
                // result, with no response or message set.
                switch ((ScorecardType)theScorecard.target_type)
                {
                    case ScorecardType.Person:
                        // The preview copy must succeed before staging; its false return silently
                        // skips the import.
                        if (CopyImport_Person_Preview(scorecard_id, ScorecardPreviewType.WhatIf))
                        {
                            // The values pass's own result is discarded, so a fail there does not
                            // stop the targets pass from running against the same what-if list.
                            ImportExcelValues_Person_Preview(scorecard_id, WhatIfImportData, ScorecardPreviewType.WhatIf);
                            // The same WhatIfImportData list feeds both passes, and each pass
                            // stages it under a new batch GUID created inside its helper.
                            result = ImportExcelTargets_Person_Preview(scorecard_id, WhatIfImportData, ScorecardPreviewType.WhatIf);
                        }
                        break;
                    case ScorecardType.Store:
                        if (CopyImport_Store_Preview(scorecard_id, ScorecardPreviewType.WhatIf))
                        {
                            // Store follows the Person pattern with the store copy and staging
                            // helpers, and again only the targets result is kept.
                            ImportExcelValues_Store_Preview(scorecard_id, WhatIfImportData, ScorecardPreviewType.WhatIf);
                            result = ImportExcelTargets_Store_Preview(scorecard_id, WhatIfImportData, ScorecardPreviewType.WhatIf);
                        }
                        break;
                    case ScorecardType.Group:
                        if (CopyImport_Group_Preview(scorecard_id, ScorecardPreviewType.WhatIf))
                        {
                            // Group keeps the same two-pass order, values before targets.
                            ImportExcelValues_Group_Preview(scorecard_id, WhatIfImportData, ScorecardPreviewType.WhatIf);
                            result = ImportExcelTargets_Group_Preview(scorecard_id, WhatIfImportData, ScorecardPreviewType.WhatIf);
                        }
                        break;
                    default:
                        break;
                }
                return result;
            }
            catch (Exception ex)
            {
                // The exception itself is neither logged nor returned, so the caller sees only the
                // generic message and no batch_guid.
                return new ScorecardExcelImportResult() { response = "fail", message = "Unknown error" };
            }
        }
        #endregion

        /// <summary>
        /// Imports a single KPI for one fiscal period from an uploaded workbook. It checks the
        /// KPI's import permissions, stages the rows into SCORE_Import_ScoreCard_Values under a new
        /// batch GUID, then runs the import procedure on that batch.
        /// </summary>
        public ScorecardExcelImportResult ImportScorecardValues(int scorecardID, int kpi, string period, bool valuesActive, bool targetsActive, HttpPostedFile currentFile)
        {


            ScorecardExcelImportResult result = new ScorecardExcelImportResult();
            
            // Holds the procedure's scalar output. It stays null until ExecuteScalar runs and is
            // parsed as a pipe-separated string after the staging block.
            object returnIDsTemp = null;
            try
            {
                // Receives the staging table's columns from the schema query below, then collects
                // one DataRow per spreadsheet line before anything is written.
                DataTable myDt = new DataTable();
                C1XLBook excelSheet = new C1XLBook();
                // Load reads the upload's stream directly; the file is not saved to disk here.
                Stream currentFileStream = currentFile.InputStream;


                // One GUID ties together every row staged by this call and is the only argument
                // handed to the import procedure, so rows from separate calls stay apart. Most
                // failure results also return it.
                Guid batchGuid = Guid.NewGuid();
                bool importIsForStoreScorecard = false;

                listManager lm = new listManager(db);
               ScorecardKPIExcelImportList selectedKPI = null;
                // The KPI is looked up by scorecard and KPI ID. A null result makes the first flag
                // check throw, and the validation catch reports it with the default "Unknown
                // error" text.
                selectedKPI = lm.GetScoreCardKPIByID(scorecardID, kpi);

                // Carries the user-facing reason across the throw. Each check sets it right before
                // throwing, so any other exception leaves it at this default.
                string messageEX = "Unknown error";

                try
                {
                    
                    // The checks run only when at least one of the four import flags is off. With
                    // all four on, any period and any mix of values/targets goes through without a
                    // check.
                    if (!(selectedKPI.AllowExcelImport_PeriodTarget && selectedKPI.AllowExcelImport_PeriodActual && selectedKPI.AllowExcelImport_QuarterActual && selectedKPI.AllowExcelImport_QuarterTarget))
                    {
                        // With all four flags off, no period or quarter can pass, so this case is
                        // rejected before the period text is examined.
                        if (!selectedKPI.AllowExcelImport_PeriodTarget && !selectedKPI.AllowExcelImport_PeriodActual && !selectedKPI.AllowExcelImport_QuarterActual && !selectedKPI.AllowExcelImport_QuarterTarget)
                        {
                            messageEX = "Import is not configured to be allowed for this KPI.";
                            // The empty Exception only jumps to the catch below, which returns
                            // messageEX as the user-facing reason.
                            throw new Exception();
                            
                        }

                        // A period that starts with neither "P" nor "Q" skips both blocks. It
                        // passes once any single flag is on.
                        if (period.StartsWith("P")) 
                        {
                            // With neither period flag on, no period import of any kind is
                            // allowed, whatever valuesActive and targetsActive say.
                            if(!selectedKPI.AllowExcelImport_PeriodTarget && !selectedKPI.AllowExcelImport_PeriodActual)
                            {
                                messageEX = "Import of Values/Targets for Periods is not configured to be allowed for this KPI.";
                                throw new Exception();
                            }

                            // A period import is rejected unless both period flags are on, or only
                            // targets are sent and target import is allowed, or only values are
                            // sent and actual import is allowed. If both valuesActive and
                            // targetsActive are false, no message is set, so the generic "Unknown
                            // error" text is returned.
                            if ( (!(selectedKPI.AllowExcelImport_PeriodTarget && selectedKPI.AllowExcelImport_PeriodActual)) && 
                                (!(!valuesActive && targetsActive && selectedKPI.AllowExcelImport_PeriodTarget)) && 
                                (!(valuesActive && !targetsActive && selectedKPI.AllowExcelImport_PeriodActual)))
                            {
                                // Example: PeriodTarget on, PeriodActual off, values only
                                // requested. The first clause holds because the flags are not both
                                // on. The targets-only clause fails because valuesActive is true,
                                // and the values-only clause fails because PeriodActual is off.
                                // The import is therefore rejected with the Values message. If
                                // targets only are requested instead, the second clause holds and
                                // the check passes.
                                if(valuesActive && targetsActive) { messageEX = "Import of Values and Targets is not configured to be allowed for Periods for this KPI."; }
                                else if(valuesActive && !targetsActive) { messageEX = "Import of Values is not configured to be allowed for Periods with this KPI."; }
                                else if(!valuesActive && targetsActive) { messageEX = "Import of Targets is not configured to be allowed for Periods with this KPI."; }

                                throw new Exception();
                            }
                        }

                        else if (period.StartsWith("Q")) 
                        {
                            // This runs the same first test as the period block, on the quarter
                            // flags only. StartsWith is case-sensitive, so a lowercase "p" or "q"
                            // matches neither block.
                            if (!selectedKPI.AllowExcelImport_QuarterTarget && !selectedKPI.AllowExcelImport_QuarterActual)
                            {
                                messageEX = "Import of Values/Targets for Quarters is not configured to be allowed with this KPI.";
                                throw new Exception();
                            }

                            // This nested form is the same three-way rule as the period check,
                            // applied to the quarter flags.
                            if (!(selectedKPI.AllowExcelImport_QuarterTarget && selectedKPI.AllowExcelImport_QuarterActual))
                            {
                                if (!(!valuesActive && targetsActive && selectedKPI.AllowExcelImport_QuarterTarget))
                                {
                                    if (!(valuesActive && !targetsActive && selectedKPI.AllowExcelImport_QuarterActual))
                                    {
                                        // Example: only QuarterActual is on and both values and
                                        // targets are requested. Neither single-kind case matches,
                                        // so the Values and Targets message is set and the import
                                        // stops.
                                        if (valuesActive && targetsActive) { messageEX = "Import of Values and Targets is not configured to be allowed for Quarters with this KPI."; }
                                        else if (valuesActive && !targetsActive) { messageEX = "Import of Values is not configured to be allowed for Quarters with this KPI."; }
                                        else if (!valuesActive && targetsActive) { messageEX = "Import of Targets is not configured to be allowed for Quarters with this KPI."; }

                                        throw new Exception();
                                    }
                                }                                
                            }                            
                        }
                    }
                }
                catch (Exception EX)
                {
                    // Validation failures return before any file is read or any row is staged, so
                    // nothing is written for this batch.
                    return new ScorecardExcelImportResult() { batch_guid = batchGuid, inserted_rows = 0, updated_rows = 0, response = "Fail", message = messageEX };
                }
                

                // StoreScorecardIDs is a comma-separated app setting compared as exact strings, so
                // a space after a comma stops that ID from matching. A missing setting throws and
                // ends in "Unknown error".
                if (ConfigurationManager.AppSettings["StoreScorecardIDs"].ToString().Split(',').Any(x => x == scorecardID.ToString()))
                {
                    // This flag is written into the Is_Store_Scorecard column of each staged row.
                    // It is not compared with the scorecard's own target_type.
                    importIsForStoreScorecard = true;
                }
                else
                {
                    importIsForStoreScorecard = false;
                }

                // The extension check is case-sensitive, so ".XLSX" is rejected as not Excel.
                // ".xlsx" is tested first because it is read as OpenXml; the older ".xls" uses the
                // default format.
                if (currentFile.FileName.EndsWith(".xlsx"))
                {
                    // A corrupt or mislabeled file makes Load throw, which ends in the outer
                    // "Unknown error" reply with no rows staged.
                    excelSheet.Load(currentFileStream, FileFormat.OpenXml);
                }
                else if (currentFile.FileName.EndsWith(".xls"))
                {
                    excelSheet.Load(currentFileStream);
                }
                else
                {
                    // Rejected before any database work, although the KPI checks above have
                    // already passed by this point.
                    return new ScorecardExcelImportResult() { batch_guid = batchGuid, inserted_rows = 0, updated_rows = 0, response = "Fail", message = "Required type: Excel" };
                }

                // A workbook whose sheet collection is empty gets the no-sheets message below
                // instead of an empty batch.
                if(excelSheet.Sheets.Count > 0)
                {
                    // A missing MSSQLServices connection string makes ToString throw, which ends
                    // in "Unknown error".
                    using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString()))
                    {
                        con.Open();
                        // The "where 1=0" query returns no rows and only gives myDt the staging
                        // table's column schema, so the DataRow column names below must exist in
                        // that table.
                        using (SqlCommand cmd = new SqlCommand("select * from [SCORE_Import_ScoreCard_Values] where 1=0;", con))
                        {
                            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                            {
                                da.Fill(myDt);
                            }

                        }
                    }

                    // Rows from every sheet in the workbook are added to the same table and batch.
                    // A failure on any sheet aborts the whole import before anything is inserted.
                    foreach (XLSheet dataSheet in excelSheet.Sheets)
                    {
                        // This is the loop bound: row indexes from 1 up to dataRows - 1 are read.
                        // A sheet with only a header row therefore adds nothing and is not an
                        // error.
                        int dataRows = dataSheet.Rows.Count;
                        // Starting at row 1 skips row 0 as a header. The recRow shown in messages
                        // is this zero-based index, so it is one less than the spreadsheet's own
                        // row number.
                        int recRow = 1;
                        // A null cell here is treated as an empty row. The cell is refetched at
                        // the end of each pass for the next index.
                        XLCell mycell = dataSheet.GetCell(recRow, 0);

                        try
                        {
                            while (recRow < dataRows)
                            {
                                // A missing first-column cell in the middle of the used range
                                // counts as an error and does not end the sheet. Blank rows inside
                                // the data therefore fail the whole upload.
                                if(mycell == null)
                                {
                                    messageEX = "Empty row at line:" + recRow.ToString();
                                    throw new Exception();
                                }

                                DataRow row = myDt.NewRow();
                                // A cell that exists but holds no value is caught here rather than
                                // by the mycell test, and column 1 is named in the message.
                                if (dataSheet[recRow, 0].Value == null)
                                {
                                    messageEX = "Empty field at line:" + recRow.ToString() + ", column: 1" ;
                                    throw new Exception();
                                }
                                // The raw cell object is stored, so the DataRow converts it to the
                                // staging column's type. A value that column cannot take throws
                                // and is reported as "Unknown error".
                                row["Employee_Code"] = dataSheet[recRow, 0].Value;

                                // Column 2 holds the value or the target, depending on which one
                                // flag is set. When both are set, column 2 is the value and column
                                // 3 is the target.
                                if (valuesActive && !targetsActive)
                                {
                                    // Values only: column 2 is required and goes to Value, and
                                    // Target is left unset in the DataRow.
                                    if (dataSheet[recRow, 1].Value == null)
                                    {
                                        messageEX = "Empty field at line:" + recRow.ToString() + ", column: 2";
                                        throw new Exception("empty field");
                                    }

                                    row["Value"] = dataSheet[recRow, 1].Value;
                                }
                                if (!valuesActive && targetsActive)
                                {
                                    // Targets only: the same column 2 is read but stored as
                                    // Target.
                                    if (dataSheet[recRow, 1].Value == null)
                                    {
                                        messageEX = "Empty field at line:" + recRow.ToString() + ", column: 2";
                                        throw new Exception("empty field");
                                    }

                                    row["Target"] = dataSheet[recRow, 1].Value;

                                }
                                if (valuesActive && targetsActive)
                                {
                                    // Both kinds: columns 2 and 3 are each required. Both are
                                    // checked before either is stored, so a half-filled row is
                                    // never added.
                                    if (dataSheet[recRow, 1].Value == null)
                                    {
                                        messageEX = "Empty field at line:" + recRow.ToString() + ", column: 2";
                                        throw new Exception("empty field");
                                    }

                                    if (dataSheet[recRow, 2].Value == null)
                                    {
                                        messageEX = "Empty field at line:" + recRow.ToString() + ", column: 3";
                                        throw new Exception("empty field");
                                    }
                                    row["Value"] = dataSheet[recRow, 1].Value;
                                    row["Target"] = dataSheet[recRow, 2].Value;

                                }

                                // When neither flag is set, none of the three blocks above runs
                                // and the row carries only the employee code. It is still staged,
                                // with both update bits false.
                                myDt.Rows.Add(row);
                                recRow++;
                                // This cell is fetched even after the last row, but the loop
                                // condition then ends the sheet before it is tested.
                                mycell = dataSheet.GetCell(recRow, 0);
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception object is not used. For the checks above, messageEX
                            // names the line and column; any other failure in the loop is reported
                            // with the "Unknown error" default.
                            return new ScorecardExcelImportResult() { batch_guid = batchGuid, inserted_rows = 0, updated_rows = 0, response = "Fail", message = messageEX };
                        }
                    }

                    // Each row is its own INSERT with no transaction. If a later row fails, the
                    // earlier rows stay staged under this batch ID, yet the procedure never runs
                    // for it.
                    using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString()))
                    {
                        con.Open();
                        // One command object is built once and reused for each row, with its
                        // parameters rebuilt on every pass.
                        using (SqlCommand cmd = new SqlCommand("INSERT INTO [SCORE_Import_ScoreCard_Values] (Batch_ID,Employee_Code,Value,Target,Update_Values,Update_Targets,ScoreCard_ID,KPI_ID,Fiscal_Period,Is_Store_Scorecard) " +
                            " VALUES (@batchID,@EmplCode,@Val,@Tar,@ValAct,@TarAct,@ScorecardID,@kpiID,@FiscPeriod,@isStore)", con))
                        {
                            foreach (DataRow row in myDt.Rows)
                            {
                                // Without Clear, each pass would append a second @EmplCode and
                                // every other parameter again to the same command.
                                cmd.Parameters.Clear();
                                cmd.Parameters.Add("@EmplCode", SqlDbType.NVarChar).Value = row["Employee_Code"];
                                // A field that is not imported is staged as 0. The Update_Values
                                // and Update_Targets bits tell the procedure which columns to
                                // apply.
                                if (valuesActive) { cmd.Parameters.Add("@Val", SqlDbType.Decimal).Value = row["Value"]; }
                                else { cmd.Parameters.Add("@Val", SqlDbType.Decimal).Value = 0; }

                                // row["Target"] is read only when targetsActive is set, so the
                                // unset Target of a values-only row never reaches the parameter.
                                if (targetsActive) { cmd.Parameters.Add("@Tar", SqlDbType.Decimal).Value = row["Target"]; }
                                else { cmd.Parameters.Add("@Tar", SqlDbType.Decimal).Value = 0; }


                                cmd.Parameters.Add("@ValAct", SqlDbType.Bit).Value = valuesActive;
                                cmd.Parameters.Add("@TarAct", SqlDbType.Bit).Value = targetsActive;
                                cmd.Parameters.Add("@batchID", SqlDbType.UniqueIdentifier).Value = batchGuid;
                                // The integer scorecard and KPI IDs are bound as NVarChar, so
                                // their string form is what reaches the server.
                                cmd.Parameters.Add("@ScorecardID", SqlDbType.NVarChar).Value = scorecardID;
                                cmd.Parameters.Add("@kpiID", SqlDbType.NVarChar).Value = kpi;
                                // The period text is staged as given, with the same "P" or "Q"
                                // prefix the checks above examined.
                                cmd.Parameters.Add("@FiscPeriod", SqlDbType.NVarChar).Value = period;
                                cmd.Parameters.Add("@isStore", SqlDbType.Bit).Value = importIsForStoreScorecard;
                                // Each row is a separate round trip: a sheet of 200 data rows
                                // means 200 INSERT statements before the procedure call.
                                cmd.ExecuteNonQuery();

                            }

                        }


                    }

                    // The procedure returns its status through an output parameter. The trailing
                    // SELECT turns that into the single value read by ExecuteScalar.
                    var queryReturnProc = @"DECLARE @result varchar(MAX)
                                                    EXEC [SCORE_Import_ScoreCard_Values_Proc] @batchID, @result output
                                                    SELECT  @result";



                    // A third connection is opened for the procedure after the insert connection
                    // has been disposed.
                    using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString()))
                    {
                        con.Open();
                        using (SqlCommand cmd = new SqlCommand(queryReturnProc, con))
                        {
                            // The import procedure can exceed the default 30-second timeout on
                            // large batches.
                            cmd.CommandTimeout = 300; // change timeout to 5 min; default is 30 sec.
                            cmd.CommandType = CommandType.Text;
                            // Only the batch GUID is passed. The procedure finds the scorecard,
                            // KPI, period and store flag from the staged rows of that batch.
                            cmd.Parameters.Add("@batchID", SqlDbType.NVarChar).Value = batchGuid.ToString();

                            
                            // ExecuteScalar yields the first column of the first row, which is the
                            // value of the trailing SELECT @result.
                            returnIDsTemp = cmd.ExecuteScalar();
                        }

                        con.Close();
                    }
                }
                else
                {
                    // The batch GUID is returned even though nothing was staged under it.
                    return new ScorecardExcelImportResult() { batch_guid = batchGuid, inserted_rows = 0, updated_rows = 0, response = "Fail", message = "There are no Excel sheets in the specified file." };
                }

                // The procedure's output is read as "status|count|codes": field 0 must be "ok" for
                // success, field 1 parses as the updated row count and field 2 is a
                // comma-separated code list. A null result or a success string with fewer than
                // three fields throws here and ends in the outer "Unknown error" reply.
                if (((string)returnIDsTemp).Split('|')[0] == "ok")
                {
                    // split employee codes in chunks of 4
                    int resultSplit = 0;
                    // Grouping example: codes a,b,c,d,e,f give a,b,c,d,<br>,e,f,... but because
                    // the counter restarts at 0 and not 1, every later group holds five codes; the
                    // first group holds four.
                    string[] employeeCodeSplit = returnIDsTemp.ToString().Split('|')[2].Split(',');
                    // This list becomes row_messages of the success result. The status field "ok"
                    // is copied into response, and inserted_rows is not set. Field 1 goes through
                    // int.Parse, so a non-numeric count throws and ends in "Unknown error".
                    List<string> employeeCodesList = new List<string>();
                    foreach (string employeeCode in employeeCodeSplit)
                    {
                        resultSplit = resultSplit + 1;
                        if (resultSplit > 4)
                        {
                            employeeCodesList.Add("<br>");
                            resultSplit = 0;
                        }
                        // Each code is added after any marker, so a "<br>" never ends the list. An
                        // empty third field still splits into one empty string, giving a one-entry
                        // list.
                        employeeCodesList.Add(employeeCode);
                    }

                    // split employee codes in chunks of 4


                    return new ScorecardExcelImportResult() { batch_guid = batchGuid, updated_rows = int.Parse(returnIDsTemp.ToString().Split('|')[1]), row_messages = employeeCodesList, response = returnIDsTemp.ToString().Split('|')[0] };
                }
                else
                {
                    // The whole procedure output, pipes included, becomes the message, so whatever
                    // the procedure reports is shown unchanged.
                    return new ScorecardExcelImportResult() { batch_guid = batchGuid, updated_rows = 0, response = "Fail", message = returnIDsTemp.ToString() };
                }


            }
            catch (Exception EX)
            {
                // Failures outside the validation and row checks, such as database or parsing
                // errors, end here without a batch_guid. The caller then cannot tell which batch
                // may already hold staged rows.
                return new ScorecardExcelImportResult() { response = "fail", message = "Unknown error" };
            }



        }


        #region Import Values - From Batch ID
        /// <summary>
        /// Reads the first usable sheet (per GetXLSSheet) with a header row and routes it by the
        /// scorecard's target type.
        /// </summary>
        public ScorecardExcelImportResult ImportExcelValues(int scorecard_id, HttpPostedFile file)
        {

            try
            {
                // This is always true on this path, so the staging helpers are told that the
                // sheet's first row is a header.
                bool firstLineIsHeader = true;
                ScorecardExcelImportResult result = new ScorecardExcelImportResult();

                XLSheet mySheet = GetXLSSheet(file);
                // A sheet that cannot be loaded ends the call here, before the scorecard header is
                // read.
                if (mySheet == null)
                {
                    result = new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = "Error loading file."
                    };
                    return result;
                }

                // A null header makes the target_type read throw, and the catch below returns
                // "Unknown error".
                Scorecard theScorecard = GetScorecardHeader(scorecard_id, "en");
                switch ((ScorecardType)theScorecard.target_type)
                {
                    case ScorecardType.Person:
                        result = ImportExcelValues_Person(scorecard_id, mySheet, firstLineIsHeader);
                        break;
                    case ScorecardType.Store:
                        result = ImportExcelValues_Store(scorecard_id, mySheet, firstLineIsHeader);
                        break;
                    case ScorecardType.Group:
                        result = ImportExcelValues_Group(scorecard_id, mySheet, firstLineIsHeader);
                        break;
                    // An unmatched target_type leaves result as the empty object created above,
                    // with no response set.
                    default:
                        break;
                }


                return result;
            }
            catch (Exception ex)
            {
                // The private helpers catch their own exceptions, so failures reaching here come
                // from the loading and header steps in this method.
                return new ScorecardExcelImportResult() { response = "fail", message = "Unknown error" };
            }
        }
        /// <summary>
        /// Preview variant: the copy step for the type must succeed first, otherwise the result
        /// stays empty.
        /// </summary>
        public ScorecardExcelImportResult ImportExcelValues_Preview(int scorecard_id, HttpPostedFile file, ScorecardPreviewType previewType)
        {
            try
            {
                bool firstLineIsHeader = true;
                ScorecardExcelImportResult result = new ScorecardExcelImportResult();

                XLSheet mySheet = GetXLSSheet(file);
                if (mySheet == null)
                {
                    result = new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = "Error loading file."
                    };
                    return result;
                }

                Scorecard theScorecard = GetScorecardHeader(scorecard_id, "en");
                switch ((ScorecardType)theScorecard.target_type)
                {
                    case ScorecardType.Person:
                        // Each branch stages only after its copy step reports true, and the given
                        // previewType is passed to both the copy and the import.
                        if (CopyImport_Person_Preview(scorecard_id, previewType))
                        {
                            result = ImportExcelValues_Person_Preview(scorecard_id, mySheet, firstLineIsHeader, previewType);
                        }
                        break;
                    case ScorecardType.Store:
                        if (CopyImport_Store_Preview(scorecard_id, previewType))
                        {
                            // The Store branch keeps the same order: store copy first, then the
                            // sheet overload of the store preview import.
                            result = ImportExcelValues_Store_Preview(scorecard_id, mySheet, firstLineIsHeader, previewType);
                        }
                        break;
                    case ScorecardType.Group:
                        if (CopyImport_Group_Preview(scorecard_id, previewType))
                        {
                            // The Group branch pairs the group copy step with the sheet overload
                            // of the group preview import.
                            result = ImportExcelValues_Group_Preview(scorecard_id, mySheet, firstLineIsHeader, previewType);
                        }
                        break;
                    default:
                        break;
                }

                return result;
            }
            catch (Exception ex)
            {
                return new ScorecardExcelImportResult() { response = "fail", message = "Unknown error" };
            }
        }
        #endregion

        #region Import Targets - From Batch ID
        /// <summary>
        /// Targets counterpart of ImportExcelValues: same file loading, header lookup and type
        /// switch, but routed to the target staging helpers. The first row is again treated as a
        /// header, and an unmatched type returns an empty result.
        /// </summary>
        public ScorecardExcelImportResult ImportExcelTargets(int scorecard_id, HttpPostedFile file)
        {

            try
            {
                bool firstLineIsHeader = true;
                ScorecardExcelImportResult result = new ScorecardExcelImportResult();

                XLSheet mySheet = GetXLSSheet(file);
                if (mySheet == null)
                {
                    result = new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = "Error loading file."
                    };
                    return result;
                }

                Scorecard theScorecard = GetScorecardHeader(scorecard_id, "en");
                switch ((ScorecardType)theScorecard.target_type)
                {
                    case ScorecardType.Person:
                        // Person scorecards stage the sheet as targets and apply it through
                        // PerformImport_Person inside the helper.
                        result = ImportExcelTargets_Person(scorecard_id, mySheet, firstLineIsHeader);
                        break;
                    case ScorecardType.Store:
                        result = ImportExcelTargets_Store(scorecard_id, mySheet, firstLineIsHeader);
                        break;
                    case ScorecardType.Group:
                        result = ImportExcelTargets_Group(scorecard_id, mySheet, firstLineIsHeader);
                        break;
                    default:
                        break;
                }


                return result;
            }
            catch (Exception ex)
            {
                return new ScorecardExcelImportResult() { response = "fail", message = "Unknown error" };
            }
        }
        /// <summary>
        /// Targets counterpart of ImportExcelValues_Preview: the copy step for the type must
        /// succeed before the targets are staged and the preview import runs with previewType. A
        /// failed copy or an unmatched type leaves the result empty.
        /// </summary>
        public ScorecardExcelImportResult ImportExcelTargets_Preview(int scorecard_id, HttpPostedFile file, ScorecardPreviewType previewType)
        {
            try
            {
                bool firstLineIsHeader = true;
                ScorecardExcelImportResult result = new ScorecardExcelImportResult();

                XLSheet mySheet = GetXLSSheet(file);
                if (mySheet == null)
                {
                    result = new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = "Error loading file."
                    };
                    return result;
                }

                Scorecard theScorecard = GetScorecardHeader(scorecard_id, "en");
                switch ((ScorecardType)theScorecard.target_type)
                {
                    case ScorecardType.Person:
                        if (CopyImport_Person_Preview(scorecard_id, previewType))
                        {
                            result = ImportExcelTargets_Person_Preview(scorecard_id, mySheet, firstLineIsHeader, previewType);
                        }
                        break;
                    case ScorecardType.Store:
                        if (CopyImport_Store_Preview(scorecard_id, previewType))
                        {
                            result = ImportExcelTargets_Store_Preview(scorecard_id, mySheet, firstLineIsHeader, previewType);
                        }
                        break;
                    case ScorecardType.Group:
                        if (CopyImport_Group_Preview(scorecard_id, previewType))
                        {
                            result = ImportExcelTargets_Group_Preview(scorecard_id, mySheet, firstLineIsHeader, previewType);
                        }
                        break;
                    default:
                        break;
                }

                return result;
            }
            catch (Exception ex)
            {
                return new ScorecardExcelImportResult() { response = "fail", message = "Unknown error" };
            }
        }
        #endregion

        #region Common

        #region Common - Store
        /// <summary>
        /// Stages the sheet as a new values batch and, if staging returns non-null, runs the store
        /// import for it. The failure message is always empty here.
        /// </summary>
        private ScorecardExcelImportResult ImportExcelValues_Store(int scorecard_id, XLSheet mySheet, bool firstLineIsHeader)
        {
            // Nothing assigns message, so both failure results from this helper carry an empty
            // message.
            string message = string.Empty;

            try
            {
                // Each call gets a fresh GUID, so each run stages into its own batch, and this
                // GUID is the one passed to PerformImport_Store.
                Guid batchID = Guid.NewGuid();
                // Only a non-null return from ImportStore_Value counts as staged; the returned
                // value is not otherwise used.
                if (ImportStore_Value(scorecard_id, mySheet, firstLineIsHeader, batchID) != null)
                {
                    return PerformImport_Store(scorecard_id, batchID);
                }
                else
                {
                    // This failure keeps batch_guid so the caller can refer to the batch, whereas
                    // the catch below returns none.
                    return new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = message,
                        batch_guid = batchID
                    };
                }
            }
            catch (Exception ex)
            {
                //errors
                return new ScorecardExcelImportResult() { response = "fail", message = message };
            }
        }
        /// <summary>
        /// Preview version of the store values import: stages the sheet under a new batch, then
        /// applies it with PerformImport_Store_Preview for the given previewType. Its failure
        /// results match the non-preview helper.
        /// </summary>
        private ScorecardExcelImportResult ImportExcelValues_Store_Preview(int scorecard_id, XLSheet mySheet, bool firstLineIsHeader, ScorecardPreviewType previewType)
        {
            string message = string.Empty;

            try
            {
                Guid batchID = Guid.NewGuid();
                if (ImportStore_Value(scorecard_id, mySheet, firstLineIsHeader, batchID) != null)
                {
                    return PerformImport_Store_Preview(scorecard_id, batchID, previewType);
                }
                else
                {
                    return new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = message,
                        batch_guid = batchID
                    };
                }
            }
            catch (Exception ex)
            {
                //errors
                return new ScorecardExcelImportResult() { response = "fail", message = message };
            }
        }
        /// <summary>
        /// What-if overload: it takes the in-memory list instead of a sheet, so no header flag is
        /// needed. It stages the list with the list overload of ImportStore_Value before the
        /// preview import.
        /// </summary>
        private ScorecardExcelImportResult ImportExcelValues_Store_Preview(int scorecard_id, List<ScorecardWhatIfImport> WhatIfImportData, ScorecardPreviewType previewType)
        {
            string message = string.Empty;

            try
            {
                Guid batchID = Guid.NewGuid();
                if (ImportStore_Value(scorecard_id, WhatIfImportData, batchID) != null)
                {
                    return PerformImport_Store_Preview(scorecard_id, batchID, previewType);
                }
                else
                {
                    return new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = message,
                        batch_guid = batchID
                    };
                }
            }
            catch (Exception ex)
            {
                //errors
                return new ScorecardExcelImportResult() { response = "fail", message = message };
            }
        }
        #endregion

        #region Common - Person
        /// <summary>
        /// Person values import: creates a new batch, stages with ImportPerson_Value, then runs
        /// PerformImport_Person on that batch. A null staging result gives a fail with an empty
        /// message and the batch GUID.
        /// </summary>
        private ScorecardExcelImportResult ImportExcelValues_Person(int scorecard_id, XLSheet mySheet, bool firstLineIsHeader)
        {
            string message = string.Empty;

            try
            {
                Guid batchID = Guid.NewGuid();
                if (ImportPerson_Value(scorecard_id, mySheet, firstLineIsHeader, batchID) != null)
                {
                    return PerformImport_Person(scorecard_id, batchID);
                }
                else
                {
                    return new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = message,
                        batch_guid = batchID
                    };
                }
            }
            catch (Exception ex)
            {
                //errors
                return new ScorecardExcelImportResult() { response = "fail", message = message };
            }
        }
        /// <summary>
        /// Person preview for a sheet: the staging matches the non-preview helper, but the batch is
        /// applied through PerformImport_Person_Preview with previewType.
        /// </summary>
        private ScorecardExcelImportResult ImportExcelValues_Person_Preview(int scorecard_id, XLSheet mySheet, bool firstLineIsHeader, ScorecardPreviewType previewType)
        {
            string message = string.Empty;

            try
            {
                Guid batchID = Guid.NewGuid();
                if (ImportPerson_Value(scorecard_id, mySheet, firstLineIsHeader, batchID) != null)
                {
                    return PerformImport_Person_Preview(scorecard_id, batchID, previewType);
                }
                else
                {
                    return new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = message,
                        batch_guid = batchID
                    };
                }
            }
            catch (Exception ex)
            {
                //errors
                return new ScorecardExcelImportResult() { response = "fail", message = message };
            }
        }
        /// <summary>
        /// Person what-if values: stages the list from ImportWhatIfScenario and runs the person
        /// preview import. ImportWhatIfScenario ignores this result.
        /// </summary>
        private ScorecardExcelImportResult ImportExcelValues_Person_Preview(int scorecard_id, List<ScorecardWhatIfImport> WhatIfImportData, ScorecardPreviewType previewType)
        {
            string message = string.Empty;
            try
            {
                Guid batchID = Guid.NewGuid();
                if (ImportPerson_Value(scorecard_id, WhatIfImportData, batchID) != null)
                {
                    return PerformImport_Person_Preview(scorecard_id, batchID, previewType);
                }
                else
                {
                    return new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = message,
                        batch_guid = batchID
                    };
                }
            }
            catch (Exception ex)
            {
                //errors
                return new ScorecardExcelImportResult() { response = "fail", message = message };
            }
        }
        #endregion

        #region Common - Group
        /// <summary>
        /// Group values import: the same three steps as the person and store helpers, using
        /// ImportGroup_Value and PerformImport_Group.
        /// </summary>
        private ScorecardExcelImportResult ImportExcelValues_Group(int scorecard_id, XLSheet mySheet, bool firstLineIsHeader)
        {
            string message = string.Empty;

            try
            {
                Guid batchID = Guid.NewGuid();
                if (ImportGroup_Value(scorecard_id, mySheet, firstLineIsHeader, batchID) != null)
                {
                    return PerformImport_Group(scorecard_id, batchID);
                }
                else
                {
                    return new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = message,
                        batch_guid = batchID
                    };
                }
            }
            catch (Exception ex)
            {
                //errors
                return new ScorecardExcelImportResult() { response = "fail", message = message };
            }
        }
        /// <summary>
        /// Group preview for a sheet, applied with PerformImport_Group_Preview and previewType.
        /// </summary>
        private ScorecardExcelImportResult ImportExcelValues_Group_Preview(int scorecard_id, XLSheet mySheet, bool firstLineIsHeader, ScorecardPreviewType previewType)
        {
            string message = string.Empty;

            try
            {
                Guid batchID = Guid.NewGuid();
                if (ImportGroup_Value(scorecard_id, mySheet, firstLineIsHeader, batchID) != null)
                {
                    return PerformImport_Group_Preview(scorecard_id, batchID, previewType);
                }
                else
                {
                    return new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = message,
                        batch_guid = batchID
                    };
                }
            }
            catch (Exception ex)
            {
                //errors
                return new ScorecardExcelImportResult() { response = "fail", message = message };
            }
        }
        /// <summary>
        /// Group what-if values from the list. As with the other what-if values helpers,
        /// ImportWhatIfScenario drops its result.
        /// </summary>
        private ScorecardExcelImportResult ImportExcelValues_Group_Preview(int scorecard_id, List<ScorecardWhatIfImport> WhatIfImportData, ScorecardPreviewType previewType)
        {
            string message = string.Empty;

            try
            {
                Guid batchID = Guid.NewGuid();
                if (ImportGroup_Value(scorecard_id, WhatIfImportData, batchID) != null)
                {
                    return PerformImport_Group_Preview(scorecard_id, batchID, previewType);
                }
                else
                {
                    return new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = message,
                        batch_guid = batchID
                    };
                }
            }
            catch (Exception ex)
            {
                //errors
                return new ScorecardExcelImportResult() { response = "fail", message = message };
            }
        }
        #endregion
        #endregion

        #region Common - Force target import

        #region Common - Store
        /// <summary>
        /// Same flow as the values import but stages targets. Both flows end in
        /// PerformImport_Store, which applies whatever the batch contains.
        /// </summary>
        private ScorecardExcelImportResult ImportExcelTargets_Store(int scorecard_id, XLSheet mySheet, bool firstLineIsHeader)
        {
            // message is never filled here either, so callers can tell a staging failure from the
            // catch path only by the presence of batch_guid.
            string message = string.Empty;

            try
            {
                // Targets get their own batch GUID, separate from any values batch staged for the
                // same scorecard.
                Guid batchID = Guid.NewGuid();
                // ImportStore_Target stages the sheet as targets, and a null return skips
                // PerformImport_Store.
                if (ImportStore_Target(scorecard_id, mySheet, firstLineIsHeader, batchID) != null)
                {
                    return PerformImport_Store(scorecard_id, batchID);
                }
                else
                {
                    return new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = message,
                        batch_guid = batchID
                    };
                }
            }
            catch (Exception ex)
            {
                //errors
                return new ScorecardExcelImportResult() { response = "fail", message = message };
            }
        }
        /// <summary>
        /// Store target preview from a sheet: stages targets, then applies the batch with
        /// PerformImport_Store_Preview for previewType.
        /// </summary>
        private ScorecardExcelImportResult ImportExcelTargets_Store_Preview(int scorecard_id, XLSheet mySheet, bool firstLineIsHeader, ScorecardPreviewType previewType)
        {
            string message = string.Empty;

            try
            {
                Guid batchID = Guid.NewGuid();
                if (ImportStore_Target(scorecard_id, mySheet, firstLineIsHeader, batchID) != null)
                {
                    return PerformImport_Store_Preview(scorecard_id, batchID, previewType);
                }
                else
                {
                    return new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = message,
                        batch_guid = batchID
                    };
                }
            }
            catch (Exception ex)
            {
                //errors
                return new ScorecardExcelImportResult() { response = "fail", message = message };
            }
        }
        /// <summary>
        /// What-if targets for stores: stages the list as targets and runs the store preview
        /// import. This is the result ImportWhatIfScenario returns for Store scorecards.
        /// </summary>
        private ScorecardExcelImportResult ImportExcelTargets_Store_Preview(int scorecard_id, List<ScorecardWhatIfImport> WhatIfImportData, ScorecardPreviewType previewType)
        {
            string message = string.Empty;

            try
            {
                Guid batchID = Guid.NewGuid();
                // Uses the list overload of ImportStore_Target, so no sheet or header flag is
                // involved.
                if (ImportStore_Target(scorecard_id, WhatIfImportData, batchID) != null)
                {
                    return PerformImport_Store_Preview(scorecard_id, batchID, previewType);
                }
                else
                {
                    return new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = message,
                        batch_guid = batchID
                    };
                }
            }
            catch (Exception ex)
            {
                //errors
                return new ScorecardExcelImportResult() { response = "fail", message = message };
            }
        }
        #endregion
        #endregion
    }
}

/*
 * Stages scorecard import rows, either values or targets, from what-if records or an uploaded
 * Excel sheet into import tables, stamping every row with one batch GUID. It then validates and
 * calculates that batch. The PerformImport_* methods pass the same GUID to a database validation
 * function for the scorecard's type (store, person or group), so rows are staged before validation
 * runs. When validation returns no rows, a percentage calculation runs, then a points calculation.
 * Preview variants call the _preview database functions, and the CopyImport_* methods run preview
 * calculations with no batch GUID. Row stamping reads the shared CurrentProfile.LoginUser and
 * _import_description.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Globalization;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Web;
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Extenders;
using SELMELIN.Data;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.Utilities;

namespace SELMELIN.Data
{
    public partial class ScorecardManager
    {
        /// <summary>
        /// Maps each what-if record to exactly one values-group row, skipping none, and upserts the
        /// whole list in one call. The batch GUID, user and timestamp are the same on every row.
        /// company_id is copied from each record, not from the login. Any exception returns null
        /// instead of a list, including one from a null input list or from a missing login profile,
        /// so callers must check for null before using the result.
        /// </summary>
        private List<ScorecardExcelImportValuesGroup> ImportGroup_Value(int scorecard_id, List<ScorecardWhatIfImport> WhatIfImportData, Guid batchGuid)
        {
            string rowMsg = string.Empty;

            try
            {
                var valuesGroupImportData = new List<ScorecardExcelImportValuesGroup>();
                // Taken once before the loop, so every row of the batch gets the same create_date;
                // a 500-row import carries one timestamp, not 500 slightly different ones.
                var date = DateTime.Now;
                int rowIdx = 0;

                foreach (var data in WhatIfImportData)
                {
                    ScorecardExcelImportValuesGroup _data = new ScorecardExcelImportValuesGroup();

                    rowMsg = "Parse Error at row: " + rowIdx;

                    _data.scorecard_id = scorecard_id;
                    _data.group_code = data.table_code;
                    _data.period_code = data.period_code;
                    _data.kpi_code = data.kpi_code;
                    _data.value = data.value;
                    _data.batch_code = batchGuid;
                    // Copied from the record as-is; the sheet-based target reader instead uses the
                    // login company and replaces 0 with 1.
                    _data.company_id = data.company_id;
                    _data.create_user = CurrentProfile.LoginUser.person_id;

                    _data.create_date = date;
                    _data.source = _import_description;

                    valuesGroupImportData.Add(_data);
                    rowIdx++;
                }

                rowMsg = string.Empty;
                var result = new List<ScorecardExcelImportValuesGroup>();
                // Each call opens its own SQLExecute from ConnectionHelpers' connection info, and
                // the using block disposes it as soon as the upsert returns.
                using (var run = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The method returns whatever UpSert hands back for the full list; no rows are
                    // written one at a time here.
                    result = run.UpSert<ScorecardExcelImportValuesGroup>(valuesGroupImportData);
                }
                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Reads targets from the sheet's first four columns: group code, period code, KPI code and
        /// target, in that order. Code cells are read as text whatever their cell type, and rows
        /// whose three code cells are all blank are skipped.
        /// </summary>
        private List<ScorecardExcelImportTargetsGroup> ImportGroup_Target(int scorecard_id, C1.C1Excel.XLSheet mySheet, bool firstLineIsHeader, Guid batchGuid)
        {
            string rowMsg = string.Empty;

            try
            {
                var targetsGroupImportData = new List<ScorecardExcelImportTargetsGroup>();
                // With a header line, reading starts at index 1; a sheet with 11 rows and a header
                // yields data rows 1 to 10, ten rows in all.
                int startRowIdx = 0;
                if (firstLineIsHeader) startRowIdx = 1;

                var date = DateTime.Now;

                for (int rowIdx = startRowIdx; rowIdx < mySheet.Rows.Count; rowIdx++)
                {
                    ScorecardExcelImportTargetsGroup _data = new ScorecardExcelImportTargetsGroup();

                    // Adds 1 to turn the zero-based index into the sheet's one-based row number,
                    // so index 4 is reported as "row: 5".
                    rowMsg = "Parse Error at row: " + (rowIdx + 1);

                    _data.scorecard_id = scorecard_id;
                    // A null cell becomes string.Empty under Convert.ToString, and numeric cells
                    // are formatted with the invariant culture; a numeric cell 101 gives "101",
                    // and decimals use '.'.
                    string groupCode = Convert.ToString(mySheet[rowIdx, 0].Value, CultureInfo.InvariantCulture);
                    string periodCode = Convert.ToString(mySheet[rowIdx, 1].Value, CultureInfo.InvariantCulture);
                    string kpiCode = Convert.ToString(mySheet[rowIdx, 2].Value, CultureInfo.InvariantCulture);
                    // A row is skipped only when all three codes are blank. A row with just a KPI
                    // code is still imported, with empty group and period codes.
                    if (string.IsNullOrWhiteSpace(groupCode) && string.IsNullOrWhiteSpace(periodCode) && string.IsNullOrWhiteSpace(kpiCode)) continue;
                    _data.group_code = groupCode;
                    _data.period_code = periodCode;
                    _data.kpi_code = kpiCode;
                    // No format provider is given, so text cells are parsed with the thread's
                    // current culture, and a null cell gives 0. Text that does not parse throws
                    // into the catch, which returns null, so none of the rows read so far are
                    // upserted.
                    _data.target = Convert.ToDecimal(mySheet[rowIdx, 3].Value);
                    _data.batch_code = batchGuid;
                    // Read inside the loop but the same for every row. A company of 0 is stored as
                    // 1, while any other value, such as 7, is kept.
                    int companyId = CurrentProfile.LoginUser.company;
                    if (companyId == 0) companyId = 1;
                    _data.company_id = companyId;
                    _data.create_user = CurrentProfile.LoginUser.person_id;

                    _data.create_date = date;
                    _data.source = _import_description;

                    targetsGroupImportData.Add(_data);
                }

                rowMsg = string.Empty;
                var result = new List<ScorecardExcelImportTargetsGroup>();
                using (var run = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = run.UpSert<ScorecardExcelImportTargetsGroup>(targetsGroupImportData);
                }
                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Same mapping as the values overload, but it carries each record's target. company_id
        /// comes from the login company with no replacement of 0, unlike the sheet-based reader
        /// above.
        /// </summary>
        private List<ScorecardExcelImportTargetsGroup> ImportGroup_Target(int scorecard_id, List<ScorecardWhatIfImport> WhatIfImportData, Guid batchGuid)
        {
            string rowMsg = string.Empty;

            try
            {
                var targetsGroupImportData = new List<ScorecardExcelImportTargetsGroup>();

                var date = DateTime.Now;
                int rowIdx = 0;

                foreach (var data in WhatIfImportData)
                {
                    ScorecardExcelImportTargetsGroup _data = new ScorecardExcelImportTargetsGroup();

                    rowMsg = "Parse Error at row: " + rowIdx;

                    _data.scorecard_id = scorecard_id;
                    _data.group_code = data.table_code;
                    _data.period_code = data.period_code;
                    _data.kpi_code = data.kpi_code;
                    _data.target = data.target;
                    _data.batch_code = batchGuid;
                    _data.company_id = CurrentProfile.LoginUser.company;
                    _data.create_user = CurrentProfile.LoginUser.person_id;

                    _data.create_date = date;
                    _data.source = _import_description;

                    targetsGroupImportData.Add(_data);
                    rowIdx++;
                }

                rowMsg = string.Empty;
                var result = new List<ScorecardExcelImportTargetsGroup>();
                using (var run = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = run.UpSert<ScorecardExcelImportTargetsGroup>(targetsGroupImportData);
                }
                return result;
            }
            catch (Exception ex)
            {
                return null;
            }
        }


        /// <summary>
        /// Commits a store batch. The validation query groups the function's rows by item, period,
        /// KPI and target, so several descriptions for one key become a single message. Any
        /// returned row means "validation_error", with one message per key and no calculations. No
        /// rows means "success" with the batch GUID set, followed by the two calculations. Any
        /// exception becomes a "fail" response instead of propagating.
        /// </summary>
        private ScorecardExcelImportResult PerformImport_Store(int scorecard_id, Guid batchGuid)
        {
            string errMsg = string.Empty;

            try
            {
                ScorecardExcelImportResult retVal = new ScorecardExcelImportResult();

                using (var run = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // This one string supplies both the select list and the GROUP BY, which keeps
                    // them identical; a column added only to the select list would make the
                    // grouped query invalid.
                    string sqlGroupBy = "item_code,period_code, kpi_code, target";
                    // The Guid is formatted in its default hyphenated form and quoted inside the
                    // function call. Descriptions "A" and "B" for one key come back as "A, B".
                    string sqlCmdValidate = string.Format("SELECT {0}, string_agg(description, ', ') as description from score_validate_import_store(('{1}')) group by {0};",
                                                sqlGroupBy,
                                                batchGuid);

                    List<ScorecardExcelImportValidationResult> validateResult = run.Query<ScorecardExcelImportValidationResult>(sqlCmdValidate);


                    if (validateResult.Count() > 0)
                    {
                        retVal.response = "validation_error";
                        retVal.message = errMsg;
                        // Item S01, period P1, KPI K1, target 100 with descriptions A and B
                        // produce "Validation error in row [S01 - P1 - K1 - 100].  A, B".
                        retVal.row_messages = validateResult.Select(e => string.Format("Validation error in row [{0} - {1} - {2} - {3}].  {4}", e.item_code, e.period_code, e.kpi_code, e.target, e.description)).ToList();

                    }
                    else
                    {
                        // Set before the calculations, which may replace it with
                        // "calculation_error". The response stays "success" only if percentage and
                        // then points both return true. Because of the else-if, points never runs
                        // after a percentage failure.
                        retVal.response = "success";
                        retVal.batch_guid = batchGuid;


                        /*
                         * Perform Calculations
                         */
                        if (!CalculatePercentage(ScorecardType.Store, batchGuid.ToString()))
                        {
                            retVal.response = "calculation_error"; retVal.row_messages.Add("Error in percentage calculation");
                        }
                        else if (!CalculatePoints(ScorecardType.Store, batchGuid.ToString()))
                        {
                            retVal.response = "calculation_error"; retVal.row_messages.Add("Error in points calculation");
                        }
                    }
                }
                return retVal;
            }
            catch (Exception ex)
            {
                // Connection, query and mapping exceptions all end here, so callers see only a
                // "fail" response, never the exception.
                return new ScorecardExcelImportResult { response = "fail", message = errMsg };
            }
        }

        /// <summary>
        /// Uses the same store validation function and messages as PerformImport_Store. It differs
        /// only in sending the batch GUID to the _Preview calculation methods, which call the
        /// preview database functions.
        /// </summary>
        private ScorecardExcelImportResult PerformImport_Store_Preview(int scorecard_id, Guid batchGuid, ScorecardPreviewType previewType)
        {
            string errMsg = string.Empty;

            try
            {
                ScorecardExcelImportResult retVal = new ScorecardExcelImportResult();

                using (var run = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string sqlGroupBy = "item_code,period_code, kpi_code, target";
                    string sqlCmdValidate = string.Format("SELECT {0}, string_agg(description, ', ') as description from score_validate_import_store(('{1}')) group by {0};",
                                                sqlGroupBy,
                                                batchGuid);

                    List<ScorecardExcelImportValidationResult> validateResult = run.Query<ScorecardExcelImportValidationResult>(sqlCmdValidate);


                    if (validateResult.Count() > 0)
                    {
                        retVal.response = "validation_error";
                        retVal.message = errMsg;
                        retVal.row_messages = validateResult.Select(e => string.Format("Validation error in row [{0} - {1} - {2} - {3}].  {4}", e.item_code, e.period_code, e.kpi_code, e.target, e.description)).ToList();

                    }
                    else
                    {
                        retVal.response = "success";
                        retVal.batch_guid = batchGuid;


                        /*
                         * Perform Calculations
                         */
                        if (!CalculatePercentage_Preview(ScorecardType.Store, batchGuid.ToString()))
                        {
                            retVal.response = "calculation_error"; retVal.row_messages.Add("Error in percentage calculation");
                        }
                        else if (!CalculatePoints_Preview(ScorecardType.Store, batchGuid.ToString()))
                        {
                            retVal.response = "calculation_error"; retVal.row_messages.Add("Error in points calculation");
                        }
                    }
                }
                return retVal;
            }
            catch (Exception ex)
            {
                return new ScorecardExcelImportResult { response = "fail", message = errMsg };
            }
        }

        /// <summary>
        /// Follows the same validate-then-calculate sequence as the store path, but uses the person
        /// validation function and passes ScorecardType.Person to both non-preview calculations.
        /// </summary>
        private ScorecardExcelImportResult PerformImport_Person(int scorecard_id, Guid batchGuid)
        {
            string errMsg = string.Empty;

            try
            {
                ScorecardExcelImportResult retVal = new ScorecardExcelImportResult();

                using (var run = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string sqlGroupBy = "item_code,period_code, kpi_code, target";
                    string sqlCmdValidate = string.Format("SELECT {0}, string_agg(description, ', ') as description from score_validate_import_person(('{1}')) group by {0};",
                                                sqlGroupBy,
                                                batchGuid);

                    List<ScorecardExcelImportValidationResult> validateResult = run.Query<ScorecardExcelImportValidationResult>(sqlCmdValidate);


                    if (validateResult.Count() > 0)
                    {
                        retVal.response = "validation_error";
                        retVal.message = errMsg;
                        retVal.row_messages = validateResult.Select(e => string.Format("Validation error in row [{0} - {1} - {2} - {3}].  {4}", e.item_code, e.period_code, e.kpi_code, e.target, e.description)).ToList();

                    }
                    else
                    {
                        retVal.response = "success";
                        retVal.batch_guid = batchGuid;

                        // Points runs only when percentage returns true; a percentage failure adds
                        // one message and stops there.
                        if (!CalculatePercentage(ScorecardType.Person, batchGuid.ToString()))
                        {
                            retVal.response = "calculation_error"; retVal.row_messages.Add("Error in percentage calculation");
                        }
                        else if (!CalculatePoints(ScorecardType.Person, batchGuid.ToString()))
                        {
                            retVal.response = "calculation_error"; retVal.row_messages.Add("Error in points calculation");
                        }
                    }
                }
                return retVal;
            }
            catch (Exception ex)
            {
                return new ScorecardExcelImportResult { response = "fail", message = errMsg };
            }
        }
        
        /// <summary>
        /// The person counterpart of the store preview: it uses the person validation function,
        /// then the preview percentage and points calculations for this batch.
        /// </summary>
        private ScorecardExcelImportResult PerformImport_Person_Preview(int scorecard_id, Guid batchGuid, ScorecardPreviewType previewType)
        {
            string errMsg = string.Empty;

            try
            {
                ScorecardExcelImportResult retVal = new ScorecardExcelImportResult();

                using (var run = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string sqlGroupBy = "item_code,period_code, kpi_code, target";
                    string sqlCmdValidate = string.Format("SELECT {0}, string_agg(description, ', ') as description from score_validate_import_person(('{1}')) group by {0};",
                                                sqlGroupBy,
                                                batchGuid);

                    List<ScorecardExcelImportValidationResult> validateResult = run.Query<ScorecardExcelImportValidationResult>(sqlCmdValidate);


                    if (validateResult.Count() > 0)
                    {
                        retVal.response = "validation_error";
                        retVal.message = errMsg;
                        retVal.row_messages = validateResult.Select(e => string.Format("Validation error in row [{0} - {1} - {2} - {3}].  {4}", e.item_code, e.period_code, e.kpi_code, e.target, e.description)).ToList();

                    }
                    else
                    {
                        retVal.response = "success";
                        retVal.batch_guid = batchGuid;

                        if (!CalculatePercentage_Preview(ScorecardType.Person, batchGuid.ToString()))
                        {
                            retVal.response = "calculation_error"; retVal.row_messages.Add("Error in percentage calculation");
                        }
                        else if (!CalculatePoints_Preview(ScorecardType.Person, batchGuid.ToString()))
                        {
                            retVal.response = "calculation_error"; retVal.row_messages.Add("Error in points calculation");
                        }
                    }
                }
                return retVal;
            }
            catch (Exception ex)
            {
                return new ScorecardExcelImportResult { response = "fail", message = errMsg };
            }
        }
        /// <summary>
        /// Organisation scorecards are validated through the group validation function and
        /// calculated as Group.
        /// </summary>
        private ScorecardExcelImportResult PerformImport_Group(int scorecard_id, Guid batchGuid)
        {
            string errMsg = string.Empty;

            try
            {
                ScorecardExcelImportResult retVal = new ScorecardExcelImportResult();

                using (var run = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string sqlGroupBy = "item_code,period_code, kpi_code, target";
                    // The same grouping and message format as the store and person paths, only the
                    // validation function differs.
                    string sqlCmdValidate = string.Format("SELECT {0}, string_agg(description, ', ') as description from score_validate_import_group(('{1}')) group by {0};",
                                                sqlGroupBy,
                                                batchGuid);

                    List<ScorecardExcelImportValidationResult> validateResult = run.Query<ScorecardExcelImportValidationResult>(sqlCmdValidate);


                    if (validateResult.Count() > 0)
                    {
                        retVal.response = "validation_error";
                        retVal.message = errMsg;
                        retVal.row_messages = validateResult.Select(e => string.Format("Validation error in row [{0} - {1} - {2} - {3}].  {4}", e.item_code, e.period_code, e.kpi_code, e.target, e.description)).ToList();

                    }
                    else
                    {
                        retVal.response = "success";
                        retVal.batch_guid = batchGuid;

                        // Both calculations receive ScorecardType.Group, so their database
                        // functions get the group type's integer value.
                        if (!CalculatePercentage(ScorecardType.Group, batchGuid.ToString()))
                        {
                            retVal.response = "calculation_error"; retVal.row_messages.Add("Error in percentage calculation");
                        }
                        else if (!CalculatePoints(ScorecardType.Group, batchGuid.ToString()))
                        {
                            retVal.response = "calculation_error"; retVal.row_messages.Add("Error in points calculation");
                        }
                    }
                }
                return retVal;
            }
            catch (Exception ex)
            {
                return new ScorecardExcelImportResult { response = "fail", message = errMsg };
            }
        }
        
        /// <summary>
        /// The group counterpart of the other preview imports: group validation, then the preview
        /// calculations for this batch.
        /// </summary>
        private ScorecardExcelImportResult PerformImport_Group_Preview(int scorecard_id, Guid batchGuid, ScorecardPreviewType previewType)
        {
            string errMsg = string.Empty;

            try
            {
                ScorecardExcelImportResult retVal = new ScorecardExcelImportResult();

                using (var run = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string sqlGroupBy = "item_code,period_code, kpi_code, target";
                    string sqlCmdValidate = string.Format("SELECT {0}, string_agg(description, ', ') as description from score_validate_import_group(('{1}')) group by {0};",
                                                sqlGroupBy,
                                                batchGuid);

                    List<ScorecardExcelImportValidationResult> validateResult = run.Query<ScorecardExcelImportValidationResult>(sqlCmdValidate);


                    if (validateResult.Count() > 0)
                    {
                        retVal.response = "validation_error";
                        retVal.message = errMsg;
                        retVal.row_messages = validateResult.Select(e => string.Format("Validation error in row [{0} - {1} - {2} - {3}].  {4}", e.item_code, e.period_code, e.kpi_code, e.target, e.description)).ToList();

                    }
                    else
                    {
                        retVal.response = "success";
                        retVal.batch_guid = batchGuid;

                        if (!CalculatePercentage_Preview(ScorecardType.Group, batchGuid.ToString()))
                        {
                            retVal.response = "calculation_error"; retVal.row_messages.Add("Error in percentage calculation");
                        }
                        else if (!CalculatePoints_Preview(ScorecardType.Group, batchGuid.ToString()))
                        {
                            retVal.response = "calculation_error"; retVal.row_messages.Add("Error in points calculation");
                        }
                    }
                }
                return retVal;
            }
            catch (Exception ex)
            {
                return new ScorecardExcelImportResult { response = "fail", message = errMsg };
            }
        }


        /// <summary>
        /// Calls the database copy function with the scorecard id and the preview type's integer
        /// value. The first result row is read as text and must equal "True" exactly, case
        /// included. Only then do the preview calculations run, without a GUID, so they use their
        /// two-argument forms. An empty result makes [0] throw, which returns false.
        /// </summary>
        private bool CopyImport_Group_Preview(int scorecard_id, ScorecardPreviewType previewType)
        {
            try
            {
                using (var run = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    bool retVal = false;

                    // Both values are integers, so they are written into the call unquoted; the
                    // result is indexed directly, not through FirstOrDefault.
                    var copyResult = run.Query<string>(string.Format("SELECT score_copy_import_group_to_preview({0}, {1});", scorecard_id, (int)previewType))[0];

                    if (copyResult == "True")
                    {
                        if (CalculatePercentage_Preview(ScorecardType.Group)
                            && CalculatePoints_Preview(ScorecardType.Group))
                        {
                            retVal = true;
                        }
                    }

                    return retVal;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike the group variant, no copy function is called; the result is simply whether both
        /// preview store calculations succeed. &amp;&amp; skips points when percentage returns
        /// false.
        /// </summary>
        private bool CopyImport_Store_Preview(int scorecard_id, ScorecardPreviewType previewType)
        {
            try
            {
                using (var run = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    bool retVal = false;

                    if (CalculatePercentage_Preview(ScorecardType.Store)
                        && CalculatePoints_Preview(ScorecardType.Store))
                    {
                        retVal = true;
                    }

                    return retVal;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Same as the store variant for person scorecards: true only when preview percentage and
        /// then preview points both return true.
        /// </summary>
        private bool CopyImport_Person_Preview(int scorecard_id, ScorecardPreviewType previewType)
        {
            try
            {
                using (var run = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    bool retVal = false;

                    if (CalculatePercentage_Preview(ScorecardType.Person)
                        && CalculatePoints_Preview(ScorecardType.Person))
                    {
                        retVal = true;
                    }

                    return retVal;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Builds a single SELECT with the constant 1 as the first argument, the scorecard type's
        /// integer value and the quoted guid, for example
        /// score_calculate_percentage(1,&lt;type&gt;,'&lt;guid&gt;'). The first bool returned is
        /// the result, and an empty result gives false. A null guid is not switched to a shorter
        /// call here; string.Format renders it as empty quotes.
        /// </summary>
        private bool CalculatePercentage(ScorecardType scorecard_type, string guid = null)
        {
            try
            {
                using (var run = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string sqlCalculate = string.Format("SELECT score_calculate_percentage({0},{1},'{2}');", 1, (int)scorecard_type, guid);
                    return run.Query<bool>(sqlCalculate).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with the scorecard type's integer value and reported as
                // false, which the PerformImport_* callers turn into "calculation_error".
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:CalculatePercentage", "scorecard_type:" + (int)scorecard_type);
                return false;
            }
        }

        /// <summary>
        /// Same call shape and error handling as CalculatePercentage, for the points function.
        /// Callers run it only after a successful percentage step.
        /// </summary>
        private bool CalculatePoints(ScorecardType scorecard_type, string guid = null)
        {
            try
            {
                using (var run = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string sqlCalculate = string.Format("SELECT score_calculate_points({0},{1},'{2}');", 1, (int)scorecard_type, guid);
                    return run.Query<bool>(sqlCalculate).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:CalculatePoints", "scorecard_type:" + (int)scorecard_type);
                return false;
            }
        }

        /// <summary>
        /// A null guid switches to the two-argument call with no batch argument; that is the form
        /// the CopyImport_* methods reach, since they pass no guid.
        /// </summary>
        private bool CalculatePercentage_Preview(ScorecardType scorecard_type, string guid = null)
        {
            try
            {
                using (var run = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string sqlCalculate = string.Format("SELECT score_calculate_percentage_preview({0},{1},'{2}');", 1, (int)scorecard_type, guid);
                    // The three-argument string is built first and replaced only when guid is
                    // null, so a non-null guid, even an empty one, always uses the batch form.
                    if (guid == null)
                    {
                        sqlCalculate = string.Format("SELECT score_calculate_percentage_preview({0},{1});", 1, (int)scorecard_type);
                    }
                    return run.Query<bool>(sqlCalculate).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:CalculatePercentage_Preview", "scorecard_type:" + (int)scorecard_type);
                return false;
            }
        }

        /// <summary>
        /// Mirrors CalculatePercentage_Preview for the points function, with the same null-guid
        /// switch to the two-argument form.
        /// </summary>
        private bool CalculatePoints_Preview(ScorecardType scorecard_type, string guid = null)
        {
            try
            {
                using (var run = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    string sqlCalculate = string.Format("SELECT score_calculate_points_preview({0},{1},'{2}');", 1, (int)scorecard_type, guid);
                    if (guid == null)
                    {
                        sqlCalculate = string.Format("SELECT score_calculate_points_preview({0},{1});", 1, (int)scorecard_type);
                    }
                    return run.Query<bool>(sqlCalculate).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:CalculatePoints_Preview", "scorecard_type:" + (int)scorecard_type);
                return false;
            }
        }

        /// <summary>
        /// Loads the uploaded stream into a new workbook and returns only its first sheet; any
        /// later sheets are ignored. A load failure is logged and returns null, so callers must
        /// check for null before reading rows.
        /// </summary>
        private C1.C1Excel.XLSheet GetXLSSheet(HttpPostedFile file)
        {
            try
            {
                C1.C1Excel.C1XLBook myXlWorkbook = new C1.C1Excel.C1XLBook();

                var inputStream = file.InputStream;
                // EndsWith here is case-sensitive, so "data.xlsx" is loaded as OpenXml, but
                // "DATA.XLSX" falls through to the plain Load overload.
                if (file.FileName.EndsWith(".xlsx"))
                {
                    myXlWorkbook.Load(inputStream, C1.C1Excel.FileFormat.OpenXml);
                }
                else
                {
                    myXlWorkbook.Load(inputStream);
                }

                return myXlWorkbook.Sheets[0];
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:GetXLSSheet", "");
                return null;
            }
        }

        /// <summary>
        /// Reads the scorecard header with "en", then picks the non-preview import path from its
        /// target_type. The detailed result is reduced to a bool, so validation and calculation
        /// messages do not reach the caller. A null header throws, and the exception is logged with
        /// the scorecard id and returns false.
        /// </summary>
        public bool CommitImportUpload(int scorecard_id, Guid batchGuid)
        {
            try
            {
                ScorecardExcelImportResult importResult = new ScorecardExcelImportResult();

                var scorecard = GetScorecardHeader(scorecard_id, "en");

                // A target_type outside Person, Store and Group matches no case and leaves the
                // freshly constructed result unchanged before the comparison below.
                switch ((ScorecardType)scorecard.target_type)
                {
                    case ScorecardType.Person:
                        importResult = PerformImport_Person(scorecard_id, batchGuid);
                        break;
                    case ScorecardType.Store:
                        importResult = PerformImport_Store(scorecard_id, batchGuid);
                        break;
                    case ScorecardType.Group:
                        importResult = PerformImport_Group(scorecard_id, batchGuid);
                        break;
                }

                // Only an exact "success" returns true; "validation_error", "calculation_error"
                // and "fail" all give false.
                return (importResult.response == "success");
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:CommitImportUpload", "scorecard_id:"+scorecard_id);
                return false;
            }
        }
    }
}

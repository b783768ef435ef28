/*
 * Stages scorecard targets and values for persons, stores and groups, either from a C1Excel
 * worksheet or from a list of what-if rows, and writes each batch with a single SQLExecute.UpSert
 * call under one fresh Guid. The ImportExcelTargets_* entry points create that Guid and call a
 * staging method. Only if staging returns a non-null list do they pass the same Guid on to the
 * matching PerformImport_* or preview method; otherwise they return a "fail" result. Sheet rows
 * are read from four fixed columns (code, period code, KPI code, number). Each row is stamped with
 * the login's company and person, one shared timestamp and _import_description as its source. Any
 * exception in a staging method makes it return null.
 */
namespace SELMELIN.Data
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Dynamic;
    using Binarytree.Data;
    using Binarytree.Data.Extenders;
    using Data_Helpers;
    using POCOs;
    using C1.C1Excel; 

    public partial class ScorecardManager
    {
        /// <summary>
        /// Runs a full person-target import. A fresh batch Guid is made, ImportPerson_Target stages
        /// the sheet under it, and PerformImport_Person is called with that same Guid only when
        /// staging returned a list. A null from staging becomes a "fail" result that carries the
        /// batch Guid. An exception anywhere, including inside PerformImport_Person, becomes a
        /// "fail" result without it.
        /// </summary>
        private ScorecardExcelImportResult ImportExcelTargets_Person(int scorecard_id, XLSheet mySheet, bool firstLineIsHeader)
        {
            // Nothing on any path through this method assigns errorMessage, so every "fail" result
            // below carries an empty message; response is the field that tells success from
            // failure.
            string errorMessage = string.Empty;
            try
            {

                // A new Guid per call keeps rows of separate imports apart, even for the same
                // scorecard. It is written on every staged row and also handed to the follow-up
                // step.
                Guid batch_uid = Guid.NewGuid();

                var ret = ImportPerson_Target(scorecard_id, mySheet, firstLineIsHeader, batch_uid);

                // An empty list is still non-null. So a sheet holding only a header or only blank
                // rows still goes on to PerformImport_Person, provided UpSert returned a list.
                if (ret != null)
                {
                    // Whatever PerformImport_Person returns is passed back unchanged; if it
                    // throws, the catch block answers instead.
                    return PerformImport_Person(scorecard_id, batch_uid);
                }
                else
                {
                    return new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = errorMessage,
                        batch_guid = batch_uid
                    };
                }
            }
            catch (Exception ex)
            {
                // Reached when staging or PerformImport_Person throws. batch_guid is not set here,
                // unlike in the null branch, so this result does not say which batch, if any, was
                // staged.
                return new ScorecardExcelImportResult()
                {
                    response = "fail",
                    message = errorMessage
                };
            }
        }

        /// <summary>
        /// Stages the sheet exactly as ImportExcelTargets_Person does, but hands the batch to
        /// PerformImport_Person_Preview with previewType. Staging still writes rows through UpSert,
        /// so a preview also leaves a stored batch under its new Guid.
        /// </summary>
        private ScorecardExcelImportResult ImportExcelTargets_Person_Preview(int scorecard_id, XLSheet mySheet, bool firstLineIsHeader, ScorecardPreviewType previewType)
        {
            string errorMessage = string.Empty;
            try
            {

                Guid batch_uid = Guid.NewGuid();

                // Same sheet overload as the non-preview path, so header skipping and the
                // blank-row rule apply identically to previews.
                var ret = ImportPerson_Target(scorecard_id, mySheet, firstLineIsHeader, batch_uid);

                if (ret != null)
                {
                    return PerformImport_Person_Preview(scorecard_id, batch_uid, previewType);
                }
                else
                {
                    return new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = errorMessage,
                        batch_guid = batch_uid
                    };
                }
            }
            catch (Exception ex)
            {
                return new ScorecardExcelImportResult()
                {
                    response = "fail",
                    message = errorMessage
                };
            }
        }

        /// <summary>
        /// Preview path for rows supplied in memory rather than read from a sheet. The list
        /// overload of ImportPerson_Target maps each ScorecardWhatIfImport to a staged target row,
        /// with no header row to skip and no blank-row filter.
        /// </summary>
        private ScorecardExcelImportResult ImportExcelTargets_Person_Preview(int scorecard_id, List<ScorecardWhatIfImport> WhatIfImportData, ScorecardPreviewType previewType)
        {
            string errorMessage = string.Empty;
            try
            {

                Guid batch_uid = Guid.NewGuid();

                // Overload resolution picks the List<ScorecardWhatIfImport> version here, which
                // also stores a login company of 0 as 1.
                var ret = ImportPerson_Target(scorecard_id, WhatIfImportData, batch_uid);

                if (ret != null)
                {
                    return PerformImport_Person_Preview(scorecard_id, batch_uid, previewType);
                }
                else
                {
                    return new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = errorMessage,
                        batch_guid = batch_uid
                    };
                }
            }
            catch (Exception ex)
            {
                return new ScorecardExcelImportResult()
                {
                    response = "fail",
                    message = errorMessage
                };
            }
        }

        /// <summary>
        /// Group counterpart of ImportExcelTargets_Person. ImportGroup_Target stages the sheet, and
        /// PerformImport_Group runs on the same batch Guid; the success and failure branches match
        /// the person form.
        /// </summary>
        private ScorecardExcelImportResult ImportExcelTargets_Group(int scorecard_id, XLSheet mySheet, bool firstLineIsHeader)
        {
            string errorMessage = string.Empty;
            try
            {

                Guid batch_uid = Guid.NewGuid();

                var ret = ImportGroup_Target(scorecard_id, mySheet, firstLineIsHeader, batch_uid);

                if (ret != null)
                {
                    // Runs only after staging returned a list, so the batch Guid it receives
                    // already labels the stored group rows of this call.
                    return PerformImport_Group(scorecard_id, batch_uid);
                }
                else
                {
                    return new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = errorMessage,
                        batch_guid = batch_uid
                    };
                }
            }
            catch (Exception ex)
            {
                return new ScorecardExcelImportResult()
                {
                    response = "fail",
                    message = errorMessage
                };
            }
        }

        /// <summary>
        /// Group sheet preview: stages through ImportGroup_Target, then calls
        /// PerformImport_Group_Preview with the batch Guid and previewType.
        /// </summary>
        private ScorecardExcelImportResult ImportExcelTargets_Group_Preview(int scorecard_id, XLSheet mySheet, bool firstLineIsHeader, ScorecardPreviewType previewType)
        {
            string errorMessage = string.Empty;
            try
            {

                Guid batch_uid = Guid.NewGuid();

                var ret = ImportGroup_Target(scorecard_id, mySheet, firstLineIsHeader, batch_uid);

                if (ret != null)
                {
                    return PerformImport_Group_Preview(scorecard_id, batch_uid, previewType);
                }
                else
                {
                    return new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = errorMessage,
                        batch_guid = batch_uid
                    };
                }
            }
            catch (Exception ex)
            {
                return new ScorecardExcelImportResult()
                {
                    response = "fail",
                    message = errorMessage
                };
            }
        }

        /// <summary>
        /// Group what-if preview. The rows come from WhatIfImportData instead of a sheet and are
        /// staged through the list overload of ImportGroup_Target before
        /// PerformImport_Group_Preview runs on the same Guid.
        /// </summary>
        private ScorecardExcelImportResult ImportExcelTargets_Group_Preview(int scorecard_id, List<ScorecardWhatIfImport> WhatIfImportData, ScorecardPreviewType previewType)
        {
            string errorMessage = string.Empty;
            try
            {

                Guid batch_uid = Guid.NewGuid();

                var ret = ImportGroup_Target(scorecard_id, WhatIfImportData, batch_uid);

                if (ret != null)
                {
                    return PerformImport_Group_Preview(scorecard_id, batch_uid, previewType);

                }
                else
                {
                    return new ScorecardExcelImportResult()
                    {
                        response = "fail",
                        message = errorMessage,
                        batch_guid = batch_uid
                    };
                }
            }
            catch (Exception ex)
            {
                return new ScorecardExcelImportResult()
                {
                    response = "fail",
                    message = errorMessage
                };
            }
        }

        /// <summary>
        /// Turns each sheet row from startpoint onward into a ScorecardExcelImportValuesPerson and
        /// upserts them all in one call, returning what UpSert returns. Column 0 is the employee
        /// code, column 1 the period code, column 2 the KPI code and column 3 the value. Rows are
        /// only collected in memory until the loop ends. So a failure on any row, such as a value
        /// cell holding non-numeric text, throws before UpSert runs, and the method returns null
        /// without writing anything.
        /// </summary>
        private List<ScorecardExcelImportValuesPerson> ImportPerson_Value(int scorecard_id, XLSheet mySheet, bool firstLineIsHeader, Guid batchGuid)
        {
            string ret = string.Empty;

            try
            {
                List<ScorecardExcelImportValuesPerson> SIV_Collection = new List<ScorecardExcelImportValuesPerson>();

                // Index of the first data row. For example, an 11-row sheet with a header is read
                // from index 1 to 10, giving at most 10 staged rows.
                int startpoint = 0;

                if (firstLineIsHeader)
                {
                    startpoint = 1;
                }

                // Read once before the loop so that every row of the batch gets the identical
                // create_date.
                DateTime nowDate = DateTime.Now;

                // With firstLineIsHeader set and a sheet of one row, the loop body never runs and
                // an empty collection goes to UpSert.
                for (int r = startpoint; r < mySheet.Rows.Count; r++)
                {
                    ScorecardExcelImportValuesPerson SIV = new ScorecardExcelImportValuesPerson();

                    // One-based row number as a person sees it in the sheet: index 4 gives "Parse
                    // Error at row: 5".
                    string errorMessage = "Parse Error at row: " + (r + 1).ToString();

                    SIV.scorecard_id = scorecard_id;
                    // Code cells are read as text whatever their cell type; a row of blank codes is skipped.
                    SIV.employee_code = Convert.ToString(mySheet[r, 0].Value, CultureInfo.InvariantCulture);
                    SIV.period_code = Convert.ToString(mySheet[r, 1].Value, CultureInfo.InvariantCulture);
                    SIV.kpi_code = Convert.ToString(mySheet[r, 2].Value, CultureInfo.InvariantCulture);
                    if (string.IsNullOrWhiteSpace(SIV.employee_code) && string.IsNullOrWhiteSpace(SIV.period_code) && string.IsNullOrWhiteSpace(SIV.kpi_code)) continue;
                    // No format provider is passed, so a text cell is parsed with the current
                    // culture. Convert.ToDecimal returns 0 for a null cell value, so a row with
                    // codes but an empty value cell is stored with value 0.
                    SIV.value = Convert.ToDecimal(mySheet[r, 3].Value);
                    SIV.batch_code = batchGuid;
                    // Company and creator come from the logged-in profile, not from the sheet.
                    // Unlike the list overloads, this method stores a company of 0 as 0.
                    SIV.company_id = CurrentProfile.LoginUser.company;
                    SIV.create_user = CurrentProfile.LoginUser.person_id;
                    SIV.create_date = nowDate;
                    // Every row in the batch carries the same source text, taken from
                    // _import_description at the time of the call.
                    SIV.source = _import_description;

                    // Rows are only gathered here; nothing reaches the database until the loop has
                    // finished without an exception.
                    SIV_Collection.Add(SIV);
                }
                ret = string.Empty;

                List<ScorecardExcelImportValuesPerson> saved = new List<ScorecardExcelImportValuesPerson>();

                // The connection exists only for the single UpSert call and is disposed by the
                // using block before the result is returned.
                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    saved = execute.UpSert<ScorecardExcelImportValuesPerson>(SIV_Collection, null);
                }

                return saved;
            }
            catch (Exception exception)
            {
                // Every exception, whether from reading cells, converting the value or the UpSert,
                // ends up here, and null is the only signal of failure the caller gets.
                return null;
            }
        }

        /// <summary>
        /// Builds one staged value row per ScorecardWhatIfImport, in list order, mapping table_code
        /// to employee_code. Nothing is skipped, so entries with blank codes are staged too. An
        /// empty list sends an empty collection to UpSert.
        /// </summary>
        private List<ScorecardExcelImportValuesPerson> ImportPerson_Value(int scorecard_id, List<ScorecardWhatIfImport> WhatIfImportData, Guid batchGuid)
        {
            string ret = string.Empty;

            try
            {
                List<ScorecardExcelImportValuesPerson> SIV_Collection = new List<ScorecardExcelImportValuesPerson>();

                DateTime nowDate = DateTime.Now;

                int rowCount = 0;

                // A null WhatIfImportData throws when enumerated, which the catch turns into a
                // null return.
                foreach (ScorecardWhatIfImport wif in WhatIfImportData)
                {

                    ScorecardExcelImportValuesPerson SIV = new ScorecardExcelImportValuesPerson();

                    // Unlike in the sheet overload the count is zero-based, so the first entry
                    // gives "Parse Error at row: 0".
                    string errorMessage = "Parse Error at row: " + (rowCount).ToString();

                    SIV.scorecard_id = scorecard_id;
                    SIV.employee_code = wif.table_code;
                    SIV.period_code = wif.period_code;
                    SIV.kpi_code = wif.kpi_code;
                    // The entry's value is assigned as is, with no culture parsing or zero
                    // substitution.
                    SIV.value = wif.value;
                    SIV.batch_code = batchGuid;

                    // A login company of 0 is replaced by 1. For example, company 0 stages rows
                    // with company_id 1, while company 5 keeps 5.
                    int cmp = CurrentProfile.LoginUser.company;

                    if (cmp == 0)
                    {
                        cmp = 1;
                    }

                    SIV.company_id = cmp;
                    SIV.create_user = CurrentProfile.LoginUser.person_id;
                    SIV.create_date = nowDate;
                    SIV.source = _import_description;

                    SIV_Collection.Add(SIV);

                    // Advanced only after the row is added, so it always equals the number of
                    // entries collected so far.
                    rowCount += 1;
                }
                ret = string.Empty;

                List<ScorecardExcelImportValuesPerson> saved = new List<ScorecardExcelImportValuesPerson>();

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    saved = execute.UpSert<ScorecardExcelImportValuesPerson>(SIV_Collection, null);
                }

                return saved;
            }
            catch (Exception exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Target counterpart of ImportPerson_Value, with the same columns, header handling and
        /// skip rule, except that column 3 fills target. This is the staging step of
        /// ImportExcelTargets_Person and its sheet preview, and its null return on any exception is
        /// what sends them to their "fail" result.
        /// </summary>
        private List<ScorecardExcelImportTargetsPerson> ImportPerson_Target(int scorecard_id, XLSheet mySheet, bool firstLineIsHeader, Guid batchGuid)
        {
            string ret = string.Empty;

            try
            {
                List<ScorecardExcelImportTargetsPerson> SIT_Collection = new List<ScorecardExcelImportTargetsPerson>();

                int startpoint = 0;

                if (firstLineIsHeader)
                {
                    startpoint = 1;
                }

                DateTime nowDate = DateTime.Now;

                for (int r = startpoint; r < mySheet.Rows.Count; r++)
                {
                    ScorecardExcelImportTargetsPerson SIT = new ScorecardExcelImportTargetsPerson();

                    string errorMessage = "Parse Error at row: " + (r + 1).ToString();

                    SIT.scorecard_id = scorecard_id;
                    SIT.employee_code = Convert.ToString(mySheet[r, 0].Value, CultureInfo.InvariantCulture);
                    SIT.period_code = Convert.ToString(mySheet[r, 1].Value, CultureInfo.InvariantCulture);
                    SIT.kpi_code = Convert.ToString(mySheet[r, 2].Value, CultureInfo.InvariantCulture);
                    // For example, a row whose first three cells are empty is skipped even if
                    // column 3 holds 250. A row with only a KPI code is kept, and its empty codes
                    // are stored as empty strings.
                    if (string.IsNullOrWhiteSpace(SIT.employee_code) && string.IsNullOrWhiteSpace(SIT.period_code) && string.IsNullOrWhiteSpace(SIT.kpi_code)) continue;
                    // A numeric cell of 12.5 becomes 12.5m, and an empty cell becomes 0. A text
                    // cell that does not parse under the current culture throws and ends the whole
                    // method with null.
                    SIT.target = Convert.ToDecimal(mySheet[r, 3].Value);
                    SIT.batch_code = batchGuid;
                    SIT.company_id = CurrentProfile.LoginUser.company;
                    SIT.create_user = CurrentProfile.LoginUser.person_id;
                    SIT.create_date = nowDate;
                    SIT.source = _import_description;

                    SIT_Collection.Add(SIT);
                }
                ret = string.Empty;

                List<ScorecardExcelImportTargetsPerson> saved = new List<ScorecardExcelImportTargetsPerson>();

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The returned list, not SIT_Collection, is what the caller receives and tests
                    // against null.
                    saved = execute.UpSert<ScorecardExcelImportTargetsPerson>(SIT_Collection, null);
                }

                return saved;
            }
            catch (Exception exception)
            {
                // A null here makes ImportExcelTargets_Person and its sheet preview skip
                // PerformImport_* and return "fail" with the batch Guid.
                return null;
            }
        }

        /// <summary>
        /// Used by the what-if overload of ImportExcelTargets_Person_Preview. It maps entries as
        /// the list overload of ImportPerson_Value does, but copies target instead of value.
        /// </summary>
        private List<ScorecardExcelImportTargetsPerson> ImportPerson_Target(int scorecard_id, List<ScorecardWhatIfImport> WhatIfImportData, Guid batchGuid)
        {
            string ret = string.Empty;

            try
            {
                List<ScorecardExcelImportTargetsPerson> SIT_Collection = new List<ScorecardExcelImportTargetsPerson>();

                DateTime nowDate = DateTime.Now;

                int rowCount = 0;

                foreach (ScorecardWhatIfImport wif in WhatIfImportData)
                {
                    ScorecardExcelImportTargetsPerson SIT = new ScorecardExcelImportTargetsPerson();

                    string errorMessage = "Parse Error at row: " + (rowCount).ToString();

                    SIT.scorecard_id = scorecard_id;
                    SIT.employee_code = wif.table_code;
                    SIT.period_code = wif.period_code;
                    SIT.kpi_code = wif.kpi_code;
                    // target comes straight from the entry; the entry's value field plays no part
                    // in a target row.
                    SIT.target = wif.target;
                    SIT.batch_code = batchGuid;

                    // Same company fallback as the other list overloads: a login company of 0 is
                    // stored as 1.
                    int cmp = CurrentProfile.LoginUser.company;

                    if (cmp == 0)
                    {
                        cmp = 1;
                    }

                    SIT.company_id = cmp;
                    SIT.create_user = CurrentProfile.LoginUser.person_id;
                    SIT.create_date = nowDate;
                    SIT.source = _import_description;

                    SIT_Collection.Add(SIT);

                    rowCount += 1;
                }
                ret = string.Empty;

                List<ScorecardExcelImportTargetsPerson> saved = new List<ScorecardExcelImportTargetsPerson>();

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    saved = execute.UpSert<ScorecardExcelImportTargetsPerson>(SIT_Collection, null);
                }

                return saved;
            }
            catch (Exception exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Store form of ImportPerson_Value: column 0 goes into store_code and rows become
        /// ScorecardExcelImportValuesStore. Header handling, the blank-row skip, zero for an empty
        /// value and null on any exception are unchanged.
        /// </summary>
        private List<ScorecardExcelImportValuesStore> ImportStore_Value(int scorecard_id, XLSheet mySheet, bool firstLineIsHeader, Guid batchGuid)
        {
            string ret = string.Empty;

            try
            {
                List<ScorecardExcelImportValuesStore> SIV_Collection = new List<ScorecardExcelImportValuesStore>();

                int startpoint = 0;

                if (firstLineIsHeader)
                {
                    startpoint = 1;
                }

                DateTime nowDate = DateTime.Now;

                for (int r = startpoint; r < mySheet.Rows.Count; r++)
                {
                    ScorecardExcelImportValuesStore SIV = new ScorecardExcelImportValuesStore();

                    string errorMessage = "Parse Error at row: " + (r + 1).ToString();

                    SIV.scorecard_id = scorecard_id;
                    SIV.store_code = Convert.ToString(mySheet[r, 0].Value, CultureInfo.InvariantCulture);
                    SIV.period_code = Convert.ToString(mySheet[r, 1].Value, CultureInfo.InvariantCulture);
                    SIV.kpi_code = Convert.ToString(mySheet[r, 2].Value, CultureInfo.InvariantCulture);
                    // A row is dropped only when store, period and KPI codes are all blank or
                    // whitespace, so a row with only a period code is still staged.
                    if (string.IsNullOrWhiteSpace(SIV.store_code) && string.IsNullOrWhiteSpace(SIV.period_code) && string.IsNullOrWhiteSpace(SIV.kpi_code)) continue;
                    // Same conversion rules as the person forms: a null cell gives 0, and a
                    // non-numeric text cell throws and voids the whole batch.
                    SIV.value = Convert.ToDecimal(mySheet[r, 3].Value);
                    SIV.batch_code = batchGuid;
                    SIV.company_id = CurrentProfile.LoginUser.company;
                    SIV.create_user = CurrentProfile.LoginUser.person_id;
                    SIV.create_date = nowDate;
                    SIV.source = _import_description;

                    SIV_Collection.Add(SIV);
                }
                ret = string.Empty;

                List<ScorecardExcelImportValuesStore> saved = new List<ScorecardExcelImportValuesStore>();

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    saved = execute.UpSert<ScorecardExcelImportValuesStore>(SIV_Collection, null);
                }

                return saved;
            }
            catch (Exception exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Store form of the list overload: table_code supplies store_code, and value is copied
        /// unchanged. Every entry is staged, and a company of 0 is stored as 1.
        /// </summary>
        private List<ScorecardExcelImportValuesStore> ImportStore_Value(int scorecard_id, List<ScorecardWhatIfImport> WhatIfImportData, Guid batchGuid)
        {
            string ret = string.Empty;

            try
            {
                List<ScorecardExcelImportValuesStore> SIV_Collection = new List<ScorecardExcelImportValuesStore>();

                DateTime nowDate = DateTime.Now;

                int rowCount = 0;

                foreach (ScorecardWhatIfImport wif in WhatIfImportData)
                {

                    ScorecardExcelImportValuesStore SIV = new ScorecardExcelImportValuesStore();

                    string errorMessage = "Parse Error at row: " + (rowCount).ToString();

                    SIV.scorecard_id = scorecard_id;
                    SIV.store_code = wif.table_code;
                    SIV.period_code = wif.period_code;
                    SIV.kpi_code = wif.kpi_code;
                    SIV.value = wif.value;
                    SIV.batch_code = batchGuid;

                    // Applies the same 0-to-1 company fallback as the person and target list
                    // overloads, so sheet and list imports can stamp different company ids for the
                    // same login.
                    int cmp = CurrentProfile.LoginUser.company;

                    if (cmp == 0)
                    {
                        cmp = 1;
                    }

                    SIV.company_id = cmp;
                    SIV.create_user = CurrentProfile.LoginUser.person_id;
                    SIV.create_date = nowDate;
                    SIV.source = _import_description;

                    SIV_Collection.Add(SIV);

                    rowCount += 1;
                }
                ret = string.Empty;

                List<ScorecardExcelImportValuesStore> saved = new List<ScorecardExcelImportValuesStore>();

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The whole store batch is written in this one call, and its result is what
                    // the method returns.
                    saved = execute.UpSert<ScorecardExcelImportValuesStore>(SIV_Collection, null);
                }

                return saved;
            }
            catch (Exception exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Store-target form of ImportPerson_Target, reading store_code from column 0 and target
        /// from column 3. The other rules match the person sheet overloads.
        /// </summary>
        private List<ScorecardExcelImportTargetsStore> ImportStore_Target(int scorecard_id, XLSheet mySheet, bool firstLineIsHeader, Guid batchGuid)
        {
            string ret = string.Empty;

            try
            {
                List<ScorecardExcelImportTargetsStore> SIT_Collection = new List<ScorecardExcelImportTargetsStore>();

                int startpoint = 0;

                if (firstLineIsHeader)
                {
                    startpoint = 1;
                }

                DateTime nowDate = DateTime.Now;

                for (int r = startpoint; r < mySheet.Rows.Count; r++)
                {
                    ScorecardExcelImportTargetsStore SIT = new ScorecardExcelImportTargetsStore();

                    string errorMessage = "Parse Error at row: " + (r + 1).ToString();

                    SIT.scorecard_id = scorecard_id;
                    SIT.store_code = Convert.ToString(mySheet[r, 0].Value, CultureInfo.InvariantCulture);
                    SIT.period_code = Convert.ToString(mySheet[r, 1].Value, CultureInfo.InvariantCulture);
                    SIT.kpi_code = Convert.ToString(mySheet[r, 2].Value, CultureInfo.InvariantCulture);
                    // For example, a row with store code "7" and blank period and KPI cells is
                    // kept. Only when all three codes are blank is it skipped.
                    if (string.IsNullOrWhiteSpace(SIT.store_code) && string.IsNullOrWhiteSpace(SIT.period_code) && string.IsNullOrWhiteSpace(SIT.kpi_code)) continue;
                    // A null cell gives a target of 0, so a missing target is staged as zero
                    // rather than left out.
                    SIT.target = Convert.ToDecimal(mySheet[r, 3].Value);
                    SIT.batch_code = batchGuid;
                    SIT.company_id = CurrentProfile.LoginUser.company;
                    SIT.create_user = CurrentProfile.LoginUser.person_id;
                    SIT.create_date = nowDate;
                    SIT.source = _import_description;

                    SIT_Collection.Add(SIT);
                }
                ret = string.Empty;

                List<ScorecardExcelImportTargetsStore> saved = new List<ScorecardExcelImportTargetsStore>();

                // The connection is released by the using block before the result is returned.
                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    saved = execute.UpSert<ScorecardExcelImportTargetsStore>(SIT_Collection, null);
                }

                return saved;
            }
            catch (Exception exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Store-target form of the list overload: table_code supplies store_code and target is
        /// copied unchanged. No entry is filtered, and a company of 0 is stored as 1.
        /// </summary>
        private List<ScorecardExcelImportTargetsStore> ImportStore_Target(int scorecard_id, List<ScorecardWhatIfImport> WhatIfImportData, Guid batchGuid)
        {
            string ret = string.Empty;

            try
            {
                List<ScorecardExcelImportTargetsStore> SIT_Collection = new List<ScorecardExcelImportTargetsStore>();

                DateTime nowDate = DateTime.Now;

                int rowCount = 0;

                foreach (ScorecardWhatIfImport wif in WhatIfImportData)
                {
                    ScorecardExcelImportTargetsStore SIT = new ScorecardExcelImportTargetsStore();

                    string errorMessage = "Parse Error at row: " + (rowCount).ToString();

                    SIT.scorecard_id = scorecard_id;
                    SIT.store_code = wif.table_code;
                    SIT.period_code = wif.period_code;
                    SIT.kpi_code = wif.kpi_code;
                    SIT.target = wif.target;
                    SIT.batch_code = batchGuid;

                    // Company 0 on the login becomes 1 here, matching the other list overloads.
                    int cmp = CurrentProfile.LoginUser.company;

                    if (cmp == 0)
                    {
                        cmp = 1;
                    }

                    SIT.company_id = cmp;
                    SIT.create_user = CurrentProfile.LoginUser.person_id;
                    SIT.create_date = nowDate;
                    SIT.source = _import_description;

                    SIT_Collection.Add(SIT);

                    // Zero-based counter that is only used to build the per-entry message text.
                    rowCount += 1;
                }
                ret = string.Empty;

                List<ScorecardExcelImportTargetsStore> saved = new List<ScorecardExcelImportTargetsStore>();

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    saved = execute.UpSert<ScorecardExcelImportTargetsStore>(SIT_Collection, null);
                }

                return saved;
            }
            catch (Exception exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Group form of ImportPerson_Value: column 0 goes into group_code and rows become
        /// ScorecardExcelImportValuesGroup. Header handling, the blank-row skip, zero for an empty
        /// value and null on any exception follow the person form.
        /// </summary>
        private List<ScorecardExcelImportValuesGroup> ImportGroup_Value(int scorecard_id, XLSheet mySheet, bool firstLineIsHeader, Guid batchGuid)
        {
            string ret = string.Empty;

            try
            {
                List<ScorecardExcelImportValuesGroup> SIV_Collection = new List<ScorecardExcelImportValuesGroup>();

                int startpoint = 0;

                if (firstLineIsHeader)
                {
                    startpoint = 1;
                }

                DateTime nowDate = DateTime.Now;

                for (int r = startpoint; r < mySheet.Rows.Count; r++)
                {
                    ScorecardExcelImportValuesGroup SIV = new ScorecardExcelImportValuesGroup();

                    string errorMessage = "Parse Error at row: " + (r + 1).ToString();

                    SIV.scorecard_id = scorecard_id;
                    SIV.group_code = Convert.ToString(mySheet[r, 0].Value, CultureInfo.InvariantCulture);
                    SIV.period_code = Convert.ToString(mySheet[r, 1].Value, CultureInfo.InvariantCulture);
                    SIV.kpi_code = Convert.ToString(mySheet[r, 2].Value, CultureInfo.InvariantCulture);
                    // A row with only the group code filled still counts and is staged with empty
                    // period and KPI codes.
                    if (string.IsNullOrWhiteSpace(SIV.group_code) && string.IsNullOrWhiteSpace(SIV.period_code) && string.IsNullOrWhiteSpace(SIV.kpi_code)) continue;
                    // A text cell is parsed with the current culture, and a null cell value
                    // becomes 0.
                    SIV.value = Convert.ToDecimal(mySheet[r, 3].Value);

                    // Ties the group row to the batch Guid supplied by the caller, the same Guid
                    // every other row of this call carries.
                    SIV.batch_code = batchGuid;

                    SIV.company_id = CurrentProfile.LoginUser.company;
                    SIV.create_user = CurrentProfile.LoginUser.person_id;
                    SIV.create_date = nowDate;
                    SIV.source = _import_description;

                    SIV_Collection.Add(SIV);
                }
                ret = string.Empty;

                List<ScorecardExcelImportValuesGroup> saved = new List<ScorecardExcelImportValuesGroup>();

                using (SQLExecute execute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // All group rows are written in this single UpSert, and its return value is
                    // what the method returns.
                    saved = execute.UpSert<ScorecardExcelImportValuesGroup>(SIV_Collection, null);
                }

                return saved;
            }
            catch (Exception exception)
            {
                // Any exception, from a cell conversion or from UpSert, comes back to the caller
                // as null.
                return null;
            }
        }
    }
}

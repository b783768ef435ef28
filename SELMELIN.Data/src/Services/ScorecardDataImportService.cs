/*
 * Turns scorecard data from an uploaded Excel workbook or from web API calls into rows of a
 * pre-import stage table, then asks the management repository to complete the batch identified by
 * a GUID. ImportBatch routes on the scenario's import origin. The manual Excel path checks the
 * header row against the chosen template, turns each data row into one or more stage records
 * through GetImportRecordFromExcelRow_SpecificScorecardKPI, inserts them row by row and finally
 * calls CompleteBatchImport with the batch GUID. The API path works in steps keyed by a token:
 * TokenInitiation writes a header for a fresh GUID, InsertionToIntermediate and UpdateIntermediate
 * write or update stage data, and ImportBatch_ApiImport completes the batch for the token carried
 * by the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs;
using System.Web;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.AspNet.Identity;
using C1.C1Excel;
using SELMELIN.Data.Services;
using SELMELIN.POCOs.ScorecardsNew;
using static SELMELIN.POCOs.Enums;

namespace SELMELIN.Data.Services
{
    // Connects Data Access Layer with Excel Import
    public partial class ScorecardDataImportService
    {
        #region Properties

        /// <summary>
        /// Set only by ImportBatch_ExcelFile from the OWIN context of the current request, and read
        /// only when a rankings template needs its parameters.
        /// </summary>
        private ApplicationDbContext db { get; set; }

        /// <summary>
        /// Connection string and provider shared by every repository built in the constructor.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        /// <summary>
        /// Reads the selected scorecard and completes a batch by its GUID once the stage rows are
        /// written.
        /// </summary>
        private ScorecardManagementRepository scorecardManagementRepo { get; set; }

        private ScorecardImportedValuesRepository scorecardImportedValuesRepository { get; set; }

        /// <summary>
        /// Writes the per-row stage records and the token headers used by the API steps.
        /// </summary>
        private ScorecardImportedValuesPreImportStageRepository scorecardImportedValuesPreImportStageRepository { get; set; }

        private ScorecardDataRepository scorecardDataRepository { get; set; }

        private ScorecardDataRankingRepository scorecardDataRankingRepository { get; set; }

        private ScorecardTotalPointsRepository scorecardTotalPointsRepository { get; set; }

        private ScorecardPeriodItemRepository scorecardPeriodItemRepository { get; set; }

        private ScorecardTargetsRepository scorecardTargetsRepository { get; set; }

        public ScorecardRulesRepository scorecardRulesRepository { get; set; }

        public ScorecardRuleItemRepository scorecardRuleItemRepository { get; set; }

        #endregion

        #region Constructors
        // Initializes Repositories with DB Connection String Info
        public ScorecardDataImportService(string dbConnString, string dbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;

            // Each repository gets the same connection string and provider and the key column name
            // "id".
            scorecardManagementRepo = new ScorecardManagementRepository(dbconnstr, dbprovider, "id");
            scorecardImportedValuesRepository = new ScorecardImportedValuesRepository(dbconnstr, dbprovider, "id");
            scorecardImportedValuesPreImportStageRepository = new ScorecardImportedValuesPreImportStageRepository(dbconnstr, dbprovider, "id");
            scorecardDataRepository = new ScorecardDataRepository(dbconnstr, dbprovider, "id");
            scorecardDataRankingRepository = new ScorecardDataRankingRepository(dbconnstr, dbprovider, "id");
            scorecardTotalPointsRepository = new ScorecardTotalPointsRepository(dbconnstr, dbprovider, "id");
            scorecardPeriodItemRepository = new ScorecardPeriodItemRepository(dbconnstr, dbprovider, "id");
            scorecardTargetsRepository = new ScorecardTargetsRepository(dbconnstr, dbprovider, "id");
            scorecardRulesRepository = new ScorecardRulesRepository(dbconnstr, dbprovider, "id");
            scorecardRuleItemRepository = new ScorecardRuleItemRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// The parameterless constructor leaves every repository null. Methods that use
        /// repositories need one of the constructors with a connection string.
        /// </summary>
        public ScorecardDataImportService(string dbConnString, string dbProvider)
            : this(dbConnString, dbProvider, null, null)
        {
        }

        public ScorecardDataImportService() { }

        #endregion

        #region Public Methods

        /// <summary>
        /// Dispatches on import_origin. Returns null for any origin without a case here, Api
        /// included; API data goes through its own methods below.
        /// </summary>
        public ScorecardBatchImportResult ImportBatch(ScorecardDataImportScenario importSettings, int company_id, int person_id)
        {
            ScorecardBatchImportResult result = null;
            switch (importSettings.import_origin)
            {
                case ScorecardDataImportOrigin.ManualExcelImport:
                    result = ImportBatch_ExcelFile(importSettings, company_id, person_id);
                    break;

                case ScorecardDataImportOrigin.AutomatedExcelImport:
                    result = ImportBatch_AutomatedExcelFile(importSettings, company_id, person_id);
                    break;

                case ScorecardDataImportOrigin.SqlImport:
                    result = ImportBatch_SqlImport(importSettings, company_id, person_id);
                    break;

                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Starts an API batch: a new GUID is stored as a token header for the company and is put
        /// in the answer only when that insert reports success. On failure the answer's token is
        /// left unset.
        /// </summary>
        public ScorecardImportedValuesPreImportStageFirstAnswer TokenInitiation(int company_id)
        {
           
            Guid batchGuid = Guid.NewGuid();
            var obj = new ScorecardImportedValuesPreImportStageFirstAnswer();
            var result = scorecardImportedValuesPreImportStageRepository.InsertRequestTokenHeader(company_id, batchGuid);
            if (result)
            {
                obj.token = batchGuid;
            }

            return obj;
          
        }
        /// <summary>
        /// Flattens each web API item into one or more stage records and inserts them all in one
        /// call under the Api origin, then updates the stage type for the batch named by the first
        /// item's mtoken. The insert's result is returned and the update's outcome is not checked.
        /// An empty array reaches importedData[0] and throws after the insert.
        /// </summary>
        public bool InsertionToIntermediate(ScorecardWebApiImportedValues[] importedData, int company_id)
        {
            List<ScorecardImportedValuesPreImportStage> scorecardValues = new List<ScorecardImportedValuesPreImportStage>();
            foreach (var item in importedData)
            {
                scorecardValues.AddRange(ScorecardWebApiImportedValues.ConvertToImportedValuesPreImportStage(item));
            }
            // The fourth argument fills the slot that the Excel path uses for the importing
            // person's id.
            var result = scorecardImportedValuesPreImportStageRepository.InsertScorecardImportedValuesPreStage(scorecardValues, company_id, (int)ScorecardDataImportOrigin.Api, 53, false);
            scorecardImportedValuesPreImportStageRepository.UpdateScorecardPreimportStageType(importedData[0].mtoken);
            return result;

            
        }
        /// <summary>
        /// Hands the raw array to the repository, which updates the token header for this company,
        /// and returns its result.
        /// </summary>
        public bool UpdateIntermediate(ScorecardWebApiImportedValues[] importedData, int company_id)
        {
            List<ScorecardImportedValuesPreImportStage> scorecardValues = new List<ScorecardImportedValuesPreImportStage>();
            return scorecardImportedValuesPreImportStageRepository.UpdateRequestTokenHeader(importedData, company_id);

        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Manual Excel path. It loads the workbook and rejects unknown file types and wrong
        /// templates with an ExecutionExceptionError result before anything is written. It then
        /// stages each data row under one new batch GUID and completes the batch. A failing row
        /// does not stop the import; it is counted and its 1-based row number is added to the final
        /// message.
        /// </summary>
        private ScorecardBatchImportResult ImportBatch_ExcelFile(ScorecardDataImportScenario scenario, int company_id, int person_id)
        {
            // Needs a current HTTP request carrying an OWIN context. The context is used later
            // only by the rankings template check.
            db = HttpContext.Current.GetOwinContext().Get<ApplicationDbContext>();
            ScorecardBatchImportResult result = new ScorecardBatchImportResult();
            // Get Batch GUID
            Guid batchGuid = Guid.NewGuid();
            // Rows staged and rows that failed; the failure count also grows when the repository
            // insert returns false.
            Int32 rowCounterImportStageInserted = 0;
            Int32 rowCounterImportStageFailInserted = 0;
            // Collects failing row numbers, which are added to the final response message.
            String errorRows = "";

            // The workbook comes from excel_source_file; filename only picks the format.
            C1XLBook book = new C1XLBook();

            // The extension test is case-sensitive: "data.XLSX" matches neither branch and gets
            // the file-type error.
            if (scenario.filename.EndsWith(".xlsx"))
                book.Load(scenario.excel_source_file, FileFormat.OpenXml);
            else if (scenario.filename.EndsWith(".xls"))
                book.Load(scenario.excel_source_file);
            else
            {
                result = new ScorecardBatchImportResult
                {
                    status = ScorecardBatchImportScenarioExecutionStatus.ExecutionExceptionError,
                    response_msg = "ExecutionExceptionError: File type should be an excel file.",
                    batch_guid = batchGuid,
                    invalid_row_count = 0,
                    batch_rows = new List<ScorecardImportedValuesPreImportStage>()
                };

                return result;
            }

            // Only the first worksheet is read.
            C1.C1Excel.XLSheet sheet = book.Sheets[0];

            // When no sheet is found, the empty result created above is returned unchanged.
            if (sheet != null)
            {
                // Getting row count & column count of excel file
                Int32 rowCount = sheet.Rows.Count;
                Int32 colCount = sheet.Columns.Count;

                // Loaded once and passed to every record builder to resolve the scorecard, KPI and
                // period codes.
                ScorecardDTO selectedScorecard = scorecardManagementRepo.GetScorecardById(scenario.selected_scorecard_id, company_id);

                // Column 0 holds the entity code, so the checks below compare headers in row 0
                // from column 1 on with the template names. Only the Values template also requires
                // exactly two columns.
                if (scenario.imported_data_type == ScorecardDataTypeForImport.TemplateValue)
                {
                    // Checking template type (it must be the same with the imported_data_type value
                    if (sheet.GetCell(0, 1).Value.ToString() != "Value" || sheet.Columns.Count != 2)
                    {
                        result = new ScorecardBatchImportResult
                        {
                            status = ScorecardBatchImportScenarioExecutionStatus.ExecutionExceptionError,
                            response_msg = "ExecutionExceptionError: Wrong Template! Download 'Values' template and try again.",
                            batch_guid = batchGuid,
                            invalid_row_count = 0,
                            batch_rows = new List<ScorecardImportedValuesPreImportStage>()
                        };

                        return result;
                    }
                }
                else if (scenario.imported_data_type == ScorecardDataTypeForImport.TemplateTarget)
                {
                    // The Targets check does not limit the column count.
                    if (sheet.GetCell(0, 1).Value.ToString() != "Target")
                    {
                        result = new ScorecardBatchImportResult
                        {
                            status = ScorecardBatchImportScenarioExecutionStatus.ExecutionExceptionError,
                            response_msg = "ExecutionExceptionError: Wrong Template! Download 'Targets' template and try again!",
                            batch_guid = batchGuid,
                            invalid_row_count = 0,
                            batch_rows = new List<ScorecardImportedValuesPreImportStage>()
                        };

                        return result;
                    }
                }
                else if (scenario.imported_data_type == ScorecardDataTypeForImport.TemplateValueTarget)
                {
                    if (sheet.GetCell(0, 1).Value.ToString() != "Value" || sheet.GetCell(0, 2).Value.ToString() != "Target")
                    {
                        result = new ScorecardBatchImportResult
                        {
                            status = ScorecardBatchImportScenarioExecutionStatus.ExecutionExceptionError,
                            response_msg = "ExecutionExceptionError: Wrong Template! Download 'Values and Targets' template and try again!",
                            batch_guid = batchGuid,
                            invalid_row_count = 0,
                            batch_rows = new List<ScorecardImportedValuesPreImportStage>()
                        };

                        return result;
                    }
                }
                else
                {
                    // Any other data type is treated as a rankings template. The expected headers
                    // are the scorecard's ranking parameters, in the order returned.
                    ScorecardNewManager scorecardNewManager = new ScorecardNewManager(db);
                    var scorecardrankingParameters = scorecardNewManager.GetAllRankingParametersByScorecardId(scenario.selected_scorecard_id);
                    // With ranking_calculation on, the absolute and relative ranking parameters
                    // are taken out of the expected headers. When one is missing, Remove gets null
                    // and removes nothing.
                    if (selectedScorecard.BasicInfo.ranking_calculation)
                    {
                        scorecardrankingParameters.Remove(scorecardrankingParameters.Where(x => x.calculation_id == (int)ScorecardRankingCalculations.AbsoluteRanking).FirstOrDefault());
                        scorecardrankingParameters.Remove(scorecardrankingParameters.Where(x => x.calculation_id == (int)ScorecardRankingCalculations.RelativeRanking).FirstOrDefault());
                    }

                    bool correct = true;
                    int index = 1;
                    // The sheet needs column 0 plus one column per remaining parameter, and each
                    // header from column 1 must equal that parameter's mapping_name, in order.
                    // Example: two parameters mapped "A" and "B" need at least three columns with
                    // A and B in columns 1 and 2. Extra columns after them pass this check but are
                    // still read as data below.
                    if (sheet.Columns.Count < scorecardrankingParameters.Count + 1)
                        correct = false;
                    else
                    {
                        foreach (var parameter in scorecardrankingParameters)
                        {
                            if (sheet.GetCell(0, index).Value.ToString() != parameter.mapping_name)
                            {
                                correct = false;
                                break;
                            }
                            index++;
                        }
                    }

                    if (!correct)
                    {
                        result = new ScorecardBatchImportResult
                        {
                            status = ScorecardBatchImportScenarioExecutionStatus.ExecutionExceptionError,
                            response_msg = "ExecutionExceptionError: Wrong Template! Download 'Rankings' template and try again!",
                            batch_guid = batchGuid,
                            invalid_row_count = 0,
                            batch_rows = new List<ScorecardImportedValuesPreImportStage>()
                        };

                        return result;
                    }

                }

                // Row 0 is the header, so data starts at row 1. Each row is handled inside one
                // try. Any exception marks the row as failed without stopping the loop: the bare
                // ones for empty cells, a non-numeric value, or an unknown KPI or period.
                for (Int32 rowCounter = 1; rowCounter < rowCount; rowCounter++)
                {
                    try
                    {
                        List<ScorecardImportedValuesPreImportStage> importedStageValues = new List<ScorecardImportedValuesPreImportStage>();
                        // Getting Cell Value of Column 1 which is Employee Code value
                        if (sheet.GetCell(rowCounter, 0) == null)
                            throw new Exception();
                        // Both the cell and its value must exist, because every template needs the
                        // entity code in column 0.
                        if (sheet[rowCounter, 0].Value == null)
                            throw new Exception();

                        // Values and Targets templates read one value from column 1 and produce
                        // one record of the chosen type.
                        if (scenario.imported_data_type == ScorecardDataTypeForImport.TemplateValue || scenario.imported_data_type == ScorecardDataTypeForImport.TemplateTarget)
                        {
                            if (sheet[rowCounter, 1].Value == null)
                                throw new Exception();

                            ScorecardImportedValuesPreImportStage preImportedValue = GetImportRecordFromExcelRow_SpecificScorecardKPI(sheet, rowCounter, 1, scenario.imported_data_type, scenario.selected_scorecard_id, scenario.selected_period_id, scenario.selected_kpi_id, selectedScorecard, batchGuid);

                            importedStageValues.Add(preImportedValue);
                        }
                        else if (scenario.imported_data_type == ScorecardDataTypeForImport.TemplateValueTarget)
                        {
                            if (sheet[rowCounter, 1].Value == null)
                                throw new Exception();

                            if (sheet[rowCounter, 2].Value == null)
                                throw new Exception();

                            // A combined row yields two records sharing the entity code: column 1
                            // as a Value and column 2 as a Target.
                            ScorecardImportedValuesPreImportStage valuePreImportedValue = GetImportRecordFromExcelRow_SpecificScorecardKPI(sheet, rowCounter, 1, ScorecardDataTypeForImport.TemplateValue, scenario.selected_scorecard_id, scenario.selected_period_id, scenario.selected_kpi_id, selectedScorecard, batchGuid);
                            ScorecardImportedValuesPreImportStage targetPreImportedValue = GetImportRecordFromExcelRow_SpecificScorecardKPI(sheet, rowCounter, 2, ScorecardDataTypeForImport.TemplateTarget, scenario.selected_scorecard_id, scenario.selected_period_id, scenario.selected_kpi_id, selectedScorecard, batchGuid);

                            importedStageValues.Add(valuePreImportedValue);
                            importedStageValues.Add(targetPreImportedValue);

                        }
                        else
                        {
                            // Rankings have no KPI, so the scenario's KPI id is set to 0 for the
                            // rest of this import.
                            scenario.selected_kpi_id = 0;

                            // Each column from 1 to the last becomes one record whose mapping_name
                            // is its header. A single empty cell fails the whole row.
                            for (int colCounter = 1; colCounter < colCount; colCounter++)
                            {
                                if (sheet[rowCounter, colCounter].Value == null)
                                    throw new Exception();
                                ScorecardImportedValuesPreImportStage preImportedValue = GetImportRecordFromExcelRow_SpecificScorecardKPI(sheet, rowCounter, colCounter, scenario.imported_data_type, scenario.selected_scorecard_id, scenario.selected_period_id, scenario.selected_kpi_id, selectedScorecard, batchGuid);

                                importedStageValues.Add(preImportedValue);

                            }
                        }

                        // All records of a row go to the repository in one call, so a row counts
                        // as staged or failed as a whole.
                        if (scorecardImportedValuesPreImportStageRepository.InsertScorecardImportedValuesPreStage(importedStageValues, company_id, (int)ScorecardDataImportOrigin.ManualExcelImport, person_id, false))
                            rowCounterImportStageInserted++;
                        else
                            rowCounterImportStageFailInserted++;
                    }
                    catch (Exception)
                    {
                        rowCounterImportStageFailInserted++;
                        // Row numbers are reported 1-based, as in Excel. A failure at rowCounter 4
                        // adds " Error in row(s): 5", and a later one at rowCounter 6 adds ", 7".
                        if (string.IsNullOrEmpty(errorRows))
                            errorRows += " Error in row(s): " + (rowCounter + 1);
                        else
                            errorRows += ", " + (rowCounter + 1);
                        continue;
                    }
                }
                // Create Scenario Execution
                result = scorecardManagementRepo.CompleteBatchImport(batchGuid, (int)scenario.imported_data_type);
                // The error list is added only when the repository returned a result; a null
                // result is returned as it is.
                if (result != null && !string.IsNullOrEmpty(errorRows))
                    result.response_msg += errorRows;
            }



            return result;
        }

        /// <summary>
        /// Completes the batch whose GUID is the first item's mtoken, with -1 in place of a
        /// template data type. The repository's message is replaced with "Import Success". An empty
        /// array throws at importedData[0].
        /// </summary>
        public ScorecardBatchImportResult ImportBatch_ApiImport(ScorecardWebApiImportedValues[] importedData, int company_id)
        {

            ScorecardBatchImportResult loggingResult = scorecardManagementRepo.CompleteBatchImport(importedData[0].mtoken, -1);
            loggingResult.response_msg = "Import Success";
            return loggingResult;
        }


        /// <summary>
        /// Builds one stage record from one cell. Column 0 of the row gives the entity code, the
        /// given column gives the value, and the scorecard DTO supplies the scorecard, KPI and
        /// period codes. Any lookup or parse failure throws to the caller's per-row catch.
        /// </summary>
        private ScorecardImportedValuesPreImportStage GetImportRecordFromExcelRow_SpecificScorecardKPI(XLSheet sheet, Int32 rowCounter, Int32 valueSourceColumnIndex, ScorecardDataTypeForImport dataTypeId, Int32 scorecard_id, Int32 periodId, Int32 kpiId, ScorecardDTO scorecard, Guid batchGuid)
        {
            ScorecardImportedValuesPreImportStage importRecord = new ScorecardImportedValuesPreImportStage();
            importRecord.scorecard_id = scorecard_id;
            importRecord.period_id = periodId;
            importRecord.kpi_id = kpiId;
            importRecord.entity_code = sheet.GetCell(rowCounter, 0).Value.ToString();
            // decimal.Parse uses the current culture and throws a FormatException on text such as
            // "n/a".
            importRecord.entity_value = decimal.Parse(sheet.GetCell(rowCounter, valueSourceColumnIndex).Value.ToString());
            // The entity type comes from the scorecard's target type, not from the sheet.
            importRecord.entity_type = scorecard.BasicInfo.target_type_id;
            importRecord.data_type_id = (int)dataTypeId;

            importRecord.scorecard_code = scorecard.BasicInfo.code;

            // Find returns null when no KPI has this id, and reading .code then throws. That is
            // caught as a row failure. Rankings have no KPI, so their KPI code is left empty.
            importRecord.kpi_code = dataTypeId == ScorecardDataTypeForImport.TemplateRankings ? "" : scorecard.Kpis.Find(x => x.id == kpiId).code;
            // The period is found by its item id: first the period holding an item with periodId,
            // then that item's code. If no period holds it, FirstOrDefault gives null and the row
            // fails.
            importRecord.period_code = scorecard.Periods.FirstOrDefault(x => x.PeriodItems.Any(y => y.id == periodId)).PeriodItems.Find(z => z.id == periodId).code;

            importRecord.mtoken = batchGuid;

            // For rankings, the column header ties the value to its ranking parameter.
            if (dataTypeId == ScorecardDataTypeForImport.TemplateRankings)
                importRecord.mapping_name = sheet.GetCell(0, valueSourceColumnIndex).Value.ToString();


            return importRecord;
        }
        #endregion
    }
}

/*
 * Serves as the service layer between callers and the scorecard repositories. It turns paging
 * requests into a page size and row offset, turns filter key/value pairs into SQL WHERE fragments,
 * forwards calls to the repositories, and wraps result lists with page totals read from the first
 * row's RowsCount. Most public methods catch any exception, log it through ErrorHandler with a
 * method label and an id, and return null or false instead of throwing. The Excel import checks
 * the first sheet's header row against the chosen template, stores each data row as imported-value
 * records, and then runs the data, total-points and ranking recalculations for the period. The
 * preview method picks a period when none is given and then fills one entity's title, score, KPIs
 * and rankings.
 */
using BTInfra.Data;
using C1.C1Excel;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services
{
    public class ScorecardManagementService
    {
        /// <summary>
        /// Connection string and provider kept from the constructor; the main constructor passes
        /// this same pair to every repository it creates.
        /// </summary>
        string dbconnstr { get; set; }
        string dbprovider { get; set; }
        /// <summary>
        /// Entity context used only by the import, to build the ScorecardNewManager that lists a
        /// scorecard's ranking parameters.
        /// </summary>
        ApplicationDbContext db { get; set; }
        /// <summary>
        /// Main repository, used by almost every method here: searches, scorecard reads and writes,
        /// previews, and the calculation functions run after an import.
        /// </summary>
        ScorecardManagementRepository scorecardManagementRepo { get; set; }
        ScorecardImportedValuesRepository scorecardImportedValuesRepository { get; set; }
        ScorecardImportedValuesPreImportStageRepository scorecardImportedValuesPreImportStageRepository { get; set; }
        ScorecardDataRepository scorecardDataRepository { get; set; }
        ScorecardDataRankingRepository scorecardDataRankingRepository { get; set; }
        ScorecardTotalPointsRepository scorecardTotalPointsRepository { get; set; }
        ScorecardPeriodItemRepository scorecardPeriodItemRepository { get; set; }
        ScorecardTargetsRepository scorecardTargetsRepository { get; set; }
        public ScorecardRulesRepository scorecardRulesRepository { get; set; }
        public ScorecardRuleItemRepository scorecardRuleItemRepository { get; set; }
        /// <summary>
        /// Builds every repository from the same connection string and provider, each also given
        /// the literal "id". The two file-related parameters are accepted but not stored, so
        /// passing null for them, as the three-argument overload does, changes nothing in this
        /// class.
        /// </summary>
        public ScorecardManagementService(string dbConnString, string dbProvider, string dbConnStringFiles, string dbProviderFiles, ApplicationDbContext dbCtx)
        {
            db = dbCtx;
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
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
        /// Chains to the main constructor with null for the two file-related values.
        /// </summary>
        public ScorecardManagementService(string dbConnString, string dbProvider, ApplicationDbContext dbCtx)
            : this(dbConnString, dbProvider, null, null, dbCtx)
        {
        }
        /// <summary>
        /// Leaves the context and every repository null. A method that then reaches a repository
        /// throws NullReferenceException; the methods wrapped in try/catch log it and return null
        /// or false.
        /// </summary>
        public ScorecardManagementService()
        {
        }

        /// <summary>
        /// Returns an anonymous object with totalPages, totalRows and list, or null when parsing or
        /// the query fails. pageIndex is 1-based: page 3 with pageSize 20 gives an offset of (3 -
        /// 1) * 20 = 40. A non-numeric pageIndex or pageSize makes Int32.Parse throw, and that
        /// exception is logged and turned into null.
        /// </summary>
        public dynamic SearchScorecardManagement(int company_id, PagingQuery paging)
        {
            try
            {
                int currentPage = Int32.Parse(paging.pageIndex);
                int pageSize = Int32.Parse(paging.pageSize);
                int pageOffset = (currentPage - 1) * pageSize;
                // Passes an empty table prefix, so the fragment names bare columns such as title
                // and code.
                string filter = ConstructWhereForSearchScorecard(paging, "");
                List<ScorecardManagement> scorecards = scorecardManagementRepo.GetScorecardList(company_id, pageSize, pageOffset, filter, false);
                return AddPaging(scorecards, pageSize);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:SearchScorecardManagement", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Same flow as SearchScorecardManagement, but the "folder" filter value is also passed on
        /// its own as the status argument of the by-status query. With no "folder" entry, the
        /// status sent is 0 and the WHERE fragment has no status clause. With one, the fragment
        /// also holds "and status = n", so the value reaches the repository twice.
        /// </summary>
        public dynamic SearchScorecardManagementByStatus(int company_id, PagingQuery paging)
        {
            try
            {
                int currentPage = Int32.Parse(paging.pageIndex);
                int pageSize = Int32.Parse(paging.pageSize);
                int pageOffset = (currentPage - 1) * pageSize;
                string filter = ConstructWhereForSearchScorecard(paging, "");
                int scorecardStatus = 0;
                // FirstOrDefault takes the first "folder" node, while
                // ConstructWhereForSearchScorecard keeps the last one, so duplicate "folder" keys
                // produce two different status values.
                FilterNode statusFilter = paging.filter.Where(x => x.key == "folder").FirstOrDefault();
                if (statusFilter != null)
                    scorecardStatus = Convert.ToInt32(statusFilter.value);
                List<ScorecardManagement> scorecards = scorecardManagementRepo.GetScorecardListByStatus(company_id, pageSize, pageOffset, filter, scorecardStatus, false);
                return AddPaging(scorecards, pageSize);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:SearchScorecardManagement", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Reads only pageIndex and pageSize from the query. Its filter list is ignored, so no
        /// title, code or status restriction applies; the KPI id alone narrows the list.
        /// </summary>
        public dynamic SearchScorecardManagementByKpi(int company_id, int kpi_id, PagingQuery paging)
        {
            try
            {
                int currentPage = Int32.Parse(paging.pageIndex);
                int pageSize = Int32.Parse(paging.pageSize);
                int pageOffset = (currentPage - 1) * pageSize;
                List<ScorecardManagement> scorecards = scorecardManagementRepo.GetScorecardListByKpi(company_id, kpi_id, pageSize, pageOffset, false);
                return AddPaging(scorecards, pageSize);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:SearchScorecardManagement", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Returns null either when the repository itself returns null or when the call throws
        /// (after logging), and the caller cannot tell the two apart.
        /// </summary>
        public ScorecardManagement GetScorecardBasicInfoById(int scorecard_id, int company_id)
        {
            try
            {                
                return scorecardManagementRepo.GetScorecardBasicInfoById(scorecard_id, company_id);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:GetScorecardBasicInfoById", "Scorecard ID: " + scorecard_id + " |CompanyID: " + company_id);
                return null;
            }
        }
        /// <summary>
        /// Returns the full DTO, including BasicInfo. The import and the exclusion method call the
        /// same repository method directly to read BasicInfo fields.
        /// </summary>
        public ScorecardDTO GetScorecardById(int scorecard_id, int company_id)
        {
            try
            {
                return scorecardManagementRepo.GetScorecardById(scorecard_id, company_id);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:GetScorecardById", "Scorecard ID: " + scorecard_id + " |CompanyID: " + company_id);
                return null;
            }
        }
        /// <summary>
        /// Saves the scorecard and its nested data through the repository's deep-transaction save.
        /// A null result is turned into an exception so that it is logged like any other failure;
        /// in both cases the caller receives null.
        /// </summary>
        public ScorecardDTO SaveScorecard(ScorecardDTO scorecardDTO, int person_id, int company_id)
        {
            try
            {
                scorecardDTO = scorecardManagementRepo.SaveScorecardDeepTransaction(scorecardDTO, person_id, company_id, false);
                if (scorecardDTO == null)
                    throw new Exception("Scorecard null after SaveScorecard::ScorecardManagementService.SaveScorecard");

                return scorecardDTO;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ScorecardManagementService:SaveScorecard", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Applies the same null-to-exception pattern as SaveScorecard to rule rewards, so a null
        /// from the repository and a thrown error both end as a logged null.
        /// </summary>
        public ScorecardRewards SaveScorecardRulesRewads(ScorecardRewards scorecardDTO, int person_id, int company_id)
        {
            try
            {
                scorecardDTO = scorecardManagementRepo.SaveScorecardRulesRewads(scorecardDTO, person_id, company_id);
                if (scorecardDTO == null)
                    throw new Exception("Scorecard null after SaveScorecard::ScorecardManagementService.SaveScorecard");

                return scorecardDTO;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ScorecardManagementService:SaveScorecard", "CompanyID: " + company_id);
                return null;
            }
        }
        /// <summary>
        /// Unlike most methods here, this method and the next two have no try/catch, so repository
        /// exceptions reach the caller unchanged.
        /// </summary>
        public ScorecardRewards GetdatabyRuleID(int id)
        {

            return scorecardManagementRepo.GetdatabyRuleID(id);
        }
        /// <summary>
        /// Passes both ids straight to the repository and returns its list as is.
        /// </summary>
        public List<ScorecardRewards> Getdata(int id, int rule_id)
        {

            return scorecardManagementRepo.Getdata(id, rule_id);
        }
      
        
        /// <summary>
        /// Returns the repository's result unchanged; exceptions propagate.
        /// </summary>
        public bool DeleteRuleByID(int id)
        {
            return scorecardManagementRepo.DeleteRuleByID(id);
        }

        /// <summary>
        /// Returns false both when the repository returns false and when it throws (after logging).
        /// </summary>
        public bool DuplicateScorecardManagement(ScorecardManagement scorecard_management, int company_id, int person_id)
        {
            try
            {
                return scorecardManagementRepo.DuplicateScorecardManagement(scorecard_management, company_id, person_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ScorecardManagementService:DuplicateScorecardManagement", "CompanyID: " + company_id);
                return false;
            }
        }

        /// <summary>
        /// On an exception, logs the scorecard's id and returns false; otherwise returns the
        /// repository's result.
        /// </summary>
        public bool DeleteScorecard(ScorecardManagement scorecard)
        {
            try
            {
                return scorecardManagementRepo.DeleteScorecard(scorecard);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:DeleteScorecard", "ID: " + scorecard.id);
                return false;
            }
        }

        /// <summary>
        /// Same pattern as DeleteScorecard: the repository result passes through, and an exception
        /// becomes a logged false.
        /// </summary>
        public bool UpdateScorecard(ScorecardManagement scorecard, int company_id, int person_id)
        {
            try
            {
                return scorecardManagementRepo.UpdateScorecard(scorecard, company_id, person_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:UpdateScorecard", "ID: " + scorecard.id);
                return false;
            }
        }

        /// <summary>
        /// The dynamic result is whatever the repository builds; the trailing false is forwarded
        /// unchanged.
        /// </summary>
        public dynamic GetScorecardPeriodItemsByScorecardId(int company_id, int scorecard_id)
        {
            try
            {
                return scorecardManagementRepo.GetScorecardPeriodItemsByScorecardId(company_id, scorecard_id, false);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:GetScorecardPeriodItemsByScorecardId", "CompanyID: " + company_id);
                return null;
            }
        }
        /// <summary>
        /// Forwards to the repository's by-target query for the scorecard and returns null after
        /// logging any exception.
        /// </summary>
        public dynamic GetScorecardScorecardIdByTarget(int company_id, int scorecard_id)
        {
            try
            {
                return scorecardManagementRepo.GetScorecardsByScorecardIdByTarget(company_id, scorecard_id, false);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:GetScorecardPeriodItemsByScorecardId", "CompanyID: " + company_id);
                return null;
            }
        }
        /// <summary>
        /// Variant that asks the repository for only the period items it treats as unlocked; the
        /// error handling is the same.
        /// </summary>
        public dynamic GetUnclockedScorecardPeriodItemsByScorecardId(int company_id, int scorecard_id)
        {
            try
            {
                return scorecardManagementRepo.GetUnclockedScorecardPeriodItemsByScorecardId(company_id, scorecard_id, false);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:GetUnclockedScorecardPeriodItemsByScorecardId", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Derives page totals from the RowsCount of the first row only. Example: RowsCount 45 and
        /// pageSize 20 give 45 / 20 = 2 with remainder 5, so totalPages is 3; RowsCount 40 gives
        /// exactly 2. An empty list gives 0 rows and 0 pages. A pageSize of 0 with rows present
        /// throws DivideByZeroException, which the calling search logs and turns into null.
        /// </summary>
        private dynamic AddPaging(List<ScorecardManagement> list, int pageSize)
        {
            int totalPages = 0;
            int totalRows = 0;
            if (list.Count > 0)
            {
                totalRows = Convert.ToInt32(list[0].RowsCount);
            }
            if (totalRows > 0)
            {
                totalPages = (totalRows / pageSize);
                int remainder = 0;
                // Only the remainder is read here; a non-zero remainder means a partial last page,
                // which adds one to the count.
                int quotient = Math.DivRem(totalRows, pageSize, out remainder);
                if (remainder > 0)
                {
                    totalPages++;
                }
            }
            // The local names totalPages, totalRows and list become the property names callers
            // see, so renaming these locals changes the shape of the returned object.
            return new { totalPages, totalRows, list };
        }

        /// <summary>
        /// Builds a string of " and ..." conditions to append to the repository's WHERE clause; the
        /// string is empty when no filter applies. tbl is prepended to each column name, so a
        /// prefix such as "sc." would turn title into sc.title.
        /// </summary>
        private string ConstructWhereForSearchScorecard(PagingQuery Paging, string tbl)
        {
            string filter = "";
            string title = "", description = "", code = "";
            // -1 marks "not given" for the id and status filters and 0 marks it for total_score,
            // so a total_score filter of exactly 0 cannot be expressed.
            int target_type_id = -1, watcher_type_id = -1;
            decimal total_score = 0;
            int status = -1;

            // Unknown keys are ignored, and a repeated key overwrites the earlier value.
            // Convert.ToInt32 or Convert.ToDecimal on non-numeric text throws FormatException,
            // which the calling search method logs and turns into null.
            Paging.filter.ForEach(y =>
            {
                if (y.key == "title")
                {
                    title = y.value;
                }
                else if (y.key == "code")
                {
                    code = y.value;
                }
                else if (y.key == "description")
                {
                    description = y.value;
                }
                else if (y.key == "target_type_id")
                {
                    target_type_id = Convert.ToInt32(y.value);
                }
                else if (y.key == "watcher_type_id")
                {
                    watcher_type_id = Convert.ToInt32(y.value);
                }
                else if (y.key == "total_score")
                {
                    total_score = Convert.ToDecimal(y.value);
                }
                else if (y.key == "folder")
                {
                    status = Convert.ToInt32(y.value);
                }
            });

            // Title and description use case-insensitive substring matches. Single quotes are
            // doubled so that text such as it's becomes it''s inside the SQL literal.
            if (!String.IsNullOrWhiteSpace(title))
            {
                // For the Pending and Published folders the title column is written as s.title
                // (after tbl), otherwise as plain title. Those two statuses therefore rely on the
                // repository query exposing a column reachable as s.title.
                if (status == (int)Enums.ScorecardStatus.Pending || status == (int)Enums.ScorecardStatus.Published)
                {
                    filter += String.Format(" and lower(" + tbl + "s.title) like lower('%{0}%') ", title.Replace("'", "''"));
                }
                else
                {
                    filter += String.Format(" and lower(" + tbl + "title) like lower('%{0}%') ", title.Replace("'", "''"));
                }
            }
            if (!String.IsNullOrWhiteSpace(description))
            {
                filter += String.Format(" and lower(" + tbl + "description) like lower('%{0}%') ", description.Replace("'", "''"));
            }
            // Code has no added % wildcards, so it matches the whole value case-insensitively; a %
            // or _ typed by the user still acts as a LIKE wildcard.
            if (!String.IsNullOrWhiteSpace(code))
            {
                filter += String.Format(" and lower(" + tbl + "code) like lower('{0}') ", code.Replace("'", "''"));
            }
            if (target_type_id > -1)
            {
                filter += String.Format(" and " + tbl + "target_type_id = {0} ", target_type_id);
            }
            if (watcher_type_id > -1)
            {
                filter += String.Format(" and " + tbl + "watcher_type_id = {0} ", watcher_type_id);
            }
            // Uses an exact match; a zero total_score is treated as "no filter".
            if (total_score != 0)
            {
                filter += String.Format(" and " + tbl + "total_score = {0} ", total_score);
            }
            // Status 0 is a valid filter here, because only -1 means unset.
            if (status > -1)
            {
                filter += String.Format(" and " + tbl + "status = {0} ", status);
            }
            return filter;
        }

        /// <summary>
        /// Private pass-through that hands the batch id, company and person to the repository's
        /// batch calculation and returns its result.
        /// </summary>
        private bool CalculateBatch(Guid batchid, int company_id, int person_id)
        {
            return scorecardManagementRepo.CalculateBatch(batchid, company_id, person_id);

        }

        /// <summary>
        /// Imports one Excel sheet of entity values into the scorecard for a period and KPI, then
        /// recalculates data, total points and ranking. data_type_id selects the layout: Value (id,
        /// Value), Target (id, Target), Value+Target (id, Value, Target), or, for any other id, one
        /// column per ranking parameter. The response is "Fail" for a non-Excel file name and
        /// "ErrorTemplate" for a header mismatch. Otherwise it is "Success", even when some rows
        /// fail.
        /// </summary>
        public ScorecardExcelImportResult ImportScorecardValues(int scorecard_id, int kpi_id, int period_id,
                 int data_type_id, int company_id, int person_id, HttpPostedFile currentFile)
        {
            ScorecardExcelImportResult result = new POCOs.ScorecardExcelImportResult();

            // A fresh id is put into every result, including the early returns; none of the
            // repository calls shown here receive it.
            Guid batchGuid = System.Guid.NewGuid();
            int updatedRowsCount = 0;
            int insertedRowsCount = 0;
            string messageString = "";

            C1XLBook currentBook = new C1.C1Excel.C1XLBook();
            System.IO.Stream currentStream = currentFile.InputStream;
            // The format is chosen from the file name alone, and EndsWith is case-sensitive, so a
            // name ending in .XLSX falls to the "Required type: Excel" result. A .xlsx file loads
            // as OpenXml; a .xls file uses the loader's default format.
            if (currentFile.FileName.EndsWith(".xlsx"))
            {
                currentBook.Load(currentStream, FileFormat.OpenXml);
            }
            else if (currentFile.FileName.EndsWith(".xls"))
            {
                currentBook.Load(currentStream);
            }
            else
            {

                return new ScorecardExcelImportResult()
                {
                    batch_guid = batchGuid,
                    inserted_rows = 0,
                    updated_rows = 0,
                    response = "Fail",
                    message = "Required type: Excel"
                };
            }
            // Only the first sheet is imported; any other sheets are ignored.
            C1.C1Excel.XLSheet currentSheet = currentBook.Sheets[0];

            // When the first sheet is null, no rows are imported and no recalculation runs, yet
            // the result still reports Success with zero counts.
            if (currentSheet != null)
            {
                int rowsCount = currentSheet.Rows.Count;
                int colsCount = currentSheet.Columns.Count;
                // Loaded before validation because the rankings check needs
                // BasicInfo.ranking_calculation and the recalculation calls need BasicInfo.id.
                ScorecardDTO scorecard = scorecardManagementRepo.GetScorecardById(scorecard_id, company_id);
                // Header checks read row 0: for Values, column 1 must say Value and the sheet must
                // have exactly 2 columns. These checks sit outside the per-row try, so a missing
                // header cell throws out of the method instead of producing ErrorTemplate.
                if (data_type_id == (int)Enums.ScorecardDataTypeForImport.TemplateValue && ((currentSheet.GetCell(0, 1).Value).ToString() != "Value" || currentSheet.Columns.Count != 2))
                {
                    return new ScorecardExcelImportResult()
                    {
                        batch_guid = batchGuid,
                        inserted_rows = insertedRowsCount,
                        updated_rows = updatedRowsCount,
                        response = "ErrorTemplate",
                        message = "Wrong Template! Download Values template and try again!"
                    };
                }
                // Targets template: the column 1 header must be Target, with exactly 2 columns.
                if (data_type_id == (int)Enums.ScorecardDataTypeForImport.TemplateTarget && ((currentSheet.GetCell(0, 1).Value).ToString() != "Target" || currentSheet.Columns.Count != 2))
                {
                    return new ScorecardExcelImportResult()
                    {
                        batch_guid = batchGuid,
                        inserted_rows = insertedRowsCount,
                        updated_rows = updatedRowsCount,
                        response = "ErrorTemplate",
                        message = "Wrong Template! Download Targets template and try again!"
                    };
                }
                // Combined template: Value in column 1, Target in column 2, and exactly 3 columns.
                if (data_type_id == (int)Enums.ScorecardDataTypeForImport.TemplateValueTarget && ((currentSheet.GetCell(0, 1).Value).ToString() != "Value" || (currentSheet.GetCell(0, 2).Value).ToString() != "Target" || currentSheet.Columns.Count != 3))
                {
                    return new ScorecardExcelImportResult()
                    {
                        batch_guid = batchGuid,
                        inserted_rows = insertedRowsCount,
                        updated_rows = updatedRowsCount,
                        response = "ErrorTemplate",
                        message = "Wrong Template! Download Values and Targets template and try again!"
                    };
                }
                // Any other data_type_id is treated as a rankings import; its expected headers
                // come from the scorecard's ranking parameters.
                if (data_type_id != (int)Enums.ScorecardDataTypeForImport.TemplateValue && data_type_id != (int)Enums.ScorecardDataTypeForImport.TemplateTarget && data_type_id != (int)Enums.ScorecardDataTypeForImport.TemplateValueTarget)
                {
                    ScorecardNewManager manager = new ScorecardNewManager(this.db);
                    List<RankingParametersManagement> rankingParams = manager.GetAllRankingParametersByScorecardId(scorecard_id);
                    // With ranking_calculation on, the General and Excluded parameters are dropped
                    // from the expected headers. If one is missing, FirstOrDefault yields null and
                    // List.Remove just returns false, so nothing changes.
                    if (scorecard.BasicInfo.ranking_calculation == true)
                    {
                        rankingParams.Remove(rankingParams.Where(x => x.calculation_id == (int)ScorecardRankingCalculationMethodsEnum.General).FirstOrDefault());
                        rankingParams.Remove(rankingParams.Where(x => x.calculation_id == (int)ScorecardRankingCalculationMethodsEnum.Excluded).FirstOrDefault());
                    }
                    bool templateCheck = true;
                    int colId = 1;
                    // The expected width is one id column plus one column per parameter. For
                    // example, 3 parameters need 4 columns, and the headers in columns 1 to 3 must
                    // equal the parameters' mapping_name in list order.
                    if (currentSheet.Columns.Count != rankingParams.Count + 1)
                    {
                        templateCheck = false;
                    }
                    else
                    {
                        foreach (var param in rankingParams)
                        {
                            if ((currentSheet.GetCell(0, colId).Value).ToString() != param.mapping_name)
                            {
                                templateCheck = false;
                                break;
                            }
                            colId++;
                        }
                    }


                    if (templateCheck == false)
                    {
                        return new ScorecardExcelImportResult()
                        {
                            batch_guid = batchGuid,
                            inserted_rows = insertedRowsCount,
                            updated_rows = updatedRowsCount,
                            response = "ErrorTemplate",
                            message = "Wrong Template! Download Rankings template and try again!"
                        };
                    }
                }
                
                // Row 0 is the header, so data starts at row 1. Each row runs in its own try, so
                // one bad row does not stop the rest.
                for (int row = 1; row < rowsCount; row++)
                {
                    try
                    {
                        List<ScorecardImportedValues> newScorecardValues = new List<ScorecardImportedValues>();
                        // An empty entity-id cell aborts the row. The bare exception carries no
                        // message; only the row number is reported.
                        if (currentSheet.GetCell(row, 0) == null)
                            throw new Exception();
                        if (currentSheet[row, 0].Value == null)
                            throw new Exception();
                        
                        // Value and Target imports create one record per row, tagged with the
                        // chosen data type and the manual Excel origin. Int32.Parse and
                        // decimal.Parse use the current culture and throw on text such as abc,
                        // which marks the row as failed.
                        if (data_type_id == (int)Enums.ScorecardDataTypeForImport.TemplateValue || data_type_id == (int)Enums.ScorecardDataTypeForImport.TemplateTarget)
                        {
                            if (currentSheet[row, 1].Value == null)
                                throw new Exception();
                            ScorecardImportedValues newItem = new POCOs.ScorecardsNew.ScorecardImportedValues();
                            newItem.entity_id = Int32.Parse((currentSheet.GetCell(row, 0).Value).ToString());
                            newItem.entity_value = decimal.Parse((currentSheet.GetCell(row, 1).Value).ToString());
                            newItem.data_type_id = data_type_id;
                            newItem.origin = (int)Enums.ScorecardDataImportOrigin.ManualExcelImport;

                            newScorecardValues.Add(newItem);
                        }
                        else if (data_type_id == (int)Enums.ScorecardDataTypeForImport.TemplateValueTarget)
                        {
                            // The combined layout yields two records for the same entity: column 1
                            // is stored as a Value record and column 2 as a Target record, both
                            // sent in the same insert call.
                            if (currentSheet[row, 1].Value == null || currentSheet[row, 2].Value == null)
                                throw new Exception();
                            ScorecardImportedValues newItem = new POCOs.ScorecardsNew.ScorecardImportedValues();
                            newItem.entity_id = Int32.Parse((currentSheet.GetCell(row, 0).Value).ToString());
                            newItem.entity_value = decimal.Parse((currentSheet.GetCell(row, 1).Value).ToString());
                            newItem.data_type_id = (int)Enums.ScorecardDataTypeForImport.TemplateValue;
                            newItem.origin = (int)Enums.ScorecardDataImportOrigin.ManualExcelImport;
                            newScorecardValues.Add(newItem);
                            ScorecardImportedValues newItem2 = new POCOs.ScorecardsNew.ScorecardImportedValues();
                            newItem2.entity_id = Int32.Parse((currentSheet.GetCell(row, 0).Value).ToString());
                            newItem2.entity_value = decimal.Parse((currentSheet.GetCell(row, 2).Value).ToString());
                            newItem2.data_type_id = (int)Enums.ScorecardDataTypeForImport.TemplateTarget;
                            newItem2.origin = (int)Enums.ScorecardDataImportOrigin.ManualExcelImport;
                            newScorecardValues.Add(newItem2);
                        }
                        else
                        {
                            // Rankings imports set the kpi_id parameter itself to 0. From then on,
                            // both the insert and the later CalculateScorecardDataFunc call
                            // receive 0 instead of the caller's KPI.
                            kpi_id = 0;
                            // Creates one record per ranking column, tagged with that column's
                            // header as mapping_name. A blank cell in any column fails the whole
                            // row, and since records are inserted only after this loop, none of
                            // that row's values are stored.
                            for (int col = 1; col < colsCount; col++)
                            {
                                if (currentSheet[row, col].Value == null)
                                    throw new Exception();
                                ScorecardImportedValues newItem = new POCOs.ScorecardsNew.ScorecardImportedValues();
                                newItem.entity_id = Int32.Parse((currentSheet.GetCell(row, 0).Value).ToString());
                                newItem.entity_value = decimal.Parse((currentSheet.GetCell(row, col).Value).ToString());
                                newItem.mapping_name = (currentSheet.GetCell(0, col).Value).ToString();
                                newItem.data_type_id = data_type_id;
                                newItem.origin = (int)Enums.ScorecardDataImportOrigin.ManualExcelImport;
                                
                                newScorecardValues.Add(newItem);
                            }
                        }
                        // A row's records are stored in a single call. A true result counts as
                        // inserted and false as updated, so both counters come from the
                        // repository's return value.
                        if (scorecardImportedValuesRepository.InsertScorecardImportedValues(newScorecardValues, company_id, scorecard_id, kpi_id,
                            period_id, person_id, false))
                        {
                            insertedRowsCount++;
                        }
                        else
                        {
                            updatedRowsCount++;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed row also counts toward updated_rows, and its 1-based sheet row
                        // number is added to the message. Example: failures at row indexes 2 and 4
                        // give " Error in row(s): 3, 5".
                        updatedRowsCount++;
                        messageString += String.IsNullOrEmpty(messageString) ? (" Error in row(s): " + (row + 1)) : ", " + (row + 1);
                        continue;
                    }
                }
                // Recalculation runs once, after all rows, in the order data, total points,
                // ranking. It uses the scorecard's stored id and, for the data step, the kpi_id as
                // it stands after the loop. These calls are outside any try, so an exception here
                // leaves the method without returning a result.
                scorecardManagementRepo.CalculateScorecardDataFunc(scorecard.BasicInfo.id, period_id, kpi_id, company_id, person_id);
                scorecardManagementRepo.CalculateScorecardTotalPointsFunc(scorecard.BasicInfo.id, period_id, company_id, person_id);
                scorecardManagementRepo.CalculateScorecardRankingFunc(scorecard.BasicInfo.id, period_id, company_id, person_id);
            }
            return new ScorecardExcelImportResult()
            {
                batch_guid = batchGuid,
                inserted_rows = insertedRowsCount,
                updated_rows = updatedRowsCount,
                response = "Success",
                message = messageString
            };
        }
        /// <summary>
        /// Stores a zero-valued Excluded ranking row for the entity and period, plus a zero-valued
        /// General row when the scorecard targets persons. The scorecard is loaded only to read
        /// target_type_id. Returns true once the inserts finish and false after logging any
        /// exception; a failure in the second insert does not undo the first here.
        /// </summary>
        public bool UpdateExcludedRankings(int scorecard_id, int period_id, int entity_id, int company_id)
        {
            try
            {
                ScorecardDTO scorecard = scorecardManagementRepo.GetScorecardById(scorecard_id, company_id);

                ScorecardCalculatedDataRanking scorecard_data_ranking = new ScorecardCalculatedDataRanking();
                scorecard_data_ranking.scorecard_id = scorecard_id;
                scorecard_data_ranking.period_id = period_id;
                scorecard_data_ranking.entity_id = entity_id;
                scorecard_data_ranking.ranking_value = 0;
                scorecard_data_ranking.ranking_parameter_id = (int)ScorecardRankingCalculationMethodsEnum.Excluded;

                scorecardDataRankingRepository.InsertScorecardDataRanking(company_id, scorecard_id, scorecard_data_ranking);
                if (scorecard.BasicInfo.target_type_id == (int)Enums.ScorecardTargetType.Personal)
                {
                    ScorecardCalculatedDataRanking scorecard_data_ranking2 = new ScorecardCalculatedDataRanking();
                    scorecard_data_ranking2.scorecard_id = scorecard_id;
                    scorecard_data_ranking2.period_id = period_id;
                    scorecard_data_ranking2.entity_id = entity_id;
                    scorecard_data_ranking2.ranking_value = 0;
                    scorecard_data_ranking2.ranking_parameter_id = (int)ScorecardRankingCalculationMethodsEnum.General;

                    scorecardDataRankingRepository.InsertScorecardDataRanking(company_id, scorecard_id, scorecard_data_ranking2);
                }

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:UpdateExcludedRankings", "CompanyID: " + company_id);
                return false;
            }
        }
        /// <summary>
        /// Reruns only the ranking step of the import's recalculation sequence; true means only
        /// that the call did not throw.
        /// </summary>
        public bool RacalculateRankingDataForScorecard(int scorecard_id, int period_id, int company_id, int person_id)
        {
            try
            {
                scorecardManagementRepo.CalculateScorecardRankingFunc(scorecard_id, period_id, company_id, person_id);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:RacalculateRankingDataForScorecard", "CompanyID: " + company_id);
                return false;
            }
        }

        /// <summary>
        /// Lists the entities a scorecard targets for preview, with paging. target_type_id picks
        /// the source: Personal lists persons, Team lists stores, and any other value lists areas,
        /// including 0 when that filter is missing. Each branch passes its own SQL column
        /// expressions to the WHERE builder, and the results are paged with the same rounding-up
        /// rule as AddPaging.
        /// </summary>
        public dynamic SearchScorecardPreviewData(int company_id, PagingQuery paging)
        {
            try
            {
                int currentPage = Int32.Parse(paging.pageIndex);
                int pageSize = Int32.Parse(paging.pageSize);
                int pageOffset = (currentPage - 1) * pageSize;

                int scorecard_id = 0, target_type_id=0, entity_id = 0;
                string entity_name = "", entity_code = "";

                // Int32.Parse throws on a missing or non-numeric value, which is logged and gives
                // a null result; a later duplicate key overwrites an earlier one.
                foreach (FilterNode filter in paging.filter)
                {
                    if (filter.key == "scorecard_id")
                    {
                        scorecard_id = Int32.Parse(filter.value);
                    }
                    else if (filter.key == "target_type_id")
                    {
                        target_type_id = Int32.Parse(filter.value);
                    }
                    else if (filter.key == "entity_id")
                    {
                        entity_id = Int32.Parse(filter.value);
                    }
                    else if (filter.key == "entity_name")
                    {
                        entity_name = filter.value;
                    }
                    else if (filter.key == "entity_code")
                    {
                        entity_code = filter.value;
                    }
                }
                List<ScorecardPreviewDTO> scorecardsPreviewData;
                if (target_type_id == (int)Enums.ScorecardTargetType.Personal)
                {
                    // The person name is matched against first name, a space and last name joined
                    // with the SQL || operator, so a search containing both names can still match.
                    string filter = ConstructWhereForScorecardPreviewData(entity_id, "p.person_id", entity_name, "p.first_name || ' ' || p.last_name", entity_code, "p.employee_code");
                    scorecardsPreviewData = scorecardManagementRepo.GetAllPersonsByScorecardTargetScorecardPreview(company_id, scorecard_id, pageSize, pageOffset, filter);
                }
                else if (target_type_id == (int)Enums.ScorecardTargetType.Team)
                {
                    string filter = ConstructWhereForScorecardPreviewData(entity_id, "str.store_id", entity_name, "str.description", entity_code, "str.store_code");
                    scorecardsPreviewData = scorecardManagementRepo.GetAllStoresByScorecardTargetScorecardPreview(company_id, scorecard_id, pageSize, pageOffset, filter);
                }
                else
                {
                    string filter = ConstructWhereForScorecardPreviewData(entity_id, "are.store_area_id", entity_name, "are.description", entity_code, "are.area_codes");
                    scorecardsPreviewData = scorecardManagementRepo.GetAllAreasByScorecardTargetScorecardPreview(company_id, scorecard_id, pageSize, pageOffset, filter);
                }
                

                return AddScorecardPreviewPaging(scorecardsPreviewData, pageSize);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:RankingExclusionsManagementService:SearchRankingExclusionManagement", "CompanyID: " + company_id);
                return null;
            }
        }
        /// <summary>
        /// Builds " AND ..." conditions: an exact id match when entity_id is positive, and
        /// case-insensitive substring matches on the name and code expressions. Column arguments go
        /// into the SQL verbatim, while text values have their single quotes doubled. IsNullOrEmpty
        /// is used, so a name made only of spaces still adds a LIKE condition, unlike the scorecard
        /// search, which uses IsNullOrWhiteSpace.
        /// </summary>
        private string ConstructWhereForScorecardPreviewData(int entity_id, string entity_id_column, string entity_name, string entity_name_column, string entity_code, string entity_code_column)
        {
            string filter = "";

            if (entity_id > 0)
            {
                filter += String.Format(" AND " + entity_id_column + " = {0} ", entity_id);
            }

            if (!String.IsNullOrEmpty(entity_name))
            {
                filter += String.Format(" AND LOWER(" + entity_name_column + ") LIKE LOWER('%{0}%') ", entity_name.Replace("'", "''"));
            }
            if (!String.IsNullOrEmpty(entity_code))
            {
                filter += String.Format(" AND LOWER(" + entity_code_column + ") LIKE LOWER('%{0}%') ", entity_code.Replace("'", "''"));
            }

            return filter;
        }

        /// <summary>
        /// Same page arithmetic as AddPaging: RowsCount from the first row, pages rounded up, and
        /// zero of both for an empty list.
        /// </summary>
        private dynamic AddScorecardPreviewPaging(List<ScorecardPreviewDTO> list, int pageSize)
        {
            int totalPages = 0;
            int totalRows = 0;
            if (list.Count > 0)
            {
                totalRows = Convert.ToInt32(list[0].RowsCount);

            }
            if (totalRows > 0)
            {

                totalPages = (totalRows / pageSize);
                int remainder = 0;
                int quotient = Math.DivRem(totalRows, pageSize, out remainder);
                if (remainder > 0)
                {
                    totalPages++;
                }
            }
            return new { totalPages, totalRows, list };
        }

        /// <summary>
        /// Builds one entity's preview for a scorecard. With period_id 0, the period is picked from
        /// the scorecard's periods: the one containing the current time, else the one with the
        /// latest date_from, else the method returns null. The resolved period_id then feeds the
        /// title, total score, KPI and ranking queries.
        /// </summary>
        public ScorecardPreviewDTO GetScorecardPreview(int scorecard_id, int entity_id, int period_id, int company_id)
        {
            try
            {
                ScorecardPreviewDTO scorecard_preview = scorecardManagementRepo.GetScorecardPreviewById(scorecard_id, company_id);
                if (period_id == 0)
                {
                    ScorecardPreviewPeriodItemDTO periods = null;

                    // Adding one day to date_to makes the end day inclusive when date_to holds a
                    // midnight time, so a period still matches throughout its last day. Both
                    // bounds are strict, and DateTime.Now is local server time.
                    ScorecardPreviewPeriodItemDTO currentPeriod = scorecard_preview.Periods.Where(x => DateTime.Now > x.date_from && DateTime.Now < x.date_to.AddDays(1)).FirstOrDefault();
                    if (currentPeriod != null)
                    {
                        periods = currentPeriod;
                    }
                    // Fallback when the current time is in no period: the latest start date wins,
                    // even if that period has not begun yet.
                    if (periods == null && scorecard_preview.Periods.Count > 0)
                    {
                        periods = scorecard_preview.Periods.OrderByDescending(x => x.date_from).FirstOrDefault();
                    }
                    if (periods == null)
                    {
                        return null;
                    }
                    period_id = periods.id;
                    scorecard_preview.SelectedPeriod = periods;
                }
                else
                {
                    // A period_id not found in the list leaves SelectedPeriod as the repository
                    // returned it, but the queries below still use that id.
                    ScorecardPreviewPeriodItemDTO selectedPeriod = scorecard_preview.Periods.Where(x => x.id == period_id).FirstOrDefault();

                    if(selectedPeriod != null)
                    {
                        scorecard_preview.SelectedPeriod = selectedPeriod;
                    }
                    
                }

                // The title is fetched for the chosen period and entity and replaces whatever
                // title the preview was loaded with.
                scorecard_preview.title = scorecardManagementRepo.GetScorecardPreviewTitle(company_id, scorecard_id, period_id, entity_id);
                scorecard_preview.TotalScore = scorecardManagementRepo.GetScorecardPreviewTotalPoints(company_id, scorecard_id, period_id, entity_id, false);
                scorecard_preview.Kpis = scorecardManagementRepo.GetScorecardPreviewKpis(company_id, scorecard_id, period_id, entity_id, false);
                // Forwards the scorecard's ranking_calculation flag to the rankings query.
                scorecard_preview.Rankings = scorecardManagementRepo.GetScorecardPreviewRankings(company_id, scorecard_id, period_id, entity_id, scorecard_preview.BasicInfo.ranking_calculation, false);
                return scorecard_preview;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:GetScorecardPreview", "Scorecard ID: " + scorecard_id + " |CompanyID: " + company_id);
                return null;
            }
        }
        /// <summary>
        /// The parameter order differs from the repository call, which takes company_id first and
        /// period_id before entity_id.
        /// </summary>
        public string GetScorecardPreviewTitle(int scorecard_id, int entity_id, int company_id, int period_id)
        {
            try
            {
                return scorecardManagementRepo.GetScorecardPreviewTitle(company_id, scorecard_id, period_id, entity_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:GetScorecardPreviewTitle", "Scorecard ID: " + scorecard_id + " |CompanyID: " + company_id);
                return null;
            }
        }
        /// <summary>
        /// The staging and draft triggers pass straight through with no try/catch, so repository
        /// exceptions reach the caller.
        /// </summary>
        public void TriggerScorecardStaging(int scorecardId)
        {
            scorecardManagementRepo.TriggerScorecardStaging(scorecardId);
        }
        public void TriggerScorecardDraft(int scorecardId)
        {
            scorecardManagementRepo.TriggerScorecardDraft(scorecardId);
        }

        /// <summary>
        /// Reads only the scorecard_id filter; without it, the repository is queried with
        /// scorecard_id 0.
        /// </summary>
        public dynamic SearchScorecardPeriodItems(int company_id, PagingQuery paging)
        {
            try
            {
                int currentPage = Int32.Parse(paging.pageIndex);
                int pageSize = Int32.Parse(paging.pageSize);
                int pageOffset = (currentPage - 1) * pageSize;

                int scorecard_id = 0;

                foreach (FilterNode filter in paging.filter)
                {
                    if (filter.key == "scorecard_id")
                    {
                        scorecard_id = Int32.Parse(filter.value);
                    }
                }


                List<ScorecardPeriodItem> periodItems = scorecardManagementRepo.SearchScorecardPeriodItems(company_id, scorecard_id, pageSize, pageOffset);
                return AddPeriodItemsPaging(periodItems, pageSize);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:SearchScorecardPeriodItems", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Same rounding-up totals as AddPaging, applied to period items.
        /// </summary>
        private dynamic AddPeriodItemsPaging(List<ScorecardPeriodItem> list, int pageSize)
        {
            int totalPages = 0;
            int totalRows = 0;
            if (list.Count > 0)
            {
                totalRows = Convert.ToInt32(list[0].RowsCount);
            }
            if (totalRows > 0)
            {
                totalPages = (totalRows / pageSize);
                int remainder = 0;
                int quotient = Math.DivRem(totalRows, pageSize, out remainder);
                if (remainder > 0)
                {
                    totalPages++;
                }
            }
            return new { totalPages, totalRows, list };
        }

        /// <summary>
        /// Stamps the company, last user and local time onto the caller's object, changing it in
        /// place, then writes it with the generic Update. Its other fields are written as the
        /// caller set them. Any exception is logged and returns false.
        /// </summary>
        public bool LockScorecardPeriodItem(ScorecardPeriodItem scorecardPeriodItem, int company_id, int person_id)
        {
            try
            {
                scorecardPeriodItem.company_id = company_id;
                scorecardPeriodItem.last_user = person_id;
                scorecardPeriodItem.last_update = DateTime.Now;
                scorecardPeriodItemRepository.Update(scorecardPeriodItem);

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:SaveRankingExclusion", "CompanyID: " + company_id);
                return false;
            }
        }
      
      
        /// <summary>
        /// Passes person, target_watcher_type and target_type unchanged to the owner/watcher query;
        /// null signals a logged failure.
        /// </summary>
        public List<ScorecardListDTO> GetScorecardListOwnerWatcher(int company_id, int person_id, int target_watcher_type, int target_type)
        {
            try
            {
                return scorecardManagementRepo.GetScorecardListOwnerWatcher(company_id, person_id, target_watcher_type, target_type);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:GetScorecardListOwnerWatcher", "CompanyID: " + company_id);
                return null;
            }
        }
        /// <summary>
        /// Store-based variant: a store id takes the place of the person id, and the other
        /// arguments pass through unchanged.
        /// </summary>
        public List<ScorecardListDTO> GetScorecardListManager(int company_id, int store_id, int target_watcher_type, int target_type)
        {
            try
            {
                return scorecardManagementRepo.GetScorecardListManager(company_id, store_id, target_watcher_type, target_type);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:GetScorecardListOwnerWatcher", "CompanyID: " + company_id);
                return null;
            }
        }
        /// <summary>
        /// This method and the list methods after it share one shape: they pass company and person
        /// to the matching repository query and return its list, or null after logging an
        /// exception.
        /// </summary>
        public List<ScorecardListDTO> GetScorecardListForDepartments(int company_id, int person_id)
        {
            try
            {
                return scorecardManagementRepo.GetScorecardListForDepartments(company_id, person_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:GetScorecardListForDepartments", "CompanyID: " + company_id);
                return null;
            }
        }
        public List<ScorecardListDTO> GetScorecardListForManagers(int company_id, int person_id)
        {
            try
            {
                return scorecardManagementRepo.GetScorecardListForManagers(company_id, person_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:GetScorecardListForPersonalWatchers", "CompanyID: " + company_id);
                return null;
            }
        }
        public List<ScorecardListDTO> GetScorecardListForPersonalWatchers(int company_id, int person_id)
        {
            try
            {
                return scorecardManagementRepo.GetScorecardListForPersonalWatchers(company_id, person_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:GetScorecardListForPersonalWatchers", "CompanyID: " + company_id);
                return null;
            }
        }
        public List<ScorecardListDTO> GetScorecardListForStoreWatchers(int company_id, int person_id)
        {
            try
            {
                return scorecardManagementRepo.GetScorecardListForStoreWatchers(company_id, person_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:GetScorecardListForStoreWatchers", "CompanyID: " + company_id);
                return null;
            }
        }
        public List<ScorecardListDTO> GetScorecardListForAreaWatchers(int company_id, int person_id)
        {
            try
            {
                return scorecardManagementRepo.GetScorecardListForAreaWatchers(company_id, person_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:GetScorecardListForAreaWatchers", "CompanyID: " + company_id);
                return null;
            }
        }
        public List<ScorecardListDTO> GetScorecardListForStoreRoles(int company_id, int person_id)
        {
            try
            {
                return scorecardManagementRepo.GetScorecardListForStoreRoles(company_id, person_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:GetScorecardListForStoreRoles", "CompanyID: " + company_id);
                return null;
            }
        }
        public List<ScorecardListDTO> GetScorecardListForAreaRoles(int company_id, int person_id)
        {
            try
            {
                return scorecardManagementRepo.GetScorecardListForAreaRoles(company_id, person_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:GetScorecardListForAreaRoles", "CompanyID: " + company_id);
                return null;
            }
        }
        public List<ScorecardListDTO> GetScorecardListForRoleRoles(int company_id, int person_id)
        {
            try
            {
                return scorecardManagementRepo.GetScorecardListForRoleRoles(company_id, person_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Service:ScorecardManagementService:GetScorecardListForRoleRoles", "CompanyID: " + company_id);
                return null;
            }
        }
    }
}

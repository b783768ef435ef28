/*
 * Produces Excel byte exports of fuel prices, sales budgets, financial budgets and filtered
 * competition records, imports a financial budget workbook, and calculates fuel pricing rule
 * results into an archive. The Dapper-based exports read a whole table by sizing a single page to
 * the table's row count, then hand the list to ExcelReport. The import turns workbook cells into
 * parameterised insert commands for a staging table, runs them in one transaction through
 * ExecuteFinancialInserts, and only then calls a stored procedure with the shared batch id.
 * CalculateRule checks a daily platt against company settings, then inserts or updates the archive
 * row for that rule and date. Every method catches its exceptions instead of throwing: the exports
 * and the import log and return null, ExecuteFinancialInserts returns a failed result, and
 * CalculateRule logs and returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using System.Globalization;
using System.Configuration;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.Data;
using SELMELIN.Data.Entity;
using SELMELIN.Utilities.Reporting;
using SELMELIN.Data.Data_Helpers;
using Newtonsoft.Json;
using System.Dynamic;
using System.Data;
using System.Data.SqlClient;
using SELMELIN.POCOs.RalreTroManagement.DapperRepoModels;
using C1.C1Excel;
using log4net;
using static SELMELIN.POCOs.Enums;

namespace SELMELIN.Data
{
    public partial class RalreTroManager
    {
        /// <summary>
        /// Builds an Excel workbook from every fuel price row read through SQLExecute, with no
        /// filter or ordering applied here. The connection is disposed before the export, so the
        /// workbook is built from the list already in memory.
        /// </summary>
        public byte[] FuelOverviewReport()
        {
            try
            {
                List<RalreTroFuelPrice> fls;
                using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    fls = db.Select<RalreTroFuelPrice>();
                }
                return new ExcelReport<RalreTroFuelPrice>().ExportExcel(fls, "FuelPriceOverview", true);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:FuelOverviewReport", string.Empty);
            }
            // Reached only after the catch has logged a failure, so callers must treat null as
            // "report could not be produced".
            return null;
        }
        public byte[] SalesBudgetReport()
        {
            try
            {
                // The repository reads from the MSSQLServices connection string and is given "id"
                // as its key column.
                SalesBudgetDapperRepo repo = new SalesBudgetDapperRepo(new DapperContext(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString()), "id");
                // The total row count becomes the page size below, so page 1 holds every row and
                // the export is not cut short; for example, 742 rows gives pageSize 742.
                int totalRows = repo.GetTotalCount();
                BTInfra.Data.PagingParams<string> param = new BTInfra.Data.PagingParams<string>();
                param.pageIndex = 1;
                param.pageSize = totalRows;
                // Rows are ordered by PL_Group before export.
                param.orderByColumns.Add("PL_Group");
                var sbs = repo.GetData(null, param).ToList();
                return new ExcelReport<RalreTroSalesBudget>().ExportExcel(sbs, "SalesBudget", true);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:SalesBudgetReport", string.Empty);
            }
            return null;
        }

        /// <summary>
        /// Exports competition records to Excel. It honours the sort and filters of the passed
        /// query but ignores its page position, because page 1 is sized to the full table count and
        /// so returns all matching rows.
        /// </summary>
        public byte[] CompanyCompetitionReport(PagingQuery Paging)
        {
            try
            {
                CompanyCompetitionDapperRepo repo = new CompanyCompetitionDapperRepo(new DapperContext(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString()), "record_id");
                var query = string.Empty;
                dynamic dynObject = new ExpandoObject();
                BTInfra.Data.PagingParams<string> param = new BTInfra.Data.PagingParams<string>();
                dynamic result;
                param.pageIndex = 1;
                param.pageSize = repo.GetTotalCount();
                param.orderByColumns.Add(Paging.SortFieldOr("record_id"));
                // Only the exact text "ASC" sorts ascending. "asc", null or any other value gives
                // descending order.
                param.orderByDesc = Paging.sortOrder == "ASC" ? false : true;
                if (Paging.filter.Count > 0)
                {
                    for (int i = 0; i < Paging.filter.Count; i++)
                    {
                        // The four date keys arrive as day/month/year text, and each is reparsed
                        // and rewritten as a round-trip ISO 8601 timestamp. Text that does not fit
                        // the exact pattern throws and ends in the catch, which returns null. The
                        // values are overwritten inside the caller's Paging object, so they no
                        // longer fit the pattern if the same object is passed in again.
                        if (Paging.filter[i].key.Equals("action_date_from")
                            || Paging.filter[i].key.Equals("action_date_to")
                            || Paging.filter[i].key.Equals("scheduled_date")
                            || Paging.filter[i].key.Equals("real_date"))
                        {
                            Paging.filter[i].value = DateTime.ParseExact(Paging.filter[i].value, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("o");
                        }
                    }
                    // dynObject and query are passed by ref so FiltersAndWhere can replace them.
                    // The resulting parameter object and query text then drive both the data read
                    // and the count.
                    FiltersAndWhere(ref dynObject, ref query, Paging);
                    result = repo.GetData(dynObject, query, pagingParams: param);
                    int totalRows = repo.GetTotalCount(dynObject, query, pagingParams: param);
                }
                else
                {
                    // Without filters, the whole table is read with the same ordering and the same
                    // full-size page.
                    repo.GetTotalCount(null, param);
                    result = repo.GetData(null, param).ToList<Competition>();
                }
                // Both branches end as a List<Competition> for the typed Excel export.
                var comps = Enumerable.ToList<Competition>(result as IEnumerable<Competition>);
                return new ExcelReport<Competition>().ExportExcel(comps, "Competition", true);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:SalesBudgetReport", string.Empty);
            }
            return null;
        }
        /// <summary>
        /// Follows the same pattern as the sales budget export: one page sized to the table count,
        /// with rows ordered by vessel.
        /// </summary>
        public byte[] FinancialBudgetReport()
        {
            try
            {
                FinancialBudgetDapperRepo repo = new FinancialBudgetDapperRepo(new DapperContext(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString()), "id");
                int totalRows = repo.GetTotalCount();
                BTInfra.Data.PagingParams<string> param = new BTInfra.Data.PagingParams<string>();
                param.pageIndex = 1;
                param.pageSize = totalRows;
                param.orderByColumns.Add("vessel");
                var sbs = repo.GetData(null, param).ToList();
                return new ExcelReport<RalreTroFinancialBudget>().ExportExcel(sbs, "FinancialBudget", true);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:FinancialBudgetReport", string.Empty);
            }
            return null;
        }
        /// <summary>
        /// Reads a financial budget workbook and stages one row per record code and header column
        /// into import_sync_hs_financial_budget. It then asks a stored procedure to apply the
        /// staged batch for the target month. A failed result is returned for a missing version, no
        /// data, failed inserts or a procedure reply other than "ok"; null is returned if an
        /// exception escapes.
        /// </summary>
        public ExcelImportResult ImportFinancialBudget(string filePath, string targetMonth, bool isDefault)
        {
            try
            {
                // One batch id tags every staged row from every sheet, so the stored procedure can
                // pick out exactly this import.
                Guid batchId = Guid.NewGuid();
                // The logged-in person's id is recorded as import_user on each staged row.
                int invokingUser = CurrentProfile.LoginUser.person_id;
                int totalRows = 0;
                int headerRow = 0;
                decimal decval = 0;
                string version = string.Empty;

                C1.C1Excel.C1XLBook xlBook = new C1.C1Excel.C1XLBook();
                xlBook.Load(filePath);
                System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
                nfi.NumberDecimalDigits = 3;
                nfi.NumberDecimalSeparator = ".";

                List<SqlCommand> commands = new List<SqlCommand>();
                // Only the seven sheets with these exact names are read; all other sheets are
                // skipped. A workbook containing none of them produces no commands.
                foreach (C1.C1Excel.XLSheet sheet in xlBook.Sheets)
                {
                    if (sheet.Name == "ΣΥΜΒΑΤΙΚΑ ΑΙΓΑΙΟΥ" ||
                       sheet.Name == "ΤΑΧΥΠΛΟΑ ΑΙΓΑΙΟΥ" ||
                       sheet.Name == "ΣΥΜΒΑΤΙΚΑ ΣΠΟΡΑΔΩΝ" ||
                       sheet.Name == "ΤΑΧΥΠΛΟΑ ΣΠΟΡΑΔΩΝ" ||
                       sheet.Name == "ΣΥΜΒΑΤΙΚΑ ΣΑΡΩΝΙΚΟΥ" ||
                       sheet.Name == "ΤΑΧΥΠΛΟΑ ΣΑΡΩΝΙΚΟΥ" ||
                       sheet.Name == "ΝΑΥΛΩΣΗ")
                    {
                        XLSheet _sheet = sheet;
                        headerRow = 0;
                        totalRows = _sheet.Rows.Count;
                        // Cell [0,0] holds the budget version, and a listed sheet with that cell
                        // empty stops the whole import before anything is written. Because version
                        // is reassigned for each sheet, the procedure call later receives the
                        // version of the last listed sheet processed.
                        if (_sheet[0, 0].Value != null)
                            version = _sheet[0, 0].Value.ToString();
                        else
                        {
                            return new ExcelImportResult("No Budget Version Specified for Sheet " + _sheet.Name, false, 0);
                        }

                        // headerRow starts at 0 and the loop breaks only once it is non-zero, so a
                        // filled row 0 is overwritten by the next filled row. The result is the
                        // first row below row 0 whose column 1 has text, or 0 if there is none.
                        for (int i = 0; i < _sheet.Rows.Count; i++)
                        {
                            if (headerRow != 0)
                                break;
                            if (_sheet[i, 1].Value != null && !string.IsNullOrEmpty(_sheet[i, 1].Value.ToString()))
                                headerRow = i;
                        }

                        int columns = _sheet.Columns.Count;

                        // Columns 3 to 30 are scanned, with row 3 holding their headers. A column
                        // whose row 3 cell is empty is skipped entirely.
                        for (int i = 3; i <= 30; i++)
                        {
                            if (_sheet[3, i].Value != null)
                            {
                                // Each row from headerRow downward whose column 1 (the record
                                // code) is filled becomes one staged insert per headed column. For
                                // example, 10 coded rows and 4 headed columns yield 40 commands.
                                for (int j = headerRow; j <= totalRows; j++)
                                {
                                    if (_sheet[j, 1].Value != null)
                                    {
                                        // Commands are built without a connection;
                                        // ExecuteFinancialInserts attaches one and runs them
                                        // together.
                                        SqlCommand cmd = new SqlCommand(@"INSERT INTO [dbo].[import_sync_hs_financial_budget]
                                                                      ([budget_version]
                                                                      ,[budget_month]
                                                                      ,[record_code]
                                                                      ,[vessel]
                                                                      ,[description]
                                                                      ,[value]
                                                                      ,[batch_id]
                                                                      ,[import_user]
                                                                      ,[import_sheet_name])
                                                                VALUES
                                                                      (@version
                                                                      ,@targetMonth
                                                                      ,@recordCode
                                                                      ,@vessel
                                                                      ,@description
                                                                      ,@value
                                                                      ,@batch_id
                                                                      ,@import_user_pid
                                                                      ,@sheetName)");
                                        cmd.Parameters.Add("@version", SqlDbType.NVarChar).Value = version;
                                        cmd.Parameters.Add("@targetMonth", SqlDbType.NVarChar).Value = targetMonth;
                                        cmd.Parameters.Add("@recordCode", SqlDbType.NVarChar).Value = _sheet[j, 1].Value == null ? "" : _sheet[j, 1].Value.ToString();
                                        // A column whose header is the literal Σύνολο is stored
                                        // with " - " and the sheet name appended, so that column
                                        // stays distinct between sheets.
                                        if (_sheet[3, i].Value.ToString() == "Σύνολο")
                                        {
                                            cmd.Parameters.Add("@vessel", SqlDbType.NVarChar).Value = _sheet[3, i].Value.ToString() + " - " + _sheet.Name.ToString();
                                        }
                                        else
                                        {
                                            cmd.Parameters.Add("@vessel", SqlDbType.NVarChar).Value = _sheet[3, i].Value;
                                        }
                                        // Column 2 supplies the description, stored as an empty
                                        // string when the cell is blank.
                                        cmd.Parameters.Add("@description", SqlDbType.NVarChar).Value = _sheet[j, 2].Value == null ? "" : _sheet[j, 2].Value.ToString();
                                        // Blank or non-numeric cells are stored as 0 rather than
                                        // skipped, so every coded row still gives one row per
                                        // headed column. decimal.TryParse here uses the current
                                        // culture.
                                        if (_sheet[j, i].Value != null
                                            && decimal.TryParse(_sheet[j, i].Value.ToString(), out decval))
                                        {
                                            cmd.Parameters.Add("@value", SqlDbType.Decimal).Value = decval;
                                        }
                                        else
                                        {
                                            cmd.Parameters.Add("@value", SqlDbType.Decimal).Value = decimal.Zero;
                                        }
                                        cmd.Parameters.Add("@batch_id", SqlDbType.UniqueIdentifier).Value = batchId;
                                        cmd.Parameters.Add("@import_user_pid", SqlDbType.Int).Value = invokingUser;
                                        // The sheet name is stored on every row, so rows with the
                                        // same code and header from different sheets can be told
                                        // apart.
                                        cmd.Parameters.Add("@sheetName", System.Data.SqlDbType.NVarChar).Value = _sheet.Name;
                                        commands.Add(cmd);
                                    }
                                }
                            }
                        }
                    }

                }
                // Nothing matched (no listed sheet, or no coded rows under headed columns), so
                // nothing was staged and the procedure is not called.
                if (commands.Count == 0)
                {
                    return new ExcelImportResult("No Valid Import Data Found.", false, 0);
                }
                // All staging inserts run in one transaction. On failure its message is returned
                // and the procedure is never called.
                ExcelImportResult insertOp = ExecuteFinancialInserts(commands);

                if (!insertOp.succeeded)
                    return insertOp;

                // The procedure reports back through an output varchar, and the trailing SELECT
                // turns it into the scalar read below.
                string query = @"DECLARE @result varchar(MAX)
                                                    EXEC BTImport_FinancialBudget @batchId, @targetMonth, @version, @result output
                                                    SELECT  @result";

                object result = new object();
                using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString()))
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand(query, conn))
                    {
                        // Allows the procedure up to 300 seconds, compared with the ADO.NET
                        // default of 30.
                        cmd.CommandTimeout = 300;
                        cmd.CommandType = CommandType.Text;
                        // The batch id is sent as text to match the NVarChar parameter type.
                        cmd.Parameters.Add("@batchId", SqlDbType.NVarChar).Value = batchId.ToString();
                        cmd.Parameters.Add("@targetMonth", SqlDbType.NVarChar).Value = targetMonth ?? string.Empty;
                        cmd.Parameters.Add("@version", SqlDbType.NVarChar).Value = version;
                        result = cmd.ExecuteScalar();
                    }
                    conn.Close();
                }

                // Only the exact reply "ok" counts as success, and the count reported is the
                // number of staged rows. Any other reply is passed back as the failure message.
                if (result.ToString() == "ok")
                    return new ExcelImportResult("Operation Completed.", true, commands.Count);
                else
                {
                    return new ExcelImportResult(result.ToString(), false, 0);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:ImportFinancialBudget", string.Empty);
            }
            return null;
        }
        /// <summary>
        /// Runs the given commands in order on one connection inside one transaction, so either
        /// every staged row is committed or none is. Each command is bound to this connection and
        /// transaction just before it runs. If any command fails, the transaction rolls back and
        /// the error message is returned. Success returns "ok" with a count of 0; the caller reads
        /// only succeeded.
        /// </summary>
        public ExcelImportResult ExecuteFinancialInserts(List<SqlCommand> cmds)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString()))
                {
                    conn.Open();
                    using (SqlTransaction tran = conn.BeginTransaction())
                    {
                        try
                        {
                            foreach (SqlCommand cmd in cmds)
                            {
                                cmd.Transaction = tran;
                                cmd.Connection = conn;
                                cmd.ExecuteNonQuery();
                            }
                            tran.Commit();
                        }
                        catch (Exception ex)
                        {
                            tran.Rollback();
                            return new ExcelImportResult(ex.Message, false, 0);
                        }
                    }
                    conn.Close();
                }
                return new ExcelImportResult("ok", true, 0);
            }
            catch (Exception ex)
            {
                return new ExcelImportResult(ex.Message, false, 0);
            }
        }
        /// <summary>
        /// Computes a pricing rule's result from one daily platt and stores it in the rule archive.
        /// It creates the archive row for that rule and date or updates the existing one. Nothing
        /// is written when validation fails, and exceptions are logged and swallowed, so the caller
        /// gets no signal either way.
        /// </summary>
        public void CalculateRule(RalreTroDailyPlatts currentPlatt, RalreTroParam currentRule
            , List<FuelType> Fuels, List<SELMELIN.POCOs.Port> Ports, List<Oiler> Oilers)
        {
            try
            {
                AuthorizationManager auth = new AuthorizationManager(db);
                // Settings are loaded for the platt's company.
                var settings = GetRalreTroSettingsByCompanyID(currentPlatt.company_id);
                RalreTroRuleArchive arc;
                decimal resultValue = 0;
                bool isDateValid = false;
                bool isTimeValid = false;
                // Time check: TimeSpan.Days counts whole days only, so a platt from 3 days 20
                // hours ago counts as 3 and passes a window of 3; a future-dated platt gives a
                // negative count and also passes. Date check: the platt must not predate the
                // rule's creation. Each failed check appends its reason to invalidMessage.
                string invalidMessage = string.Empty;

                //Validate Time
                if (((System.DateTime.Now - currentPlatt.platt_date).Days <= settings.platts_edit_time_window))
                    isTimeValid = true;
                else
                {
                    invalidMessage += "~ Not allowed by time window ~";
                }
                //Validate Date
                if (currentPlatt.platt_date >= currentRule.create_date)
                    isDateValid = true;
                else
                {
                    invalidMessage += "~ Not Allowed by Date Difference ~";
                }

                // bypass_restrictions skips both checks; otherwise both must pass.
                if (settings.bypass_restrictions || (isTimeValid && isDateValid))
                {
                    // Filters for the archive row of this rule on the platt's day, with the date
                    // given as dd/MM/yyyy text. The paging values are fixed to a single small
                    // page.
                    PagingExtender px = new PagingExtender()
                    {
                        totalPages = 1,
                        totalRows = 1,
                        pageIndex = 0,
                        pageSize = 10,
                        filter = new List<FilterNode>()
                        {
                            new FilterNode(string.Empty,string.Empty,string.Empty,string.Empty){
                                key = "rule_id",
                                mark = "equals",
                                value = currentRule.param_id.ToString()
                            },
                             new FilterNode(string.Empty,string.Empty,string.Empty,string.Empty){
                                key = "reference_date",
                                mark = "equals",
                                value = currentPlatt.platt_date.ToString("dd/MM/yyyy")
                            }
                            
                        },
                        sort = new List<SortNode>(),
                        quickFilter = new List<FilterNode>()
                    };
                    using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        // The query text is generated for PostgreSQL syntax. A null result means
                        // no archive row exists yet for this rule and date.
                        arc = db.Select<RalreTroRuleArchive>(px.GetExtender<RalreTroRuleArchive>(dbType.PostgreSQL), true);
                        if (arc == null)
                        {
                            // A new row gets archive_id -1 before insert, and its period is taken
                            // from the rule itself, whereas the update branch looks the period up
                            // by date. Fuel, oiler and port codes come from the passed lists; an
                            // id missing from a list makes the lookup throw, which lands in the
                            // catch and writes nothing.
                            arc = new RalreTroRuleArchive()
                            {
                                archive_id = -1,
                                coefficient = currentRule.param_value,
                                fixing_price = currentPlatt.fixing_price,
                                fuel_code = Fuels.Find(f => f.fuel_id == currentRule.fuel_id).fuel_code,
                                fuel_id = currentRule.fuel_id,
                                oiler_code = ((from o in Oilers where o.oiler_id == currentRule.oiler_id select o).FirstOrDefault()).oiler_code,
                                oiler_id = currentRule.oiler_id,
                                port_code = ((from p in Ports where p.port_id == currentRule.port_id select p).FirstOrDefault()).port_code,
                                port_id = currentRule.port_id,
                                reference_date = currentPlatt.platt_date,
                                rule_code = currentRule.param_code,
                                rule_id = currentRule.param_id,
                                fuel_hs_price = currentPlatt.fuel_hs,
                                fuel_ls_price = currentPlatt.fuel_ls,
                                gas_oil_price = currentPlatt.gas_oil,
                                period_id = currentRule.rule_period_id,
                                ifo_180_ls_price = currentPlatt.ifo_180_ls,
                                last_update = System.DateTime.Now,
                                company_id = currentPlatt.company_id,
                                mgo_01_ld_price = currentPlatt.mgo_01_ld
                            };

                            // The fuel id picks which platt price the coefficient is added to: 5
                            // gas oil, 6 HS fuel, 7 LS fuel, 8 IFO 180 LS, 10 MGO. The sum is
                            // divided by 1000 and rounded to 5 places with halves away from zero.
                            // For example, 650.2 + 12.4 gives 0.6626, and a sum of 123.455 gives
                            // 0.12346. Any other fuel id leaves the result at 0.
                            if (currentRule.fuel_id == 5)
                            {
                                resultValue = Math.Round((currentPlatt.gas_oil + currentRule.param_value) / 1000, 5, MidpointRounding.AwayFromZero);
                            }
                            else if (currentRule.fuel_id == 6)
                            {
                                resultValue = Math.Round((currentPlatt.fuel_hs + currentRule.param_value) / 1000, 5, MidpointRounding.AwayFromZero);
                            }
                            else if (currentRule.fuel_id == 7)
                            {
                                resultValue = Math.Round((currentPlatt.fuel_ls + currentRule.param_value) / 1000, 5, MidpointRounding.AwayFromZero);
                            }
                            else if (currentRule.fuel_id == 8)
                            {
                                resultValue = Math.Round((currentPlatt.ifo_180_ls + currentRule.param_value) / 1000, 5, MidpointRounding.AwayFromZero);
                            }
                            else if (currentRule.fuel_id == 10)
                            {
                                resultValue = Math.Round((currentPlatt.mgo_01_ld + currentRule.param_value) / 1000, 5, MidpointRounding.AwayFromZero);
                            }

                            arc.rule_result_dollar = resultValue;
                            // The euro value divides the dollar value by the fixing price, without
                            // rounding; e.g. 0.6626 / 1.1 ≈ 0.60236. A zero or negative fixing
                            // price divides by 1, so euro then equals dollar.
                            arc.rule_result_euro = resultValue / (currentPlatt.fixing_price > 0 ? currentPlatt.fixing_price : 1);
                            // arc is replaced by the row returned from Insert.
                            arc = db.Insert<RalreTroRuleArchive>(arc);
                        }
                        else
                        {
                            // Reads every rule period and keeps the first whose valid_from to
                            // valid_until range, inclusive at both ends, contains the platt date.
                            // If none does, reading its period_id below throws and the update is
                            // abandoned.
                            var currentPeriod = ((from p in db.Select<RalreTroRulePeriod>() as List<RalreTroRulePeriod>
                                                  where p.valid_from <= currentPlatt.platt_date && p.valid_until >= currentPlatt.platt_date
                                                  select p).FirstOrDefault());
                            // The existing archive_id and reference_date are kept, and every other
                            // field is refreshed from the current rule and platt. Running again
                            // for the same rule and date therefore overwrites the earlier result.
                            arc.coefficient = currentRule.param_value;
                            arc.fixing_price = currentPlatt.fixing_price;
                            arc.fuel_code = Fuels.Find(f => f.fuel_id == currentRule.fuel_id).fuel_code;
                            arc.fuel_id = currentRule.fuel_id;
                            arc.oiler_code = ((from o in Oilers where o.oiler_id == currentRule.oiler_id select o).FirstOrDefault()).oiler_code;
                            arc.oiler_id = currentRule.oiler_id;
                            arc.port_code = ((from p in Ports where p.port_id == currentRule.port_id select p).FirstOrDefault()).port_code;
                            arc.port_id = currentRule.port_id;
                            arc.rule_code = currentRule.param_code;
                            arc.rule_id = currentRule.param_id;
                            arc.fuel_hs_price = currentPlatt.fuel_hs;
                            arc.fuel_ls_price = currentPlatt.fuel_ls;
                            arc.gas_oil_price = currentPlatt.gas_oil;
                            arc.ifo_180_ls_price = currentPlatt.ifo_180_ls;
                            arc.period_id = currentPeriod.period_id;
                            arc.last_update = System.DateTime.Now;
                            arc.company_id = currentPlatt.company_id;
                            arc.mgo_01_ld_price = currentPlatt.mgo_01_ld;

                            // Uses the same price selection and rounding as the insert branch.
                            if (currentRule.fuel_id == 5)
                            {
                                resultValue = Math.Round((currentPlatt.gas_oil + currentRule.param_value) / 1000, 5, MidpointRounding.AwayFromZero);
                            }
                            if (currentRule.fuel_id == 6)
                            {
                                resultValue = Math.Round((currentPlatt.fuel_hs + currentRule.param_value) / 1000, 5, MidpointRounding.AwayFromZero);
                            }
                            if (currentRule.fuel_id == 7)
                            {
                                resultValue = Math.Round((currentPlatt.fuel_ls + currentRule.param_value) / 1000, 5, MidpointRounding.AwayFromZero);
                            }
                            else if (currentRule.fuel_id == 8)
                            {
                                resultValue = Math.Round((currentPlatt.ifo_180_ls + currentRule.param_value) / 1000, 5, MidpointRounding.AwayFromZero);
                            }
                            else if (currentRule.fuel_id == 10)
                            {
                                resultValue = Math.Round((currentPlatt.mgo_01_ld + currentRule.param_value) / 1000, 5, MidpointRounding.AwayFromZero);
                            }

                            arc.rule_result_dollar = resultValue;
                            arc.rule_result_euro = resultValue / (currentPlatt.fixing_price > 0 ? currentPlatt.fixing_price : 1);

                            // arc is replaced by the saved row returned from Update.
                            arc = db.Update<RalreTroRuleArchive>(arc);
                        }

                    }
                }
                else
                {
                    // A validation failure is logged at INFO with the platt and rule ids and every
                    // reason collected.
                    Logger bt = new Logger();
                    bt.LogMessage(LogType.INFO, LogModule.RalreTroManagement, "RalreTroManager:CalculateRule failed validation ", "Platt ID: " + currentPlatt.platts_id + ", Rule ID: " + currentRule.param_id + " | Message:" + invalidMessage);
                }
            }
            catch (Exception ex)
            {
                // Errors go to both ErrorHandler and the module logger, and the exception is not
                // rethrown.
                Logger bt = new Logger();
                ErrorHandler.ErrorLog(ex.Message, "Data:RalreTroManager:CalculateRule", string.Empty);
                bt.LogMessage(LogType.ERROR, LogModule.RalreTroManagement, "RalreTroManager:CalculateRule exception: ", ex.Message);
            }
        }
    }
}

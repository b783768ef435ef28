/*
 * Holds the lookup and paged-search queries behind scorecard KPIs, fiscal periods, GV locks and
 * exclusions, KPI scales, KPI category messages, download file paths and uploaded import files.
 * Three data-access styles are mixed: plain ADO.NET filling a DataTable that is then projected
 * into POCO lists, Dapper repositories driven by PagingParams, and Binarytree SQLExecute driven by
 * a PagingExtender. Each method opens and disposes its own connection. Every method catches all
 * exceptions, logs them through ErrorHandler.ErrorLog with a location tag, and returns null, so
 * callers must treat null as failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data.Configuration;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using Binarytree.Data.Enums;
using System.Data.SqlClient;
using System.Data;
using System.Runtime.InteropServices;
using System.Configuration;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Scorecards;
using System.Dynamic;
using SELMELIN.Data;






namespace SELMELIN.Data
{
    public partial class SearchEngine
    {
        /// <summary>
        /// Returns the KPIs of one scorecard that allow at least one kind of Excel import. KPIs
        /// with all four flags off are filtered out by the WHERE clause, so they never reach the
        /// projection.
        /// </summary>
        public dynamic SearchScorecardKPI(int ScorecardID)
        {
            try
            {
                DataTable dt = new DataTable();
                // The integer scorecard ID is formatted straight into the SQL text. The id and
                // description aliases here must match the names read by Field below.
                string query = string.Format(@"SELECT KPI_ID AS id, Title AS description,
															AllowExcelImport_PeriodActual,
															AllowExcelImport_PeriodTarget,
															AllowExcelImport_QuarterActual,
															AllowExcelImport_QuarterTarget
													FROM [dbo].[SCORE_ScoreCards_KPI]
													WHERE ScoreCard_ID = {0} AND (
															AllowExcelImport_PeriodActual = 1 OR AllowExcelImport_PeriodTarget = 1 OR
															AllowExcelImport_QuarterActual = 1 OR AllowExcelImport_QuarterTarget = 1);", ScorecardID);
                // If no MSSQLServices connection string is configured, the indexer returns null
                // and ToString throws, which ends in the catch block and a null result.
                using (SqlConnection sqlCon = new SqlConnection(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString()))
                {
                    sqlCon.Open();
                    using (SqlCommand command = new SqlCommand(query, sqlCon))
                    {
                        using (SqlDataAdapter sqlDa = new SqlDataAdapter(command))
                        {
                            // The connection was opened above, so Fill leaves it open; the using
                            // blocks close and dispose it.
                            sqlDa.Fill(dt);
                        }
                    }
                }

                // A NULL in any of the four flag columns makes Field<bool> throw, and the whole
                // call then returns null. A NULL Title just gives a null description.
                return dt.AsEnumerable().Select(m => new ScorecardKPIExcelImportList()
                {
                    id = m.Field<int>("id"),
                    description = m.Field<string>("description"),
                    AllowExcelImport_PeriodActual = m.Field<bool>("AllowExcelImport_PeriodActual"),
                    AllowExcelImport_PeriodTarget = m.Field<bool>("AllowExcelImport_PeriodTarget"),
                    AllowExcelImport_QuarterActual = m.Field<bool>("AllowExcelImport_QuarterActual"),
                    AllowExcelImport_QuarterTarget = m.Field<bool>("AllowExcelImport_QuarterTarget")
                }).ToList();
            }
            catch (Exception ex)
            {
                // Errors return null rather than an empty list, so a null result cannot be told
                // apart from a failed lookup unless the log is checked.
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchScorecardKPI", "Scorecard ID: " + ScorecardID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Lists the company's fiscal periods that are marked for Excel import, read from
        /// PostgreSQL through the Npgsql provider. ScorecardID is used only in the error log and
        /// does not narrow the query.
        /// </summary>
        public dynamic SearchScorecardPeriod(int ScorecardID, int companyID)
        {
            try
            {
                DataTable dt = new DataTable();


                BTInfra.Data.Dapper.DapperContext db = new BTInfra.Data.Dapper.DapperContext(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql");
                // string.Format has no placeholders here; the integer company ID is concatenated
                // in. Ordering by datefrom and then period_code keeps the periods in date order,
                // with the code breaking ties.
                var sSQL = string.Format("select period_id as id,period_code AS Fiscal_Period from company_fiscal_periods where company_id = " + companyID + " and show_in_excel_import=true" + " order by datefrom, period_code  ");


                using (var cn = db.conn)
                using (var cmd = db.dbFact.CreateCommand())
                using (var adapter = db.dbFact.CreateDataAdapter())
                {
                    // The cast is needed because DbCommand.Connection takes a DbConnection.
                    cmd.Connection = (System.Data.Common.DbConnection)cn;
                    cmd.CommandText = sSQL;
                    adapter.SelectCommand = cmd;
                    // Fill opens the connection itself if it is closed and restores its prior
                    // state afterwards.
                    adapter.Fill(dt);
                }
                // Field<int> needs period_id to come back as a 32-bit integer; any other column
                // type throws and the method returns null.
                return dt.AsEnumerable().Select(m => new Generic_ListItem()
                {
                    id = m.Field<int>("id"),
                    description = m.Field<string>("Fiscal_Period")
                }).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchScorecardPeriod", "ScorecardID: " + ScorecardID.ToString());
                return null;
            }
        }

        /// <summary>
        /// Pages through GV lock rows with a Dapper repository keyed on ScoreCard_ID. It returns
        /// the page count, the total row count and the items. LoginUser and language are not read.
        /// </summary>
        public dynamic SearchScorecardGVLocks(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                var repo = new ScorecardGVLocksDapperRepo(new BTInfra.Data.Dapper.DapperContext(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString(), "System.Data.SqlClient"),"ScoreCard_ID");
                string filters = string.Empty;
                dynamic results;
                dynamic filterParams = new ExpandoObject();

                var totalRecords = 0;
                int totalPages = 0;
                BTInfra.Data.PagingParams<string> pagingparams = new BTInfra.Data.PagingParams<string>();
                // Non-numeric or missing paging values make int.Parse throw, so the call logs the
                // error and returns null.
                pagingparams.pageIndex = int.Parse(Paging.pageIndex);
                pagingparams.pageSize = int.Parse(Paging.pageSize);
                pagingparams.orderByColumns.Add(Paging.SortFieldOr("ScoreCard_ID"));
                // Only the exact string "ASC" sorts ascending. "asc", an empty value or anything
                // else sorts descending.
                pagingparams.orderByDesc = Paging.sortOrder == "ASC" ? false : true;

                if (Paging.filter.Count > 0)
                {
                    // FiltersAndWhere fills both the parameter object and the WHERE text through
                    // ref. Both are then passed to GetData and to GetTotalCount, so the count
                    // covers the same rows as the items.
                    FiltersAndWhere(ref filterParams, ref filters, Paging);
                    results = repo.GetData(filterParams, filters, pagingParams: pagingparams);
                    totalRecords = repo.GetTotalCount(filterParams, filters, pagingParams: pagingparams);
                }
                else
                {
                    totalRecords = repo.GetTotalCount(null, pagingparams);
                    // The unfiltered branch materializes the rows with ToList, while the filtered
                    // branch keeps whatever GetData returns.
                    results = repo.GetData(null, pagingparams).ToList();
                }

                // Rounds up. For example, 23 records at pageSize 10 gives ceiling(2.3) = 3 pages.
                // A pageSize of zero or less is treated as 1, so the page count equals the record
                // count.
                totalPages = (int)Math.Ceiling((double)totalRecords / ((int.Parse(Paging.pageSize) > 0 ? int.Parse(Paging.pageSize) : 1)));
                // With no records the division gives 0, and the result is raised to 1 so there is
                // always at least one page.
                totalPages = totalPages > 0 ? totalPages : 1;

                return new { totalPages, totalrows = totalRecords, items = results };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchScorecardGVLocks", "");
                return null;
            }
        }
      
        /// <summary>
        /// Works like the GV locks search against the exclusion repository, with one extra rule for
        /// the IsNotHere filter.
        /// </summary>
        public dynamic SearchScorecardGVExclusion(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                var repo = new ScorecardGVExclusionDapperRepo(new BTInfra.Data.Dapper.DapperContext(ConfigurationManager.ConnectionStrings["MSSQLServices"].ToString(), "System.Data.SqlClient"), "ScoreCard_ID");
                string filters = string.Empty;
                dynamic results;
                dynamic filterParams = new ExpandoObject();

                var totalRecords = 0;
                int totalPages = 0;
                BTInfra.Data.PagingParams<string> pagingparams = new BTInfra.Data.PagingParams<string>();
                pagingparams.pageIndex = int.Parse(Paging.pageIndex);
                pagingparams.pageSize = int.Parse(Paging.pageSize);
                pagingparams.orderByColumns.Add(Paging.SortFieldOr("ScoreCard_ID"));
                pagingparams.orderByDesc = Paging.sortOrder == "ASC" ? false : true;

                if (Paging.filter.Count > 0)
                {
                    FiltersAndWhere(ref filterParams, ref filters, Paging);

                    // Rows whose IsNotHere is NULL should count as "0", so the equality is
                    // widened. For example, "IsNotHere" = @IsNotHere0 becomes ("IsNotHere" =
                    // @IsNotHere0 OR IsNotHere IS NULL ), where $0 is the whole match. The \b
                    // stops a parameter such as @IsNotHere01 from matching. If the generated text
                    // has another shape, the filters are left unchanged.
                    if (Paging.filter.Any(x => x.key == "IsNotHere" && x.value == "0"))
                    {
                        filters = System.Text.RegularExpressions.Regex.Replace(filters, @"""IsNotHere""\s*=\s*@IsNotHere0\b", "($0 OR IsNotHere IS NULL )");
                    }

                    results = repo.GetData(filterParams, filters, pagingParams: pagingparams);
                    totalRecords = repo.GetTotalCount(filterParams, filters, pagingParams: pagingparams);
                }
                else
                {
                    totalRecords = repo.GetTotalCount(null, pagingparams);
                    results = repo.GetData(null, pagingparams).ToList();
                }

                totalPages = (int)Math.Ceiling((double)totalRecords / ((int.Parse(Paging.pageSize) > 0 ? int.Parse(Paging.pageSize) : 1)));
                totalPages = totalPages > 0 ? totalPages : 1;

                return new { totalPages, totalrows = totalRecords, items = results };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchScorecardGVExclusion", "");
                return null;
            }
        }

        /// <summary>
        /// Pages through KPI scales with Binarytree SQLExecute. The caller's PagingQuery is changed
        /// in place: a "folder" filter is renamed to "status", and a company_id filter is appended
        /// on every call. Reusing the same object therefore stacks duplicate company filters.
        /// </summary>
        public dynamic SearchScorecardKPIScales(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                var folder = Paging.filter.FirstOrDefault(f => f.key == "folder");
                if (folder != null) folder.key = "status";
                // The company comes from CurrentProfile.LoginUser, not from the LoginUser
                // parameter.
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                // By default the newest order_number comes first. The object initializer overrides
                // the constructor's ascending direction.
                List<SortNode> oSorting = new List<SortNode>
                {
                    new SortNode("", dbSortDirection.sdAscending){key = "order_number", order = dbSortDirection.sdDescending}
                };
                // A null sortField throws here and the call returns null. An explicit sort
                // replaces the default rather than adding to it, and only "DESC" in any letter
                // case sorts descending.
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    oSorting = new List<SortNode>
                    {
                        new SortNode("", dbSortDirection.sdAscending){key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.sdDescending : dbSortDirection.sdAscending}
                    };
                }
                // A totalPages of zero or less is sent as 1. The filters are copied into the
                // Binarytree FilterNode type that the extender expects.
                PagingExtender pagingConfig = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = oSorting,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic oResult = new ExpandoObject();

                using (Binarytree.Data.SQLExecute o = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    oResult = o.Select<ScorecardKPIScale>(pagingConfig.GetExtender<ScorecardKPIScale>(), false);
                }
                return oResult;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchScorecardKPIScales", "");
                return null;
            }
        }

        /// <summary>
        /// Same flow as the KPI scales search, for KPI category messages, with the newest
        /// create_date first by default.
        /// </summary>
        public dynamic SearchScorecardKPICategoryMessages(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                var folder = Paging.filter.FirstOrDefault(f => f.key == "folder");
                if (folder != null) folder.key = "status";
                // As above, this appends to the caller's filter list, so repeated calls with one
                // PagingQuery add the company filter again.
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() });
                List<SortNode> oSorting = new List<SortNode>
                {
                    new SortNode("", dbSortDirection.sdAscending){key = "create_date", order = dbSortDirection.sdDescending}
                };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    oSorting = new List<SortNode>
                    {
                        new SortNode("", dbSortDirection.sdAscending){key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.sdDescending : dbSortDirection.sdAscending}
                    };
                }
                PagingExtender pagingConfig = new PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = int.Parse(Paging.pageSize),
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode("", "", "", "") { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = oSorting,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };

                dynamic oResult = new ExpandoObject();

                using (Binarytree.Data.SQLExecute o = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    oResult = o.Select<ScorecardKPICategoryMessage>(pagingConfig.GetExtender<ScorecardKPICategoryMessage>(), false);
                }
                return oResult;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchScorecardKPICategoryMessages", "");
                return null;
            }
        }

        /// <summary>
        /// Looks up the stored path of a download file by its code.
        /// </summary>
        public string GetFilePathByCode(string code)
        {
            try
            {
                // Doubling single quotes keeps the code inside the SQL string literal: a'b becomes
                // 'a''b'. A null code throws on Replace and the method returns null.
                var SQL = string.Format("SELECT * FROM sys_dload_files WHERE code = '{0}'", code.Replace("'", "''"));
                dynamic oResult = new ExpandoObject();

                using (Binarytree.Data.SQLExecute o = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    oResult = o.Query<SELMELIN.POCOs.Company.DLoadFiles>(SQL);
                }
                // Only the first matching row is used. With no match, indexing the empty result
                // throws, so a missing code also yields null. The log tag names GetFileByCode.
                return ((SELMELIN.POCOs.Company.DLoadFiles)oResult[0]).path;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:GetFileByCode", "");
                return null;
            }
        }

        /// <summary>
        /// Returns every uploaded import file for one entity type. The result is an empty list when
        /// nothing matches, and null only on error.
        /// </summary>
        public List<ImportHeaderUploadedFiles> GetUploadedFiles(int entity_type)
        {
            try
            {
                List<ImportHeaderUploadedFiles> result = null;
                using (Binarytree.Data.SQLExecute o = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = o.Query<ImportHeaderUploadedFiles>("select * from import_header_uploaded_files where entity_type = " + entity_type);
                }
                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:GetUploadedFiles", "");
                return null;
            }
        }

        /// <summary>
        /// Static, so it can be called without a SearchEngine instance. It still uses the shared
        /// ConnectionHelpers connection info.
        /// </summary>
        public static ImportHeaderUploadedFiles GetFileBytesOfExcel(string batch_id)
        {
            try
            {
                ImportHeaderUploadedFiles result = null;
                using (Binarytree.Data.SQLExecute o = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // new Guid rejects a null or malformed batch_id before any query runs, and
                    // that ends in null. Formatting the Guid back into the SQL gives the
                    // hyphenated form. FirstOrDefault returns null when no row matches, so null
                    // means either not found or failed.
                    result = o.Query<ImportHeaderUploadedFiles>("select * from import_header_uploaded_files where batch_id = '" + new Guid(batch_id) + "'").FirstOrDefault();
                }
                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:GetFileBytesOfExcel", "");
                return null;
            }
        }
    }
}

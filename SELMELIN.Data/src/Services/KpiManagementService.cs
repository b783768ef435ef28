/*
 * Service layer for KPI definitions that forwards saves, duplications, searches and lookups to a
 * KpiManagementRepository. When a duplicated KPI uses the Scale calculation type, it also copies
 * scale items through a KpiManagementScaleItemRepository. Paged searches turn the 1-based page
 * index into a row offset, pass along a filter fragment built from the paging filters, and wrap
 * the returned list with page and row totals after filling calculation_name and incremental_name
 * from enum descriptions. Every public method catches exceptions, logs them through
 * ErrorHandler.ErrorLog and returns null or false instead of rethrowing. Scorecard KPI removal
 * bypasses both repositories and runs its own UPDATE through SQLExecute.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using static SELMELIN.POCOs.Enums;
using Npgsql;
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using ScorecardsNew = SELMELIN.POCOs.ScorecardsNew;

namespace SELMELIN.Data.Services
{
    public class KpiManagementService
    {
        #region PROPERTIES  --------------------------------------------------------------

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        KpiManagementRepository kpiManagementRepo { get; set; }
        KpiManagementScaleItemRepository kpiManagementScaleItemRepository { get; set; }

        #endregion

        #region CONSTRUCTORS   -----------------------------------------------------------

        /// <summary>
        /// Only dbConnString and dbProvider reach the repositories; both repositories get that same
        /// pair and "id" as their third argument.
        /// </summary>
        public KpiManagementService(string dbConnString, string dbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.kpiManagementRepo = new KpiManagementRepository(dbconnstr, dbprovider, "id");
            this.kpiManagementScaleItemRepository = new KpiManagementScaleItemRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Chains to the four-argument constructor with null for the files connection string and
        /// provider.
        /// </summary>
        public KpiManagementService(string dbConnString, string dbProvider)
            : this(dbConnString, dbProvider, null, null)
        {
        }

        /// <summary>
        /// Leaves both repositories unset, so every public method except DeleteScorecardKPI, which
        /// opens its own connection, ends up in its catch block.
        /// </summary>
        public KpiManagementService()
        {

        }

        #endregion

        #region METHODS     --------------------------------------------------------------

        /// <summary>
        /// Saves through the repository's SaveDataDeepTransaction and returns the stored object. A
        /// null result is turned into an exception so the same catch block logs it, and the caller
        /// gets null for any failure.
        /// </summary>
        public ScorecardsNew.KpiManagement SaveKpiManagement(ScorecardsNew.KpiManagement data, int person_id, int company_id)
        {
            try
            {
                data = kpiManagementRepo.SaveDataDeepTransaction(data, person_id, company_id);

                if (data == null)
                {
                    throw new Exception("KpiManagement null after SaveDataDeep::KpiManagementService.SaveKpiManagement");
                }
                else
                {
                    return data;
                }
            }
            catch (Exception e)
            {
                // data?.id keeps the log line from throwing, since data may be the null the
                // repository returned.
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:KpiManagementService:SaveKpiManagement", "ID: " + data?.id + " |PersonID: " + person_id + " |CompanyID: " + company_id);

                return null;
            }
        }

        /// <summary>
        /// Clones a KPI by resetting the passed object and saving it as new, so the caller's object
        /// is changed in place. For example, id 12 titled "Sales" becomes id 0 titled "Copy of
        /// Sales" before the save.
        /// </summary>
        public bool DuplicateKpiManagement(ScorecardsNew.KpiManagement data, int company_id, int person_id)
        {
            try
            {
                // The original id is kept here because the object is reset below, and scale items
                // must be copied from it.
                int old_id = data.id;
                data.State = BTInfra.Data.State.New;
                data.id = 0;
                data.title = "Copy of "+ data.title;

                data = kpiManagementRepo.SaveDataDeepTransaction(data, person_id, company_id);

                if (data == null)
                {
                    throw new Exception("KpiManagement null after SaveDataDeep::KpiManagementService.SaveKpiManagement");
                }
                else
                {
                    // Scale items live in their own repository and are copied only for Scale-type
                    // KPIs, from old_id to the id returned by the save.
                    if(data.calculation_type_id == (int)SELMELIN.POCOs.Enums.CalculationType.Scale)
                    {
                        kpiManagementScaleItemRepository.DuplicateKpiScaleItem(old_id, data.id, company_id, person_id);
                    }
                    // If the scale item copy throws, the catch returns false, while the KPI copy
                    // saved above is not undone here.
                    return true;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:KpiManagementService:SaveKpiManagement", "ID: " + data?.id + " |PersonID: " + person_id + " |CompanyID: " + company_id);

                return false;
            }
        }
        

        /// <summary>
        /// pageIndex is 1-based, so pageIndex "3" with pageSize "20" gives offset (3-1)*20 = 40.
        /// Non-numeric strings make int.Parse throw, which is logged and returns null.
        /// </summary>
        public object SearchKpiManagement(int company_id, PagingQuery paging)
        {
            try
            {
                int offSet = int.Parse(paging.pageIndex);
                int pageSize = int.Parse(paging.pageSize);
                int offset1 = (offSet - 1) * pageSize;

                // Builds optional filter clauses from paging.filter, each on a column prefixed
                // with "k."; with no usable filters the fragment is empty.
                string queryToAdd = ConstructWhereForSearchKpi(paging, "k.");

                List<ScorecardsNew.KpiManagement> list = kpiManagementRepo.GetKpiList(company_id, pageSize, offset1, queryToAdd);

                // The result is an anonymous object with pageCount, totalCount and list.
                return AddPagingEnums(list, pageSize);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Service:KpiManagementService:SearchKpiManagement", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Uses the same paging arithmetic as SearchKpiManagement, but without filters, and calls
        /// GetKpiHistory for one kpi_id.
        /// </summary>
        public object SearchKpiManagementHistory(int company_id, int kpi_id, PagingQuery paging)
        {
            try
            {
                int offSet = int.Parse(paging.pageIndex);
                int pageSize = int.Parse(paging.pageSize);
                int offset1 = (offSet - 1) * pageSize;

                List<ScorecardsNew.KpiManagement> list = kpiManagementRepo.GetKpiHistory(company_id, kpi_id, pageSize, offset1);

                return AddPagingEnums(list, pageSize);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Service:KpiManagementService:SearchKpiManagementHistory", "CompanyID: " + company_id);
                return null;
            }
        }
        

        /// <summary>
        /// Pass-through that returns what the repository gives, or null after logging if it throws.
        /// </summary>
        public object GetAllForImport(int company_id)
        {
            try
            {
                return kpiManagementRepo.GetAllForImport(company_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Service:KpiManagementService:GetAllForImport", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Loads one KPI and adds readable names: calculation_name always, and incremental_name
        /// only when incremental_type has a value. A null kpi throws on the first property access
        /// and ends as a logged null.
        /// </summary>
        public object GetKpiForImport(int company_id, int kpi_id)
        {
            try
            {
                var kpi = kpiManagementRepo.GetKpiForImport(company_id, kpi_id);

                SELMELIN.POCOs.Enums.CalculationType enum_add = (SELMELIN.POCOs.Enums.CalculationType)kpi.calculation_type_id;
                kpi.calculation_name = SELMELIN.POCOs.Enums.GetEnumDescription(enum_add);

                if (kpi.incremental_type.HasValue)
                {
                    SELMELIN.POCOs.Enums.IncrementalType enum_add1 = (SELMELIN.POCOs.Enums.IncrementalType)kpi.incremental_type.Value;
                    kpi.incremental_name = SELMELIN.POCOs.Enums.GetEnumDescription(enum_add1);
                }

                return kpi;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Service:KpiManagementService:SearchKpiManagementHistory", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Pass-through to the repository; any exception is logged and yields null.
        /// </summary>
        public object GetKpisByScorecardId(int company_id, int scorecard_id)
        {
            try
            {
                return kpiManagementRepo.GetKpisByScorecardId(company_id, scorecard_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Service:KpiManagementService:SearchKpiManagementHistory", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// param is handed to the repository unchanged; any exception is logged and yields null.
        /// </summary>
        public object GetKpisByScorecardIdSearch(int company_id, int scorecard_id, string param)
        {
            try
            {
                return kpiManagementRepo.GetKpisByScorecardIdSearch(company_id, scorecard_id, param);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Service:KpiManagementService:SearchKpiManagementHistory", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Pass-through to the repository; any exception is logged and yields null.
        /// </summary>
        public object GetAllKpiByCategory(int company_id, int category_id)
        {
            try
            {
                return kpiManagementRepo.GetAllKpiByCategory(company_id, category_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Service:KpiManagementService:GetAllKpiByCategory", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Fills enum names on each row, then derives the totals. totalCount comes from RowsCount
        /// on the first row, so each row is expected to carry the total of the whole query rather
        /// than of the page.
        /// </summary>
        private object AddPagingEnums(List<ScorecardsNew.KpiManagement> list, int pageSize)
        {
            foreach (ScorecardsNew.KpiManagement k in list)
            {
                SELMELIN.POCOs.Enums.CalculationType enum_add = (SELMELIN.POCOs.Enums.CalculationType)k.calculation_type_id;
                k.calculation_name = SELMELIN.POCOs.Enums.GetEnumDescription(enum_add);

                if (k.incremental_type.HasValue)
                {
                    SELMELIN.POCOs.Enums.IncrementalType enum_add1 = (SELMELIN.POCOs.Enums.IncrementalType)k.incremental_type.Value;
                    k.incremental_name = SELMELIN.POCOs.Enums.GetEnumDescription(enum_add1);
                }
            }
            int pageCount = 0;
            int totalCount = 0;
            if (list.Count > 0)
            {
                totalCount = Convert.ToInt32(list[0].RowsCount);
            }

            // The page count is rounded up: 45 rows at pageSize 20 give 45/20 = 2 with remainder
            // 5, so 3 pages. An empty list leaves both counts at 0.
            if (totalCount > 0)
            {
                // A pageSize of 0 with rows present throws DivideByZeroException here, which the
                // calling methods catch and turn into null.
                pageCount = totalCount / pageSize;
                int reminder = 0;
                Math.DivRem(totalCount, pageSize, out reminder);
                if (reminder > 0)
                {
                    pageCount = pageCount + 1;
                }
            }

            return new
            {
                pageCount,
                totalCount,
                list
            };
        }

        /// <summary>
        /// Soft-deletes a scorecard KPI by setting is_deleted, matching scorecard_id and id from
        /// the argument and the company of the logged-in user from CurrentProfile. Returns true
        /// whenever the statement runs, even if no row matched, and false only after a logged
        /// exception.
        /// </summary>
        public bool DeleteScorecardKPI(POCOs.ScorecardsNew.ScorecardKpi sckpi)
        {
            try
            {
                string delete_query = string.Format(@"UPDATE scn_scorecard_kpi
                                                    SET is_deleted = 'true'
                                                    where scorecard_id = {0} AND id={1} AND company_id = {2}", sckpi.scorecard_id, sckpi.id, CurrentProfile.LoginUser.company);

                // Uses its own connection from ConnectionHelpers.GetConnectionInfo rather than the
                // service's repositories, and disposes it after the statement.
                using (Binarytree.Data.SQLExecute x = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The UPDATE is run through Query, and its result is discarded.
                    x.Query<ScorecardsNew.ScorecardKpi>(delete_query);
                };

                return true;
            }

            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardNewManager:DeleteScorecardKPI", "");
            }

            return false;
        }

        /// <summary>
        /// Turns paging.filter key/value pairs into AND clauses on columns prefixed with tbl. If a
        /// key repeats, the last value wins, and unknown keys are ignored. A value that fails
        /// Convert makes the search log the error and return null.
        /// </summary>
        private string ConstructWhereForSearchKpi(PagingQuery Paging, string tbl)
        {
            string whereto = "";

            string title = "";
            string description = "";
            int category_management_id = 0;
            // These sentinels mean "no filter": empty text, 0 for category and the numeric fields,
            // and -1 for calculation type so that type 0 can still be searched. As a result, a
            // target or limit of exactly 0 cannot be filtered on.
            int calculation_type_id = -1;
            decimal target = 0;
            decimal lower_point_limit = 0;
            decimal upper_point_limit = 0;
            Paging.filter.ForEach(y => {
                if (y.key == "title") { title = y.value; }
                if (y.key == "description") { description = y.value; }
                if (y.key == "category_management_id") { category_management_id = Convert.ToInt32(y.value); }
                if (y.key == "calculation_type_id") { calculation_type_id = Convert.ToInt32(y.value); }
                if (y.key == "target") { target = Convert.ToDecimal(y.value); }
                if (y.key == "lower_point_limit") { lower_point_limit = Convert.ToDecimal(y.value); }
                if (y.key == "upper_point_limit") { upper_point_limit = Convert.ToDecimal(y.value); }
            });

            if (!string.IsNullOrWhiteSpace(title))
            {
                // Case-insensitive substring match: title "ab" with tbl "k." gives " and
                // lower(k.title) like lower(E'%ab%') ".
                whereto += string.Format(" and lower(" + tbl + "title) like lower(E'%{0}%') ", EscapeStringLiteral(title));
            }

            if (!string.IsNullOrWhiteSpace(description))
            {
                whereto += string.Format(" and lower(" + tbl + "description) like lower(E'%{0}%') ", EscapeStringLiteral(description));
            }

            if (category_management_id != 0)
            {
                whereto += string.Format(" and " + tbl + "category_management_id = {0} ", category_management_id);
            }
            if (calculation_type_id > -1)
            {
                whereto += string.Format(" and " + tbl + "calculation_type_id = {0} ", (calculation_type_id));
            }

            if (target != 0)
            {
                whereto += string.Format(" and " + tbl + "target = {0} ", (target));
            }

            if (lower_point_limit != 0)
            {
                whereto += string.Format(" and " + tbl + "lower_point_limit = {0} ", (lower_point_limit));
            }

            if (upper_point_limit != 0)
            {
                whereto += string.Format(" and " + tbl + "upper_point_limit = {0} ", (upper_point_limit));
            }

            return whereto;
        }

        /// <summary>
        /// Doubles backslashes and single quotes because the text is placed inside an E'' literal,
        /// where a backslash starts an escape; for example, it's becomes it''s. % and _ are left
        /// alone, so they still act as LIKE wildcards.
        /// </summary>
        private static string EscapeStringLiteral(string value)
        {
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }
        
        #endregion
    }
}

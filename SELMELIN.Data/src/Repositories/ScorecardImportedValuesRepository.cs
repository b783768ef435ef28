/*
 * Stores and reads imported scorecard values in scn_scorecard_imported_values. It gives the base
 * repository its SQL text and adds filtered reads plus a batch upsert. The reads pick live rows
 * (is_deleted = false) by company, scorecard, period and optionally KPI, and on failure they log
 * and return null. InsertScorecardImportedValues opens the context connection and starts one
 * transaction. For each item it inserts a new row or updates the matching one, so a batch either
 * commits whole or rolls back whole. Deletion only flags rows, so a later import can find and
 * revive them.
 */
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.ScorecardsNew;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories
{
    /// <summary>
    /// Repository class for ScorecardImportedValues.
    /// </summary>
    public class ScorecardImportedValuesRepository : BTInfra.Data.Dapper.DapperRepository<ScorecardImportedValues>, IScorecardImportedValuesRepository
    {
        /// <summary>
        /// Constructor for ScorecardImportedValuesRepository repository
        /// </summary>
        public ScorecardImportedValuesRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        /// <summary>
        /// Constructor for ScorecardImportedValuesRepository repository
        /// </summary>
        public ScorecardImportedValuesRepository(BTInfra.Data.Dapper.DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// Select statement for ScorecardImportedValues repository.
        /// </summary>
        public override string selectSql
        {
            get
            {
                // The column list matches the RETURNING lists below, so rows read here and rows
                // returned after insert or update carry the same fields; the {where} and {orderby}
                // placeholders let the same text serve any filter and sort.
                return @"SELECT id, scorecard_id, kpi_id, period_id, entity_id, entity_value, data_type_id, mapping_name, origin,
                        comment, company_id, create_user, last_user, create_date, last_update, is_deleted
						FROM scn_scorecard_imported_values {where} {orderby}";
            }
        }

        /// <summary>
        /// Count statement for ScorecardImportedValues repository.
        /// </summary>
        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM scn_scorecard_imported_values {where} ";
            }
        }

        /// <summary>
        /// Insert statement for ScorecardImportedValues repository,
        /// the RETURNING statement returns the inserted row with its auto-incremented id.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO scn_scorecard_imported_values(scorecard_id, kpi_id, period_id, entity_id, entity_value, data_type_id, mapping_name, origin, comment, company_id, create_user, last_user, create_date, last_update, is_deleted)
                            VALUES (:scorecard_id, :kpi_id, :period_id, :entity_id, :entity_value, :data_type_id, :mapping_name, :origin, :comment, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted)
                            RETURNING id, scorecard_id, kpi_id, period_id, entity_id, entity_value, data_type_id, mapping_name, origin, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
            }
        }

        /// <summary>
        /// Update statement for ScorecardImportedValues repository.
        /// </summary>
        public override string updateSql
        {
            get
            {
                // company_id, create_user and create_date are not in SET, so a row's owner and
                // creation stamp stay as first inserted, whatever the entity passed to Update
                // holds.
                return @"UPDATE scn_scorecard_imported_values
							SET scorecard_id = :scorecard_id,
                                kpi_id = :kpi_id, 
                                period_id = :period_id, 
                                entity_id = :entity_id, 
                                entity_value = :entity_value, 
                                data_type_id = :data_type_id,
                                mapping_name = :mapping_name,
                                origin = :origin,
                                comment = :comment,
                                last_user = :last_user,
                                last_update = :last_update,
                                is_deleted = :is_deleted
							WHERE id = :id
							RETURNING id, scorecard_id, kpi_id, period_id, entity_id, entity_value, data_type_id, mapping_name, origin, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
            }
        }

        /// <summary>
        /// Delete statement for ScorecardImportedValues repository, a real delete will not be implemented, because 
        /// we might leave unreferenced data, the a patch on the data set can clean it.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                // Soft delete: the row stays in the table with is_deleted = true, and the read
                // methods below skip it through their is_deleted = false filter.
                return @"
                    UPDATE scn_scorecard_imported_values SET is_deleted = true WHERE id = :id
                ";
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when the query throws, so callers must treat null
        /// as failure and an empty list as no live rows for that company, scorecard and period.
        /// </summary>
        public List<ScorecardImportedValues> GetAllScorecardImportedValues(int company_id, int scorecard_id, int period_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                string query = string.Format("SELECT * FROM scn_scorecard_imported_values WHERE company_id = {0} AND scorecard_id = {1} AND period_id = {2} AND is_deleted = false", company_id, scorecard_id, period_id);
                return QueryContext<ScorecardImportedValues>(query).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Repository:ScorecardImportedValuesRepository:GetAllScorecardImportedValues", "Scorecard ID: " + scorecard_id + " |" + "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Same as the read above with kpi_id added to the filter, and the same null-on-error
        /// result.
        /// </summary>
        public List<ScorecardImportedValues> GetAllScorecardImportedValuesByKpi(int company_id, int scorecard_id, int kpi_id, int period_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                string query = string.Format("SELECT * FROM scn_scorecard_imported_values WHERE company_id = {0} AND scorecard_id = {1} AND kpi_id = {2} AND period_id = {3} AND is_deleted = false", company_id, scorecard_id, kpi_id, period_id);
                return QueryContext<ScorecardImportedValues>(query).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Repository:ScorecardImportedValuesRepository:GetAllScorecardImportedValues", "Scorecard ID: " + scorecard_id + " |" + "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Upserts every item for one company, scorecard, KPI and period, stamping person_id as the
        /// acting user; the key arguments override whatever those fields hold on the items. Returns
        /// true once all items are written and committed; any failure rolls back the whole batch
        /// and reaches the caller as the rethrown exception.
        /// </summary>
        public bool InsertScorecardImportedValues(List<ScorecardImportedValues> list, int company_id, int scorecard_id, int kpi_id, int period_id, int person_id, bool keepDbConnectionOpen = false)
        {
            bool success = true;
            // BeginTransaction needs an open connection, so the connection is opened before the
            // transaction starts.
            EnsureOpenConnection();
            using (var tran = context.conn.BeginTransaction())
            {
                try
                {
                    // An empty list runs no statements and commits an empty transaction; a null
                    // list throws here and takes the rollback path.
                    foreach (var item in list)
                    {
                        string mpName = "";
                        // Only TemplateRankings rows are told apart by mapping_name, so one entity
                        // can hold several ranking rows under different names, while every other
                        // data type keeps one row per entity and type.
                        if (item.data_type_id == (int)POCOs.Enums.ScorecardDataTypeForImport.TemplateRankings)
                        {
                            // Single quotes are doubled so the name stays one SQL literal, e.g.
                            // x'y becomes 'x''y'; a null name is matched as the empty string,
                            // which is also what the insert path stores for null.
                            mpName = string.Format(" AND mapping_name = '{0}' ", (item.mapping_name ?? "").Replace("'", "''"));
                        }
                        // The lookup has no is_deleted filter, so a soft-deleted row with the same
                        // key is found and revived below instead of a second row being inserted.
                        string selImpq = string.Format("SELECT * FROM scn_scorecard_imported_values WHERE company_id = {0} AND scorecard_id = {1} AND kpi_id = {2} AND period_id = {3} AND entity_id = {4} AND data_type_id = {5} {6} ", company_id, scorecard_id, kpi_id, period_id, item.entity_id, item.data_type_id, mpName);
                        ScorecardImportedValues sc = QueryContext<ScorecardImportedValues>(selImpq).FirstOrDefault();
                        if (sc == null)
                        {
                            // New row: the key fields come from the arguments, a null mapping_name
                            // or comment becomes an empty string, and both user fields and both
                            // timestamps get the current user and local time.
                            item.scorecard_id = scorecard_id;
                            item.kpi_id = kpi_id;
                            item.period_id = period_id;
                            item.mapping_name = item.mapping_name != null ? item.mapping_name : "";
                            item.origin = item.origin;
                            item.comment = item.comment != null ? item.comment : "";
                            item.company_id = company_id;
                            item.create_user = person_id;
                            item.create_date = DateTime.Now;
                            item.last_user = person_id;
                            item.last_update = DateTime.Now;
                            item.is_deleted = false;
                            Insert(item);
                        }
                        else
                        {
                            // Existing row: only the value, mapping name, origin, deleted flag and
                            // last-change stamp are replaced; its comment, creator and creation
                            // date keep their stored values.
                            sc.entity_value = item.entity_value;
                            sc.mapping_name = item.mapping_name != null ? item.mapping_name : "";
                            sc.origin = item.origin;
                            sc.is_deleted = false;
                            sc.last_user = person_id;
                            sc.last_update = DateTime.Now;
                            Update(sc);
                        }
                    }
                    tran.Commit();
                }
                catch (Exception exp)
                {
                    success = false;
                    // Rolling back undoes every insert and update already made in this batch, so a
                    // failure on the fifth item also discards the first four.
                    tran.Rollback();
                    throw exp;
                }
                finally
                {
                    // Runs after commit or rollback; keepDbConnectionOpen = true leaves the
                    // context connection open for further calls on the same context.
                    if (!keepDbConnectionOpen)
                    {
                        context.conn.Close();
                    }
                }
            }
            return success;
        }
    }
}

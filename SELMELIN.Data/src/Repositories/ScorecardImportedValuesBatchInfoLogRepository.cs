/*
 * Stores the log rows that track a scorecard value import batch: its origin, scenario, status,
 * import and calculation timestamps, execution status, response message and row counts. All
 * persistence goes through the Dapper base repository, which runs the SQL held in the overridden
 * properties with colon-prefixed named parameters bound from the entity's properties. Deletion is
 * logical, setting is_deleted instead of removing the row, and GetBatchInfoByBatchId looks a batch
 * up by its batch_id through the base GetData.
 */
using System;
using System.Linq;
using BTInfra.Data;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;


namespace SELMELIN.Data.Repositories
{
    /// <summary>
    /// Both constructors only forward to the base repository, one taking connection details and a
    /// provider name, the other an existing DapperContext; keyColumn names the key column in each
    /// case.
    /// </summary>
    public class ScorecardImportedValuesBatchInfoLogRepository : DapperRepository<ScorecardImportedValuesBatchInfoLog>
    {


        public ScorecardImportedValuesBatchInfoLogRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        public ScorecardImportedValuesBatchInfoLogRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {

            get
            {
                // {where} and {orderby} are placeholders for the filter and ordering given to
                // GetData. The query does not filter on is_deleted, so soft-deleted batches are
                // still returned unless the caller's filter excludes them.
                return @"SELECT id,
                            origin,
                            origin_batch_id ,
                            scenario_id,
                            batch_id ,
                            status,
                            create_date ,
                            create_user,
                            import_begin_datetime,
                            import_end_datetime ,
                            calculation_start_datetime,
                            calculation_end_datetime,
                            company_id,
                            company_uuid,
                            is_deleted,
                            execution_status, 
                            response_msg, 
                            total_row_count, 
                            invalid_row_count
						FROM scn_scorecard_imported_values_batch_info_log {where} {orderby}";
            }
        }

        public override string countSql
        {
            get
            {
                // Uses the same {where} placeholder as selectSql, so a count and a page fetched
                // with the same filter cover the same rows.
                return "SELECT count(id) FROM scn_scorecard_imported_values_batch_info_log {where} ";
            }
        }


        public override string insertSql
        {
            get
            {
                // id is left out of the column list so the database generates it, and RETURNING
                // gives back the full stored row including that id.
                return @"INSERT INTO scn_scorecard_imported_values_batch_info_log(origin,
                            origin_batch_id ,
                            scenario_id,
                            batch_id ,
                            status,
                            create_date ,
                            create_user,
                            import_begin_datetime,
                            import_end_datetime ,
                            calculation_start_datetime,
                            calculation_end_datetime,
                            company_id,
                            company_uuid,
                            is_deleted,
                            execution_status, 
                            response_msg, 
                            total_row_count, 
                            invalid_row_count)
                        VALUES (
                            :origin,
                            :origin_batch_id ,
                            :scenario_id,
                            :batch_id ,
                            :status,
                            :create_date ,
                            :create_user,
                            :import_begin_datetime,
                            :import_end_datetime ,
                            :calculation_start_datetime,
                            :calculation_end_datetime,
                            :company_id,
                            :company_uuid,
                            :is_deleted,
                            :execution_status, 
                            :response_msg, 
                            :total_row_count, 
                            :invalid_row_count)
                        RETURNING id, origin,
                            origin_batch_id ,
                            scenario_id,
                            batch_id ,
                            status,
                            create_date ,
                            create_user,
                            import_begin_datetime,
                            import_end_datetime ,
                            calculation_start_datetime,
                            calculation_end_datetime,
                            company_id,
                            company_uuid,
                            is_deleted,
                            execution_status, 
                            response_msg, 
                            total_row_count, 
                            invalid_row_count";
            }
        }

        public override string updateSql
        {
            get
            {
                // Every column except id is overwritten from the entity, including create_date and
                // create_user, so the entity must still carry its original creation values when it
                // is saved; the row is matched by id and returned after the change.
                return @"UPDATE scn_scorecard_imported_values_batch_info_log
							SET
                                origin = :origin,
                                origin_batch_id = :origin_batch_id ,
                                scenario_id = :scenario_id,
                                batch_id = :batch_id ,
                                status = :status,
                                create_date = :create_date ,
                                create_user = :create_user,
                                import_begin_datetime = :import_begin_datetime,
                                import_end_datetime = :import_end_datetime ,
                                calculation_start_datetime = :calculation_start_datetime,
                                calculation_end_datetime = :calculation_end_datetime,
                                company_id = :company_id,
                                company_uuid = :company_uuid,
                                is_deleted = :is_deleted,
                                execution_status = :execution_status, 
                                response_msg = :response_msg, 
                                total_row_count = :total_row_count, 
                                invalid_row_count = :invalid_row_count
							WHERE id = :id
							RETURNING id, origin,
                                origin_batch_id ,
                                scenario_id,
                                batch_id ,
                                status,
                                create_date ,
                                create_user,
                                import_begin_datetime,
                                import_end_datetime ,
                                calculation_start_datetime,
                                calculation_end_datetime,
                                company_id,
                                company_uuid,
                                is_deleted,
                                execution_status, 
                                response_msg, 
                                total_row_count, 
                                invalid_row_count";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Marks the row with is_deleted = true instead of deleting it, so the batch
                // history stays in the table, and an update that carries is_deleted false brings
                // it back.
                return @"
                    UPDATE scn_scorecard_imported_values_batch_info_log SET is_deleted = true WHERE id = :id
                ";
            }
        }

        public ScorecardImportedValuesBatchInfoLog GetBatchInfoByBatchId(Guid batchid)
        {
            // The anonymous object binds batchid to :batch_id rather than formatting it into the
            // text; FirstOrDefault returns the first match, or null when no log row has that
            // batch_id, and soft-deleted rows can still match.
            return GetData(new { batch_id = batchid }, " batch_id = :batch_id " ).FirstOrDefault();
        }
    }
}

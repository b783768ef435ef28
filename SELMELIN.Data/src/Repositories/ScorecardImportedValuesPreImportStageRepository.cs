/*
 * Stages imported scorecard values in scn_scorecard_imported_values_preimport_stage and tracks
 * each import batch in request_token_header; both tables are keyed by the same batch Guid. Besides
 * the standard select, count, insert, update and soft-delete SQL, the hand-written methods run raw
 * Npgsql commands on the shared context connection. Each one calls EnsureOpenConnection, runs its
 * statement inside a transaction, commits, and closes the connection in finally. Only the bulk
 * insert can leave the connection open. The header methods record a batch's creation, its start
 * flag and time, and its end time. The stage methods insert rows and copy each scorecard's target
 * type into entity_type.
 */
using Npgsql;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using System;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data.Dapper;
using System.Data;

namespace SELMELIN.Data.Repositories
{
    public class ScorecardImportedValuesPreImportStageRepository : DapperRepository<ScorecardImportedValuesPreImportStage> , IScorecardImportedValuesPreImportStageRepository
    {
        public ScorecardImportedValuesPreImportStageRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public ScorecardImportedValuesPreImportStageRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// Returns every stage column except is_deleted and success. No is_deleted filter is
        /// applied, so soft-deleted rows appear unless the {where} text excludes them.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT id, batch_id, origin, scorecard_code, scorecard_id, kpi_code, 
                           kpi_id, period_code, period_id, entity_code, entity_id, entity_type, 
                           entity_value, data_type_id, mapping_name, has_error, is_imported, validation_outcome, 
                           create_user, last_user, create_date, last_update, company_id, comment
						FROM scn_scorecard_imported_values_preimport_stage {where} {orderby}";
            }
        }

        /// <summary>
        /// Counts ids under the same {where} token; like selectSql, it does not leave out
        /// soft-deleted rows by itself.
        /// </summary>
        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM scn_scorecard_imported_values_preimport_stage {where} ";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now() in the database, so values set on
                // the object for those columns are not written. is_deleted and success are stored
                // even though selectSql never reads them back. There is no RETURNING clause, so
                // the generated id is not reported.
                return @"INSERT INTO scn_scorecard_imported_values_preimport_stage(batch_id, origin, scorecard_code, scorecard_id, kpi_code, 
                                                                                        kpi_id, period_code, period_id, entity_code, entity_id, entity_type, 
                                                                                        entity_value, data_type_id, mapping_name, has_error, is_imported, validation_outcome, 
                                                                                        create_user, last_user, create_date, last_update, company_id, 
                                                                                        is_deleted,success, comment)
                                                                                    VALUES (:batch_id, :origin, :scorecard_code, :scorecard_id, :kpi_code, 
                                                                                        :kpi_id, :period_code, :period_id, :entity_code, :entity_id, :entity_type, 
                                                                                        :entity_value, :data_type_id, :mapping_name, :has_error, :is_imported, :validation_outcome, 
                                                                                        :create_user, :last_user, now(), now(), :company_id, 
                                                                                        :is_deleted, :success, :comment)";
            }
        }

        public override string updateSql
        {
            get
            {
                // Rewrites the business columns, last_update and is_deleted from parameters but
                // leaves create_user, create_date, company_id and success unchanged, then returns
                // the updated row. An id that matches nothing updates no row and returns none.
                return @"UPDATE scn_scorecard_imported_values_preimport_stage
							SET
                                batch_id = :batch_id,
                                origin = :origin,
                                scorecard_code = :scorecard_code,        
                                scorecard_id = :scorecard_id,
                                kpi_code = :kpi_code,
                                kpi_id = :kpi_id, 
                                period_code = :period_code, 
                                period_id = :period_id, 
                                entity_code = :entity_code,
                                entity_id = :entity_id,
                                entity_type = :entity_type,
                                entity_value = :entity_value, 
                                data_type_id = :data_type_id,
                                mapping_name = :mapping_name,
                                has_error = :has_error, 
                                is_imported = :is_imported, 
                                validation_outcome = :validation_outcome,
                                last_user = :last_user,
                                last_update = :last_update,
                                is_deleted = :is_deleted,
                                comment = :comment
							WHERE id = :id
							RETURNING id, batch_id, origin, scorecard_code, scorecard_id, kpi_code, 
                                                                                        kpi_id, period_code, period_id, entity_code, entity_id, entity_type, 
                                                                                        entity_value, data_type_id, mapping_name, has_error, is_imported, validation_outcome, 
                                                                                        create_user, last_user, create_date, last_update, company_id, 
                                                                                        is_deleted, comment";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Soft delete: the row stays in the table with is_deleted set to true, and it
                // remains visible to selectSql and countSql unless filtered.
                return @"
                    UPDATE scn_scorecard_imported_values_preimport_stage SET is_deleted = true WHERE id = :id
                ";
            }
        }

        /// <summary>
        /// Creates the request_token_header row for a batch Guid inside its own committed
        /// transaction. A failure reaches the caller as the rethrown exception rather than as a
        /// false result.
        /// </summary>
        public bool InsertRequestTokenHeader(int company_id,Guid batch_id)
        {
            bool success = true;
            EnsureOpenConnection();
            try
            {
                NpgsqlConnection conn = context.conn as NpgsqlConnection;
                IDbTransaction Transaction = conn.BeginTransaction();
                string sql = string.Format("INSERT INTO request_token_header (batch_id,create_user,last_user) " +
                " VALUES (:batch_id,:create_user,:last_user)");

                using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conn))
                {
                    cmd.Parameters.AddWithValue("batch_id", batch_id);
                    // Both audit columns get the fixed value 53 rather than a person supplied by
                    // the caller.
                    cmd.Parameters.AddWithValue("create_user", 53);
                    cmd.Parameters.AddWithValue("last_user", 53);
                    cmd.Parameters.AddWithValue("company_id", company_id);
                    cmd.ExecuteNonQuery();
                }
                Transaction.Commit();

            }catch(Exception exp)
            {
                success = false;
                throw exp;
            }finally
            {
                // Closing in finally shuts the connection even after an error; each method here
                // reopens it through EnsureOpenConnection before use.
                context.conn.Close();
            }
           
            return success;
        }

        /// <summary>
        /// Marks the batch as started by setting flag_start to 1 and time_stamp_start to the
        /// database clock. It returns true once the statement commits, whether or not any header
        /// row matched the token.
        /// </summary>
        public bool UpdateFlag(Guid token)
        {
            EnsureOpenConnection();
            try
            {
                NpgsqlConnection conn = context.conn as NpgsqlConnection;
                IDbTransaction Transaction = conn.BeginTransaction();
                // The Guid is written into the literal in its default hyphenated form, e.g.
                // '00000000-0000-0000-0000-000000000001', which PostgreSQL compares with batch_id.
                string sql = string.Format("update request_token_header set flag_start=1, time_stamp_start=current_timestamp where batch_id='{0}'", token);
                using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conn))
                {
                  
                    cmd.ExecuteNonQuery();
                }

                 Transaction.Commit();
                return true;
            }catch(Exception exp)
            {
                throw exp;
            }finally
            {
                context.conn.Close();
            }
        }

        /// <summary>
        /// Every stage row in the batch whose scorecard_code equals a scn_scorecard code gets
        /// entity_type replaced by that scorecard's target_type_id; rows with no matching scorecard
        /// keep their value. If several scorecards share a code, PostgreSQL's UPDATE ... FROM
        /// applies one of them without saying which. The method affects only rows already inserted
        /// for the batch.
        /// </summary>
        public void UpdateScorecardPreimportStageType(Guid mtoken)
        {
            EnsureOpenConnection();
            try
            {
                NpgsqlConnection conn = context.conn as NpgsqlConnection;
                IDbTransaction Transaction = conn.BeginTransaction();
                string sql = string.Format("update scn_scorecard_imported_values_preimport_stage set entity_type = ss.target_type_id from scn_scorecard ss where scorecard_code = ss.code and batch_id = '{0}';", mtoken);
                using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conn))
                {

                    cmd.ExecuteNonQuery();
                }

                Transaction.Commit();
                return ;
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                context.conn.Close();
            }
        }

        /// <summary>
        /// Stamps time_stamp_end on the header of the batch named by the first element's mtoken,
        /// and no other element is read. An empty array throws IndexOutOfRangeException inside the
        /// try before the update runs, and the finally still closes the connection.
        /// </summary>
        public bool UpdateRequestTokenHeader(ScorecardWebApiImportedValues[] importedData,int company_id)
        {
            bool success = false;
            EnsureOpenConnection();
            try
            {
                NpgsqlConnection conn = context.conn as NpgsqlConnection;
                IDbTransaction Transaction = conn.BeginTransaction();
               string sql = string.Format("update request_token_header set time_stamp_end=now() where batch_id='{0}' returning batch_id;", importedData[0].mtoken);
                using (NpgsqlCommand cmd = new NpgsqlCommand(sql, conn))
                {

                    cmd.ExecuteNonQuery();
                    // success becomes true only when RETURNING yields a row with a non-empty
                    // batch_id, meaning a header for the token exists. If no header matches, the
                    // method returns false without throwing.
                    using (NpgsqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (reader[0].ToString() != "")
                            {
                                success = true;
                            }
                        }
                        reader.Close();
                        
                    }
                }
               
                Transaction.Commit();

            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                context.conn.Close();
            }

            return success;
        }

        /// <summary>
        /// Bulk Insert of scorecard data in pre imported stage
        /// </summary>
        public bool InsertScorecardImportedValuesPreStage(List<ScorecardImportedValuesPreImportStage> list ,int company_id  ,int origin , int person_id, bool keepDbConnectionOpen = false)
        {
            // Inserts the whole list in one transaction, with a separate INSERT command for each
            // row. Commit is reached only when every row succeeded. An empty list commits an empty
            // transaction and returns true.
            bool success = true;
            EnsureOpenConnection();
            try
            {
                // This first pass stamps shared audit values on the caller's own objects.
                // Afterwards each object holds the given origin, company_id and person_id and the
                // local DateTime.Now values, even if a later insert fails.
                foreach (ScorecardImportedValuesPreImportStage obj in list)
                {
                    obj.origin = origin;
                    obj.company_id = company_id;
                    obj.create_user = person_id;
                    obj.create_date = DateTime.Now;
                    obj.last_user = person_id;
                    obj.last_update = DateTime.Now;
                    obj.is_deleted = false;

                }
              
                NpgsqlConnection conn = context.conn as NpgsqlConnection;
                IDbTransaction Transaction = conn.BeginTransaction();
                foreach (ScorecardImportedValuesPreImportStage obj in list)
                {

                    using (NpgsqlCommand cmd = new NpgsqlCommand(insertSql, conn))
                    {
                        // batch_id takes the row's mtoken, the same Guid the request_token_header
                        // methods look up.
                        cmd.Parameters.AddWithValue("batch_id", obj.mtoken);
                        cmd.Parameters.AddWithValue("origin", obj.origin); 
                        cmd.Parameters.AddWithValue("scorecard_code", obj.scorecard_code);
                        cmd.Parameters.AddWithValue("scorecard_id", obj.scorecard_id);
                        cmd.Parameters.AddWithValue("kpi_code", obj.kpi_code);
                        cmd.Parameters.AddWithValue("kpi_id", obj.kpi_id);
                        cmd.Parameters.AddWithValue("period_code", obj.period_code);
                        cmd.Parameters.AddWithValue("period_id", obj.period_id);
                        cmd.Parameters.AddWithValue("entity_code", obj.entity_code);
                        cmd.Parameters.AddWithValue("entity_id", obj.entity_id);
                        cmd.Parameters.AddWithValue("entity_type", obj.entity_type);                       
                        cmd.Parameters.AddWithValue("entity_value", obj.entity_value);
                        cmd.Parameters.AddWithValue("data_type_id", obj.data_type_id);
                        // Null mapping_name, validation_outcome and comment values are sent as
                        // empty strings, so those columns store '' rather than NULL.
                        cmd.Parameters.AddWithValue("mapping_name", obj.mapping_name != null ? obj.mapping_name : "");
                        cmd.Parameters.AddWithValue("has_error", obj.has_error);
                        cmd.Parameters.AddWithValue("is_imported", obj.is_imported);
                        cmd.Parameters.AddWithValue("validation_outcome", obj.validation_outcome != null ? obj.validation_outcome : "");
                        cmd.Parameters.AddWithValue("create_user", obj.create_user);
                        cmd.Parameters.AddWithValue("last_user", obj.last_user);                      
                        cmd.Parameters.AddWithValue("create_date", obj.create_date);
                        cmd.Parameters.AddWithValue("last_update", obj.last_update);
                        cmd.Parameters.AddWithValue("company_id", obj.company_id);
                        cmd.Parameters.AddWithValue("is_deleted", obj.is_deleted);
                        cmd.Parameters.AddWithValue("comment", obj.comment != null ? obj.comment : "");
                        // success is always stored as true, whatever the object holds.
                        cmd.Parameters.AddWithValue("success", true);
                        cmd.ExecuteNonQuery();
                    }

                }
                
                Transaction.Commit();

            }catch(Exception exp)
            {
                success = false;
                throw exp;
            }finally
            {
                // With keepDbConnectionOpen set to true, the connection stays open for the caller,
                // even after a failure; otherwise it is closed as in the other methods.
                if (keepDbConnectionOpen == false)
                {
                    context.conn.Close();
                }
                
            }
            return success;
        }


    }
}

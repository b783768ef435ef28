/*
 * Stages imported SPIF values for one batch in PostgreSQL and records the batch in a
 * request_token_header row. The SQL properties give the DapperRepository base class its select,
 * count, insert, update and delete text. The other methods open context.conn themselves through
 * Npgsql, or run a database function through QueryContext. The batch_id Guid links the header row
 * with the stage rows. Each method takes that id directly or from the first stage item, and none
 * of them calls another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTInfra;
using BTInfra.Data;
using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs;
using SELMELIN.Data.Entity;
using Npgsql;
using NpgsqlTypes;
using SELMELIN.Utilities;
using SELMELIN.POCOs.ScorecardsNew;
using SELMELIN.POCOs.SPIFNew;

namespace SELMELIN.Data.Repositories.SPIFNew
{
    /// <summary>
    /// Repository for spf_spif_import_stage rows. Its deleteSql only sets is_deleted, so removed
    /// rows stay in the table.
    /// </summary>
    public class SPIFImportStageRepository : DapperRepository<SPIFImportStage>, ISPIFImportStageRepository
    {
        /// <summary>
        /// Both constructors only forward to the base. The Npgsql methods below cast context.conn
        /// with "as", so a connection that is not an NpgsqlConnection becomes null and Open then
        /// throws.
        /// </summary>
        public SPIFImportStageRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public SPIFImportStageRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        #region properties
        public override string selectSql
        {
            get
            {
                // Returns every column. The {where} and {orderby} tokens are not SQL and must be
                // replaced before this text runs. No is_deleted filter is added here, so
                // soft-deleted rows appear unless the where text excludes them.
                return @"SELECT id, batch_id, spif_code, spif_id, entity_code, entity_id, spif_value, validation_outcome, create_user, last_user, create_date, last_update, company_id, is_deleted, is_imported, has_error, error_description, success
                        FROM public.spf_spif_import_stage {where} {orderby}";
            }
        }

        public override string countSql
        {
            get
            {
                // Counts ids under the same {where} token, so the count follows the select's
                // filter.
                return "SELECT count(id) FROM spf_spif_import_stage {where} ";
            }
        }

        public override string insertSql
        {
            get
            {
                // Writes only the batch, the two codes, the value, the create date and the success
                // flag. spif_id, entity_id and the other flags take the table defaults, and with
                // no RETURNING the caller gets no generated id back.
                return @"INSERT INTO public.spf_spif_import_stage
                            (
                             batch_id, 
                             spif_code, 
                             entity_code, 
                             spif_value, 
                             create_date, 
                             success)
                         VALUES(
                             :batch_id, 
                             :spif_code, 
                             :entity_code, 
                             :spif_value, 
                             :create_date, 
                             :success)";
            }
        }


        public override string updateSql
        {
            get
            {
                // Overwrites every column of the row with the given id, including create_user and
                // create_date, so the object passed in must still carry their current values.
                // RETURNING sends the stored row back.
                return @"UPDATE spf_spif_import_stage
							SET
                                batch_id = :batch_id, 
                             spif_code = :spif_code, 
                             spif_id = :spif_id, 
                             entity_code = :entity_code, 
                             entity_id = :entity_id, 
                             spif_value = :spif_value, 
                             validation_outcome = :validation_outcome, 
                             create_user = :create_user, 
                             last_user = :last_user, 
                             create_date = :create_date, 
                             last_update = :last_update, 
                             company_id = :company_id, 
                             is_deleted = :is_deleted, 
                             is_imported = :is_imported, 
                             has_error = :has_error, 
                             error_description = :error_description, 
                             success = :success
							WHERE 
                                id = :id
					    RETURNING id,
                             batch_id, 
                             spif_code, 
                             spif_id, 
                             entity_code, 
                             entity_id, 
                             spif_value, 
                             validation_outcome, 
                             create_user, 
                             last_user, 
                             create_date, 
                             last_update, 
                             company_id, 
                             is_deleted, 
                             is_imported, 
                             has_error, 
                             error_description, 
                             success";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Soft delete: the row is flagged with is_deleted = true and stays in the table.
                return @"
                    UPDATE spf_spif_import_stage SET is_deleted = true WHERE id = :id
                ";
            }
        }
        #endregion

        /// <summary>
        /// Create a record for savespif initialization.
        /// </summary>
        /// <param name="company_id">company id</param>
        /// <param name="batch_id">batch id</param>
        /// <returns>success flag</returns>
        public bool InsertRequestTokenHeader(int company_id, Guid batch_id)
        {
            // Starts true and changes only in the catch, which rethrows, so the method either
            // returns true or throws.
            bool isSuccessFull = true;
            try
            {
                // The using block disposes the connection once the single insert has run.
                using (NpgsqlConnection pgConn = context.conn as NpgsqlConnection)
                {
                    pgConn.Open();
                    using (NpgsqlCommand myCommand = new NpgsqlCommand(string.Format(@"INSERT INTO request_token_header (batch_id,create_user,last_user)  VALUES (:batch_id,:create_user,:last_user)"), pgConn))
                    {
                        myCommand.Parameters.AddWithValue("batch_id", batch_id);
                        myCommand.Parameters.AddWithValue("create_user", 53); //system, it comes from api calls where there is no identification
                        myCommand.Parameters.AddWithValue("last_user", 53);   //system, it comes from api calls where there is no identification
                        myCommand.Parameters.AddWithValue("company_id", company_id);
                        myCommand.ExecuteNonQuery();
                    }
                }


            }
            catch (Exception ex)
            {
                isSuccessFull = false;
                throw ex;
            }

            return isSuccessFull;
        }

        /// <summary>
        /// Update the request_token_header ats 
        /// </summary>
        /// <param name="importedData">data of a batch</param>
        /// <param name="company_id">company id</param>
        /// <returns>flag of success</returns>
        public bool UpdateRequestTokenHeader(List<SPIFImportStage> importedData, int company_id)
        {
            // Starts false and becomes true only when a RETURNING row carries a non-empty
            // batch_id, so a batch with no header row returns false.
            bool isSuccessFull = false;

            try
            {
                using (NpgsqlConnection pgConn = context.conn as NpgsqlConnection)
                {
                    pgConn.Open();
                    // Only importedData[0].batch_id is read, so the list must hold at least one
                    // item; an empty list throws ArgumentOutOfRangeException here. The Guid is
                    // written into the SQL text as a quoted literal.
                    using (NpgsqlCommand myCommand = new NpgsqlCommand(string.Format(@"update request_token_header set time_stamp_end=now() where batch_id='{0}' returning batch_id;", importedData[0].batch_id), pgConn))
                    {
                        myCommand.ExecuteNonQuery();
                        using (NpgsqlDataReader reader = myCommand.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                if (reader[0].ToString() != "")
                                    isSuccessFull = true;
                            }
                        }
                    }
                }

            }

            catch (Exception ex)
            {
                throw ex;
            }

            return isSuccessFull;
        }

        /// <summary>
        /// Insert imported spifs to stage
        /// </summary>
        /// <param name="list">imported spif list</param>
        /// <param name="company_id">company id</param>
        /// <returns>success flag</returns>
        public bool InsertSpifImportedStage(List<SPIFImportStage> list, int company_id,int person_id)
        {
            // Changes only in the catch, which rethrows, so the method returns true once all rows
            // are written or throws.
            bool isSuccessFull = true;       

            try
            {
                using (NpgsqlConnection pgConn = context.conn as NpgsqlConnection)
                {
                    pgConn.Open();

                    // Runs one INSERT per item on the single open connection, with no transaction
                    // opened here. Unless an outer transaction exists, a failure on item three
                    // leaves items one and two inserted and the exception propagates. An empty
                    // list inserts nothing and returns true.
                    foreach (var listItem in list)
                    {
                        // A new command is built from insertSql for each item, so parameters never
                        // carry over from one row to the next.
                        using (NpgsqlCommand myCommand = new NpgsqlCommand(insertSql, pgConn))
                         {                      
                            myCommand.Parameters.AddWithValue("batch_id",listItem.batch_id);
                            myCommand.Parameters.AddWithValue("spif_code", listItem.spif_code);
                            myCommand.Parameters.AddWithValue("entity_code", listItem.entity_code);
                            myCommand.Parameters.AddWithValue("spif_value", listItem.spif_value);
                            // create_date comes from the application server's local clock, not the
                            // database's, and success is always written as true at staging time.
                            myCommand.Parameters.AddWithValue("create_date", DateTime.Now);
                            myCommand.Parameters.AddWithValue("success",true);
                            
                            myCommand.ExecuteNonQuery();
                        }

                    }
                }
               
                
                
            }
            catch (Exception ex)
            {
                isSuccessFull = false;
                throw ex;
            }

            return isSuccessFull;
        }

        /// <summary>
        /// Complete import
        /// </summary>
        /// <param name="batchId"></param>
        /// <returns></returns>
        public bool CompleteBatchImport(Guid batchId)
        {
            // The method returns true or throws, because the catch logs the error and then
            // rethrows.
            bool success = true;
            try
            {
                ImportSpifValuesResponse importResponse = new ImportSpifValuesResponse();
                // Calls the database function spf_calculate_api_imported_batch with the batch Guid
                // in its default 36-character hyphenated form as a quoted literal. The function's
                // result is not read.
                string sql = string.Format(@"SELECT spf_calculate_api_imported_batch('{0}')", batchId.ToString());
                QueryContext(sql);
            }
            catch (Exception e)
            {
                // Logs the message, a location label and the batch id before rethrowing, so the
                // failure is recorded even if a caller swallows the exception.
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:CompleteBatchImport", "batchid: " + batchId.ToString());
                success = false;
                throw e;
            }

            return success;
        }
    }
}

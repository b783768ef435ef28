/*
 * Keeps SPIF target rows in spf_spif_targets, each linking a spif header to an entity by its id
 * and type. It provides SQL templates for the Dapper base repository's generic operations, plus a
 * bulk soft delete, a single-target lookup and a batch upsert. The public methods catch any
 * exception, log it through ErrorHandler.ErrorLog and return -1, null or false. getSpifTarget
 * ignores is_deleted, so insertSpifTargets revives soft-deleted rows instead of adding new ones.
 * Calling DeleteAllSpifTargets and then insertSpifTargets for the same spif and company leaves
 * only the listed entities active.
 */
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.SpifNew;
using System;
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Repositories.SPIFNew
{
    public class SPIFTargetRepository : DapperRepository<SPIFTarget>, ISPIFTargetRepository
    {
        public SPIFTargetRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public SPIFTargetRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// Columns map to SPIFTarget members by name; {where} and {orderby} are returned unresolved
        /// in the text.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT 
                            id
	                        , spf_spif_header_id
                            , entity_id
                            , entity_type
	                        , comment
	                        ,create_user
	                        ,last_user
	                        ,create_date
	                        ,last_update
	                        ,company_id
	                        ,is_deleted
                        FROM spf_spif_targets {where} {orderby}";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM spf_spif_targets {where} ";
            }
        }

        /// <summary>
        /// id is omitted so the database assigns it, and RETURNING gives back the stored row with
        /// that id.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO spf_spif_targets(
	                        spf_spif_header_id
                            , entity_id
                            , entity_type
	                        , comment
	                        ,create_user
	                        ,last_user
	                        ,create_date
	                        ,last_update
	                        ,company_id
	                        ,is_deleted
                        )
                       VALUES (
	                         :spf_spif_header_id
                            ,:entity_id
                            ,:entity_type
	                        ,:comment
	                        ,:create_user
	                        ,:last_user
	                        ,:create_date
	                        ,:last_update
	                        ,:company_id
	                        ,:is_deleted
                        )
                       RETURNING 
                              id
	                        , spf_spif_header_id
                            , entity_id
                            , entity_type
	                        , comment
	                        , create_user
	                        , last_user
	                        , create_date
	                        , last_update
	                        , company_id
	                        , is_deleted
                            ";
            }
        }

        /// <summary>
        /// Every column, including the creation fields and comment, is written from the object. The
        /// update path in insertSpifTargets therefore relies on getSpifTarget having loaded the
        /// full row with SELECT *.
        /// </summary>
        public override string updateSql
        {
            get
            {
                return @"UPDATE spf_spif_targets
							SET 
	                                 spf_spif_header_id = :spf_spif_header_id
                                    , entity_id = :entity_id
                                    , entity_type = :entity_type
	                                , comment = :comment
	                                , create_user = :create_user
	                                , last_user = :last_user
	                                , create_date = :create_date
	                                , last_update = :last_update
	                                , company_id = :company_id
	                                , is_deleted = :is_deleted
							WHERE 
                                    id = :id
							RETURNING 
                                      id
	                                , spf_spif_header_id
                                    , entity_id
                                    , entity_type
	                                , comment
	                                , create_user
	                                , last_user
	                                , create_date
	                                , last_update
	                                , company_id
	                                , is_deleted
                                                    ";
            }
        }

        /// <summary>
        /// Soft delete of one row by id; the row stays and selectSql still returns it.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                return @"
                    UPDATE spf_spif_targets SET is_deleted = true WHERE id = :id
                ";
            }
        }

        /// <summary>
        /// This function marks the entire targets list for a given spif_header as deleted
        /// </summary>
        public int DeleteAllSpifTargets(int company_id, int spif_header_id,bool keepDbConnectionOpen = false)
        {
            try
            {

                // {0} is company_id and {1} is spif_header_id. With company 3 and header 10, every
                // target row of header 10 in company 3 is marked deleted, including rows that
                // already were.
                var qry = string.Format(@"UPDATE public.spf_spif_targets t SET is_deleted = true WHERE t.spf_spif_header_id = {1} and t.company_id = {0} ", company_id, spif_header_id);

                // Execute
                return base.ExecuteQuery(qry);

            }
            catch(Exception ex)
            {
                // The spif and company ids are logged as context, and -1 marks the failure to the
                // caller.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:SPIFTargetRepository:DeleteAllSpifTargets", "Spif ID: " + spif_header_id + " |CompanyID: " + company_id);
                return -1;
            }
        }

        /// <summary>
        /// Get a SPIF Target for a specific entity
        /// </summary>
        public SPIFTarget getSpifTarget(int company_id, int spif_id, int entity_id, string entity_type)
        {
            try
            {
                // A null entity_type becomes an empty string, and single quotes are doubled so the
                // value stays one SQL string literal: a'b becomes a''b.
                var safeEntityType = (entity_type ?? string.Empty).Replace("'", "''");

                // There is no is_deleted condition, so a soft-deleted target is found too. This is
                // what lets insertSpifTargets revive it instead of inserting a second row.
                var sql = string.Format(@"SELECT * FROM spf_spif_targets WHERE company_id = {0} AND spf_spif_header_id = {1} AND entity_id = {2} AND entity_type = '{3}' ", company_id, spif_id, entity_id, safeEntityType);

                // Returns null when nothing matches; if several rows match, the first one returned
                // by the database is used.
                return base.QueryContext<SPIFTarget>(sql).FirstOrDefault();

            }
            catch (Exception ex)
            {
                // Null is also returned on error, so a caller cannot tell a failed lookup from a
                // missing target; insertSpifTargets would then insert.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:SpifTargetsRepository:getSpifTarget", "Spif ID: " + spif_id + " |CompanyID: " + company_id);
                return null;
            }

        }

        /// <summary>
        /// insert a list of SPIF Target for a specific entity
        /// </summary>
        public bool insertSpifTargets(int spif_id, int company_id, int person_id, string[] list)
        {
            try
            {
                
                // Each entry has the form type_id: "abc_42" gives entityType "abc" and entityId
                // 42. A null list throws, which the catch turns into false.
                for (int i = 0; i < list.Length; i++)
                {
              
                    var array = list[i].Split('_');

                    // Entries without exactly one underscore are skipped: "42" splits into one
                    // part and "a_b_3" into three.
                    if (array.Length == 2)
                    {
                        // A non-numeric id throws FormatException, caught below, so the method
                        // returns false while earlier entries stay written.
                        var entityId = Convert.ToInt32(array[1]);
                        var entityType = array[0];

                        // The lookup also matches soft-deleted rows, so an entity listed again
                        // reuses its old row.
                        var target = getSpifTarget(company_id, spif_id, entityId, entityType);

                        if (target == null)
                        {
                            // A new row gets the same person and the local DateTime.Now for both
                            // creation and last update.
                            target = new SPIFTarget();
                            target.spf_spif_header_id = spif_id;
                            target.entity_id = entityId;
                            target.entity_type = entityType;
                            target.company_id = company_id;
                            target.create_user = person_id;
                            target.create_date = DateTime.Now;
                            target.last_user = person_id;
                            target.last_update = DateTime.Now;
                            target.is_deleted =false;
                            target = Insert(target);
                        }
                        else
                        {
                            // An existing row is made live again with fresh last-update values;
                            // its creation fields and comment stay as loaded.
                            target.is_deleted = false;
                            target.last_user = person_id;
                            target.last_update = DateTime.Now;
                            target.company_id = company_id;
                            target = Update(target);
                        }
                        
                        
                    } 

                    
                }

                // True means the loop finished, even when some entries were skipped for a bad
                // format.
                return true;

            }
            catch (Exception ex)
            {
                // Failing part way through leaves the targets already inserted or updated in
                // place, and the method returns false.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:SpifTargetRepository:insertSpifTargets", "CompanyID: " + company_id + " |Spif ID: " + spif_id);

                return false;
            }
        }

    }
}

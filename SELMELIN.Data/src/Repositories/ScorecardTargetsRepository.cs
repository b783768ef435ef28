/*
 * Gives the base repository the SQL for scorecard targets in scn_scorecard_targets. Each row links
 * a scorecard to an entity_id of a given entity_type and target_watcher_type. Deletion, single or
 * bulk, only sets is_deleted. GetAllScorecardTargets lists a scorecard's live targets,
 * DeleteAllScorecardItems flags them all at once, and getScorecardTarget finds one target by its
 * full key, deleted or not. Failures are logged and returned as null or -1 instead of being
 * thrown.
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
    /// Repository class for ScorecardTargets.
    /// </summary>
    public class ScorecardTargetsRepository : BTInfra.Data.Dapper.DapperRepository<ScorecardTargets>, IScorecardTargetsRepository
    {
        /// <summary>
        /// Constructor for ScorecardTargetsRepository repository
        /// </summary>
        public ScorecardTargetsRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        /// <summary>
        /// Constructor for ScorecardTargetsRepository repository
        /// </summary>
        public ScorecardTargetsRepository(BTInfra.Data.Dapper.DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// Select statement for ScorecardTargets repository.
        /// </summary>
        public override string selectSql
        {
            get
            {
                // The {where} and {orderby} placeholders let the same text serve any filter and
                // sort; the columns match the RETURNING lists below.
                return @"SELECT id, scorecard_id, entity_id, entity_type, target_watcher_type,
                        comment, company_id, create_user, last_user, create_date, last_update, is_deleted
						FROM scn_scorecard_targets {where} {orderby}";
            }
        }

        /// <summary>
        /// Count statement for ScorecardTargets repository.
        /// </summary>
        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM scn_scorecard_targets {where} ";
            }
        }

        /// <summary>
        /// Insert statement for ScorecardTargets repository,
        /// the RETURNING statement returns the inserted row with its auto-incremented id.
        /// </summary>
        public override string insertSql
        {
            get
            {
                // RETURNING hands back the stored row, including the generated id, with the same
                // columns the select reads.
                return @"INSERT INTO scn_scorecard_targets(scorecard_id, entity_id, entity_type, target_watcher_type, comment, company_id, create_user, last_user, create_date, last_update, is_deleted)
                            VALUES (:scorecard_id, :entity_id, :entity_type, :target_watcher_type, :comment, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted)
                            RETURNING id, scorecard_id, entity_id, entity_type, target_watcher_type, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
            }
        }

        /// <summary>
        /// Update statement for ScorecardTargets repository.
        /// </summary>
        public override string updateSql
        {
            get
            {
                // company_id, create_user and create_date are not in SET, so a target's owner and
                // creation stamp stay as first inserted.
                return @"UPDATE scn_scorecard_targets
							SET scorecard_id = :scorecard_id,
                                entity_id = :entity_id, 
                                entity_type = :entity_type,
                                target_watcher_type = :target_watcher_type,
                                comment = :comment,
                                last_user = :last_user,
                                last_update = :last_update,
                                is_deleted = :is_deleted
							WHERE id = :id
							RETURNING id, scorecard_id, entity_id, entity_type, target_watcher_type, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
            }
        }

        /// <summary>
        /// Delete statement for ScorecardTargets repository, a real delete will not be implemented, because 
        /// we might leave unreferenced data, the a patch on the data set can clean it.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                // Soft delete of one row by id; the row remains and is still found by
                // getScorecardTarget, which does not filter on is_deleted.
                return @"
                    UPDATE scn_scorecard_targets SET is_deleted = true WHERE id = :id
                ";
            }
        }

		/// <summary>
		/// Returns null rather than an empty list when the query throws, so null means failure and
		/// an empty list means the scorecard has no live targets.
		/// </summary>
		public List<ScorecardTargets> GetAllScorecardTargets(int company_id,int scorecard_id,bool keepDbConnectionOpen = false)
        {
            try
            {
                string query = string.Format("SELECT * FROM scn_scorecard_targets WHERE company_id = {0} AND scorecard_id = {1} AND is_deleted = false", company_id, scorecard_id);
                return QueryContext<ScorecardTargets>(query).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Repository:ScorecardTargetsRepository:GetAllScorecardTargets", "Scorecard ID: " + scorecard_id + " |" + "CompanyID: " + company_id);
                return null;
            }
        }

        public int DeleteAllScorecardItems(int company_id, int scorecard_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                // Only live rows are touched, so for a scorecard with three live targets and two
                // already deleted ones, the statement changes three rows and leaves the other two
                // as they are.
                string query = string.Format("UPDATE scn_scorecard_targets SET is_deleted = true WHERE company_id = {0} AND scorecard_id = {1} AND is_deleted = false", company_id, scorecard_id);
                // Whatever ExecuteQuery returns is passed straight through; the -1 from the catch
                // block marks failure.
                return ExecuteQuery(query);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Repository:ScorecardTargetsRepository:DeleteAllScorecardItems", "Scorecard ID: " + scorecard_id + " |" + "CompanyID: " + company_id);
                return -1;
            }
        }

        /// <summary>
        /// Looks up one target by company, scorecard, entity, entity type and watcher type with no
        /// is_deleted filter, so a flagged row is found as well and callers must check its
        /// is_deleted. Returns null both when nothing matches and when the query throws.
        /// </summary>
        public ScorecardTargets getScorecardTarget(int company_id, int scorecard_id, int entity_id, string entity_type, int target_watcher_type)
        {
            try
            {
                // entity_type goes in as a quoted literal with its single quotes doubled, and a
                // null type becomes the empty string, so null matches only rows whose entity_type
                // is empty.
                string query = string.Format("SELECT * FROM scn_scorecard_targets WHERE company_id = {0} AND scorecard_id = {1} AND entity_id = {2} AND entity_type = '{3}' AND target_watcher_type = {4}", company_id, scorecard_id,entity_id,(entity_type ?? "").Replace("'", "''"),target_watcher_type);
                return QueryContext<ScorecardTargets>(query).FirstOrDefault();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Repository:ScorecardTargetsRepository:getScorecardTarget", "Scorecard ID: " + scorecard_id + " |" + "CompanyID: " + company_id);
                return null;
            }
        }
    }
}

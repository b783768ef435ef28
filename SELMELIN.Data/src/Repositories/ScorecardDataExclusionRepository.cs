/*
 * Keeps per-entity ranking exclusions for scorecards in the scn_scorecard_data_exclusion table,
 * using the SQL strings below with the base repository's QueryContext, Insert and Update.
 * GetAllScorecardDataExclusion reads the active rows of one scorecard. InsertRankingExclusion
 * looks up a row by company, scorecard, period and entity, then either inserts a new row or
 * rewrites the one it found. Deletion only sets is_deleted, and the upsert lookup still finds such
 * rows, so a deleted exclusion is brought back rather than duplicated. Both methods log failures
 * through ErrorHandler and return null or false instead of throwing.
 */
using System;
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using System.Linq;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories
{
    /// <summary>
    /// Stores whether an entity is excluded from ranking, one row per company, scorecard, period
    /// and entity.
    /// </summary>
    public class ScorecardDataExclusionRepository : DapperRepository<ScorecardDataExclusion>, IScorecardDataExclusionRepository
    {
        public ScorecardDataExclusionRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        /// <summary>
        /// Builds on an existing DapperContext instead of connection settings, so several
        /// repositories can be created over one context.
        /// </summary>
        public ScorecardDataExclusionRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// The column list matches the insert and RETURNING lists, so rows read here and rows
        /// returned by writes fill the same ScorecardDataExclusion fields.
        /// </summary>
        public override string selectSql =>
            @"SELECT id, scorecard_id, period_id, entity_id, excluded,
                        comment, company_id, create_user, last_user, create_date, last_update, is_deleted
						FROM scn_scorecard_data_exclusion {where} {orderby}";


        public override string countSql =>
            @"SELECT count(id) FROM scn_scorecard_data_exclusion {where} ";

        /// <summary>
        /// id is left out of the columns, so the database assigns it, and RETURNING gives back the
        /// stored row including that id.
        /// </summary>
        public override string insertSql =>
            @"INSERT INTO scn_scorecard_data_exclusion(scorecard_id, period_id, entity_id, excluded, comment, company_id, create_user, last_user, create_date, last_update, is_deleted)
                            VALUES (:scorecard_id, :period_id, :entity_id, :excluded, :comment, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted)
                            RETURNING id, scorecard_id, period_id, entity_id, excluded, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";

        /// <summary>
        /// company_id, create_user and create_date are not updated, so an update keeps the creation
        /// stamp.
        /// </summary>
        public override string updateSql =>
            @"UPDATE scn_scorecard_data_exclusion
							SET 
                                scorecard_id = :scorecard_id, 
                                period_id = :period_id, 
                                entity_id = :entity_id, 
                                excluded = :excluded,
                                comment = :comment,
                                last_user = :last_user,
                                last_update = :last_update,
                                is_deleted = :is_deleted
							WHERE id = :id
							RETURNING id, scorecard_id, period_id, entity_id, excluded, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";

        /// <summary>
        /// The row stays in the table with is_deleted set, which is what lets
        /// InsertRankingExclusion find and revive it later.
        /// </summary>
        public override string deleteSql =>
                @"
                    UPDATE scn_scorecard_data_exclusion SET is_deleted = true WHERE id = :id
                ";

        /// <summary>
        /// keepDbConnectionOpen is not used; all active exclusions of the scorecard across all
        /// periods are returned.
        /// </summary>
        public List<ScorecardDataExclusion> GetAllScorecardDataExclusion(int company_id, int scorecard_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                // Unlike the upsert lookup, this filter drops soft-deleted rows, so a deleted row
                // is not returned even if its excluded flag is still true.
                var query = $"SELECT * FROM scn_scorecard_data_exclusion WHERE company_id = {company_id} AND scorecard_id = {scorecard_id} AND is_deleted = false ";

                return QueryContext(query).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardDataExclusionRepository:GetAllScorecardDataExclusion", $"Scorecard ID: {scorecard_id} |CompanyID: {company_id}");
                // Returns null on failure, not an empty list.
                return null;
            }
        }

        /// <summary>
        /// Upsert keyed by scorecard, period and entity; an existing row gets only its excluded
        /// flag changed and is undeleted.
        /// </summary>
        public bool InsertRankingExclusion(ScorecardRankingExclusionDTO rankingExclusionDTO, int company_id, int person_id)
        {
            try
            {
                // Soft-deleted rows are matched too, so setting an exclusion again reuses the old
                // row.
                var query = $"SELECT * FROM scn_scorecard_data_exclusion WHERE company_id = {company_id} AND scorecard_id = {rankingExclusionDTO.scorecard_id} AND period_id = {rankingExclusionDTO.period_id} AND entity_id = {rankingExclusionDTO.entity_id} ";

                // The query has no ORDER BY, so if several rows share the key, whichever one the
                // database returns first is the one updated.
                var scorecard_data = QueryContext(query).FirstOrDefault();

                // Example: a first call for scorecard 5, period 2, entity 9 with excluded true
                // finds nothing and inserts; a later call with excluded false finds that row and
                // only flips its flag, so the key keeps a single row.
                if (scorecard_data == null)
                {
                    scorecard_data = new ScorecardDataExclusion();
                    scorecard_data.scorecard_id = rankingExclusionDTO.scorecard_id;
                    scorecard_data.period_id = rankingExclusionDTO.period_id;
                    scorecard_data.entity_id = rankingExclusionDTO.entity_id;
                    scorecard_data.excluded = rankingExclusionDTO.excluded;
                    // The comment is read from the new object, not from the input, so a new
                    // exclusion always gets an empty comment.
                    scorecard_data.comment = scorecard_data.comment != null ? scorecard_data.comment : "";
                    // company_id comes from the parameter, the same value the lookup filters on,
                    // so the next call for this key finds this row.
                    scorecard_data.company_id = company_id;
                    scorecard_data.create_user = person_id;
                    scorecard_data.create_date = DateTime.Now;
                    scorecard_data.last_user = person_id;
                    scorecard_data.last_update = DateTime.Now;
                    scorecard_data.is_deleted = false;

                    Insert(scorecard_data);
                }
                else
                {
                    // scorecard_id, period_id, entity_id and comment keep their stored values;
                    // only the flag, the deletion mark and the last-change stamp are replaced.
                    scorecard_data.excluded = rankingExclusionDTO.excluded;
                    scorecard_data.is_deleted = false;
                    scorecard_data.last_user = person_id;
                    scorecard_data.last_update = DateTime.Now;

                    Update(scorecard_data);
                }

                // True means either an insert or an update happened; the caller cannot tell which.
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardDataExclusionRepository:InsertRankingExclusion", $"Scorecard ID: {rankingExclusionDTO.scorecard_id} |CompanyID: {company_id}");
                return false;
            }
        }
    }
}

/*
 * Stores each entity's total scorecard points for a period in scn_scorecard_total_points. Each row
 * also holds an incremental factor, the total after that factor, and a flag for whether the factor
 * is enabled. GetAllScorecardTotalPoints lists a scorecard's live totals.
 * InsertScorecardTotalPoints upserts one total keyed by company, scorecard, period and entity. The
 * repository stores the figures it is given and computes none of them; the base Insert and Update
 * run the templates below.
 */
using System;
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using System.Linq;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories
{
    public class ScorecardTotalPointsRepository : DapperRepository<ScorecardTotalPoints>, IScorecardTotalPointsRepository
    {
        public ScorecardTotalPointsRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public ScorecardTotalPointsRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// The factored total is read back as stored, and nothing here checks it against
        /// total_points and incremental_factor_value.
        /// </summary>
        public override string selectSql =>
            @"SELECT id, scorecard_id, period_id, entity_id, total_points, incremental_factor_value, total_points_with_incremental_factor, incremental_factor_enabled,
                        comment, company_id, create_user, last_user, create_date, last_update, is_deleted
						FROM scn_scorecard_total_points {where} {orderby}";


        public override string countSql =>
            @"SELECT count(id) FROM scn_scorecard_total_points {where} ";

        public override string insertSql =>
            @"INSERT INTO scn_scorecard_total_points(scorecard_id, period_id, entity_id, total_points, incremental_factor_value, total_points_with_incremental_factor, incremental_factor_enabled, comment, company_id, create_user, last_user, create_date, last_update, is_deleted)
                            VALUES (:scorecard_id, :period_id, :entity_id, :total_points, :incremental_factor_value, :total_points_with_incremental_factor, :incremental_factor_enabled, :comment, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted)
                            RETURNING id, scorecard_id, period_id, entity_id, total_points, incremental_factor_value, total_points_with_incremental_factor, incremental_factor_enabled, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";

        /// <summary>
        /// The SET list leaves out company_id, create_user and create_date, so the original owner
        /// and creation stamps survive every update.
        /// </summary>
        public override string updateSql =>
            @"UPDATE scn_scorecard_total_points
							SET 
                                scorecard_id = :scorecard_id, 
                                period_id = :period_id, 
                                entity_id = :entity_id, 
                                total_points = :total_points,
                                incremental_factor_value = :incremental_factor_value,
                                total_points_with_incremental_factor = :total_points_with_incremental_factor,
                                incremental_factor_enabled = :incremental_factor_enabled,
                                comment = :comment,
                                last_user = :last_user,
                                last_update = :last_update,
                                is_deleted = :is_deleted
							WHERE id = :id
							RETURNING id, scorecard_id, period_id, entity_id, total_points, incremental_factor_value, total_points_with_incremental_factor, incremental_factor_enabled, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";

        /// <summary>
        /// Delete only flags the row. GetAllScorecardTotalPoints then stops returning it, while the
        /// upsert lookup below still finds it.
        /// </summary>
        public override string deleteSql =>
                @"
                    UPDATE scn_scorecard_total_points SET is_deleted = true WHERE id = :id
                ";

        public List<ScorecardTotalPoints> GetAllScorecardTotalPoints(int company_id, int scorecard_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                // With company_id 2 and scorecard_id 40, this returns every live total of
                // scorecard 40 in company 2, across all periods and entities.
                var query = $"SELECT * FROM scn_scorecard_total_points WHERE company_id = {company_id} AND scorecard_id = {scorecard_id} AND is_deleted = false ";

                return QueryContext(query).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardTotalPointsRepository:GetAllScorecardTotalPoints", $"Scorecard ID: {scorecard_id} |CompanyID: {company_id}");
                // null marks a failed query, as opposed to an empty list for a scorecard without
                // totals.
                return null;
            }
        }

        public bool InsertScorecardTotalPoints(int company_id, int person_id, ScorecardTotalPoints scorecard_total_points)
        {
            try
            {
                // Unlike the ranking upsert, the key has no parameter column, so there is one row
                // per company, scorecard, period and entity. There is no is_deleted condition, so
                // a soft-deleted total with the same key is reused.
                var query = $"SELECT * FROM scn_scorecard_total_points WHERE company_id = {company_id} AND scorecard_id = {scorecard_total_points.scorecard_id} AND period_id = {scorecard_total_points.period_id} AND entity_id = {scorecard_total_points.entity_id} ";

                // If the key is not unique in the table, only the first matching row is updated.
                var scorecard_data = QueryContext(query).FirstOrDefault();

                // On the insert path the caller's object is stamped in place with company, person,
                // current time and is_deleted false before it is written.
                if (scorecard_data == null)
                {
                    scorecard_total_points.company_id = company_id;
                    // A null comment becomes an empty string.
                    scorecard_total_points.comment = scorecard_total_points.comment != null ? scorecard_total_points.comment : "";
                    scorecard_total_points.company_id = company_id;
                    scorecard_total_points.create_user = person_id;
                    scorecard_total_points.create_date = DateTime.Now;
                    scorecard_total_points.last_user = person_id;
                    scorecard_total_points.last_update = DateTime.Now;
                    scorecard_total_points.is_deleted = false;

                    Insert(scorecard_total_points);
                }
                else
                {
                    // The update path copies the four point fields from the caller's object and
                    // nothing else, so a new comment is dropped. For example, a stored row with
                    // total 70 that receives total_points 80, factor 1.1, factored total 88 and
                    // enabled true keeps its id and creation stamps and ends with those four
                    // values.
                    scorecard_data.total_points = scorecard_total_points.total_points;
                    scorecard_data.incremental_factor_value = scorecard_total_points.incremental_factor_value;
                    scorecard_data.total_points_with_incremental_factor = scorecard_total_points.total_points_with_incremental_factor;
                    scorecard_data.incremental_factor_enabled = scorecard_total_points.incremental_factor_enabled;
                    scorecard_data.is_deleted = false;
                    scorecard_data.last_user = person_id;
                    scorecard_data.last_update = DateTime.Now;

                    Update(scorecard_data);
                }

                // true covers both paths; any exception is logged and yields false.
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardTotalPointsRepository:InsertScorecardTotalPoints", $"Scorecard ID: {scorecard_total_points.scorecard_id} |CompanyID: {company_id}");
                return false;
            }
        }
    }
}

/*
 * Persists calculated KPI results in scn_scorecard_data, one row per company, scorecard, KPI,
 * period and entity, through the SQL strings below and the base repository's QueryContext, Insert
 * and Update. GetAllScorecardData reads the active rows of one period. InsertScorecardData first
 * looks up a row with the same key: when none exists, the caller's object is stamped and inserted;
 * otherwise the stored row takes the new calculated fields and is updated. Deletion is a soft
 * delete, and the write path revives soft-deleted rows. Errors in both methods are logged through
 * ErrorHandler and returned as null or false.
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
    /// Stores the calculated result of one KPI for one entity in one period of a scorecard: value,
    /// points, coverage and flags.
    /// </summary>
    public class ScorecardDataRepository : DapperRepository<ScorecardCalculatedData>, IScorecardDataRepository
    {
        public ScorecardDataRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        /// <summary>
        /// Uses an existing DapperContext instead of connection settings; the other constructor
        /// builds from a connection string and provider.
        /// </summary>
        public ScorecardDataRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql =>
            @"SELECT id, scorecard_id, kpi_id, period_id, entity_id, points, value, coverage, negative, hyper_achievement_enabled,
                        comment, company_id, create_user, last_user, create_date, last_update, is_deleted
						FROM scn_scorecard_data {where} {orderby}";


        public override string countSql =>
            @"SELECT count(id) FROM scn_scorecard_data {where} ";

        /// <summary>
        /// The database assigns id, and RETURNING hands back the full stored row with it.
        /// </summary>
        public override string insertSql =>
            @"INSERT INTO scn_scorecard_data(scorecard_id, kpi_id, period_id, entity_id, points, value, coverage, negative, hyper_achievement_enabled, comment, company_id, create_user, last_user, create_date, last_update, is_deleted)
                            VALUES (:scorecard_id, :kpi_id, :period_id, :entity_id, :points, :value, :coverage, :negative, :hyper_achievement_enabled, :comment, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted)
                            RETURNING id, scorecard_id, kpi_id, period_id, entity_id, points, value, coverage, negative, hyper_achievement_enabled, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";

        /// <summary>
        /// company_id, create_user and create_date are not updated, so the creation stamp survives
        /// recalculation.
        /// </summary>
        public override string updateSql =>
            @"UPDATE scn_scorecard_data
							SET 
                                scorecard_id = :scorecard_id, 
                                kpi_id = :kpi_id, 
                                period_id = :period_id, 
                                entity_id = :entity_id, 
                                points = :points, 
                                value = :value, 
                                coverage = :coverage, 
                                negative = :negative, 
                                hyper_achievement_enabled = :hyper_achievement_enabled,
                                comment = :comment,
                                last_user = :last_user,
                                last_update = :last_update,
                                is_deleted = :is_deleted
							WHERE id = :id
							RETURNING id, scorecard_id, kpi_id, period_id, entity_id, points, value, coverage, negative, hyper_achievement_enabled, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";

        /// <summary>
        /// GetAllScorecardData hides rows marked this way, but InsertScorecardData still finds them
        /// and clears the mark.
        /// </summary>
        public override string deleteSql =>
                @"
                    UPDATE scn_scorecard_data SET is_deleted = true WHERE id = :id
                ";

        /// <summary>
        /// Returns only the given period's active rows; returns null on failure.
        /// </summary>
        public List<ScorecardCalculatedData> GetAllScorecardData(int company_id, int scorecard_id, int period_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                // Only one period is read per call, so results for several periods need one call
                // each.
                var query = $"SELECT * FROM scn_scorecard_data WHERE company_id = {company_id} AND scorecard_id = {scorecard_id} AND period_id = {period_id} AND is_deleted = false ";

                return QueryContext(query).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardDataRepository:GetAllScorecardData", $"Scorecard ID: {scorecard_id} |CompanyID: {company_id}");
                // An empty period yields an empty list while a failure yields null, so callers can
                // tell the two apart.
                return null;
            }
        }

        /// <summary>
        /// Upsert keyed by scorecard, KPI, period and entity, so recalculating overwrites the
        /// previous result instead of adding rows.
        /// </summary>
        public bool InsertScorecardData(int company_id, int person_id, ScorecardCalculatedData scorecard_data)
        {
            try
            {
                // The lookup also matches soft-deleted rows, which are revived rather than
                // inserted again.
                var query = $"SELECT * FROM scn_scorecard_data WHERE company_id = {company_id} AND scorecard_id = {scorecard_data.scorecard_id} AND kpi_id = {scorecard_data.kpi_id} AND period_id = {scorecard_data.period_id} AND entity_id = {scorecard_data.entity_id} ";

                // With no ORDER BY, a key matched by more than one row updates whichever row the
                // database returns first.
                var calculated_data = QueryContext(query).FirstOrDefault();

                // Example: the first calculation for KPI 3, entity 7, period 2 finds no row and
                // inserts; a recalculation giving 40 points finds that row, overwrites points with
                // 40 along with the other calculated fields, and keeps its id.
                if (calculated_data == null)
                {
                    // company_id is taken from the parameter, the value the lookup filters on, so
                    // a later call with the same key finds this row.
                    scorecard_data.company_id = company_id;
                    scorecard_data.comment = scorecard_data.comment != null ? scorecard_data.comment : "";
                    scorecard_data.company_id = company_id;
                    // The creation and last-change stamps both get the caller and the current
                    // local time.
                    scorecard_data.create_user = person_id;
                    scorecard_data.create_date = DateTime.Now;
                    scorecard_data.last_user = person_id;
                    scorecard_data.last_update = DateTime.Now;
                    scorecard_data.is_deleted = false;

                    // The caller's object itself is inserted, so this call changes its company_id,
                    // comment and stamps; in the update branch the caller's object stays
                    // untouched.
                    Insert(scorecard_data);
                }
                else
                {
                    // The five calculated fields are replaced; the stored comment is kept.
                    calculated_data.points = scorecard_data.points;
                    calculated_data.value = scorecard_data.value;
                    calculated_data.coverage = scorecard_data.coverage;
                    calculated_data.negative = scorecard_data.negative;
                    calculated_data.hyper_achievement_enabled = scorecard_data.hyper_achievement_enabled;
                    calculated_data.is_deleted = false;
                    calculated_data.last_user = person_id;
                    calculated_data.last_update = DateTime.Now;

                    // updateSql also writes scorecard_id, kpi_id, period_id and entity_id, but
                    // here they come from the stored row, so the key does not change.
                    Update(calculated_data);
                }

                // True is returned for either branch, so callers cannot tell an insert from an
                // update.
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardDataRepository:InsertScorecardDate", $"Scorecard ID: {scorecard_data.scorecard_id} |CompanyID: {company_id}");
                // Any error is logged and reported as false; the caller gets no exception.
                return false;
            }
        }
    }
}

/*
 * Keeps ranking values per scorecard, period, entity and ranking parameter in
 * scn_scorecard_data_ranking. GetAllScorecardDataRanking lists a scorecard's live rankings for one
 * company. InsertScorecardDataRanking writes one ranking as an upsert: it looks for a row with the
 * same key values and updates it, or inserts a new stamped row when none exists. Both methods read
 * with hand-built SQL through QueryContext and write through the base Insert and Update, which use
 * the templates below.
 */
using System;
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using System.Linq;
using SELMELIN.POCOs.ScorecardsNew;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories
{
    public class ScorecardDataRankingRepository : DapperRepository<ScorecardCalculatedDataRanking>, IScorecardDataRankingRepository
    {
        public ScorecardDataRankingRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public ScorecardDataRankingRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql =>
            @"SELECT id, scorecard_id, period_id, entity_id, ranking_value, ranking_parameter_id,
                        comment, company_id, create_user, last_user, create_date, last_update, is_deleted
						FROM scn_scorecard_data_ranking {where} {orderby}";


        public override string countSql =>
            @"SELECT count(id) FROM scn_scorecard_data_ranking {where} ";

        public override string insertSql =>
            @"INSERT INTO scn_scorecard_data_ranking(scorecard_id, period_id, entity_id, ranking_value, ranking_parameter_id, comment, company_id, create_user, last_user, create_date, last_update, is_deleted)
                            VALUES (:scorecard_id, :period_id, :entity_id, :ranking_value, :ranking_parameter_id, :comment, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted)
                            RETURNING id, scorecard_id, period_id, entity_id, ranking_value, ranking_parameter_id, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";

        /// <summary>
        /// company_id and the create stamps are left out of the SET list, so the upsert's update
        /// path cannot change them.
        /// </summary>
        public override string updateSql =>
            @"UPDATE scn_scorecard_data_ranking
							SET 
                                scorecard_id = :scorecard_id, 
                                period_id = :period_id, 
                                entity_id = :entity_id, 
                                ranking_value = :ranking_value, 
                                ranking_parameter_id = :ranking_parameter_id, 
                                comment = :comment,
                                last_user = :last_user,
                                last_update = :last_update,
                                is_deleted = :is_deleted
							WHERE id = :id
							RETURNING id, scorecard_id, period_id, entity_id, ranking_value, ranking_parameter_id, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";

        public override string deleteSql =>
                @"
                    UPDATE scn_scorecard_data_ranking SET is_deleted = true WHERE id = :id
                ";

        public List<ScorecardCalculatedDataRanking> GetAllScorecardDataRanking(int company_id, int scorecard_id, int scorecard_target_type_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                // Only company, scorecard and the deleted flag narrow the rows, so every period,
                // entity and ranking parameter of the scorecard comes back.
                var query = $"SELECT * FROM scn_scorecard_data_ranking WHERE company_id = {company_id} AND scorecard_id = {scorecard_id} AND is_deleted = false ";

                return QueryContext(query).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardDataRankingRepository:GetAllScorecardDataRanking", $"Scorecard ID: {scorecard_id} |CompanyID: {company_id}");
                // null signals a failed query, while an empty list means the scorecard has no live
                // rankings.
                return null;
            }
        }

        public bool InsertScorecardDataRanking(int company_id, int person_id, ScorecardCalculatedDataRanking scorecard_data_ranking)
        {
            try
            {
                // The lookup has no is_deleted condition. A soft-deleted ranking with the same key
                // is found here and revived by the update path instead of being inserted a second
                // time.
                var query = $"SELECT * FROM scn_scorecard_data_ranking WHERE company_id = {company_id} AND scorecard_id = {scorecard_data_ranking.scorecard_id} AND period_id = {scorecard_data_ranking.period_id} AND entity_id = {scorecard_data_ranking.entity_id} AND ranking_parameter_id = {scorecard_data_ranking.ranking_parameter_id} ";

                // If several rows share the key, only the first one returned is updated.
                var scorecard_data = QueryContext(query).FirstOrDefault();

                // On the new-row path the caller's object is stamped in place, so after the call
                // it carries this company, person and time.
                if (scorecard_data == null)
                {
                    scorecard_data_ranking.company_id = company_id;
                    // A null comment is stored as an empty string.
                    scorecard_data_ranking.comment = scorecard_data_ranking.comment != null ? scorecard_data_ranking.comment : "";
                    scorecard_data_ranking.company_id = company_id;
                    scorecard_data_ranking.create_user = person_id;
                    scorecard_data_ranking.create_date = DateTime.Now;
                    scorecard_data_ranking.last_user = person_id;
                    scorecard_data_ranking.last_update = DateTime.Now;
                    scorecard_data_ranking.is_deleted = false;

                    Insert(scorecard_data_ranking);
                }
                else
                {
                    // The update path copies only ranking_value from the caller's object and
                    // ignores its comment and other fields. For example, an existing row with
                    // ranking_value 3 that receives 5 keeps its id and create stamps and ends with
                    // 5, is_deleted false, and the current person and time.
                    scorecard_data.ranking_value = scorecard_data_ranking.ranking_value;
                    scorecard_data.is_deleted = false;
                    scorecard_data.last_user = person_id;
                    scorecard_data.last_update = DateTime.Now;

                    Update(scorecard_data);
                }

                // true covers both the insert and the update path; any exception is logged and
                // yields false.
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardDataRankingRepository:InsertScorecardDate", $"Scorecard ID: {scorecard_data_ranking.scorecard_id} |CompanyID: {company_id}");
                return false;
            }
        }
    }
}

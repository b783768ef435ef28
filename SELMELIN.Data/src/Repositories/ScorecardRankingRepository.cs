/*
 * Maps the ranking rows of a scorecard, held in scn_scorecard_ranking, to ScorecardRanking
 * objects; each row links a scorecard to a ranking_parameter_id. It provides the SQL text for
 * select, count, insert, update and soft delete, and a read that returns all undeleted ranking
 * rows of one scorecard and company.
 */
using SELMELIN.POCOs.ScorecardsNew;
using SynoTo.Data.Dapper;
using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;

using Dapper;
using System.Collections.Generic;
using SELMELIN.Data.Repositories.Interfaces;

namespace SELMELIN.Data.Repositories
{ 
    public class ScorecardRankingRepository : DapperRepository<ScorecardRanking>, IScorecardRankingRepository
    {
        public ScorecardRankingRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public ScorecardRankingRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            // Apart from the two link columns, only comment and the audit fields are stored, so a
            // row is in effect a scorecard-to-parameter pair.
            get { return @"SELECT id, scorecard_id, ranking_parameter_id,
                        comment, company_id, create_user, last_user, create_date, last_update, is_deleted
						FROM scn_scorecard_ranking {where} {orderby}"; }
        }

        public override string countSql
        {
            get { return @"SELECT count(id) FROM scn_scorecard_ranking {where} "; }
        }

        public override string insertSql
        {
            get
            {
                // company_id and the audit fields come from the object, and RETURNING hands back
                // the stored row with its generated id.
                return @"INSERT INTO scn_scorecard_ranking(scorecard_id, ranking_parameter_id, comment, company_id, create_user, last_user, create_date, last_update, is_deleted)
                            VALUES (:scorecard_id, :ranking_parameter_id, :comment, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted)
                            RETURNING id, scorecard_id, ranking_parameter_id, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
            }
        }

        public override string updateSql
        {
            get
            {
                // Only the link columns, comment, last_user, last_update and is_deleted can
                // change. company_id, create_user and create_date keep their insert-time values.
                return @"UPDATE scn_scorecard_ranking
							SET scorecard_id = :scorecard_id,
                                ranking_parameter_id = :ranking_parameter_id,
                                comment = :comment,
                                last_user = :last_user,
                                last_update = :last_update,
                                is_deleted = :is_deleted
							WHERE id = :id
							RETURNING id, scorecard_id, ranking_parameter_id, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Soft delete: the row stays and only drops out of GetScorecardRanking through its
                // is_deleted = false filter.
                return @"
                    UPDATE scn_scorecard_ranking SET is_deleted = true WHERE id = :id
                ";
            }
        }

        /// <summary>
        /// Returns a list because nothing in this class limits a scorecard to one ranking row.
        /// There is no ORDER BY, so row order is not fixed. Null means an exception was logged.
        /// </summary>
        public List<ScorecardRanking> GetScorecardRanking(int company_id, int scorecard_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                var query = string.Format(@"SELECT * FROM scn_scorecard_ranking WHERE company_id = {0} AND scorecard_id = {1} AND is_deleted = false ", company_id, scorecard_id);
                return QueryContext<ScorecardRanking>(query).ToList();
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "SELMELIN.Data.Repository:ScorecardRankingRepository:GetScorecardRanking", "Scorecard ID: " + scorecard_id + " |CompanyID: " + company_id);
                return null;
            }
        }
    }
}

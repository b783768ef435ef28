/*
 * Gives the base repository the SQL for rule items in scn_scorecard_rule_item, where each row ties
 * a scorecard rule to a KPI with point and coverage settings. It also adds one filtered read. Rows
 * are never removed: delete only flags them. The read returns only live rows for one company,
 * scorecard and rule, or null when the query fails.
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
    /// Repository class for ScorecardRuleItem.
    /// </summary>
    public class ScorecardRuleItemRepository : BTInfra.Data.Dapper.DapperRepository<ScorecardRuleItem>, IScorecardRuleItemRepository
    {
        /// <summary>
        /// Constructor for ScorecardRuleItemRepository repository
        /// </summary>
        public ScorecardRuleItemRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        /// <summary>
        /// Constructor for ScorecardRuleItemRepository repository
        /// </summary>
        public ScorecardRuleItemRepository(BTInfra.Data.Dapper.DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// Select statement for ScorecardRuleItem repository.
        /// </summary>
        public override string selectSql
        {
            get
            {
                // The {where} and {orderby} placeholders let the same text serve any filter and
                // sort; the column list matches the RETURNING lists below, so read and written
                // rows carry the same fields.
                return @"SELECT id, scorecard_id, rule_id, kpi_id, title, description, point_operator, points, coverage_operator, coverage,
                        comment, company_id, create_user, last_user, create_date, last_update, is_deleted
						FROM scn_scorecard_rule_item {where} {orderby}";
            }
        }

        /// <summary>
        /// Count statement for ScorecardRuleItem repository.
        /// </summary>
        public override string countSql
        {
            get
            {
                // Uses the same {where} placeholder as the select, so a count under a given filter
                // matches the number of rows that select would return.
                return "SELECT count(id) FROM scn_scorecard_rule_item {where} ";
            }
        }

        /// <summary>
        /// Insert statement for ScorecardRuleItem repository,
        /// the RETURNING statement returns the inserted row with its auto-incremented id.
        /// </summary>
        public override string insertSql
        {
            get
            {
                // The named parameters are filled from the entity's properties of the same names;
                // RETURNING hands back the stored row, including its generated id.
                return @"INSERT INTO scn_scorecard_rule_item(scorecard_id, rule_id, kpi_id, title, description, point_operator, points, coverage_operator, coverage, comment, company_id, create_user, last_user, create_date, last_update, is_deleted)
                            VALUES (:scorecard_id, :rule_id, :kpi_id, :title, :description, :point_operator, :points, :coverage_operator, :coverage, :comment, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted)
                            RETURNING id, scorecard_id, rule_id, kpi_id, title, description, point_operator, points, coverage_operator, coverage, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
            }
        }

        /// <summary>
        /// Update statement for ScorecardRuleItem repository.
        /// </summary>
        public override string updateSql
        {
            get
            {
                // company_id, create_user and create_date are left out of SET, so a rule item's
                // owner and creation stamp stay as first inserted.
                return @"UPDATE scn_scorecard_rule_item
							SET scorecard_id = :scorecard_id,
                                rule_id = :rule_id, 
                                kpi_id = :kpi_id, 
                                title = :title, 
                                description = :description, 
                                point_operator = :point_operator, 
                                points = :points, 
                                coverage_operator = :coverage_operator, 
                                coverage = :coverage, 
                                comment = :comment,
                                last_user = :last_user,
                                last_update = :last_update,
                                is_deleted = :is_deleted
							WHERE id = :id
							RETURNING id, scorecard_id, rule_id, kpi_id, title, description, point_operator, points, coverage_operator, coverage, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
            }
        }

        /// <summary>
        /// Delete statement for ScorecardRuleItem repository, a real delete will not be implemented, because 
        /// we might leave unreferenced data, the a patch on the data set can clean it.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                // Soft delete: the row stays and only is_deleted is set, which
                // GetAllScorecardRuleItem then filters out.
                return @"
                    UPDATE scn_scorecard_rule_item SET is_deleted = true WHERE id = :id
                ";
            }
        }

		/// <summary>
		/// Returns null rather than an empty list when the query throws, so callers must tell
		/// failure (null) apart from a rule with no live items (empty list).
		/// </summary>
		public List<ScorecardRuleItem> GetAllScorecardRuleItem(int company_id,int scorecard_id, int rule_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                string query = string.Format("SELECT * FROM scn_scorecard_rule_item WHERE company_id = {0} AND scorecard_id = {1} AND rule_id = {2} AND is_deleted = false", company_id, scorecard_id, rule_id);
                return QueryContext<ScorecardRuleItem>(query).ToList();
            }
            catch (Exception e)
            {
                // The log context names the scorecard, rule and company, so a failed read can be
                // traced to the filter that caused it.
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Repository:ScorecardRuleItemRepository:GetAllScorecardRuleItem", "Scorecard ID: " + scorecard_id + " |Rule ID: "+ rule_id+" |" + "CompanyID: " + company_id);
                return null;
            }
        }
    }
}

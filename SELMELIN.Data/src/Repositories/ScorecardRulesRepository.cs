using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.ScorecardsNew;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories
{
    /// <summary>
    /// Repository class for ScorecardRules.
    /// </summary>
    public class ScorecardRulesRepository : BTInfra.Data.Dapper.DapperRepository<ScorecardRules>, IScorecardRulesRepository
    {
        /// <summary>
        /// Constructor for ScorecardRulesRepository repository
        /// </summary>
        public ScorecardRulesRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        /// <summary>
        /// Constructor for ScorecardRulesRepository repository
        /// </summary>
        public ScorecardRulesRepository(BTInfra.Data.Dapper.DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// Select statement for ScorecardRules repository.
        /// </summary>
        public override string selectSql
        {
            get
            {
                // The {where} and {orderby} placeholders are completed by the base repository
                // before the statement runs.
                return @"SELECT id, scorecard_id, title, description, rule_type,
                        comment, company_id, create_user, last_user, create_date, last_update, is_deleted
						FROM scn_scorecard_rules {where} {orderby}";
            }
        }

        /// <summary>
        /// Count statement for ScorecardRules repository.
        /// </summary>
        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM scn_scorecard_rules {where} ";
            }
        }

        /// <summary>
        /// Insert statement for ScorecardRules repository,
        /// the RETURNING statement returns the inserted row with its auto-incremented id.
        /// </summary>
        public override string insertSql
        {
            get
            {
                // company_id and the creation audit fields are written only on insert.
                return @"INSERT INTO scn_scorecard_rules(scorecard_id, title, description, rule_type, comment, company_id, create_user, last_user, create_date, last_update, is_deleted)
                            VALUES (:scorecard_id, :title, :description, :rule_type, :comment, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted)
                            RETURNING id, scorecard_id, title, description, rule_type, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
            }
        }

        /// <summary>
        /// Update statement for ScorecardRules repository.
        /// </summary>
        public override string updateSql
        {
            get
            {
                // The update leaves company_id, create_user and create_date out, so a rule's owner
                // and creation audit cannot change.
                return @"UPDATE scn_scorecard_rules
							SET scorecard_id = :scorecard_id,
                                title = :title, 
                                description = :description, 
                                rule_type = :rule_type,
                                comment = :comment,
                                last_user = :last_user,
                                last_update = :last_update,
                                is_deleted = :is_deleted
							WHERE id = :id
							RETURNING id, scorecard_id, title, description, rule_type, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
            }
        }

        /// <summary>
        /// Delete statement for ScorecardRules repository, a real delete will not be implemented, because 
        /// we might leave unreferenced data, the a patch on the data set can clean it.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                // This is a soft delete, leaving the row in place with is_deleted set.
                return @"
                    UPDATE scn_scorecard_rules SET is_deleted = true WHERE id = :id
                ";
            }
        }

		/// <summary>
		/// Returns the live rules of one scorecard within a company. On error it logs and returns
		/// null, so callers must tell null apart from an empty list.
		/// </summary>
		public List<ScorecardRules> GetAllScorecardRules(int company_id,int scorecard_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                // Deleted rules are excluded here.
                string query = string.Format("SELECT * FROM scn_scorecard_rules WHERE company_id = {0} AND scorecard_id = {1} AND is_deleted = false", company_id, scorecard_id);
                return QueryContext<ScorecardRules>(query).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Repository:ScorecardRulesRepository:GetAllScorecardRules", "Scorecard ID: " + scorecard_id + " |" + "CompanyID: " + company_id);
                return null;
            }
        }
    }
}

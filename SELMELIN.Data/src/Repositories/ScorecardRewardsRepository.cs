/*
 * Maps rows of scn_scorecard_rules_rewards to ScorecardRewards by overriding the base repository's
 * select, count, insert, update and delete SQL, and adds hand-built queries around those rows. The
 * added queries read a scorecard's KPIs from scn_scorecard_rewards with their category names,
 * scale items and display names. They also look up smart-control rules with a marker for
 * conditions on parameters 2, 4 and 5, list the rules and bands attached to a scorecard, and
 * hard-delete a band. These queries format ids straight into the SQL text, and GetAllScorecardKpis
 * and Getdata take the company from CurrentProfile.LoginUser.
 */
using Npgsql;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs;
using SELMELIN.POCOs.ScorecardsNew;
using System;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data.Dapper;

namespace SELMELIN.Data.Repositories
{
    /// <summary>
    /// Stores reward bands (from_value to to_value gives rewards_value) that link a scorecard to a
    /// wallet rule.
    /// </summary>
    public class ScorecardRewardsRepository: DapperRepository<ScorecardRewards> , IScorecardKpiRepository
    {
        /// <summary>
        /// Both constructors pass their arguments straight to DapperRepository and keep no state of
        /// their own.
        /// </summary>
        public ScorecardRewardsRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public ScorecardRewardsRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

		public override string selectSql
		{
			get
			{
				// {where} and {orderby} are placeholder tokens, not SQL, and must be replaced
				// before the text runs.
				return @"SELECT * FROM scn_scorecard_rules_rewards {where} {orderby}";
			}
		}

		public override string countSql
		{
			get
			{
				return @"SELECT count(id) FROM scn_scorecard_rules_rewards {where}";
			}
		}

		public override string insertSql
		{
			get
			{
				// id is omitted so the database assigns it, and RETURNING gives back the whole
				// stored row with the new id.
				return @"INSERT INTO scn_scorecard_rules_rewards(mywallet_rule_id, scorecard_id, rule_title, rule_comment, kpi_id, from_value, to_value, rewards_value, company_id, create_user, last_user, create_date, last_update, is_deleted, rewardtype_group_id)
                            VALUES (:mywallet_rule_id, :scorecard_id, :rule_title, :rule_comment, :kpi_id, :from_value, :to_value, :rewards_value, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted, :rewardtype_group_id)
                            RETURNING id, mywallet_rule_id, scorecard_id, rule_title, rule_comment, kpi_id, from_value, to_value, rewards_value, company_id, create_user, last_user, create_date, last_update, is_deleted, rewardtype_group_id";
			}
		}

		public override string updateSql
		{
			get
			{
				// company_id, create_user and create_date are not in the SET list, so an update
				// keeps the values stored at insert; among the audit columns, only last_user and
				// last_update change.
				return @"UPDATE scn_scorecard_rules_rewards
							SET 
                                mywallet_rule_id = :mywallet_rule_id,
                                scorecard_id = :scorecard_id,
                                rule_title=:rule_title,
                                rule_comment=:rule_comment,
                                kpi_id=:kpi_id,
                                from_value=:from_value,
                                to_value=:to_value,
                                rewards_value=:rewards_value,
                                last_user = :last_user,
                                last_update = :last_update,
                                is_deleted = :is_deleted,
                                rewardtype_group_id=:rewardtype_group_id
							WHERE id = :id
							RETURNING id, mywallet_rule_id, scorecard_id, rule_title, rule_comment, kpi_id, from_value, to_value, rewards_value, company_id, create_user, last_user, create_date, last_update, is_deleted, rewardtype_group_id";
			}
		}

		public override string deleteSql
		{
			get
			{
				// The row stays in the table with is_deleted set to true, which Getdata filters
				// out; DeleteRuleByID is the path that removes a row outright.
				return @"UPDATE scn_scorecard_rules_rewards SET is_deleted = true WHERE id = :id";
			}
		}

		/// <summary>
		/// Returns null instead of throwing when anything fails, after logging the error, so
		/// callers must check for null.
		/// </summary>
		public List<ScorecardKpi> GetAllScorecardKpis(int company_id, int scorecard_id, bool keepDbConnectionOpen = false)
		{
			try
			{
				// The company filter comes from the logged-in profile, so the company_id argument
				// is used only in the error log.
				string sql = string.Format("SELECT k.*, c.title AS category_name FROM scn_scorecard_rewards k LEFT JOIN scn_category_management c ON c.id = k.category_management_id WHERE k.company_id = {0} AND k.scorecard_id = {1} AND k.is_deleted = false ORDER BY k.category_management_id, k.order_no, k.title ASC",
						CurrentProfile.LoginUser.company.ToString(),scorecard_id);

				// Rows come ordered by category, then order_no, then title, and category_name is
				// null for a KPI whose category_management_id matches no category row, because of
				// the LEFT JOIN.
				List<ScorecardKpi> list = this.QueryContext<ScorecardKpi>(sql).ToList();
				foreach (ScorecardKpi scorecard_kpi in list)
				{
					// Scale items are loaded only for KPIs that use scaled calculation, which
					// means one extra query per scaled KPI.
					if (scorecard_kpi.calculation_type_id == (int)Enums.CalculationType.Scale)
					{
						// For KPI 15 in company 7, this reads the live scale items with company_id
						// = 7 AND scorecard_kpi_id = 15, sorted alphabetically by title.
						string sql_items = string.Format("SELECT * FROM scn_scorecard_kpi_scale_item WHERE company_id = {0} AND scorecard_kpi_id = {1} AND is_deleted = false ORDER BY title ASC",
						CurrentProfile.LoginUser.company.ToString(), scorecard_kpi.id);
						scorecard_kpi.ScaleItems = this.QueryContext<ScorecardKpiScaleItem>(sql_items).ToList();
					}
					// calculation_name is set for every KPI, scaled or not, from the enum
					// description of its calculation_type_id.
					Enums.CalculationType CalculationType_Description = (Enums.CalculationType)scorecard_kpi.calculation_type_id;
					scorecard_kpi.calculation_name = Enums.GetEnumDescription(CalculationType_Description);

					// incremental_name is filled only when the incremental_type column is not null.
					if (scorecard_kpi.incremental_type.HasValue)
					{
						Enums.IncrementalType IncrementalType_Description = (Enums.IncrementalType)scorecard_kpi.incremental_type.Value;
						scorecard_kpi.incremental_name = Enums.GetEnumDescription(IncrementalType_Description);
					}

				}


				return list;
			}
			catch (Exception exp)
			{
				ErrorHandler.ErrorLog(exp.Message, "SELMELIN.Data.Repository:ScorecardPeriodsQuartalsRepository:GetAllScorecardKpis", "Scorecard ID: " + scorecard_id.ToString() + " |CompanyID: " + company_id.ToString());
				return null;
			}
		}

        public List<ScorecardRewards> GetdatabyRuleID(int id)
        {
            // kpi_value is the rule id when the rule has a live condition on parameter 2, 4 or 5,
            // and null when it has none.
            string sql = string.Format(@"select comment as rule_comment, smart_control_rule_id as kpi_value from mywallet_smart_control_rule 
                                           left outer join (select distinct smart_control_rule_id from mywallet_smart_control_rule_conditions 
                                           where parameter_id in(2,4,5) and is_deleted = false) as KPI_value 
                                           on KPI_value.smart_control_rule_id = mywallet_smart_control_rule.id where id = {0};",id);
            // The LEFT OUTER JOIN keeps a rule that has no matching condition, and DISTINCT in the
            // subquery collapses several matching conditions into one row, so the rule appears
            // once. Only rule_comment and kpi_value are read into the returned objects.
            return this.QueryContext<ScorecardRewards>(sql).ToList();

        }

        /// <summary>
        /// Lists the wallet rules linked to a scorecard, one row per distinct rule, with the reward
        /// type group's name filled in.
        /// </summary>
        public  List<ScorecardRulesRewards>  GetdataByID(int id)
        {

            // DISTINCT is needed because the join yields one row per reward band and no band
            // column is selected, so a rule with three bands on this scorecard comes back as one
            // row. rewardtype_group_id is looked up per row from mywallet_reward_type and is null
            // when no type matches.
            string sql = string.Format(@"select distinct title as rule_title, comment as rule_comment, smart_control_rule_id as kpi_value, 
                                           mywallet_rule_id, scorecard_id ,
                                           (select reward_type_group_id from mywallet_reward_type where id = rewardtype_id) as rewardtype_group_id
                                           from mywallet_smart_control_rule 
                                           inner join scn_scorecard_rules_rewards on scn_scorecard_rules_rewards.mywallet_rule_id = mywallet_smart_control_rule.id
                                           left outer join (select distinct smart_control_rule_id from mywallet_smart_control_rule_conditions 
                                           where parameter_id in(2,4,5) and is_deleted = false) as KPI_value 
                                           on KPI_value.smart_control_rule_id = mywallet_smart_control_rule.id where scn_scorecard_rules_rewards.scorecard_id = {0};", id);
            List<ScorecardRulesRewards> result = this.QueryContext<ScorecardRulesRewards>(sql).ToList();
            if (result.Count > 0)
            {
                // Each name is the enum member's own name from ToString, so a group id equal to
                // Reward_Type_Group.Target gives "Target".
                for (int i = 0; i < result.Count; i++)
                {
                    // Group ids that match none of these four values keep a null
                    // rewardtype_group_name.
                    if (result[i].rewardtype_group_id == Convert.ToInt32(Enums.Reward_Type_Group.Boolean)) {
                        result[i].rewardtype_group_name = Enums.Reward_Type_Group.Boolean.ToString();
                    }else if (result[i].rewardtype_group_id == Convert.ToInt32(Enums.Reward_Type_Group.Target))
                    {
                        result[i].rewardtype_group_name = Enums.Reward_Type_Group.Target.ToString();
                    }else if (result[i].rewardtype_group_id == Convert.ToInt32(Enums.Reward_Type_Group.Scaled))
                    {
                        result[i].rewardtype_group_name = Enums.Reward_Type_Group.Scaled.ToString();
                    }else if (result[i].rewardtype_group_id == Convert.ToInt32(Enums.Reward_Type_Group.RequestBased))
                    {
                        result[i].rewardtype_group_name = Enums.Reward_Type_Group.RequestBased.ToString();
                    }
                }
            }

            return result;
          
        }

        public List<ScorecardRewards> Getdata(int id, int rule_id)
        {
            // For scorecard 12, rule 4 and a logged-in company of 7, this returns the live bands
            // with scorecard_id = 12, company_id = 7 and mywallet_rule_id = 4. Only id, the band
            // bounds, rewards_value and mywallet_rule_id are read from the database.
            string sql = string.Format(@"select id, from_value, to_value, rewards_value, mywallet_rule_id from 
                                           scn_scorecard_rules_rewards where scorecard_id = {0} and is_deleted = false and 
                                           company_id = {1} and mywallet_rule_id = {2};", id, CurrentProfile.LoginUser.company, rule_id);
            return this.QueryContext<ScorecardRewards>(sql).ToList();
        }

        /// <summary>
        /// Unlike deleteSql, this removes the row for good, and it reports success only when
        /// exactly one row was affected.
        /// </summary>
        public bool DeleteRuleByID(int  id)
        {
 
            string sql = string.Format("Delete from scn_scorecard_rules_rewards where id = {0};", id);
            // An id that matches no row gives 0 affected rows and so returns false.
            if (this.ExecuteQuery(sql) == 1)
            {
                return true;
            }

            return false;
        }
    }
}

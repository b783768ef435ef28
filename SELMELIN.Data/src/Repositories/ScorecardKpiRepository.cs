/*
 * Maps the KPI rows of a scorecard, held in scn_scorecard_kpi, to ScorecardKpi objects through SQL
 * text overrides on the inherited repository, and adds one read that builds a KPI list ready for
 * display. The insert and update statements end in RETURNING with the full column list, so each
 * write hands back the row as stored, while the delete statement only flags the row.
 * GetAllScorecardKpis loads the undeleted KPIs with their category title, then attaches scale
 * items and readable enum names to each KPI before returning the list, or null if any step fails.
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
using static SELMELIN.POCOs.Enums;
using static SELMELIN.POCOs.EnumDescriptionExtensions;

namespace SELMELIN.Data.Repositories
{ 
    public class ScorecardKpiRepository : DapperRepository<ScorecardKpi>, IScorecardKpiRepository
    {
        /// <summary>
        /// Both constructors pass all their arguments to the base class and add no state of their
        /// own.
        /// </summary>
        public ScorecardKpiRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public ScorecardKpiRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            // Lists each column by name rather than using *, so the set of mapped fields is fixed.
            // The {where} and {orderby} tokens are not SQL and must be replaced before the text
            // runs. Nothing here excludes soft-deleted rows unless that filter arrives through
            // {where}.
            get { return @"SELECT id, scorecard_id, title, code, description, symbol, category_management_id, target, calculation_type_id, per_item_ratio,
                        hyper_achievement, incremental_type, incremental_value, color, lower_point_limit, upper_point_limit,
                        malus_bonus, negative, kpi_template_id, order_no, hyper_achievement_upper_point_limit, comment, company_id,
                        create_user, last_user, create_date, last_update, is_deleted
						FROM scn_scorecard_kpi {where} {orderby}"; }
        }

        public override string countSql
        {
            // This count uses the same {where} placeholder as the select, so it honours the
            // filter that is passed.
            get { return @"SELECT count(id) FROM scn_scorecard_kpi {where}"; }
        }

        public override string insertSql
        {
            get
            {
                // Every column except id is supplied from the object, including is_deleted and the
                // audit fields, so the caller must set them. RETURNING gives back the row with the
                // id the database assigned.
                return @"INSERT INTO scn_scorecard_kpi(scorecard_id, title, code, description, symbol, category_management_id, target, calculation_type_id, per_item_ratio, hyper_achievement, incremental_type, incremental_value, color, lower_point_limit, upper_point_limit, malus_bonus, negative, kpi_template_id, order_no, hyper_achievement_upper_point_limit, comment, company_id, create_user, last_user, create_date, last_update, is_deleted)
                            VALUES (:scorecard_id, :title, :code, :description, :symbol, :category_management_id, :target, :calculation_type_id, :per_item_ratio, :hyper_achievement, :incremental_type, :incremental_value, :color, :lower_point_limit, :upper_point_limit, :malus_bonus, :negative, :kpi_template_id, :order_no, :hyper_achievement_upper_point_limit, :comment, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted)
                            RETURNING id, scorecard_id, title, code, description, symbol, category_management_id, target, calculation_type_id, per_item_ratio, hyper_achievement, incremental_type, incremental_value, color, lower_point_limit, upper_point_limit, malus_bonus, negative, kpi_template_id, order_no, hyper_achievement_upper_point_limit, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
            }
        }

        public override string updateSql
        {
            get
            {
                // company_id, create_user and create_date are left out of SET, so an update cannot
                // change them after insert. Whatever the object carries in those fields is ignored
                // here, and RETURNING reports the stored values.
                return @"UPDATE scn_scorecard_kpi
							SET 
                                scorecard_id = :scorecard_id,
                                title = :title,
                                code = :code,
                                description = :description,
                                symbol = :symbol,
                                category_management_id = :category_management_id,
                                target = :target,
                                calculation_type_id = :calculation_type_id,
                                per_item_ratio = :per_item_ratio,
                                hyper_achievement = :hyper_achievement,
                                incremental_type = :incremental_type,
                                incremental_value = :incremental_value,
                                color = :color,
                                lower_point_limit = :lower_point_limit,
                                upper_point_limit = :upper_point_limit,
                                malus_bonus = :malus_bonus,
                                negative = :negative,
                                kpi_template_id = :kpi_template_id,
                                order_no = :order_no,
                                hyper_achievement_upper_point_limit = :hyper_achievement_upper_point_limit,
                                comment = :comment,
                                last_user = :last_user,
                                last_update = :last_update,
                                is_deleted = :is_deleted
							WHERE id = :id
							RETURNING id, scorecard_id, title, code, description, symbol, category_management_id, target, calculation_type_id, per_item_ratio, hyper_achievement, incremental_type, incremental_value, color, lower_point_limit, upper_point_limit, malus_bonus, negative, kpi_template_id, order_no, hyper_achievement_upper_point_limit, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Deletion is a soft delete: the row stays and is_deleted becomes true, which is
                // why GetAllScorecardKpis filters on is_deleted = false.
                return @"
                    UPDATE scn_scorecard_kpi SET is_deleted = true WHERE id = :id
                ";
            }
        }

        /// <summary>
        /// Returns the undeleted KPIs of one scorecard with their derived display fields filled in,
        /// or null if any step throws. Callers must therefore tell null (failure) apart from an
        /// empty list (no KPIs).
        /// </summary>
        public List<ScorecardKpi> GetAllScorecardKpis(int company_id, int scorecard_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                // The LEFT JOIN keeps KPIs that have no matching category row, with category_name
                // left null. Sorting by category, then order_no, then title groups the KPIs by
                // category, each group in its set order. k.* plus the aliased category title are
                // mapped onto ScorecardKpi by column name.
                var query = string.Format(@"SELECT k.*, c.title AS category_name FROM scn_scorecard_kpi k LEFT JOIN scn_category_management c ON c.id = k.category_management_id WHERE k.company_id = {0} AND k.scorecard_id = {1} AND k.is_deleted = false ORDER BY k.category_management_id, k.order_no, k.title ASC", CurrentProfile.LoginUser.company.ToString(), scorecard_id);
                var result = QueryContext<ScorecardKpi>(query).ToList();

                // Each KPI of the Scale calculation type costs one further query. For example, 5
                // KPIs of which 2 are Scale make 1 + 2 = 3 queries in total.
                foreach (var item in result)
                {
                    if (item.calculation_type_id == (int)CalculationType.Scale)
                    {
                        var scorecardKpiScorecardItemQuery = string.Format(@"SELECT * FROM scn_scorecard_kpi_scale_item WHERE company_id = {0} AND scorecard_kpi_id = {1} AND is_deleted = false ORDER BY title ASC", CurrentProfile.LoginUser.company.ToString(), item.id);
                        // ScaleItems is only set for Scale KPIs, sorted by title; other KPIs keep
                        // whatever value the ScorecardKpi object starts with.
                        item.ScaleItems = QueryContext<ScorecardKpiScaleItem>(scorecardKpiScorecardItemQuery).ToList();                      
                    }
                    // calculation_type_id is cast to CalculationType without a range check, and
                    // the description text of that enum value becomes calculation_name.
                    var calculationTypeEnum = (CalculationType)item.calculation_type_id;
                    item.calculation_name = calculationTypeEnum.GetEnumDescription();

                    // incremental_type is nullable. A null value leaves incremental_name unset.
                    if (item.incremental_type.HasValue)
                    {
                        var incrementalTypeEnum = (IncrementalType)item.incremental_type.Value;
                        item.incremental_name = incrementalTypeEnum.GetEnumDescription();
                    }
                }

                return result;
            }
            catch (Exception Ex)
            {
                // The exception message is logged with the scorecard and company ids as context
                // and is not rethrown, so the caller only sees the null result.
                ErrorHandler.ErrorLog(Ex.Message, "SELMELIN.Data.Repository:ScorecardPeriodsQuartalsRepository:GetAllScorecardKpis", "Scorecard ID: " + scorecard_id + " |CompanyID: " + company_id);
                return null;
            }
        }
    }
}

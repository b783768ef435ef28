/*
 * Maps the scale items of a KPI, held in scn_scorecard_kpi_scale_item, to ScorecardKpiScaleItem
 * objects through SQL text overrides on the inherited repository. Each item belongs to one KPI
 * through scorecard_kpi_id and carries a from_value/to_value pair with its points. Writes return
 * the full stored row, and deletion only sets is_deleted. GetAllScorecardKpiScaleItem lists the
 * undeleted items of one KPI within one company and returns null on error.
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
    public class ScorecardKpiScaleItemRepository : DapperRepository<ScorecardKpiScaleItem>, IScorecardKpiScaleItemRepository
    {
        public ScorecardKpiScaleItemRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public ScorecardKpiScaleItemRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            // color comes last in this list and in the insert and RETURNING lists. Its place does
            // not affect mapping, which Dapper does by column name.
            get { return @"SELECT id, scorecard_kpi_id, title, description, points, from_value, to_value, scale_type_id, point_incremental_ratio, upper_point_limit,
                        comment, company_id, create_user, last_user, create_date, last_update, is_deleted, color
						FROM scn_scorecard_kpi_scale_item {where} {orderby}"; }
        }

        public override string countSql
        {
            get { return @"SELECT count(id) FROM scn_scorecard_kpi_scale_item {where} "; }
        }

        public override string insertSql
        {
            get
            {
                // All fields except id come from the caller, the audit and is_deleted fields
                // included, and the stored row is read back through RETURNING.
                return @"INSERT INTO scn_scorecard_kpi_scale_item(scorecard_kpi_id, title, description, points, from_value, to_value, scale_type_id, point_incremental_ratio, upper_point_limit, comment, company_id, create_user, last_user, create_date, last_update, is_deleted,color)
                            VALUES (:scorecard_kpi_id, :title, :description, :points, :from_value, :to_value, :scale_type_id, :point_incremental_ratio, :upper_point_limit, :comment, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted, :color)
                            RETURNING id, scorecard_kpi_id, title, description, points, from_value, to_value, scale_type_id, point_incremental_ratio, upper_point_limit, comment, company_id, create_user, last_user, create_date, last_update, is_deleted, color";
            }
        }

        public override string updateSql
        {
            get
            {
                // company_id, create_user and create_date are not in SET, so they keep their
                // insert-time values. An item can still be moved to another KPI by changing
                // scorecard_kpi_id.
                return @"UPDATE scn_scorecard_kpi_scale_item
							SET scorecard_kpi_id = :scorecard_kpi_id,
                                title = :title, 
                                description = :description, 
                                points= :points, 
                                from_value = :from_value, 
                                to_value = :to_value,
                                scale_type_id = :scale_type_id, 
                                point_incremental_ratio = :point_incremental_ratio, 
                                upper_point_limit = :upper_point_limit,
                                comment = :comment,
                                last_user = :last_user,
                                last_update = :last_update,
                                is_deleted = :is_deleted,
                                color = :color
							WHERE id = :id
							RETURNING id, scorecard_kpi_id, title, description, points, from_value, to_value, scale_type_id, point_incremental_ratio, upper_point_limit, comment, company_id, create_user, last_user, create_date, last_update, is_deleted, color";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Soft delete. The listing below and the scale item load in GetAllScorecardKpis
                // both skip these rows through is_deleted = false.
                return @"
                    UPDATE scn_scorecard_kpi_scale_item SET is_deleted = true WHERE id = :id
                ";
            }
        }

        /// <summary>
        /// Returns the undeleted items of one KPI for one company, or null after logging any
        /// exception. The query has no ORDER BY, so row order is whatever the database yields.
        /// GetAllScorecardKpis loads the same rows sorted by title.
        /// </summary>
        public List<ScorecardKpiScaleItem> GetAllScorecardKpiScaleItem(int company_id, int scorecard_kpi_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                var query = string.Format(@"SELECT * FROM scn_scorecard_kpi_scale_item WHERE company_id = {0} AND scorecard_kpi_id = {1} AND is_deleted = false ", company_id, scorecard_kpi_id);
                return QueryContext<ScorecardKpiScaleItem>(query).ToList();
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "SELMELIN.Data.Repository:ScorecardKpiScaleItemRepository:GetAllScorecardKpiScaleItem", "KPI ID: " + scorecard_kpi_id + " |CompanyID: " + company_id);
                return null;
            }
        }
    }
}

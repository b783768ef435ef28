/*
 * Maps scorecard period items, held in scn_scorecard_period_item, to ScorecardPeriodItem objects
 * through SQL text overrides. Each item hangs under a scorecard and one of its periods_quartals
 * rows and spans date_from to date_to. Besides the insert, update and soft-delete statements, it
 * offers two reads: the items of one periods_quartals row sorted by code, and a preview for a
 * whole scorecard that joins each item to its parent row so the result carries that row's title
 * and item_type. Both reads log any failure and return null.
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
    public class ScorecardPeriodItemRepository : DapperRepository<ScorecardPeriodItem>, IScorecardPeriodItemRepository
    {
        public ScorecardPeriodItemRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public ScorecardPeriodItemRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            // locked is read and written like any other column; no statement in this class checks
            // it before updating or deleting a row.
            get { return @"SELECT id, scorecard_id, periods_quartals_id, code, title, description, date_from, date_to, locked,
                        comment, company_id, create_user, last_user, create_date, last_update, is_deleted
						FROM scn_scorecard_period_item {where} {orderby}"; }
        }

        public override string countSql
        {
            get { return @"SELECT count(id) FROM scn_scorecard_period_item {where} "; }
        }

        public override string insertSql
        {
            get
            {
                return @"INSERT INTO scn_scorecard_period_item(scorecard_id, periods_quartals_id, code, title, description, date_from, date_to, locked, comment, company_id, create_user, last_user, create_date, last_update, is_deleted)
                            VALUES (:scorecard_id, :periods_quartals_id, :code, :title, :description, :date_from, :date_to, :locked, :comment, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted)
                            RETURNING id, scorecard_id, periods_quartals_id, title, description, date_from, date_to, locked, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
            }
        }

        public override string updateSql
        {
            get
            {
                // company_id, create_user and create_date stay as inserted. Changing scorecard_id
                // or periods_quartals_id moves the item under another parent.
                return @"UPDATE scn_scorecard_period_item
							SET scorecard_id = :scorecard_id,
                                periods_quartals_id = :periods_quartals_id,
                                code = :code, 
                                title = :title, 
                                description = :description, 
                                date_from = :date_from, 
                                date_to = :date_to,
                                locked = :locked,
                                comment = :comment,
                                last_user = :last_user,
                                last_update = :last_update,
                                is_deleted = :is_deleted
							WHERE id = :id
							RETURNING id, scorecard_id, periods_quartals_id, code, title, description, date_from, date_to, locked, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Soft delete. Both reads below skip these rows through is_deleted = false.
                return @"
                    UPDATE scn_scorecard_period_item SET is_deleted = true WHERE id = :id
                ";
            }
        }

        /// <summary>
        /// All three ids must match, so an item is listed only under the company, scorecard and
        /// periods_quartals row it was stored with. An empty list means no match, while null means
        /// an exception was logged.
        /// </summary>
        public List<ScorecardPeriodItem> GetAllScorecardPeriodItem(int company_id, int scorecard_id, int periods_quartals_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                var query = string.Format(@"SELECT * FROM scn_scorecard_period_item WHERE company_id = {0} AND scorecard_id = {1} AND periods_quartals_id = {2} AND is_deleted = false order by code", company_id, scorecard_id, periods_quartals_id);
                return QueryContext<ScorecardPeriodItem>(query).ToList();
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "SELMELIN.Data.Repository:ScorecardPeriodItemRepository:GetAllScorecardPeriodItem", "Scorecard ID: " + scorecard_id + " |CompanyID: " + company_id + " |Period Quartal ID: " + periods_quartals_id);
                return null;
            }
        }

        /// <summary>
        /// Builds flat preview rows covering every periods_quartals row of a scorecard at once,
        /// rather than one period at a time.
        /// </summary>
        public List<ScorecardPreviewPeriodItemDTO> GetAllScorecardPreviewPeriodItem(int company_id, int scorecard_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                // The INNER JOIN needs a matching undeleted periods_quartals row with the same id,
                // scorecard and company. An item whose parent was soft-deleted therefore drops out
                // even though the item itself is not deleted. Rows are sorted by the parent's
                // item_type, then by the item's start date, so all items of one type come in date
                // order before the next type.
                var query = string.Format(@"SELECT p.id, p.title, p.date_from, p.date_to, q.id as period_quartal_id, q.title as period_quartal_title, q.item_type FROM scn_scorecard_period_item p 
INNER JOIN scn_scorecard_periods_quartals q ON q.scorecard_id = p.scorecard_id AND q.id = p.periods_quartals_id AND q.company_id = p.company_id AND q.is_deleted = false
WHERE p.company_id = {0} AND p.scorecard_id = {1} AND p.is_deleted = false ORDER BY item_type, date_from", company_id, scorecard_id);
                return QueryContext<ScorecardPreviewPeriodItemDTO>(query).ToList();
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "SELMELIN.Data.Repository:ScorecardPeriodItemRepository:GetAllScorecardPreviewPeriodItem", "Scorecard ID: " + scorecard_id + " |CompanyID: " + company_id);
                return null;
            }
        }
    }
}

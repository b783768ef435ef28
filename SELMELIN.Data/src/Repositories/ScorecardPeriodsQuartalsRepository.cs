/*
 * Maps the periods_quartals rows of a scorecard, held in scn_scorecard_periods_quartals, to
 * ScorecardPeriodsQuartals objects; period items point to these rows through periods_quartals_id.
 * It supplies the select, count, insert, update and soft-delete SQL as overrides on the inherited
 * repository. It also offers one listing of a scorecard's undeleted rows, which returns null if
 * the query fails.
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
    public class ScorecardPeriodsQuartalsRepository : DapperRepository<ScorecardPeriodsQuartals>, IScorecardPeriodsQuartalsRepository
    {
        public ScorecardPeriodsQuartalsRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public ScorecardPeriodsQuartalsRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql
        {
            // item_type is the key the period item preview sorts on, and order_no is stored as a
            // plain number.
            get { return @"SELECT id, scorecard_id, title, description, item_type, order_no,
                        comment, company_id, create_user, last_user, create_date, last_update, is_deleted
						FROM scn_scorecard_periods_quartals {where} {orderby}"; }
        }

        public override string countSql
        {
            get { return @"SELECT count(id) FROM scn_scorecard_periods_quartals {where} "; }
        }

        public override string insertSql
        {
            get
            {
                // The caller supplies every field except id, including company_id and the audit
                // fields, and RETURNING reads back the stored row with its new id.
                return @"INSERT INTO scn_scorecard_periods_quartals(scorecard_id, title, description, item_type, order_no, comment, company_id, create_user, last_user, create_date, last_update, is_deleted)
                            VALUES (:scorecard_id, :title, :description, :item_type, :order_no, :comment, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted)
                            RETURNING id, scorecard_id, title, description, item_type, order_no, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
            }
        }

        public override string updateSql
        {
            get
            {
                // company_id, create_user and create_date are not in SET, so they keep their
                // insert-time values.
                return @"UPDATE scn_scorecard_periods_quartals
							SET scorecard_id = :scorecard_id,
                                title = :title, 
                                description = :description, 
                                item_type = :item_type, 
                                order_no = :order_no,
                                comment = :comment,
                                last_user = :last_user,
                                last_update = :last_update,
                                is_deleted = :is_deleted
							WHERE id = :id
							RETURNING id, scorecard_id, title, description, item_type, order_no, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Soft delete. Besides hiding the row from GetAllScorecardPeriodsQuartals, it also
                // removes this row's period items from GetAllScorecardPreviewPeriodItem, whose
                // join requires is_deleted = false here.
                return @"
                    UPDATE scn_scorecard_periods_quartals SET is_deleted = true WHERE id = :id
                ";
            }
        }

        /// <summary>
        /// Sorted by title rather than order_no. It returns null after logging any exception, so an
        /// empty list only means that no undeleted rows matched.
        /// </summary>
        public List<ScorecardPeriodsQuartals> GetAllScorecardPeriodsQuartals(int company_id, int scorecard_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                var query = string.Format(@"SELECT * FROM scn_scorecard_periods_quartals WHERE company_id = {0} AND scorecard_id = {1} AND is_deleted = false order by title ", company_id, scorecard_id);
                return QueryContext<ScorecardPeriodsQuartals>(query).ToList();
            }
            catch (Exception Ex)
            {
                ErrorHandler.ErrorLog(Ex.Message, "SELMELIN.Data.Repository:ScorecardPeriodsQuartalsRepository:GetAllScorecardPeriodsQuartals", "Scorecard ID: " + scorecard_id + " |CompanyID: " + company_id);
                return null;
            }
        }
    }
}

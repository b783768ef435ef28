/*
 * Maps rows of the scn_period_item_templates table to PeriodItemTemplates objects by overriding
 * the base repository's select, count, insert, update and delete SQL, and adds one hand-built
 * query that lists the live items of a period template. Deletion is soft: it sets is_deleted, and
 * the hand-built query leaves out rows marked that way. Parameters in the overridden statements
 * use a colon prefix followed by the column name.
 */
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.ScorecardsNew;
using System;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data.Dapper;
using Npgsql;

namespace SELMELIN.Data.Repositories
{
    /// <summary>
    /// Holds the single periods that make up a period template, each with its own date_from and
    /// date_to range.
    /// </summary>
    public class PeriodItemTemplatesRepository: DapperRepository<PeriodItemTemplates> , IPeriodItemTemplatesRepository
    {
        /// <summary>
        /// Both constructors pass their arguments straight to DapperRepository and keep no state of
        /// their own.
        /// </summary>
        public PeriodItemTemplatesRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public PeriodItemTemplatesRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

		public override string selectSql
		{
			get
			{
				// {where} and {orderby} are placeholder tokens, not SQL, so they must be replaced
				// before the text runs; if both are replaced with nothing, the query reads every
				// row, deleted ones included.
				return @"SELECT id, code, title, description, date_from, date_to, periods_quartals_templates_id, 
                        comment, company_id, create_user, last_user, create_date, last_update, is_deleted
						FROM scn_period_item_templates {where} {orderby}";
			}
		}

		public override string countSql
		{
			get
			{
				return @"SELECT count(id) FROM scn_period_item_templates {where}";
			}
		}

		public override string insertSql
		{
			get
			{
				// id is left out of the column list so the database assigns it, and RETURNING
				// hands the stored row back with the new id.
				return @"INSERT INTO scn_period_item_templates(code, title,  description, date_from, date_to, periods_quartals_templates_id, comment, company_id, create_user, last_user, create_date, last_update, is_deleted)
                            VALUES (:code, :title, :description, :date_from, :date_to, :periods_quartals_templates_id, :comment, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted)
                            RETURNING id, title, description, date_from, date_to, periods_quartals_templates_id, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
			}
		}

		public override string updateSql
		{
			get
			{
				// Every column except id is overwritten, so create_user and create_date must carry
				// the stored values or they are lost.
				return @"UPDATE scn_period_item_templates
							SET code = :code,
                                title = :title,
                                description = :description,
                                date_from = :date_from,
                                date_to = :date_to,
                                periods_quartals_templates_id = :periods_quartals_templates_id,
                                comment = :comment,
                                company_id = :company_id,
                                create_user = :create_user,
                                last_user = :last_user,
                                create_date = :create_date,
                                last_update = :last_update,
                                is_deleted = :is_deleted
							WHERE id = :id
							RETURNING id, title, description, date_from, date_to, periods_quartals_templates_id, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
			}
		}

		public override string deleteSql
		{
			get
			{
				// The row stays in the table with is_deleted set to true, so later queries must
				// filter on that flag themselves.
				return @"
                     UPDATE scn_period_item_templates SET is_deleted = true WHERE id = :id
                ";
			}
		}

        /// <summary>
        /// Filters by the logged-in user's company rather than company_id, and returns null after
        /// logging when the query fails.
        /// </summary>
        public List<PeriodItemTemplates> GetAllPeriodItemTemplate(int company_id, int period_template_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                // For a logged-in company of 7 and a period_template_id of 3, the filter reads
                // company_id = 7 AND periods_quartals_templates_id = 3 AND is_deleted = false.
                string sql = string.Format("SELECT * FROM scn_period_item_templates WHERE company_id = {0} AND periods_quartals_templates_id = {1} AND is_deleted = false ",
                        CurrentProfile.LoginUser.company.ToString(), period_template_id);

                return this.QueryContext<PeriodItemTemplates>(sql).ToList();
            }
            catch (Exception exp)
            {
                ErrorHandler.ErrorLog(exp.Message, "SELMELIN.Data.Repository:PeriodItemTemplatesRepository:GetAllPeriodItemTemplate", "ID: " + period_template_id + " |CompanyID: " + company_id);
                return null;
            }
        }
    }
}

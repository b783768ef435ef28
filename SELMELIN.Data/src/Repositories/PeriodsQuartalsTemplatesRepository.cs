/*
 * Reads and writes period and quarter templates in scn_periods_quartals_templates. When one
 * template is fetched by id, its item templates are attached, loaded through a second repository.
 * Each constructor builds that helper from the same connection string or the same DapperContext as
 * this one. Deletion only sets is_deleted, and GetPeriodQuartalTemplate skips such rows.
 */
using System;
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using System.Linq;
using SELMELIN.POCOs.ScorecardsNew;


namespace SELMELIN.Data.Repositories
{
    public class PeriodsQuartalsTemplatesRepository : DapperRepository<PeriodsQuartalsTemplates>, IPeriodsQuartalsTemplatesRepository
    {
        /// <summary>
        /// Child repository used only to fill PeriodItemList. Each instance creates its own in the
        /// constructor.
        /// </summary>
        PeriodItemTemplatesRepository periodItemTemplatesRepository;

        public PeriodsQuartalsTemplatesRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
            periodItemTemplatesRepository = new PeriodItemTemplatesRepository(connstr, providerName, keyColumn);
        }

        public PeriodsQuartalsTemplatesRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
            // Passing ctx on keeps the child repository on the same DapperContext as this one.
            periodItemTemplatesRepository = new PeriodItemTemplatesRepository(ctx, keyColumn);
        }

        public override string selectSql =>
            @"SELECT id, title, description, item_type, parent_id, comment, company_id,
                        create_user, last_user, create_date, last_update, is_deleted
						FROM scn_periods_quartals_templates {where} {orderby}";


        public override string countSql =>
            @"SELECT count(id) FROM scn_periods_quartals_templates {where}";

        public override string insertSql =>
            @"INSERT INTO scn_periods_quartals_templates(title, description, item_type, parent_id, comment, company_id, create_user, last_user, create_date, last_update, is_deleted)
                            VALUES (:title, :description, :item_type, :parent_id, :comment, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted)
                            RETURNING id, title, description, item_type, parent_id, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";

        /// <summary>
        /// Unlike the scale item update, this SET list includes company_id, create_user and
        /// create_date. The object passed to an update must therefore carry the original values, or
        /// they are overwritten.
        /// </summary>
        public override string updateSql =>
            @"UPDATE scn_periods_quartals_templates
							SET title = :title,
                                description = :description,
                                item_type = :item_type,
                                parent_id  = :parent_id ,
                                comment = :comment,
                                company_id = :company_id,
                                create_user = :create_user,
                                last_user = :last_user,
                                create_date = :create_date,
                                last_update = :last_update,
                                is_deleted = :is_deleted
							WHERE id = :id
							RETURNING id, title, description, item_type, parent_id, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";

        public override string deleteSql =>
                @"
                     UPDATE scn_periods_quartals_templates SET is_deleted = true WHERE id = :id
                ";

        public PeriodsQuartalsTemplates GetPeriodQuartalTemplate(int company_id, int period_template_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                // The company filter comes from the logged-in user's profile, not from the
                // company_id argument. That argument is used only for the item lookup below and
                // the error log. For id 12, the row matches only if it belongs to the current
                // login's company.
                var query = $"SELECT * FROM scn_periods_quartals_templates WHERE company_id = {CurrentProfile.LoginUser.company.ToString()} AND id = {period_template_id} AND is_deleted = false ";

                PeriodsQuartalsTemplates periodQuartal = QueryContext(query).FirstOrDefault();

                // Items are loaded only when the header row exists, so a missing or deleted
                // template returns null without a second query.
                if (periodQuartal != null)
                {
                    periodQuartal.PeriodItemList = periodItemTemplatesRepository.GetAllPeriodItemTemplate(company_id, period_template_id, keepDbConnectionOpen);
                }

                return periodQuartal;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:PeriodsQuartalsTemplatesRepository:GetPeriodQuartalTemplate", $"ID: {period_template_id} |CompanyID: {company_id}");
                // null means either no matching live template or a failed query, and callers
                // cannot tell these apart from the result.
                return null;
            }
        }
    }
}

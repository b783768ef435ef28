/*
 * Stores versioned KPI definitions in scn_kpi. A KPI saved as new becomes a fresh row under the
 * same id, and the earlier rows of that id are flagged deleted and no longer current. Rows are
 * addressed by rec_no for update and delete, while id groups all versions of one KPI, and the
 * first version takes its own rec_no as its id. Besides the templates used by the Dapper base,
 * hand-built queries page KPI lists with a window count, list a KPI's history, pick the latest
 * versions for import and build a scorecard KPI with its scale items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data;
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.ScorecardsNew;

namespace SELMELIN.Data.Repositories
{
    public class KpiManagementRepository : DapperRepository<KpiManagement>, IKpiManagementRepository
    {
        public KpiManagementRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public KpiManagementRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }
        public override string selectSql
        {
            get
            {
                return @"SELECT rec_no, id, version, code, title, description, symbol, category_management_id, target, calculation_type_id, per_item_ratio,
                        hyper_achievement, incremental_type, incremental_value, color, lower_point_limit, upper_point_limit,
                        malus_bonus, negative, hyper_achievement_upper_point_limit, current_version, comment, company_id,
                        create_user, last_user, create_date, last_update, is_deleted
						FROM scn_kpi {where} {orderby}";
            }
        }

        public override string countSql
        {
            get
            {
                // Counts by id and, unlike the select, has no {orderby} slot.
                return @"SELECT count(id) FROM scn_kpi {where}";
            }
        }

        public override string insertSql
        {
            get
            {
                // Every column, timestamps included, comes from the object, so callers set
                // create_date and last_update first, as SaveDataDeepTransaction does. rec_no is
                // not supplied and comes back through RETURNING.
                return @"INSERT INTO scn_kpi(id, version, code, title, description, symbol, category_management_id, target, calculation_type_id, per_item_ratio, hyper_achievement, incremental_type, incremental_value, color, lower_point_limit, upper_point_limit, malus_bonus, negative, hyper_achievement_upper_point_limit, current_version, comment, company_id, create_user, last_user, create_date, last_update, is_deleted)
                            VALUES (:id, :version, :code, :title, :description, :symbol, :category_management_id, :target, :calculation_type_id, :per_item_ratio, :hyper_achievement, :incremental_type, :incremental_value, :color, :lower_point_limit, :upper_point_limit, :malus_bonus, :negative, :hyper_achievement_upper_point_limit, :current_version, :comment, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted)
                            RETURNING rec_no, id, version, code, title, description, symbol, category_management_id, target, calculation_type_id, per_item_ratio, hyper_achievement, incremental_type, incremental_value, color, lower_point_limit, upper_point_limit, malus_bonus, negative, hyper_achievement_upper_point_limit, current_version, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
            }
        }

        public override string updateSql
        {
            get
            {
                // Matches on rec_no, so it rewrites exactly one version row. company_id,
                // create_user and create_date are left as stored.
                return @"UPDATE scn_kpi
							SET 
                                id = :id,
                                version = :version,
                                code = :code,
                                title = :title,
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
                                hyper_achievement_upper_point_limit = :hyper_achievement_upper_point_limit, 
                                current_version = :current_version,
                                comment = :comment,
                                last_user = :last_user,
                                last_update = :last_update,
                                is_deleted = :is_deleted
							WHERE rec_no = :rec_no
							RETURNING rec_no, id, version, title, description, symbol, category_management_id, target, calculation_type_id, per_item_ratio, hyper_achievement, incremental_type, incremental_value, color, lower_point_limit, upper_point_limit, malus_bonus, negative, hyper_achievement_upper_point_limit, current_version, comment, company_id, create_user, last_user, create_date, last_update, is_deleted";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Removes a single version row by rec_no, not every version sharing an id.
                return @"
                    DELETE FROM scn_kpi WHERE rec_no = :rec_no
                ";
            }
        }

        /// <summary>
        /// Saves according to State. A New KPI is written as the next version of its id, a Modified
        /// one is updated in place with the given person as last_user, and any other state is
        /// returned unchanged.
        /// </summary>
        public KpiManagement SaveDataDeepTransaction(KpiManagement kpiManagement, int person_id, int company_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                if (kpiManagement.State == State.New)
                {
                    // Collects the live rows sharing this id. When none match, the list is empty
                    // and the loop below does nothing.
                    var oldRecords = GetData("id = " + kpiManagement.id + " AND is_deleted = false").ToList();
                    // Each earlier live version is flagged deleted and not current, so queries
                    // filtering on is_deleted = false, such as GetKpiList and GetAllForImport, see
                    // only the row inserted below.
                    foreach (var each in oldRecords)
                    {
                        each.is_deleted = true;
                        each.current_version = false;
                        Update(each);
                    }

                    // Version numbers continue from the highest retired one. With live versions 1
                    // and 3 the new row gets 4; with none it starts at 1.
                    int version = 1;
                    if (oldRecords.Count > 0)
                    {
                        version = oldRecords.Max(x => x.version) + 1;
                        // All old records were selected by this same id, so the new row joins
                        // their group.
                        kpiManagement.id = oldRecords.FirstOrDefault().id;
                    }

                    kpiManagement.version = version;
                    kpiManagement.current_version = true;
                    kpiManagement.company_id = company_id;
                    kpiManagement.create_user = person_id;
                    // Both timestamps come from the application clock, not the database, because
                    // insertSql takes them as parameters.
                    kpiManagement.create_date = DateTime.Now;
                    kpiManagement.last_user = person_id;
                    kpiManagement.last_update = DateTime.Now;
                    // The object is replaced by the row the insert returns, which carries the
                    // generated rec_no.
                    kpiManagement = Insert(kpiManagement);
                    // Version stays 1 whenever no live rows matched, even when the given id had
                    // only deleted rows. In that case the id is replaced by the row's own rec_no
                    // and saved again: a row inserted with rec_no 57 gets id 57, and later
                    // versions reuse 57.
                    if (version == 1)
                    {
                        kpiManagement.id = kpiManagement.rec_no;
                        Update(kpiManagement);
                    }
                }
                else if (kpiManagement.State == State.Modified)
                {
                    // Only last_user is set here. last_update keeps whatever the object carries,
                    // because updateSql writes it from the parameter.
                    kpiManagement.last_user = person_id;
                    kpiManagement = Update(kpiManagement);
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return kpiManagement;
        }

        /// <summary>
        /// Pages the live KPIs of the logged-in user's company, joined to their category titles.
        /// The company comes from CurrentProfile; company_id appears only in the error log. COUNT
        /// OVER() puts the total number of matches before LIMIT into every row as RowsCount, so one
        /// query gives both the page and the total. For example, pageSize 20 with offsetRecord 40
        /// returns matches 41 to 60. whereFilter is placed verbatim after the fixed conditions, so
        /// it must be empty or begin with AND. On failure the error is logged and null is returned.
        /// </summary>
        public List<KpiManagement> GetKpiList(int company_id, int pageSize, int offsetRecord, string whereFilter, bool keepDbConnectionOpen = false)
        {
            try
            {
                //SQL RAW
                String strQuery = string.Format(@"SELECT COUNT(k.rec_no) OVER() AS ""RowsCount"", k.*, c.title AS category_name FROM scn_kpi k LEFT JOIN scn_category_management c ON c.id = k.category_management_id WHERE k.company_id = {0} AND k.is_deleted = false {3} ORDER BY k.category_management_id, k.title ASC, k.rec_no ASC LIMIT {1} OFFSET {2}",
                     CurrentProfile.LoginUser.company.ToString(),
                     pageSize,
                     offsetRecord, whereFilter
                     );
                return QueryContext<KpiManagement>(strQuery).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:KpiManagementRepository:GetKpiList", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Lists every version of one KPI id, newest first. Deleted versions are included because
        /// there is no is_deleted filter. Paging and RowsCount work as in GetKpiList, and the
        /// company again comes from CurrentProfile.
        /// </summary>
        public List<KpiManagement> GetKpiHistory(int company_id, int kpi_id, int pageSize, int offsetRecord, bool keepDbConnectionOpen = false)
        {
            try
            {
                //SQL RAW
                String strQuery = string.Format(@"SELECT COUNT(k.rec_no) OVER() AS ""RowsCount"", k.*, c.title AS category_name FROM scn_kpi k LEFT JOIN scn_category_management c ON c.id = k.category_management_id WHERE k.company_id = {0} AND k.id = {3} ORDER BY k.version DESC LIMIT {1} OFFSET {2}",
                     CurrentProfile.LoginUser.company.ToString(),
                     pageSize,
                     offsetRecord, kpi_id
                     );
                return QueryContext<KpiManagement>(strQuery).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:KpiManagementRepository:GetKpiHistory", "ID: " + kpi_id + " |CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// For each id, keeps the row whose version equals the highest non-deleted version of that
        /// id, provided that row is itself live and belongs to the company. For example, versions 1
        /// and 2 deleted and 3 live yield version 3. Results are ordered by title.
        /// </summary>
        public List<KpiManagement> GetAllForImport(int company_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                //SQL RAW
                String strQuery = string.Format(@"SELECT k.* FROM scn_kpi k WHERE version = (SELECT MAX(t.version) FROM scn_kpi t WHERE t.id = k.id AND t.is_deleted = false) AND is_deleted = false AND company_id = {0} ORDER BY title",
                     company_id
                     );
                return QueryContext<KpiManagement>(strQuery).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:KpiManagementRepository:GetAllForImport", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Shapes the current live version of one KPI as a ScorecardKpi with scorecard_id, order_no
        /// and kpi_template_id fixed at 0. The category join also matches company_id, so a category
        /// from another company gives a null category_name.
        /// </summary>
        public ScorecardKpi GetKpiForImport(int company_id, int kpi_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                //SQL RAW
                String strQuery = string.Format(@"SELECT 0 as scorecard_id, 0 as order_no, 0 as kpi_template_id, k.*, c.title as category_name FROM scn_kpi k LEFT JOIN scn_category_management c ON c.id = k.category_management_id AND c.company_id = k.company_id WHERE k.id = {0} AND k.current_version = true AND k.is_deleted = false AND k.company_id = {1}",
                     kpi_id,
                     company_id
                     );

                var scorecardKpi = QueryContext<ScorecardKpi>(strQuery).FirstOrDefault();

                // Scale items are loaded only when the KPI was found. They are selected by the
                // KPI's group id rather than by version, and their id and scorecard_kpi_id come
                // back as 0, so they carry no link to a scorecard yet.
                if (scorecardKpi != null)
                {
                    //GetScaleItems
                    String queryScaleItems = String.Format(@"select 0 as id, 0 as scorecard_kpi_id, title, description, points, from_value, to_value, scale_type_id, point_incremental_ratio, upper_point_limit from scn_kpi_scale_item where company_id = {0} and kpi_id = {1} AND is_deleted = false", company_id, kpi_id);

                    scorecardKpi.ScaleItems = QueryContext<ScorecardKpiScaleItem>(queryScaleItems).ToList();
                }

                // Null here means either that no current KPI matched or that a query failed,
                // because failures also return null.
                return scorecardKpi;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:KpiManagementRepository:GetKpiForImport", "ID: " + kpi_id + " |CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Reads scn_scorecard_kpi rather than scn_kpi and maps the scorecard's KPI rows onto
        /// KpiManagement. Dapper ignores columns that have no matching property.
        /// </summary>
        public List<KpiManagement> GetKpisByScorecardId(int company_id, int scorecard_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                //SQL RAW
                String strQuery = string.Format(@"SELECT * FROM scn_scorecard_kpi WHERE scorecard_id = {1} AND is_deleted = false AND company_id = {0} ORDER BY title"
                                                , company_id, scorecard_id
                                               );
                return QueryContext<KpiManagement>(strQuery).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:KpiManagementRepository:GetKpisByScorecardId", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Works like GetKpisByScorecardId but keeps only titles containing param, compared after
        /// lower-casing both sides. Single quotes are doubled, so o'neil is matched as that literal
        /// text. A null param throws inside the try, so the error is logged and null is returned.
        /// </summary>
        public List<KpiManagement> GetKpisByScorecardIdSearch(int company_id, int scorecard_id, string param, bool keepDbConnectionOpen = false)
        {
            try
            {
                //SQL RAW
                String strQuery = string.Format(@"SELECT * FROM scn_scorecard_kpi WHERE scorecard_id = {1} AND is_deleted = false AND company_id = {0} AND lower(title) like '%{2}%'"
                                                , company_id, scorecard_id, param.ToLower().Replace("'", "''")
                                               );
                return QueryContext<KpiManagement>(strQuery).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:KpiManagementRepository:GetKpisByScorecardId", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Returns only the current, live versions in one category of the company, in no set order.
        /// </summary>
        public List<KpiManagement> GetAllKpiByCategory(int company_id, int category_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                //SQL RAW
                String strQuery = string.Format(@"SELECT * FROM scn_kpi WHERE category_management_id = {1} AND is_deleted = false AND current_version = true AND company_id = {0}"
                                                , company_id, category_id
                                               );
                return QueryContext<KpiManagement>(strQuery).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:KpiManagementRepository:GetAllKpiByCategory", "CompanyID: " + company_id);
                return null;
            }
        }
    }
}

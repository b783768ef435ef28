/*
 * Stores, lists and removes the levels of a CAT setting in the cat_setting_level table, on top of
 * a generic Dapper repository. The base class gets SQL templates for select, count, insert, update
 * and delete with named :parameters, and the custom methods use its Insert, Update, QueryContext
 * and ExecuteQuery. UpsertCATSettingLevel picks insert or update from the id and stamps audit
 * fields first. GetAll returns one setting's levels with a difficulty label and a question-count
 * status. DeleteCATSettingLevel removes choices, then questions, then the level, and
 * UpdateCATSettingLevelOrder rewrites only the order column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.CAT;
using Newtonsoft.Json.Converters;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class CATSettingLevelRepository : DapperRepository<CATSettingLevel>
    {
        /// <summary>
        /// A sort column must start with a letter, underscore or double quote and go on with
        /// letters, digits, underscores, dots or double quotes. So "csl.title" passes, while "title
        /// desc" fails on the space and GetAll falls back to csl.id.
        /// </summary>
        private static readonly Regex SortColumnPattern = new Regex("^[A-Za-z_\"][A-Za-z0-9_.\"]*$");

        public CATSettingLevelRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {

        }
        public CATSettingLevelRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {

        }

        public override string selectSql
        {
            get
            {
                return @"SELECT * from cat_setting_level {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM cat_setting_level {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // "order" is quoted because ORDER is a reserved SQL word. The RETURNING list hands
                // back the stored row, including its new id.
                return
                    @"INSERT INTO cat_setting_level(cat_setting_id, cat_level_id, title, description, difficulty_level, weight, active, create_date, create_user, last_update, last_user, company_id, is_deleted,""order"", is_entire_library, library_id)
						VALUES (:cat_setting_id, :cat_level_id, :title, :description, :difficulty_level, :weight, :active, :create_date, :create_user, :last_update, :last_user, :company_id, :is_deleted, :order, :is_entire_library, :library_id)
                        RETURNING id,cat_setting_id, cat_level_id, title, description, difficulty_level, weight, active, create_date, create_user, last_update, last_user, company_id, is_deleted, ""order"", is_entire_library, library_id;";
            }
        }

        public override string updateSql
        {
            get
            {
                // The update leaves cat_setting_id, cat_level_id, create_date, create_user,
                // company_id and "order" as they are. Order changes go through
                // UpdateCATSettingLevelOrder instead.
                return
                    @"UPDATE cat_setting_level 
                            SET 
                                title=:title, 
                                description=:description, 
                                difficulty_level=:difficulty_level, 
                                weight=:weight, 
                                active=:active, 
                                last_update=:last_update, 
                                last_user=:last_user, 
                                is_deleted=:is_deleted, 
                                is_entire_library=:is_entire_library, 
                                library_id=:library_id
                         WHERE id=:id
                            RETURNING id,cat_setting_id, cat_level_id, title, description, difficulty_level, weight, active, create_date, create_user, last_update, last_user, company_id, is_deleted,""order"", is_entire_library, library_id;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return "DELETE FROM cat_setting_level WHERE id=:id;";
            }
        }

        /// <summary>
        /// An id of 0 means a new level and anything else an existing one. The result is built from
        /// the row that Insert or Update returns, so it reflects what the database stored.
        /// </summary>
        public CATSettingLevelDetail UpsertCATSettingLevel(CATSettingLevelDetail data, int personID, int companyID)
        {
            CATSettingLevel entity = new CATSettingLevel();
            // A new row gets the caller's company, creator and timestamps, and is_deleted is
            // forced to false whatever the caller sent.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = System.DateTime.Now;
                data.create_user = personID;
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                data.is_deleted= false;
                entity = new CATSettingLevel(data);
                entity = Insert(entity);
            }
            else
            {
                // On update, company_id is set but updateSql has no company_id column, so only
                // last_user and last_update take effect here.
                data.company_id = companyID;
                data.last_user = personID;
                data.last_update = System.DateTime.Now;
                data.last_user = personID;

                entity = new CATSettingLevel(data);
                entity = Update(entity);
            }

            return new CATSettingLevelDetail(entity);
        }

        public List<CATSettingLevelDetail> GetAll(int cat_setting_id, string sortby, string order)
        {
            List<CATSettingLevelDetail> CATSettingLevelList = new List<CATSettingLevelDetail>();
            // A null or non-matching sort column becomes csl.id, which keeps the ORDER BY clause
            // valid.
            if (sortby == null || !SortColumnPattern.IsMatch(sortby))
            {
                sortby = "csl.id";
            }
            // Only ASC or DESC are kept, in any letter case, so "desc" passes as it is. Null or
            // any other value becomes ASC.
            if (order == null || !(order.Equals("ASC", StringComparison.OrdinalIgnoreCase) || order.Equals("DESC", StringComparison.OrdinalIgnoreCase)))
            {
                order = "ASC";
            }
            // The status column counts questions linked to the level in cat_level_question when
            // is_entire_library is false. Otherwise it counts the rows in cat_question_add_library
            // for the level's library_id. A count of 0 gives 'Empty' and a count of 3 gives '(3)
            // Assigne'. The inner join drops any level whose difficulty_level has no
            // cat_difficulty_level row.
            string query = string.Format(@"SELECT 
	                                            csl.*, 
	                                            cdl.title AS difficulty_level_label, 
	                                            CASE WHEN csl.is_entire_library = false THEN
	                                            (SELECT CASE WHEN COUNT(*) = 0 THEN 'Empty' ELSE '(' || COUNT(*) || ') Assigne' END FROM cat_level_question WHERE cat_setting_level_id = csl.id)
	                                            ELSE
	                                            (SELECT CASE WHEN COUNT(*) = 0 THEN 'Empty' ELSE '(' || COUNT(*) || ') Assigne' END FROM cat_question_add_library WHERE library_id = csl.library_id)
	                                            END AS status
                                            FROM cat_setting_level csl 
	                                        INNER JOIN cat_difficulty_level cdl 
	                                        ON cdl.id = csl.difficulty_level WHERE csl.cat_setting_id = {0} ORDER BY {1} {2};", cat_setting_id, sortby, order);            

            return QueryContext<CATSettingLevelDetail>(query).ToList();
        }

        /// <summary>
        /// Rows are removed children first (choices, then questions, then the level), so no choice
        /// or question row is left pointing at a removed parent. An id of 0 does nothing.
        /// </summary>
        public void DeleteCATSettingLevel(int id)
        {
            string cmdtext = string.Empty;
            string cmdtext2 = string.Empty;
            string cmdtext3 = string.Empty;
            if (id != 0)
            {
                
                cmdtext3 = string.Format("DELETE FROM cat_level_question_choice WHERE cat_level_question_id IN(SELECT id FROM cat_level_question WHERE cat_setting_level_id = {0});", id);

                cmdtext2 = string.Format("DELETE FROM cat_level_question WHERE cat_setting_level_id = {0};", id);

                cmdtext = string.Format("DELETE FROM cat_setting_level WHERE id = {0};", id);

                base.ExecuteQuery(cmdtext3);
                base.ExecuteQuery(cmdtext2);
                base.ExecuteQuery(cmdtext);
            }            
        }

        /// <summary>
        /// Only "order" changes here, and last_update and last_user are not stamped. An id of 0
        /// does nothing.
        /// </summary>
        public void UpdateCATSettingLevelOrder(int id, int order)
        {
            string cmdtext = string.Empty;
            if (id != 0)
            {
                cmdtext = string.Format("UPDATE cat_setting_level SET \"order\" = {0} WHERE id = {1};", order, id);
                base.ExecuteQuery(cmdtext);
            }
        }
    }
}

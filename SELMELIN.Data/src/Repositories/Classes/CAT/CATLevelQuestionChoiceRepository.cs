/*
 * Keeps the point a choice is worth at one level question in the cat_level_question_choice table,
 * using the Dapper-based repository base with the SQL strings below. UpsertCATLevelQuestionChoice
 * inserts when the id is 0 and otherwise updates, filling audit fields from the given person and
 * company. GetCATLevelQuestionChoices lists all live choices of a question for one company. It
 * joins in the row for a given level question where one exists, so the caller sees each choice's
 * default_point next to any point set for that level.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class CATLevelQuestionChoiceRepository : DapperRepository<CATLevelQuestionChoice>
    {
        public CATLevelQuestionChoiceRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public CATLevelQuestionChoiceRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                return "SELECT * from cat_level_question_choice {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM cat_level_question_choice {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                // Every column, create_date and last_update included, is bound from the entity's
                // properties, so the stored dates are the ones set in the upsert.
                return @"INSERT INTO cat_level_question_choice(cat_level_question_id, cat_question_choice_id, point, create_date, create_user, last_update, last_user, company_id, is_deleted)
						VALUES (:cat_level_question_id, :cat_question_choice_id, :point, :create_date, :create_user, :last_update, :last_user, :company_id, :is_deleted)
                        RETURNING id, cat_level_question_id, cat_question_choice_id, point, create_date, create_user, last_update, last_user, company_id, is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Every column is overwritten, including create_date, create_user and is_deleted.
                // An update must therefore carry the values already stored, or they are replaced
                // with whatever data holds.
                return @"UPDATE cat_level_question_choice 
                            SET 
                                cat_level_question_id=:cat_level_question_id, 
                                cat_question_choice_id=:cat_question_choice_id, 
                                point=:point,  
                                create_date=:create_date, 
                                create_user=:create_user, 
                                last_update=:last_update, 
                                last_user=:last_user, 
                                company_id=:company_id, 
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id, cat_level_question_id, cat_question_choice_id, point, create_date, create_user, last_update, last_user, company_id, is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM cat_level_question_choice WHERE id=:id;";
            }
        }


        public CATLevelQuestionChoiceDetail UpsertCATLevelQuestionChoice(CATLevelQuestionChoiceDetail data, int personID, int companyID)
        {
            CATLevelQuestionChoice cat_level_choices = new CATLevelQuestionChoice();

            // A new row gets the same person and the current time in both its create and last
            // fields. An update refreshes only company, last user and last update, so create_date
            // and create_user are written as they arrive in data.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                cat_level_choices = new CATLevelQuestionChoice(data);
                cat_level_choices = this.Insert(cat_level_choices);
            }
            else
            {
                data.company_id = companyID;
                data.last_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                cat_level_choices = new CATLevelQuestionChoice(data);
                cat_level_choices = this.Update(cat_level_choices);
            }

            return new CATLevelQuestionChoiceDetail(cat_level_choices);
        }

        public List<CATLevelQuestionChoiceDTO> GetCATLevelQuestionChoices(int question_id, int cat_level_question_id, string sortby, string order, int personID, int companyID)
        {
            // sortby is placed straight into ORDER BY, so only a plain or dotted identifier is
            // accepted. For example, "cqc.description" passes, while "point desc" fails on the
            // space and the sort falls back to cqc.choice_id.
            var cat_levelchoices_sortby = !string.IsNullOrEmpty(sortby) && Regex.IsMatch(sortby, @"^[A-Za-z_][A-Za-z0-9_\.]*$") ? sortby : "cqc.choice_id";
            // Only asc or desc, in any case, is kept. Anything else, null included, leaves the
            // direction empty, so the database's default ascending order applies.
            var cat_levelchoices_order = string.Equals(order, "desc", StringComparison.OrdinalIgnoreCase) ? "DESC" :
                                         string.Equals(order, "asc", StringComparison.OrdinalIgnoreCase) ? "ASC" : string.Empty;

            // The level question is matched in the join condition rather than in WHERE. A choice
            // with no row for this level question therefore still appears, with
            // level_question_choice_id, point and cat_level_question_id null.
            string sqlText = $"SELECT " +
                             $"cqc.choice_id, " +
                             $"cqc.description, " +
                             $"cqc.comment, " +
                             $"cqc.default_point, " +
                             $"clqc.id AS level_question_choice_id, " +
                             $"clqc.point, " +
                             $"clqc.cat_level_question_id " +
                             $"FROM cat_question_choice cqc " +
                             $"LEFT OUTER JOIN cat_level_question_choice clqc ON clqc.cat_question_choice_id = cqc.choice_id AND clqc.cat_level_question_id = {cat_level_question_id} " +
                             $"WHERE cqc.question_id = {question_id} AND cqc.company_id = {companyID} AND cqc.is_deleted = false " +
                             $"ORDER BY { cat_levelchoices_sortby} { cat_levelchoices_order};";

            IEnumerable<CATLevelQuestionChoiceDTO> cat_level_question_choices_models = this.QueryContext<CATLevelQuestionChoiceDTO>(sqlText).ToList();
            return cat_level_question_choices_models.ToList();
        }
    }
}

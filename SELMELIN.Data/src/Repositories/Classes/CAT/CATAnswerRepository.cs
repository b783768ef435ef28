/*
 * Gives the same generic Dapper repository the SQL for cat_answer, the record of one person's run
 * under a CAT setting, with totals for score and correct, incorrect and answered questions.
 * UpsertCATAnswer sends an object with id 0 to Insert and any other object to Update, after
 * stamping audit fields from the given person and company. GetLevelWiseScore reads the child
 * cat_answer_details rows of one answer and adds up those that earned points. Insert writes fewer
 * columns than update, so total_score_virtual and completion_status are only set by an update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using SELMELIN.POCOs.CAT;
using SELMELIN.Utilities;
using BTInfra.Data.Dapper;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    /// <summary>
    /// Every SQL property below fills a slot the base repository reads when it runs its generic
    /// operations.
    /// </summary>
    public class CATAnswerRepository : DapperRepository<CATAnswer>
    {
        public CATAnswerRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        public CATAnswerRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            // The brace slots must be filled or cleared before this string is run.
            get { return "SELECT * from cat_answer {where} {orderby} {page_offset} {page_limit};"; }
        }

        public override string countSql
        {
            // Counting id with the same where slot keeps totals in line with paged selects.
            get { return "SELECT count(id) FROM cat_answer {where};"; }
        }

        public override string insertSql
        {
            get
            {
                // total_score_virtual and completion_status are not written here and are not in
                // RETURNING, so a fresh insert returns without them.
                return @"INSERT INTO cat_answer(
                            person_id, 
                            cat_setting_id, 
                            start_datetime, 
                            end_datetime, 
                            total_score, 
                            total_correct_answer, 
                            total_incorrect_answer, 
                            total_question_answered, 
                            create_date, 
                            create_user, 
                            last_update, 
                            last_user, 
                            company_id, 
                            is_deleted, 
                            max_score)
						VALUES (
                            :person_id, 
                            :cat_setting_id, 
                            :start_datetime, 
                            :end_datetime, 
                            :total_score, 
                            :total_correct_answer, 
                            :total_incorrect_answer, 
                            :total_question_answered, 
                            :create_date, 
                            :create_user, 
                            :last_update, 
                            :last_user, 
                            :company_id, 
                            :is_deleted, 
                            :max_score)
                        RETURNING id, person_id, cat_setting_id, start_datetime, end_datetime, total_score, total_correct_answer, total_incorrect_answer, total_question_answered, create_date, create_user, last_update, last_user, company_id, is_deleted, max_score;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Unlike insert, this sets total_score_virtual and completion_status and returns
                // them; create_date, create_user and company_id are not in SET, so they keep their
                // first values.
                return  @"UPDATE cat_answer 
                            SET 
                                person_id=:person_id, 
                                cat_setting_id=:cat_setting_id, 
                                start_datetime=:start_datetime, 
                                end_datetime=:end_datetime, 
                                total_score=:total_score, 
                                total_score_virtual=:total_score_virtual, 
                                total_correct_answer=:total_correct_answer, 
                                total_incorrect_answer=:total_incorrect_answer, 
                                total_question_answered=:total_question_answered, 
                                last_update=:last_update, 
                                last_user=:last_user, 
                                is_deleted=:is_deleted,
                                max_score=:max_score,
                                completion_status=:completion_status
                         WHERE id=:id
                            RETURNING id,person_id, cat_setting_id, start_datetime, end_datetime, total_score, total_correct_answer, total_incorrect_answer, total_question_answered, create_date, create_user, last_update, last_user, company_id, is_deleted, max_score, completion_status, total_score_virtual;";
            }
        }

        public override string deleteSql
        {
            // A hard delete by id, whatever is_deleted holds.
            get { return "DELETE FROM cat_answer WHERE id=:id;"; }
        }

        public CATAnswerDetail UpsertCATAnswer(CATAnswerDetail data, int personID, int companyID)
        {
            var result = new CATAnswer();

            // Zero means the answer has not been stored yet; any other id is updated in place.
            if (data.id == 0)
            {
                //Insert
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                // A new answer always starts as not deleted, whatever the caller sent.
                data.is_deleted = false;

                var tbl = new CATAnswer(data);
                result = Insert(tbl);
            }
            else
            {
                //Update
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.company_id = companyID;
                data.last_user = personID;

                data.last_user = personID;
                // last_update is not assigned on this path, so the update writes whatever value
                // data already carries.
                var tbl = new CATAnswer(data);
                result = Update(tbl);
            }
            // Wraps the row that RETURNING sent back, so the caller sees the id and any values the
            // database set.
            return new CATAnswerDetail(result);
        }

        public List<LevelWiseScore> GetLevelWiseScore(int cat_answer_id)
        {
            // An aggregate with no GROUP BY yields exactly one row, so the list has one element.
            // Only details with point above 0 count: for points 2, 0 and 3 the count is 2 and the
            // point sum is 5. With no match the count is 0 and each SUM is NULL.
            var sql = string.Format(@"SELECT 
	                                            COUNT(cad.*) AS correct_answer_count,
	                                            SUM(cad.weight) AS correct_answer_weight,
	                                            SUM(cad.point) AS correct_answer_point,
	                                            SUM(cad.score) AS correct_answer_score
                                            FROM cat_answer_details cad
                                            WHERE cad.cat_answer_id = {0} AND cad.point > 0", cat_answer_id);

            // cat_answer_id is an int, so string.Format writes it into the SQL as a number, not a
            // bound parameter.
            var result = QueryContext<LevelWiseScore>(sql);
           return result.ToList();

        }
    }
}

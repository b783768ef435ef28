/*
 * Reads test attempts from a view and builds report rows for a test setting and for the answers of
 * one attempt. Paged reads and counts come from the base repository, which fills the placeholders
 * in selectSql and countSql, while each report method formats its int argument into raw SQL, runs
 * it through QueryContext and returns the rows as a list. The two answer-detail reports work in
 * two steps: one query fetches the details of the attempt, then one more query per detail fetches
 * its choices, taking the library path or the level path according to is_entire_library. The
 * report methods do not depend on each other and can be called in any order.
 */
using BTInfra.Data.Dapper;
using RestSharp.Extensions;
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    /// <summary>
    /// Read-only repository over cat_Answer_view plus report queries. The write SQL properties
    /// throw, so base insert, update and delete calls fail with NotSupportedException.
    /// </summary>
    public class CATAnswersRepository : DapperRepository<CATAnswers>
    {
        /// <summary>
        /// Both constructors only pass their arguments to the base repository and set up nothing
        /// else.
        /// </summary>
        public CATAnswersRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        public CATAnswersRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            // Reads come from cat_Answer_view rather than from a table, so the columns and filters
            // available to callers are whatever that view exposes.
            get { return @"SELECT	* FROM cat_Answer_view {where} {orderby} {page_offset} {page_limit};"; }
        }

        public override string countSql
        {
            // count(*) counts every view row that matches the filter, including rows whose id
            // column is NULL. The repositories over tables use count(id), which skips those rows.
            get { return "SELECT count(*) FROM cat_Answer_view {where};"; }
        }

        public override string insertSql
        {
            // The exception is raised as soon as the property is read, so any base write path that
            // needs this SQL fails at that point instead of reaching the database.
            get { throw new NotSupportedException(); }
        }

        public override string updateSql
        {
            get { throw new NotSupportedException(); }
        }

        public override string deleteSql
        {
            get { throw new NotSupportedException(); }
        }


        /// <summary>
        /// id is matched against cat_setting.id. An unknown id gives an empty list, and the GROUP
        /// BY over every selected column merges rows that would otherwise be identical.
        /// </summary>
        public List<CATAnswers> GetAnswerDetails(int id)
        {
            // Returns the test setting together with its group titles. total_question_answered
            // here is the number of cat_answer attempts for the setting, not a count of questions.
            // It is NULL when the setting has no attempts, because the grouped subquery then
            // returns no row.
            var sql = string.Format(@"SELECT  cat_setting.id as cat_id, cat_setting.title as title, cat_setting.code as code, cat_setting.reference_code as reference_code, 
                                            cat_setting.description as description, cat_setting.cat_group_a as cat_group_a, cat_setting.cat_group_b as cat_group_b, 
                                            cat_setting.cat_group_c as cat_group_c, cat_group_a.title as groupname_a, cat_group_b.title as groupname_b, cat_group_c.title as groupname_c, 
                                            cat_setting.valid_from as start_date, cat_setting.valid_to as end_date, (select count(*) from cat_answer where cat_setting_id = {0} 
                                            group by cat_setting_id) as total_question_answered FROM cat_setting  left join cat_group_a on cat_group_a.id = cat_setting.cat_group_a 
                                            left join cat_group_b on cat_group_b.id = cat_setting.cat_group_b left join cat_group_c on cat_group_c.id = cat_setting.cat_group_c 
                                            WHERE cat_setting.id = {0} group by cat_id, cat_setting.title, cat_setting.code, cat_setting.reference_code, cat_setting.description, 
                                            cat_group_a, cat_group_b, cat_group_c, groupname_a, groupname_b, groupname_c, start_date, end_date", id);

            // QueryContext runs the formatted SQL as it stands, and ToList materialises the rows
            // before the method returns.
            var result = QueryContext<CATAnswers>(sql);
            return result.ToList();
        }

        /// <summary>
        /// id is matched against cat_answer_id, so it is an attempt id. The method returns one DTO
        /// per answered question, with its ticked and unticked choices attached.
        /// </summary>
        public List<CATAnswerDetailDTO> GetAnswerDetails_Report(int id)
        {
            // A detail points at its question either through the level question or through the
            // added library entry, and is_entire_library selects which one. Both paths are
            // outer-joined, so the description is NULL when the chosen link is missing.
            var sql = string.Format(@"SELECT cad.id AS cat_answer_detail_id, cad.is_entire_library, CASE WHEN cad.is_entire_library THEN cql.que_description ELSE cq.que_description END AS que_description FROM cat_answer_details cad
                                        LEFT OUTER JOIN cat_level_question clq ON clq.id = cad.cat_level_question_id
                                        LEFT OUTER JOIN cat_question cq ON cq.id = clq.cat_question_id
                                        LEFT OUTER JOIN cat_question_add_library cqal ON cqal.id = cad.cat_question_add_library_id
                                        LEFT OUTER JOIN cat_question cql ON cql.id = cqal.cat_que_id 
                                        WHERE cat_answer_id = {0}", id);

            // The first query has no ORDER BY, so the details, and therefore the report rows, come
            // back in whatever order the database chooses.
            var result = QueryContext<CATAnswerDetailDTO>(sql).ToList();
            // Runs one query per detail row, so the number of database round trips grows with the
            // number of questions answered.
            if (result != null && result.Count > 0)
            {
                foreach (var item in result)
                {
                    // The choice query is rebuilt for every detail because the detail id is part
                    // of its text.
                    string sql2 = "";

                    // Only a value of exactly true takes the library path; every other value takes
                    // the level path.
                    if (item.is_entire_library == true)
                    {
                        // Library answers store the choice id directly in cat_question_choice_id,
                        // so no join through cat_level_question_choice is needed.
                        sql2 = string.Format(@"SELECT cqc.choice_id, cqc.description, cacd.is_ticked FROM cat_answer_details cad
                                                    INNER JOIN cat_answer_choice_detail cacd ON cacd.cat_answer_detail_id = cad.id
                                                    INNER JOIN cat_question_choice cqc ON cqc.choice_id = cacd.cat_question_choice_id
                                                    WHERE cad.cat_answer_id = {0} AND cad.id = {1} 
                                                    ORDER BY cqc.choice_id", id, item.cat_answer_detail_id);
                    }
                    else
                    {
                        // Level answers reach the choice through cat_level_question_choice. The
                        // inner joins drop any ticked record whose link is missing.
                        sql2 = string.Format(@"SELECT cad.id AS cat_answer_detail_id,cqc.choice_id, cqc.description, cacd.is_ticked FROM cat_answer_details cad
                                                    INNER JOIN cat_answer_choice_detail cacd ON cacd.cat_answer_detail_id = cad.id
                                                    INNER JOIN cat_level_question_choice clqc ON clqc.id = cacd.cat_level_question_choice_id
                                                    INNER JOIN cat_question_choice cqc ON cqc.choice_id = clqc.cat_question_choice_id
                                                    WHERE cad.cat_answer_id = {0} AND cad.id = {1} 
                                                    ORDER BY cqc.choice_id", id, item.cat_answer_detail_id);
                    }

                    // The choices come back sorted by choice_id. A detail with no
                    // cat_answer_choice_detail rows gets an empty list, not null. Filtering on
                    // both the attempt id and the detail id keeps the lookup within the same
                    // attempt.
                    var choices = QueryContext<CATAnswerChoiceDetailDTO>(sql2).ToList();
                    // The choices are written into the DTO that is already in the result list, so
                    // the caller receives the details with their choices filled in.
                    item.choices = choices;
                } 
            }

            return result;
        }

        /// <summary>
        /// id is an attempt id, as in GetAnswerDetails_Report. Each row carries the question, its
        /// result, the level, and the user's store, role and area, with the ticked choices
        /// flattened into text.
        /// </summary>
        public List<CATAnswerDetailDTOEE> GetAnswerDetails_ReportEE(int id)
        {
            // This empty list is replaced by the query result, so it only matters if that
            // assignment is removed.
            var data = new List<CATAnswerDetailDTOEE>();
            // Sr_No numbers the rows by detail id so the numbering matches the final ORDER BY. A
            // point of exactly 0 is reported as 'In-Correct' and any other value as 'Correct'.
            var sql = string.Format(@"SELECT row_number() over (ORDER BY cad.id ) as Sr_No,
                                        cad.cat_answer_id as Id_Answer_Code,
                                        cad.id AS cat_answer_detail_id,
                                        cad.is_entire_library, 
                                        CASE WHEN cad.is_entire_library THEN cql.que_description ELSE cq.que_description END As Question,
                                        CASE WHEN cad.point = 0 then 'In-Correct' else 'Correct' End as Result,                                        
                                        cdl.title as Level ,
                                        cs.store_code As Store_id,
                                        cs.description As Store,
                                        cr.description AS Role,
                                        csa.description As Area,                                       
                                        cad.score as score,
                                        ca.total_score_virtual,
                                        p.first_name, 
                                        p.last_name
                                        FROM cat_answer_details cad
                                        LEFT OUTER JOIN cat_level_question clq ON clq.id = cad.cat_level_question_id
                                        LEFT OUTER JOIN cat_question cq ON cq.id = clq.cat_question_id
                                        LEFT OUTER JOIN cat_question_add_library cqal ON cqal.id = cad.cat_question_add_library_id
                                        LEFT OUTER JOIN cat_question cql ON cql.id = cqal.cat_que_id 
                                        LEFT OUTER JOIN cat_difficulty_level cdl ON cq.difficulty_level = cdl.id
                                        LEFT JOIN cat_answer ca on cad.cat_answer_id = ca.id 
                                        Left JOIN company_store_users csu ON csu.user_id = ca.person_id
                                        JOIN person_permissions pp ON ca.person_id = pp.person_id AND csu.company_id = pp.company_id AND pp.active=true
                                        JOIN person p on ca.person_id=p.person_id
					                    JOIN company_role cr ON cr.role_id = csu.role_id AND cr.active=true
					                    JOIN company_stores cs ON cs.store_id = csu.store_id AND cs.active=true
					                    JOIN company_store_area_stores csas ON csas.store_id = cs.store_id
					                    JOIN company_store_area csa ON csas.store_area_id = csa.store_area_id
                                        WHERE cat_answer_id = {0}
                                         ORDER BY cad.id", id);

            // The permission, person, role, store and area joins are inner joins, so a detail is
            // dropped when its user has no active matching record in any of them. A user who
            // belongs to several stores or areas produces one row per combination, which repeats
            // the same detail. The difficulty level is joined through cq only, so library
            // questions get a NULL level.
            data = QueryContext<CATAnswerDetailDTOEE>(sql).ToList();
            if (data != null && data.Count > 0)
            {
                foreach (var item in data)
                {
                    string choicehtml2 = "";

                    // This uses the same path choice as GetAnswerDetails_Report: exactly true
                    // takes the library query, and anything else takes the level query.
                    if (item.is_entire_library == true)
                    {
                        choicehtml2 = string.Format(@"SELECT cqc.choice_id, cqc.description, cacd.is_ticked FROM cat_answer_details cad
                                                    INNER JOIN cat_answer_choice_detail cacd ON cacd.cat_answer_detail_id = cad.id
                                                    INNER JOIN cat_question_choice cqc ON cqc.choice_id = cacd.cat_question_choice_id
                                                    WHERE cad.cat_answer_id = {0} AND cad.id = {1}
                                                    ORDER BY cqc.choice_id", id, item.cat_answer_detail_id);
                    }
                    else
                    {
                        // Only the level path selects default_point As Point. Library choices
                        // leave point at its default, so a zero appears in the joined list for
                        // them.
                        choicehtml2 = string.Format(@"SELECT cad.id AS cat_answer_detail_id,cqc.choice_id, cqc.description, cacd.is_ticked,cqc.default_point As Point FROM cat_answer_details cad
                                                    INNER JOIN cat_answer_choice_detail cacd ON cacd.cat_answer_detail_id = cad.id
                                                    INNER JOIN cat_level_question_choice clqc ON clqc.id = cacd.cat_level_question_choice_id
                                                    INNER JOIN cat_question_choice cqc ON cqc.choice_id = clqc.cat_question_choice_id
                                                    WHERE cad.cat_answer_id = {0} AND cad.id = {1} 
                                                    ORDER BY cqc.choice_id", id, item.cat_answer_detail_id);
                    }

                    // Because the query sorts by choice_id, the comma-joined descriptions and
                    // points built below follow choice_id order as well.
                    var choices = QueryContext<CATAnswerChoiceDetailDTOEE>(choicehtml2).ToList();
                    // Only ticked choices are kept. Their descriptions and points are each joined
                    // with commas in matching order; for example, ticked choices A (point 1) and B
                    // (point 0) give "A,B" and "1,0".
                    List<string> choiceforcorrect = choices.Where(x => x.is_ticked.Equals(true)).Select(x => x.description).ToList();
                    List<int> pointforcorrect = choices.Where(x => x.is_ticked.Equals(true)).Select(x => x.point).ToList();
                    // A detail with no ticked choices gets empty strings for both choice and
                    // point.
                    var resultx = string.Join(",", choiceforcorrect.ToList<string>());
                    var resulty = string.Join(",", pointforcorrect.ToList<int>());
                    item.choice = resultx;
                    // point holds the joined text, while score stays the number read from
                    // cad.score, so the two come from different sources.
                    item.point = resulty;
                }
            }

            return data;
        }

        /// <summary>
        /// The parameter is compared with cat_answer_details_view.cat_setting_id. The role, store
        /// and area joins are inner joins, so attempts by users without an active store assignment
        /// are left out, and a user in several stores or areas appears once per combination.
        /// </summary>
        public List<GetCATAnswers_ReportEE> GetCATAnswers_ReportEE(int queid)
        {
            // Builds one row per attempt of the setting, with dates and times cast to text for
            // display. completion_status 1, 2 and 3 map to labels; any other value yields a NULL
            // status.
            var sql = string.Format(@"SELECT	
                                              cat_setting.title AS title, 
                                              cat_setting.code AS code,
                                              cat_setting.reference_code as reference_code,
                                              cat_setting.valid_from:: DATE::character varying as start_date, 
                                              cat_setting.valid_to:: DATE::character varying  as end_date,  
                                              answer AS Answer ,
                                              cat_answer_details_view.person_name :: text AS User_Role_Store,
                                              cs.store_code as store_id,
                                              cs.description as store,
                                              cat_answer_details_view.end_datetime :: date::character varying AS AnswerDate,
                                              cat_answer_details_view.duration AS Duration ,
                                              cat_answer_details_view.total_score_virtual As Score, 
                                              cr.description AS Role,
                                              csa.description As Area,
                                              person.employee_code AS Employee_code,
                                              date_trunc('second'::text,cat_answer.create_date::time without time zone)::character varying  AS Start_Time,                                                
	                                          case when cat_answer_details_view.completion_status=1 then 'Completed' when cat_answer_details_view.completion_status=3 then 'Time-out(with score)' when cat_answer_details_view.completion_status=2 then 'Time-out' end as status                                       
                                           FROM cat_answer_details_view                                              
                                           LEFT JOIN cat_answer ON cat_answer_details_view.answer = cat_answer.id
                                           JOIN cat_setting ON cat_answer_details_view.cat_setting_id = cat_setting.id
                                           JOIN person ON person.person_id = cat_answer_details_view.person_id
                                           LEFT JOIN company_store_users csu ON csu.user_id = cat_answer_details_view.person_id
                                           JOIN company_role cr ON cr.role_id = csu.role_id AND cr.active=true
                                           JOIN company_stores cs ON cs.store_id = csu.store_id AND cs.active=true
                                           JOIN company_store_area_stores csas ON csas.store_id = cs.store_id
                                           JOIN company_store_area csa ON csas.store_area_id = csa.store_area_id
                                           WHERE cat_answer_details_view.cat_setting_id ={0}", queid);

            // The rows are returned straight from the query, with no further shaping in code.
            return QueryContext<GetCATAnswers_ReportEE>(sql).ToList();
        }

        /// <summary>
        /// queid is compared with cat_question.id and catanswerid with cat_answer.id. The result
        /// has one row for each choice record of that question in that attempt, and a question with
        /// no choice records still gives one row with NULL choice columns.
        /// </summary>
        public List<CATAnswers> GetAnswer_Report(int queid, int catanswerid)
        {
            // Left joins go up to cat_question, but the WHERE clause on cat_question.id discards
            // rows without a matching question, so answers linked only through the library never
            // appear here.
            var sql = string.Format(@"select cat_answer.id, cat_question.id as cat_question_id, cat_question.que_description, cat_question_choice.description as choice_description, cat_answer_choice_detail.is_ticked, cat_question.que_type from cat_answer
                                            left join cat_answer_details on cat_answer.id = cat_answer_details.cat_answer_id
                                            left join cat_level_question on cat_level_question.id = cat_answer_details.cat_level_question_id
                                            left join cat_question on cat_question.id = cat_level_question.cat_question_id
                                            left join cat_answer_choice_detail on cat_answer_choice_detail.cat_answer_detail_id = cat_answer_details.id
                                            left join cat_level_question_choice on cat_level_question_choice.id = cat_answer_choice_detail.cat_level_question_choice_id
                                            left join cat_question_choice on cat_question_choice.choice_id = cat_level_question_choice.cat_question_choice_id 
                                            where cat_question.id = {0} and cat_answer.id = {1}", queid, catanswerid);

            // Choices are reached only through cat_level_question_choice, so choice_description is
            // NULL for records that store only cat_question_choice_id.
            var result = QueryContext<CATAnswers>(sql);
            return result.ToList();
        }
    }
}

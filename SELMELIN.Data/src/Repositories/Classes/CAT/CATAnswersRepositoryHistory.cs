/*
 * Reads CAT answer data for reporting and offers no writes. The generic select and count templates
 * target the cat_answer_view_history view, while the report methods format integer ids into their
 * own SQL and run it through QueryContext. GetAnswerDetails summarises one cat_setting with its
 * group titles and answer count. GetAnswerDetails_Report loads the details of one answer, then
 * runs one extra query per detail to fetch its choices. GetAnswer_Report flattens one question's
 * choices for one answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Npgsql;
using SELMELIN.POCOs;
using SELMELIN.Data.Repositories.Interfaces;
using Dapper;
using SynoTo.Data;
using SynoTo.Data.Dapper;
using SELMELIN.POCOs.CAT;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class CATAnswersRepositoryHistory : DapperRepository<CATAnswers>
    {
        public CATAnswersRepositoryHistory(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public CATAnswersRepositoryHistory(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// The {where}, {orderby}, {page_offset} and {page_limit} tokens are placeholders, not
        /// finished SQL. countSql uses the same {where} token, so a count covers the same filtered
        /// rows as the select.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return "SELECT\t* FROM cat_answer_view_history {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return "SELECT count(*) FROM cat_answer_view_history {where};";
            }
        }

        /// <summary>
        /// Reading insertSql, updateSql or deleteSql throws NotSupportedException. Any base-class
        /// insert, update or delete path that needs these statements therefore fails for this
        /// repository.
        /// </summary>
        public override string insertSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string updateSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string deleteSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public List<CATAnswers> GetAnswerDetails(int id)
        {
            // The id fills both {0} slots: the WHERE on cat_setting and the answer-count subquery.
            // Left joins keep the setting row when a group column is null, and that groupname
            // comes back null. The subquery groups by cat_setting_id, so a setting with no answers
            // yields null total_question_answered rather than 0.
            var sql = string.Format(@"SELECT  cat_setting.id as cat_id, cat_setting.title as title, cat_setting.code as code, cat_setting.reference_code as reference_code, 
                                            cat_setting.description as description, cat_setting.cat_group_a as cat_group_a, cat_setting.cat_group_b as cat_group_b, 
                                            cat_setting.cat_group_c as cat_group_c, cat_group_a.title as groupname_a, cat_group_b.title as groupname_b, cat_group_c.title as groupname_c, 
                                            cat_setting.valid_from as start_date, cat_setting.valid_to as end_date, (select count(*) from cat_answer where cat_setting_id = {0} 
                                            group by cat_setting_id) as total_question_answered FROM cat_setting  left join cat_group_a on cat_group_a.id = cat_setting.cat_group_a 
                                            left join cat_group_b on cat_group_b.id = cat_setting.cat_group_b left join cat_group_c on cat_group_c.id = cat_setting.cat_group_c 
                                            WHERE cat_setting.id = {0} group by cat_id, cat_setting.title, cat_setting.code, cat_setting.reference_code, cat_setting.description, 
                                            cat_group_a, cat_group_b, cat_group_c, groupname_a, groupname_b, groupname_c, start_date, end_date", id);

            // Returns an empty list when no cat_setting has the id. The GROUP BY over every
            // selected column collapses duplicate rows into one.
            return QueryContext<CATAnswers>(sql).ToList();
        }

        public List<CATAnswerDetailDTO> GetAnswerDetails_Report(int id)
        {
            var catansdetdto = new List<CATAnswerDetailDTO>();

            // Lists every detail row of the answer. A detail reaches its question either through
            // cat_question_add_library or through cat_level_question. The CASE takes
            // que_description from whichever path is_entire_library selects, so the null branch of
            // the other join is ignored.
            var sql = string.Format(@"SELECT cad.id AS cat_answer_detail_id, cad.is_entire_library, CASE WHEN cad.is_entire_library THEN cql.que_description ELSE cq.que_description END AS que_description FROM cat_answer_details cad
                                        LEFT OUTER JOIN cat_level_question clq ON clq.id = cad.cat_level_question_id
                                        LEFT OUTER JOIN cat_question cq ON cq.id = clq.cat_question_id
                                        LEFT OUTER JOIN cat_question_add_library cqal ON cqal.id = cad.cat_question_add_library_id
                                        LEFT OUTER JOIN cat_question cql ON cql.id = cqal.cat_que_id 
                                        WHERE cat_answer_id = {0}", id);

            catansdetdto = QueryContext<CATAnswerDetailDTO>(sql).ToList();

            if (catansdetdto != null && catansdetdto.Count > 0)
            {
                // One choices query runs per detail, so an answer with 3 details costs 4 queries
                // in total, and an answer with none costs 1.
                foreach (var cad in catansdetdto)
                {
                    string sql2 = "";

                    // Library details join their choice rows straight to cat_question_choice by
                    // choice id. Level details reach cat_question_choice through
                    // cat_level_question_choice. Each query matches cat_answer_choice_detail on
                    // the column that its own path fills.
                    if (cad.is_entire_library)
                    {
                        sql2 = string.Format(@"SELECT cqc.choice_id, cqc.description, cacd.is_ticked FROM cat_answer_details cad
                                                    INNER JOIN cat_answer_choice_detail cacd ON cacd.cat_answer_detail_id = cad.id
                                                    INNER JOIN cat_question_choice cqc ON cqc.choice_id = cacd.cat_question_choice_id
                                                    WHERE cad.cat_answer_id = {0} AND cad.id = {1} 
                                                    ORDER BY cqc.choice_id", id, cad.cat_answer_detail_id);
                    }
                    else
                    {
                        sql2 = string.Format(@"SELECT cqc.choice_id, cqc.description, cacd.is_ticked FROM cat_answer_details cad
                                                    INNER JOIN cat_answer_choice_detail cacd ON cacd.cat_answer_detail_id = cad.id
                                                    INNER JOIN cat_level_question_choice clqc ON clqc.id = cacd.cat_level_question_choice_id
                                                    INNER JOIN cat_question_choice cqc ON cqc.choice_id = clqc.cat_question_choice_id
                                                    WHERE cad.cat_answer_id = {0} AND cad.id = {1} 
                                                    ORDER BY cqc.choice_id", id, cad.cat_answer_detail_id);
                    }


                    var catansdetchoicesdto = QueryContext<CATAnswerChoiceDetailDTO>(sql2).ToList();

                    // Attaches the choices, ordered by choice_id, to the detail object that the
                    // method returns.
                    cad.choices = catansdetchoicesdto;
                }
            }

            return catansdetdto;
        }
        /// <summary>
        /// queid is a cat_question id and catanswerid a cat_answer id. The result has one row per
        /// choice-detail record of that question within that answer.
        /// </summary>
        public List<CATAnswers> GetAnswer_Report(int queid, int catanswerid)
        {
            // Every join is a left join, but the WHERE on cat_question.id drops rows whose
            // question chain is null. Only details reached through cat_level_question are
            // returned; questions linked via cat_question_add_library do not appear.
            var sql = string.Format(@"select cat_answer.id, cat_question.id as cat_question_id, cat_question.que_description, cat_question_choice.description as choice_description, cat_answer_choice_detail.is_ticked, cat_question.que_type from cat_answer
                                            left join cat_answer_details on cat_answer.id = cat_answer_details.cat_answer_id
                                            left join cat_level_question on cat_level_question.id = cat_answer_details.cat_level_question_id
                                            left join cat_question on cat_question.id = cat_level_question.cat_question_id
                                            left join cat_answer_choice_detail on cat_answer_choice_detail.cat_answer_detail_id = cat_answer_details.id
                                            left join cat_level_question_choice on cat_level_question_choice.id = cat_answer_choice_detail.cat_level_question_choice_id
                                            left join cat_question_choice on cat_question_choice.choice_id = cat_level_question_choice.cat_question_choice_id 
                                            where cat_question.id = {0} and cat_answer.id = {1}", queid, catanswerid);

            return QueryContext<CATAnswers>(sql).ToList();
        }
    }
}

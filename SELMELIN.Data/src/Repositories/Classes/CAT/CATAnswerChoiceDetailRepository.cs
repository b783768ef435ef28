/*
 * Maps CAT answer choice detail rows to and from the cat_answer_choice_detail table through
 * DapperRepository. It supplies SQL text for select, count, insert, update and delete.
 * UpsertCATAnswerChoiceDetail is the entry point for writes: it stamps audit fields on the
 * incoming detail object, converts it to the plain CATAnswerChoiceDetail that the base Insert or
 * Update takes, and wraps the returned row back into a detail object. The insert and update
 * statements end in RETURNING, so the stored row comes back with its database id.
 */
using Dapper;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.CAT;
using System;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class CATAnswerChoiceDetailRepository : DapperRepository<CATAnswerChoiceDetail>
    {
        public CATAnswerChoiceDetailRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public CATAnswerChoiceDetailRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        /// <summary>
        /// The {where}, {orderby}, {page_offset} and {page_limit} tokens make this a template
        /// rather than runnable SQL. The count query carries only the {where} slot.
        /// </summary>
        public override string selectSql { get { return "SELECT * from cat_answer_choice_detail {where} {orderby} {page_offset} {page_limit};"; } }
        public override string countSql { get { return "SELECT count(id) FROM cat_answer_choice_detail {where};"; } }
        public override string insertSql
        {
            get
            {
                return "INSERT INTO cat_answer_choice_detail(cat_answer_detail_id, cat_level_question_choice_id, is_ticked, is_correct, point, create_date, create_user, last_update, last_user, company_id, is_deleted, cat_question_choice_id)" +
						"VALUES (:cat_answer_detail_id, :cat_level_question_choice_id, :is_ticked, :is_correct, :point, :create_date, :create_user, :last_update, :last_user, :company_id, :is_deleted, :cat_question_choice_id)"+
                        "RETURNING id,cat_answer_detail_id, cat_level_question_choice_id, is_ticked, is_correct, point, create_date, create_user, last_update, last_user, company_id, is_deleted, cat_question_choice_id;";
            }
        }
        /// <summary>
        /// Only the listed columns change. create_date, create_user and company_id are not in the
        /// SET list, so an update keeps the values written at insert time.
        /// </summary>
        public override string updateSql
        {
            get
            {
                return  "UPDATE cat_answer_choice_detail " +
                            "SET "+
                                "cat_answer_detail_id=:cat_answer_detail_id, " +
                                "cat_level_question_choice_id=:cat_level_question_choice_id, " +
                                "is_ticked=:is_ticked, " +
                                "is_correct=:is_correct, " +
                                "point=:point,  " +
                                "last_update=:last_update, " +
                                "last_user=:last_user, " +
                                "is_deleted=:is_deleted, " +
                                "cat_question_choice_id=:cat_question_choice_id " +
                         "WHERE id=:id" +
                            " RETURNING id,cat_answer_detail_id, cat_level_question_choice_id, is_ticked, is_correct, point, create_date, create_user, last_update, last_user, company_id, is_deleted, cat_question_choice_id;";
            }
        }
        public override string deleteSql { get { return "DELETE FROM cat_answer_choice_detail WHERE id=:id;"; } }


        /// <summary>
        /// An id of 0 marks a new row, and any other id is treated as an existing row to update.
        /// Both timestamps come from DateTime.Now, the local clock of the running process.
        /// </summary>
        public CATAnswerChoiceDetailDetail UpsertCATAnswerChoiceDetail(CATAnswerChoiceDetailDetail data, int personID, int companyID)
        {
            CATAnswerChoiceDetail returnResult = new CATAnswerChoiceDetail();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                // The detail object is converted to the base entity type only after stamping, so
                // the stamped values are the ones sent to Insert.
                returnResult = new CATAnswerChoiceDetail(data);
                returnResult = base.Insert(returnResult);
            }
            else
            {
                data.company_id = companyID;
                data.last_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                returnResult = new CATAnswerChoiceDetail(data);
                returnResult = base.Update(returnResult);
            }
            // The returned row, with its database id, is wrapped back into the detail type for the
            // caller.
            return new CATAnswerChoiceDetailDetail(returnResult);
        }


    }


}

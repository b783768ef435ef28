/*
 * Stores the answer choices of CAT questions in cat_question_choice, giving the Dapper base class
 * its SQL texts and adding methods for upsert, soft delete and reading one question's choices.
 * Upserts stamp the audit fields on the caller's object, wrap it in a CATQuestionChoice for the
 * base Insert or Update, then wrap the result back into a detail object. Soft deletes set
 * is_deleted and leave rows in place, while deleteSql removes them.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class CATQuestionChoiceRepository: DapperRepository<CATQuestionChoice>
    {
        #region MAIN

        public CATQuestionChoiceRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public CATQuestionChoiceRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// The left join adds is_used_question, which is true when any level question references
        /// this choice's question. One choice can match several level rows, hence distinct.
        /// Distinct only merges rows that agree in every column.
        /// The join sits in a derived table named as the choice table, so {where} reads the choice's columns.
        /// </summary>
        public override string selectSql { get { return @"SELECT * from (SELECT distinct cat_question_choice.*, case when cat_level_question.id > 0 then true else false end as is_used_question from cat_question_choice 
                         left join cat_level_question on cat_level_question.cat_question_id = cat_question_choice.question_id) cat_question_choice {where} {orderby} {page_offset} {page_limit};"; } }

        /// <summary>
        /// Counts the plain table rather than the joined derived table, so each choice counts once
        /// and a {where} may only use the table's own columns; a filter on is_used_question works
        /// in selectSql but not here.
        /// </summary>
        public override string countSql { get { return @"SELECT count(choice_id) FROM cat_question_choice {where};"; } }

        public override string insertSql
        {
            get
            {
                return
                @"INSERT INTO cat_question_choice(description,comment,default_point,correct_flag,question_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:description,:comment,:default_point,:correct_flag,:question_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING choice_id,description,comment,default_point,correct_flag,question_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        /// <summary>
        /// Only the four content columns are written; question_id, company_id, is_deleted and the
        /// audit columns keep their stored values.
        /// </summary>
        public override string updateSql
        {
            get
            {
                return
                @"UPDATE cat_question_choice 
                            SET description=:description,comment=:comment,default_point=:default_point,correct_flag=:correct_flag
                         WHERE choice_id=:choice_id
                            RETURNING choice_id,description,comment,default_point,correct_flag,question_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql { get { return @"DELETE FROM cat_question_choice WHERE choice_id=:choice_id;"; } }

        #endregion MAIN

        #region OTHER METHODS

        /// <summary>
        /// A null or zero choice_id means a new row. On insert, insertSql takes create_date and
        /// last_update from now(), so the DateTime.Now values set here are not the ones stored; the
        /// update statement writes neither last_update nor last_user. The caller's data object is
        /// changed in both branches.
        /// </summary>
        public CATQuestionChoiceDetail UpsertCATQuestionChoice(CATQuestionChoiceDetail data, int personID, int companyID)
        {
            CATQuestionChoice detail = new CATQuestionChoice();
            if (data.choice_id.GetValueOrDefault() == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;

                detail = new CATQuestionChoice(data);
                detail = this.Insert(detail);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;

                detail = new CATQuestionChoice(data);
                detail = this.Update(detail);
            }
            return new CATQuestionChoiceDetail(detail);
        }

        /// <summary>
        /// The argument is matched against choice_id. The is_deleted = false guard makes a repeat
        /// call change no row; the argument is returned whether or not a row changed, and 0 skips
        /// the query.
        /// </summary>
        public int DeleteCATQuestionChoice(int question_group_id)
        {
            string query = string.Empty;
            if (question_group_id != 0)
            {
                query = string.Format("UPDATE cat_question_choice SET is_deleted = true WHERE choice_id = {0} and is_deleted = false;", question_group_id);
                this.ExecuteQuery(query);
            }

            return question_group_id;
        }

        /// <summary>
        /// Same statement, guard and return rule as DeleteCATQuestionChoice.
        /// </summary>
        public int DeleteCATQuestionChoiceByID(int choice_id)
        {
            string query = string.Empty;
            if (choice_id != 0)
            {
                query = string.Format("UPDATE cat_question_choice SET is_deleted = true WHERE choice_id = {0} and is_deleted = false;", choice_id);
                this.ExecuteQuery(query);
            }

            return choice_id;
        }

        /// <summary>
        /// The entity returned by Insert, which holds the generated choice_id, is dropped; callers
        /// only get true back.
        /// </summary>
        public bool AddQuestionChoice(CATQuestionChoice catque)
        {
            catque.create_date = DateTime.Now;
            catque.last_update = DateTime.Now;

            if (catque != null)
            {               
                this.Insert(catque);
                return true;
            }
            else
            {
                return false;
            }           
        }

        /// <summary>
        /// Returns the undeleted choices of one question, or an empty list; it reads the plain
        /// table, so is_used_question is not selected.
        /// </summary>
        public List<CATQuestionChoice> Get_CAT_QuestionChoice(int id)
        {
            string sql = string.Format("SELECT choice_id, description, comment, default_point, correct_flag, question_id, create_date, create_user, last_update, last_user, company_id, is_deleted" +
                " FROM cat_question_choice where question_id = {0} and is_deleted = false;", id);

            return QueryContext<CATQuestionChoice>(sql).ToList();

        }


        #endregion OTHER METHODS
    }
}

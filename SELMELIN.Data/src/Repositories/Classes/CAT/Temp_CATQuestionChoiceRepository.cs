/*
 * Keeps answer choices in cat_temp_question_choice with the same columns, SQL shapes and methods
 * as the cat_question_choice repository, but its selectSql reads the table directly without the
 * level-question join, so no is_used_question value is produced. Upserts stamp audit fields on the
 * caller's object and go through the base Insert or Update, and deletes only set is_deleted.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class Temp_CATQuestionChoiceRepository : DapperRepository<Temp_CATQuestionChoice>
    {
        #region MAIN

        public Temp_CATQuestionChoiceRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public Temp_CATQuestionChoiceRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// Soft-deleted rows are returned unless {where} filters on is_deleted; the {page_offset}
        /// and {page_limit} tokens allow paged reads.
        /// </summary>
        public override string selectSql { get { return @"SELECT * from cat_temp_question_choice {where} {orderby} {page_offset} {page_limit};"; } }

        public override string countSql { get { return @"SELECT count(choice_id) FROM cat_temp_question_choice {where};"; } }

        /// <summary>
        /// create_date and last_update are set by now(), while is_deleted is taken from the entity,
        /// so it must be supplied; UpsertCATQuestionChoice sets it to false.
        /// </summary>
        public override string insertSql
        {
            get
            {
                return
                @"INSERT INTO cat_temp_question_choice(description,comment,default_point,correct_flag,question_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:description,:comment,:default_point,:correct_flag,:question_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING choice_id,description,comment,default_point,correct_flag,question_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        /// <summary>
        /// Writes only the four content columns; question_id, company_id, is_deleted and the audit
        /// columns are left unchanged.
        /// </summary>
        public override string updateSql
        {
            get
            {
                return
                @"UPDATE cat_temp_question_choice 
                            SET description=:description,comment=:comment,default_point=:default_point,correct_flag=:correct_flag
                         WHERE choice_id=:choice_id
                            RETURNING choice_id,description,comment,default_point,correct_flag,question_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql { get { return @"DELETE FROM cat_temp_question_choice WHERE choice_id=:choice_id;"; } }

        #endregion MAIN

        #region OTHER METHODS

        /// <summary>
        /// A choice_id of 0 inserts and any other value updates that row; as the update statement
        /// shows, last_update and last_user set here are not written on update.
        /// </summary>
        public Temp_CATQuestionChoiceDetail UpsertCATQuestionChoice(Temp_CATQuestionChoiceDetail data, int personID, int companyID)
        {
            Temp_CATQuestionChoice detail = new Temp_CATQuestionChoice();
            if (data.choice_id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;

                detail = new Temp_CATQuestionChoice(data);
                detail = this.Insert(detail);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;

                detail = new Temp_CATQuestionChoice(data);
                detail = this.Update(detail);
            }
            return new Temp_CATQuestionChoiceDetail(detail);
        }

        /// <summary>
        /// The argument is matched against choice_id, and the is_deleted = false guard makes a
        /// repeat call touch no row; the argument is returned as given, with 0 running nothing.
        /// </summary>
        public int DeleteCATQuestionChoice(int question_group_id)
        {
            string query = string.Empty;
            if (question_group_id != 0)
            {
                query = string.Format("UPDATE cat_temp_question_choice SET is_deleted = true WHERE choice_id = {0} and is_deleted = false;", question_group_id);
                this.ExecuteQuery(query);
            }

            return question_group_id;
        }

        public bool AddQuestionChoice(Temp_CATQuestionChoice catque)
        {
            catque.create_date = DateTime.Now;
            catque.last_update = DateTime.Now;

            string query = string.Empty;
            if (catque != null)
            {               
                this.ExecuteQuery(query);
                return true;
            }
            else
            {
                return false;
            }           
        }

        /// <summary>
        /// Returns one question's undeleted choices, or an empty list when none match.
        /// </summary>
        public List<Temp_CATQuestionChoice> Get_CAT_QuestionChoice(int id)
        {
            string sql = string.Format("SELECT choice_id, description, comment, default_point, correct_flag, question_id, create_date, create_user, last_update, last_user, company_id, is_deleted" +
                " FROM cat_temp_question_choice where question_id = {0} and is_deleted = false;", id);

            return QueryContext<Temp_CATQuestionChoice>(sql).ToList();

        }


        #endregion OTHER METHODS
    }
}

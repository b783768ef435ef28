/*
 * Stores question groups in cat_question_group_a and supplies the DapperRepository base with SQL
 * for listing, counting, inserting, updating and hard deletion. UpsertquestionGroup sets company
 * and audit fields, chooses Insert or Update by whether id is zero, and returns a detail built
 * from the saved row. DeletequestionGroup soft-deletes only when no live cat_question row refers
 * to the group through que_group_a. GetquestionGroupList supplies id/title dropdown entries for
 * one company.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.CAT;
using Npgsql;
using System.Collections.Generic;
using System.Linq;
using System;
using SELMELIN.Utilities;
using System.Web;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class QuestionGroup_A_Repository : DapperRepository<QuestionGroup_A>
    {
        public QuestionGroup_A_Repository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }
        public QuestionGroup_A_Repository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }
        /// <summary>
        /// The brace tokens for filter, ordering, offset and limit must be replaced before
        /// execution.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM cat_question_group_a {where} {orderby} {page_offset} {page_limit};";
            }
        }
        public override string countSql
        {
            get
            {
                return "SELECT count(id) FROM cat_question_group_a {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // Both timestamps come from now(), and RETURNING yields the stored row with its
                // generated id.
                return @"INSERT INTO cat_question_group_a(title,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Only the title is changed by this statement.
                return @"UPDATE cat_question_group_a 
                            SET title=:title
                         WHERE id=:id
                            RETURNING id,title,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Removes the row for good; DeletequestionGroup instead sets is_deleted.
                return @"DELETE FROM cat_question_group_a WHERE id=:id;";
            }
        }

        /// <summary>
        /// With id 0 the record is inserted after company, creator, timestamps and is_deleted =
        /// false are set. Otherwise it is updated after the last-update fields are set. The
        /// argument object is altered in both cases.
        /// </summary>
        public CATQuestionGroup_ADetail UpsertquestionGroup(CATQuestionGroup_ADetail data, int personID, int companyID)
        {
            QuestionGroup_A question_Group = new QuestionGroup_A();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                question_Group = new QuestionGroup_A(data);
                question_Group = Insert(question_Group);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                question_Group = new QuestionGroup_A(data);
                question_Group = Update(question_Group);
            }

            return new CATQuestionGroup_ADetail(question_Group);
        }


        /// <summary>
        /// Checks cat_question, not the library table, for non-deleted rows whose que_group_a
        /// equals the id. Any match returns 0 with no change. Otherwise the group is flagged
        /// deleted and 1 is returned. For example, id 4 used by one live question gives 0.
        /// </summary>
        public int DeletequestionGroup(int question_group_id)
        {
            string query1 = string.Format("select id from cat_question WHERE que_group_a = {0} and is_deleted = false;", question_group_id);
            List<DifficultyLevel> databound1 = QueryContext<DifficultyLevel>(query1).ToList();
            if (databound1.Count > 0)
            {
                question_group_id = 0;
                return question_group_id;
            }
            string q1 = string.Empty;
            // Id 0 bypasses the update while still returning 1.
            if (question_group_id != 0)
            {
                q1 = string.Format("UPDATE cat_question_group_a SET is_deleted = true WHERE id = {0};", question_group_id);
                ExecuteQuery(q1);
            }
            question_group_id = 1;
            return question_group_id;
        }

        /// <summary>
        /// Returns the company's non-deleted question groups as value = id, text = title. The list
        /// is empty when none exist.
        /// </summary>
        public List<Generic_DropdownList> GetquestionGroupList(int company_id)
        {
            List<Generic_DropdownList> lstresult = new List<Generic_DropdownList>();
            string selectdata = string.Format(@"SELECT id,title FROM cat_question_group_a WHERE company_id = {0} and is_deleted = false;", company_id);
            List<CATQuestionGroup_ADetail> databound = QueryContext<CATQuestionGroup_ADetail>(selectdata).ToList();
            foreach (var item in databound)
            {
                lstresult.Add(new Generic_DropdownList() { value = item.id, text = item.title });
            }
            return lstresult;
        }

    }
}

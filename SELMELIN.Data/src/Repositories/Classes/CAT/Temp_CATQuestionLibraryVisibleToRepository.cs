/*
 * Records which question libraries a temp CAT question is visible to, one row per question and
 * library in cat_temp_question_add_library. Rows are written through the base Insert and Update
 * via UpsertquestionGroup, or through the Insert overload that builds its own SQL text.
 * GetExistingVisibleTo reads a question's links with each library's title, and DeleteLibraryUsers
 * removes all of a question's links outright. DeletequestionGroup instead marks a row of
 * cat_question_group deleted.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class Temp_CATQuestionLibraryVisibleToRepository: DapperRepository<Temp_CATQuestionLibraryVisibleTo>
    {
        #region MAIN

        public Temp_CATQuestionLibraryVisibleToRepository(string connstr, string providerName, string keyColumn)
			: base(connstr, providerName, keyColumn)
		{
        }

        public Temp_CATQuestionLibraryVisibleToRepository(DapperContext ctx, string keyColumn)
			: base(ctx, keyColumn)
		{
        }

        /// <summary>
        /// Soft-deleted links come back unless {where} excludes them.
        /// </summary>
        public override string selectSql { get { return @"SELECT	* FROM cat_temp_question_add_library {where} {orderby} {page_offset} {page_limit};"; } }

        public override string countSql { get { return @"SELECT count(id) FROM cat_temp_question_add_library {where};"; } }

        public override string insertSql { get { return @"INSERT INTO cat_temp_question_add_library(cat_que_id,library_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:cat_que_id,:library_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,cat_que_id,library_id,create_date,create_user,last_update,last_user,company_id,is_deleted;"; } }

        public override string updateSql
		{
			get
			{
				return
				@"UPDATE cat_temp_question_add_library 
                            SET cat_que_id=:cat_que_id, library_id=:library_id
                         WHERE id=:id
                            RETURNING id,cat_que_id,library_id,create_date,create_user,last_update,last_user,company_id,is_deleted;";
			}
		}

        public override string deleteSql { get { return @"DELETE FROM cat_temp_question_add_library WHERE id=:id;"; } }

        #endregion MAIN

        #region OTHER METHODS

        /// <summary>
        /// An id of 0 inserts a link and any other id updates its question and library; both paths
        /// go through the base class and wrap the entity it returns in a new detail object.
        /// </summary>
        public Temp_CATQuestionLibraryVisibleToDetail UpsertquestionGroup(Temp_CATQuestionLibraryVisibleToDetail data, int personID, int companyID)
        {
            Temp_CATQuestionLibraryVisibleTo detail = new Temp_CATQuestionLibraryVisibleTo();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;

                detail = new Temp_CATQuestionLibraryVisibleTo(data);
                detail = this.Insert(detail);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;

                detail = new Temp_CATQuestionLibraryVisibleTo(data);
                detail = this.Update(detail);
            }
            return new Temp_CATQuestionLibraryVisibleToDetail(detail);
        }

        /// <summary>
        /// Stamps all audit fields and resets is_deleted to false before choosing a path, so the
        /// update branch also undeletes the row, though it writes neither create_date nor
        /// create_user. The object returned is data itself; after an insert its id stays 0 because
        /// the new id is not read back. bool.ToString gives True or False, so with cat_que_id 12
        /// and library_id 3 the VALUES end in 'False','3'.
        /// </summary>
        public Temp_CATQuestionLibraryVisibleTo Insert(Temp_CATQuestionLibraryVisibleTo data, int personID, int companyID)
        {
            data.company_id = companyID;
            data.create_date = DateTime.Now;
            data.create_user = personID;
            data.last_update = DateTime.Now;
            data.last_user = personID;
            data.is_deleted = false;

            string sql = string.Empty;
            if (data.id == 0)
            {
                // Every value is written as quoted text. DateTime is written in an invariant
                // format, whatever the current culture.
                sql = String.Format(@"INSERT INTO cat_temp_question_add_library(cat_que_id, create_date, create_user, last_update, last_user, company_id, is_deleted, library_id) VALUES('" + data.cat_que_id + "','" + data.create_date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "','" + data.create_user + "','" + data.last_update.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)
                + "','" + data.last_user + "','" + data.company_id + "','" + data.is_deleted.ToString() + "','" + data.library_id + "'); ");
                this.ExecuteQuery(sql);
            }
            else
            {
                sql = string.Format(@"UPDATE cat_temp_question_add_library SET cat_que_id = '" + data.cat_que_id + "', last_update = '" + data.last_update.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "', last_user = '" + data.last_user
                + "', company_id ='" + data.company_id + "' , is_deleted = '" + data.is_deleted.ToString() + "', library_id = '" + data.library_id + "' WHERE id = {0};", data.id);
                this.ExecuteQuery(sql);
            }
            return data;
        }

        /// <summary>
        /// Works on cat_question_group, not this repository's table: the row with that id gets
        /// is_deleted = true, and the id is returned, with 0 running nothing.
        /// </summary>
        public int DeletequestionGroup(int question_group_id)
        {
            string query = string.Empty;
            if (question_group_id != 0)
            {
                query = string.Format("UPDATE cat_question_group SET is_deleted = true WHERE id = {0};", question_group_id);
                this.ExecuteQuery(query);
            }

            return question_group_id;
        }

        /// <summary>
        /// Only library_id and the library title as label are selected, so other properties keep
        /// their defaults. The inner join drops links whose library row does not exist, and an id
        /// of 0 for either argument returns an empty list without a query.
        /// </summary>
        public List<Temp_CATQuestionLibraryVisibleTo> GetExistingVisibleTo(int company_id, int que_id)
        {
            List<Temp_CATQuestionLibraryVisibleTo> visibleToSQ = new List<Temp_CATQuestionLibraryVisibleTo>();
            string sql = string.Empty;
            if ((company_id != 0) && (que_id != 0))
            {
                sql = string.Format("SELECT evu.library_id, p.title AS label FROM cat_temp_question_add_library evu INNER JOIN cat_question_library p ON p.id = evu.library_id WHERE evu.company_id = {0} AND evu.cat_que_id = {1} AND evu.is_deleted = false", company_id, que_id);
                visibleToSQ = QueryContext<Temp_CATQuestionLibraryVisibleTo>(sql).ToList();
            }
            return visibleToSQ;
        }

        /// <summary>
        /// Hard-deletes every link of the question, soft-deleted ones included, and 0 runs nothing.
        /// </summary>
        public void DeleteLibraryUsers(int id)
        {
            string query = string.Empty;
            if (id != 0)
            {
                query = string.Format("delete from cat_temp_question_add_library WHERE cat_que_id = {0};", id);
                this.ExecuteQuery(query);
            }
        }

        #endregion OTHER METHODS
    }
}

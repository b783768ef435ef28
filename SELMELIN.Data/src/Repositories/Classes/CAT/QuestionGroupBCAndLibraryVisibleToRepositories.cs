/*
 * Three Dapper repositories read and write question-group rows and question-to-library links in a
 * PostgreSQL-style database, as the `:name` parameters, `RETURNING`, `now()`, `random()` and
 * `OFFSET`/`LIMIT` in their SQL show. Each class hands its base `DapperRepository` SQL templates
 * through overridden properties and adds hand-built queries of its own. The two group repositories
 * share one pattern: an upsert that stamps audit fields, a soft delete that refuses while live
 * questions still point at the group, and a per-company dropdown list. The library-link repository
 * also keeps a `display_order` per link. It offers several ways to choose a question from a
 * library: at random, by display order, or by skipping links already recorded in
 * `cat_answer_details` for one `cat_answer_id`.
 */
using SynoTo.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.CAT;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using Dapper;
using System.Linq;
using System.Data.SqlClient;
using System.Globalization;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    /// <summary>
    /// Repository for `cat_question_group_c` rows; questions refer to these groups through the
    /// `que_group_c` column of `cat_question`.
    /// </summary>
    public class QuestionGroup_C_Repository : DapperRepository<QuestionGroup_C>
    {
        public QuestionGroup_C_Repository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        { }

        public QuestionGroup_C_Repository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        { }

        public override string selectSql
        {
            get
            {
                // The `{where}`, `{orderby}`, `{page_offset}` and `{page_limit}` tokens are left
                // in the text so the base repository can build filtered, sorted and paged selects
                // from one template.
                return @"SELECT	* FROM cat_question_group_c {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM cat_question_group_c {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // The statement writes `create_date` and `last_update` with the database's
                // `now()`, so the `DateTime.Now` values set by `UpsertquestionGroup` are not
                // stored. `RETURNING` lists every column, so the stored row, including its new id,
                // can be read back.
                return @"INSERT INTO cat_question_group_c(title,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Only `title` is written; the audit columns keep their stored values and are only
                // echoed back by `RETURNING`.
                return @"UPDATE cat_question_group_c 
                            SET title=:title
                         WHERE id=:id
                            RETURNING id,title,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // A hard delete by id, unlike `DeletequestionGroup`, which only sets `is_deleted`.
                return @"DELETE FROM cat_question_group_c WHERE id=:id;";
            }
        }

        /// <summary>
        /// An id of 0 means a new group. The company, creator, last user and `is_deleted = false`
        /// are filled in before `Insert`. Any other id goes to `Update`, and `companyID` is
        /// ignored. Example: id 0, `personID` 7, `companyID` 3 gives `company_id` 3, `create_user`
        /// 7, `last_user` 7, and an insert.
        /// </summary>
        public CATQuestionGroup_CDetail UpsertquestionGroup(CATQuestionGroup_CDetail data, int personID, int companyID)
        {
            QuestionGroup_C result = new QuestionGroup_C();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                result = new QuestionGroup_C(data);
                result = this.Insert(result);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                result = new QuestionGroup_C(data);
                result = this.Update(result);
            }
            return new CATQuestionGroup_CDetail(result);
        }

        /// <summary>
        /// Returns 0 when the group is still in use and nothing changes, otherwise 1. Example:
        /// group 5 with two live questions returns 0. Group 5 with none is soft-deleted and returns
        /// 1.
        /// </summary>
        public int DeletequestionGroup(int question_group_id)
        {
            // A non-deleted question in cat_question whose que_group_c equals this id blocks the
            // soft delete.
            string check_que = string.Format($@"select id from cat_question WHERE que_group_c = {question_group_id} and is_deleted = false;");
            // Rows are mapped to `DifficultyLevel` only to be counted; the query selects just
            // `id`.
            if (this.QueryContext<DifficultyLevel>(check_que).ToList().Count > 0)
            {
                question_group_id = 0;
                return question_group_id;
            }
            string selectQuery = string.Empty;
            // An id of 0 passes the usage check when no live question has `que_group_c = 0`, skips
            // the update here and still reaches the return of 1.
            if (question_group_id != 0)
            {
                selectQuery = string.Format($@"UPDATE cat_question_group_c SET is_deleted = true WHERE id = {question_group_id};");
                ExecuteQuery(selectQuery);
            }
            // 1 is returned whether or not an update ran.
            question_group_id = 1;
            return question_group_id;
        }

        /// <summary>
        /// Builds dropdown items (`value` = id, `text` = title) from the company's groups that are
        /// not soft-deleted; the list is empty when there are none.
        /// </summary>
        public List<Generic_DropdownList> GetquestionGroupList(int company_id)
        {
            List<Generic_DropdownList> list = new List<Generic_DropdownList>();
            string query = string.Format($@"SELECT id,title FROM cat_question_group_c WHERE company_id = {company_id} and is_deleted = false;");
            // Only `id` and `title` are selected, so the other fields of each detail object stay
            // at their defaults.
            var data = this.QueryContext<CATQuestionGroup_CDetail>(query).ToList();
            foreach (var x in data)
            {
                list.Add(new Generic_DropdownList { value = x.id, text = x.title });
            }
            return list;
        }
    }

    /// <summary>
    /// Repository for `cat_question_group_b`, with the same methods and rules as the C repository;
    /// questions refer to these groups through `que_group_b`.
    /// </summary>
    public class QuestionGroup_B_Repository : DapperRepository<QuestionGroup_B>
    {
        public QuestionGroup_B_Repository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        { }

        public QuestionGroup_B_Repository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        { }

        public override string selectSql
        {
            get
            {
                // Same paged template shape as the C repository, over `cat_question_group_b`.
                return @"SELECT	* FROM cat_question_group_b {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM cat_question_group_b {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // Timestamps come from `now()`; `RETURNING` gives back the stored row with its new
                // id.
                return @"INSERT INTO cat_question_group_b(title,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string updateSql
        {
            get
            {
                // As in the C repository, only `title` changes on update.
                return @"UPDATE cat_question_group_b 
                            SET title=:title
                         WHERE id=:id
                            RETURNING id,title,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM cat_question_group_b WHERE id=:id;";
            }
        }

        /// <summary>
        /// Same insert-or-update split on `id == 0`; the company is set only for new rows.
        /// </summary>
        public CATQuestionGroup_BDetail UpsertquestionGroup(CATQuestionGroup_BDetail data, int personID, int companyID)
        {
            QuestionGroup_B result = new QuestionGroup_B();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                result = new QuestionGroup_B(data);
                result = this.Insert(result);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                result = new QuestionGroup_B(data);
                result = this.Update(result);
            }
            return new CATQuestionGroup_BDetail(result);
        }

        /// <summary>
        /// Returns 0 without changes while any non-deleted question has `que_group_b` equal to the
        /// id; otherwise sets `is_deleted` and returns 1.
        /// </summary>
        public int DeletequestionGroup(int question_group_id)
        {
            // The usage check reads `que_group_b`, the column that ties questions to B groups.
            string check_que = string.Format($@"select id from cat_question WHERE que_group_b = {question_group_id} and is_deleted = false;");
            if (this.QueryContext<DifficultyLevel>(check_que).ToList().Count > 0)
            {
                question_group_id = 0;
                return question_group_id;
            }
            string selectQuery = string.Empty;
            if (question_group_id != 0)
            {
                // Soft delete only: the row stays in the table, and the dropdown query below
                // leaves it out from then on.
                selectQuery = string.Format($@"UPDATE cat_question_group_b SET is_deleted = true WHERE id = {question_group_id};");
                ExecuteQuery(selectQuery);
            }
            question_group_id = 1;
            return question_group_id;
        }

        /// <summary>
        /// Dropdown items of live B groups for one company, id as value and title as text.
        /// </summary>
        public List<Generic_DropdownList> GetquestionGroupList(int company_id)
        {
            List<Generic_DropdownList> list = new List<Generic_DropdownList>();
            string query = string.Format($@"SELECT id,title FROM cat_question_group_b WHERE company_id = {company_id} and is_deleted = false;");
            var data = this.QueryContext<CATQuestionGroup_BDetail>(query).ToList();
            foreach (var x in data)
            {
                list.Add(new Generic_DropdownList { value = x.id, text = x.title });
            }
            return list;
        }
    }

    /// <summary>
    /// Repository for `cat_question_add_library`, where each row links one question (`cat_que_id`)
    /// to one library (`library_id`) with a `display_order`. Its query methods supply questions
    /// from a library one at a time.
    /// </summary>
    public class CATQuestionLibraryVisibleToRepository : DapperRepository<CATQuestionLibraryVisibleTo>
    {
        public CATQuestionLibraryVisibleToRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        { }

        public CATQuestionLibraryVisibleToRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        { }

        public override string selectSql
        {
            get
            {
                // Paged select template over the link table, with the same tokens as the group
                // repositories.
                return @"SELECT	* FROM cat_question_add_library {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM cat_question_add_library {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // Unlike the group inserts, `display_order` is taken from the entity; the
                // timestamps still come from `now()`.
                return @"INSERT INTO cat_question_add_library(cat_que_id,library_id,create_date,create_user,last_update,last_user,company_id,is_deleted,display_order)
						VALUES (:cat_que_id,:library_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:display_order)
                        RETURNING id,cat_que_id,library_id,create_date,create_user,last_update,last_user,company_id,is_deleted,display_order;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Rewrites the question, the library and the order of one link; the audit fields
                // and `is_deleted` keep their stored values.
                return @"UPDATE cat_question_add_library 
                            SET 
                                cat_que_id=:cat_que_id, 
                                library_id=:library_id,
                                display_order=:display_order
                         WHERE id=:id
                            RETURNING id,cat_que_id,library_id,create_date,create_user,last_update,last_user,company_id,is_deleted,display_order;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM cat_question_add_library WHERE id=:id;";
            }
        }

        /// <summary>
        /// Uses the same `id == 0` split as the group upserts and goes through the `:parameter` SQL
        /// templates above.
        /// </summary>
        public CATQuestionLibraryVisibleToDetail UpsertQuestionToLibrary(CATQuestionLibraryVisibleToDetail data, int personID, int companyID)
        {
            CATQuestionLibraryVisibleTo result = new CATQuestionLibraryVisibleTo();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                result = new CATQuestionLibraryVisibleTo(data);
                result = this.Insert(result);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                result = new CATQuestionLibraryVisibleTo(data);
                result = this.Update(result);
            }
            return new CATQuestionLibraryVisibleToDetail(result);
        }

        /// <summary>
        /// Builds literal SQL instead of the templates, and stamps every audit field, `company_id`
        /// and `is_deleted = false` on each call, the update path included. It returns the same
        /// object it was given. After an insert, its id stays 0, because this statement has no
        /// `RETURNING`.
        /// </summary>
        public CATQuestionLibraryVisibleTo Insert(CATQuestionLibraryVisibleTo data, int personID, int companyID)
        {
            data.company_id = companyID;
            data.create_date = DateTime.Now;
            data.create_user = personID;
            data.last_update = DateTime.Now;
            data.last_user = personID;
            data.is_deleted = false;
            string selectQuery = string.Empty;
            if (data.id == 0)
            {
                // Dates are written with the invariant culture as `yyyy-MM-dd HH:mm:ss.fff`,
                // keeping milliseconds regardless of the server's locale. `bool.ToString()` yields
                // `True` or `False` for `is_deleted`.
                selectQuery = string.Format(@"INSERT INTO cat_question_add_library(cat_que_id, create_date, create_user, last_update, last_user, company_id, is_deleted, library_id) VALUES('" + @data.cat_que_id + "','" + @data.create_date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "','" + @data.create_user + "','" + @data.last_update.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "','" + @data.last_user + "','" + @data.company_id + "','" + @data.is_deleted.ToString() + "','" + @data.library_id + "'); ");
                ExecuteQuery(selectQuery);
            }
            else
            {
                // `string.Format` fills only `{0}` with the id; every other value is joined into
                // the text before formatting. `create_date` and `create_user` are not part of this
                // update.
                selectQuery = string.Format(@"UPDATE cat_question_add_library SET cat_que_id = '" + @data.cat_que_id + "', last_update = '" + @data.last_update.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "', last_user = '" + @data.last_user + "', company_id ='" + @data.company_id + "' , is_deleted = '" + @data.is_deleted.ToString() + "', library_id = '" + @data.library_id + "' WHERE id = {0};", data.id);
                ExecuteQuery(selectQuery);
            }
            return data;
        }

        /// <summary>
        /// Sets `is_deleted` on the `cat_question_group` row with this id and returns the id
        /// unchanged. An id of 0 does nothing and returns 0.
        /// </summary>
        public int DeletequestionGroup(int question_group_id)
        {
            string selectQuery = string.Empty;
            if (question_group_id != 0)
            {
                selectQuery = string.Format($@"UPDATE cat_question_group SET is_deleted = true WHERE id = {question_group_id};");
                ExecuteQuery(selectQuery);
            }
            return question_group_id;
        }

        /// <summary>
        /// Lists each library a question is linked to in one company, as `library_id` plus the
        /// library title aliased to `label`. Soft-deleted links are skipped. If either id is 0, no
        /// query runs and the list is empty.
        /// </summary>
        public List<CATQuestionLibraryVisibleTo> GetExistingVisibleTo(int company_id,int que_id)
        {
            List<CATQuestionLibraryVisibleTo> data = new List<CATQuestionLibraryVisibleTo>();
            string query = string.Empty;
            if (company_id != 0 && que_id != 0)
            {
                // The inner join drops links whose `library_id` has no row in
                // `cat_question_library`.
                query = string.Format($@"SELECT evu.library_id, p.title AS label FROM cat_question_add_library evu INNER JOIN cat_question_library p ON p.id = evu.library_id WHERE evu.company_id = {company_id} AND evu.cat_que_id = {que_id} AND evu.is_deleted = false");
                data = this.QueryContext<CATQuestionLibraryVisibleTo>(query).ToList();
            }
            return data;
        }
        
        /// <summary>
        /// Same lookup as `GetExistingVisibleTo`, but it reads `cat_temp_question_add_library` and
        /// maps to the `Temp_` type.
        /// </summary>
        public List<Temp_CATQuestionLibraryVisibleTo> Temp_GetExistingVisibleTo(int company_id, int que_id)
        {
            List<Temp_CATQuestionLibraryVisibleTo> data = new List<Temp_CATQuestionLibraryVisibleTo>();
            string query = string.Empty;
            if (company_id != 0 && que_id != 0)
            {
                query = string.Format($@"SELECT evu.library_id, p.title AS label FROM cat_temp_question_add_library evu INNER JOIN cat_question_library p ON p.id = evu.library_id WHERE evu.company_id = {company_id} AND evu.cat_que_id = {que_id} AND evu.is_deleted = false");
                data = this.QueryContext<Temp_CATQuestionLibraryVisibleTo>(query).ToList();
            }
            return data;
        }
        
        /// <summary>
        /// Every link of one library in `display_order`, soft-deleted rows included, since the
        /// query has no `is_deleted` filter.
        /// </summary>
        public List<CATQuestionLibraryVisibleToDetail> GetAll(int library_id)
        {
            List<CATQuestionLibraryVisibleToDetail> list = new List<CATQuestionLibraryVisibleToDetail>();
            string selectQuery = String.Format($@"SELECT * FROM cat_question_add_library WHERE library_id = {library_id} ORDER BY display_order;");
            list = this.QueryContext<CATQuestionLibraryVisibleToDetail>(selectQuery).ToList();
            return list;
        }

        /// <summary>
        /// Writes a new `display_order` for one link; an id of 0 is ignored.
        /// </summary>
        public void UpdateCATLibraryQuestionOrder(int id, int order)
        {
            string selectQuery = string.Empty;
            if (id != 0)
            {
                selectQuery = string.Format($@"UPDATE cat_question_add_library SET display_order = {order} WHERE id = {id};");
                ExecuteQuery(selectQuery);
            }
        }

        /// <summary>
        /// Removes the link row outright; an id of 0 is ignored.
        /// </summary>
        public void DeletDeleteCATLibraryQuestion(int id)
        {
            string selectQuery = string.Empty;
            if (id != 0)
            {
                selectQuery = string.Format($@"DELETE FROM cat_question_add_library WHERE id = {id};");
                ExecuteQuery(selectQuery);
            }
        }

        /// <summary>
        /// Picks one random link of the library. `random()` lies in [0, 1), so the offset runs from
        /// 0 to count − 1. Example: 4 links and `random()` = 0.6 give offset floor(2.4) = 2, the
        /// third row. With no links, `FirstOrDefault` gives null. With `library_id` ≤ 0, a new
        /// empty DTO is returned.
        /// </summary>
        public CATQuestionDto select_first_question(int library_id)
        {
            CATQuestionDto data = new CATQuestionDto();
            if (library_id > 0)
            {
                // The query has no `ORDER BY`, so the row at a given offset follows whatever order
                // the database returns.
                string selectQuery = String.Format($@"SELECT 
                                                id as cat_question_add_library_id, 
                                                cat_que_id AS cat_question_id, 
                                                library_id 
                                            FROM cat_question_add_library 
                                            WHERE library_id = {library_id} 
                                            OFFSET floor(random() * (SELECT COUNT(*) FROM cat_question_add_library WHERE library_id = {library_id})) 
                                            LIMIT 1;");
                data = this.QueryContext<CATQuestionDto>(selectQuery).FirstOrDefault();
                if (data != null)
                {
                    // `is_entire_library` is set only when a row was found.
                    data.is_entire_library = true;
                }
            }
            return data;
        }

        /// <summary>
        /// Returns the link with the lowest `display_order`, or null when the library has none.
        /// Links with equal order values have no fixed order between them.
        /// </summary>
        public CATQuestionDto select_first_question_first_of_level(int library_id)
        {
            CATQuestionDto data = new CATQuestionDto();
            if (library_id > 0)
            {
                string selectQuery = String.Format($@"SELECT 
	                                            id as cat_question_add_library_id, 
	                                            cat_que_id AS cat_question_id, 
	                                            library_id 
                                            FROM cat_question_add_library 
                                            WHERE library_id = {library_id} 
                                            ORDER BY display_order ASC LIMIT 1;");
                data = this.QueryContext<CATQuestionDto>(selectQuery).FirstOrDefault();
            }
            return data;
        }

        /// <summary>
        /// `OFFSET 1` skips the lowest-ordered link and returns the second; the result is null when
        /// the library has fewer than two links.
        /// </summary>
        public CATQuestionDto select_first_question_next_of_level(int library_id)
        {
            CATQuestionDto data = new CATQuestionDto();
            if (library_id > 0)
            {
                string selectQuery = String.Format($@"SELECT 
	                                            id as cat_question_add_library_id, 
	                                            cat_que_id AS cat_question_id, 
	                                            library_id 
                                            FROM cat_question_add_library 
                                            WHERE library_id = {library_id} 
                                            ORDER BY display_order ASC OFFSET 1 LIMIT 1;");
                data = this.QueryContext<CATQuestionDto>(selectQuery).FirstOrDefault();
            }
            return data;
        }

        /// <summary>
        /// Picks a random link that has no `cat_answer_details` row under this `cat_answer_id`. The
        /// `COUNT` subquery uses the same exclusion, so the offset stays within the remaining rows.
        /// Example: 5 links with 2 answered gives a count of 3 and an offset of 0, 1 or 2. The
        /// result is null once every link is answered.
        /// </summary>
        public CATQuestionDto Pick_a_RANDOM_Question_from_a_level(int library_id, int cat_answer_id)
        {
            CATQuestionDto data = new CATQuestionDto();
            if (library_id > 0)
            {
                string query_level = String.Format($@"SELECT 
	                                id as cat_question_add_library_id, 
	                                cat_que_id AS cat_question_id, 
	                                library_id 
                                FROM cat_question_add_library 
                                WHERE library_id = {library_id} AND id NOT IN (SELECT 
                                                                        cat_question_add_library_id 
                                                                        FROM cat_answer_details 
                                                                        WHERE cat_answer_id = {cat_answer_id}) 
                                OFFSET floor(
	                            random() * (
		                            SELECT COUNT(*) FROM cat_question_add_library WHERE library_id = {library_id} AND id NOT IN (SELECT cat_question_add_library_id FROM cat_answer_details WHERE cat_answer_id = {cat_answer_id}
	                            ))) LIMIT 1;");
                data = this.QueryContext<CATQuestionDto>(query_level).FirstOrDefault();
            }
            return data;
        }

        /// <summary>
        /// Same result as `select_first_question_first_of_level`, since `ORDER BY` defaults to
        /// ascending.
        /// </summary>
        public CATQuestionDto Pick_FIRST_Question_based_on_Question_Ordering_Level_Question(int library_id)
        {
            CATQuestionDto data = new CATQuestionDto();
            if (library_id > 0)
            {
                string query_level = String.Format($@"SELECT 
	                                            id as cat_question_add_library_id, 
	                                            cat_que_id AS cat_question_id, 
	                                            library_id
                                            FROM cat_question_add_library 
                                            WHERE library_id = {library_id} 
                                            ORDER BY display_order LIMIT 1;");
                data = this.QueryContext<CATQuestionDto>(query_level).FirstOrDefault();
            }
            return data;
        }

        /// <summary>
        /// Returns the lowest-ordered link not yet answered under `cat_answer_id`. Example: orders
        /// 1, 2 and 3 with the order-1 link answered return the order-2 link. The result is null
        /// when all are answered.
        /// </summary>
        public CATQuestionDto Pick_NEXT_Question_based_on_Question_Ordering_Level_Question(int library_id, int cat_answer_id)
        {
            CATQuestionDto data = new CATQuestionDto();
            if (library_id > 0)
            {
                string query_level = String.Format($@"SELECT 
	                                            id as cat_question_add_library_id, 
	                                            cat_que_id AS cat_question_id, 
	                                            library_id
                                            FROM cat_question_add_library 
                                            WHERE library_id = {library_id} AND id NOT IN (SELECT 
						                                        cat_question_add_library_id 
						                                        FROM cat_answer_details 
						                                        WHERE cat_answer_id = {cat_answer_id}) 
                                            ORDER BY display_order LIMIT 1;");
                data = this.QueryContext<CATQuestionDto>(query_level).FirstOrDefault();
            }
            return data;
        }
    }
}

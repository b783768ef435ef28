/*
 * Stores and reads question library records in cat_question_library and a few related lookup
 * tables. The SQL properties carry {where}, {orderby} and paging placeholders and colon-prefixed
 * parameters for the DapperRepository base to use. UpsertquestionLibrary picks insert or update
 * from the id. On insert it can assign a code built from the shared cat_code_generation_setting
 * row and then advance that row's counter. Get_Code and Question_Get_Code preview the next number
 * from the same table without changing it, and UpdateCodeGenerationSetting_SeqNo advances it by
 * itself. The other readers build dropdown lists and a per-library question checklist, scoping by
 * company through values formatted into the SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.CAT;
using BTInfra.Data.Dapper;


namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class QuestionLibraryRepository : DapperRepository<QuestionLibrary>
    {
        public QuestionLibraryRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public QuestionLibraryRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        #region Rules for SQL Queries
        /// <summary>
        /// Rules for Inserting/Updating SQL Queries
        /// 1) If you are doing Insert/Update API do not specify the SELECT * FROM
        /// 2) If you are doing Read APIs SELECT * FROM queries will be automatically added. 
        /// 3) Write the Query form from WHERE
        /// 4) If you need reference table for the foreign key, create a view and use that.
        /// 
        /// {where} - use this placeholder to craft dynamic where conditions in your sql
        /// {orderby} - use this placeholder to craft dynamic order by conditions in your sql
        /// </summary>
        public override string selectSql
        {
            get
            {
                // Reads come from cat_question_library_view, but countSql below counts
                // cat_question_library directly, so any filter placed in {where} has to name
                // columns that exist in both.
                return @"SELECT * from cat_question_library_view {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM cat_question_library {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                // create_date and last_update are written by the database's now(), not taken from
                // the DateTime values the upsert puts on the entity; id is generated by the table
                // and handed back through RETURNING.
                return @"INSERT INTO cat_question_library(title,code,reference_code,library_group_b,library_group_c,difficulty_level,description,library_group,is_active_record,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,:code,:reference_code,:library_group_b,:library_group_c,:difficulty_level,:description,:library_group,:is_active_record,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,code,reference_code,library_group_b,library_group_c,difficulty_level,title,description,library_group,is_active_record,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string updateSql
        {
            get
            {
                // The SET list leaves out company_id, the create columns and is_deleted, so an
                // update cannot move a record to another company or clear its soft-delete flag.
                return @"UPDATE cat_question_library 
                            SET title=:title, code=:code, reference_code=:reference_code, library_group_b=:library_group_b, library_group_c=:library_group_c, difficulty_level=:difficulty_level, description=:description, library_group=:library_group, is_active_record=:is_active_record
                         WHERE id=:id
                            RETURNING id,title,description,is_active_record,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string deleteSql
        {
            get
            {
                // Removes the row outright, whereas DeletequestionLibrary below only sets
                // is_deleted.
                return @"DELETE FROM cat_question_library WHERE id=:id;";
            }
        }
        #endregion

        #region "QuestionLibrary"
        /// <summary>
        /// An id of 0 marks a new record and goes through Insert; any other id is treated as
        /// existing and updated. A non-empty auto_generate_code is copied into code on both paths
        /// before the entity is built.
        /// </summary>
        public QuestionLibraryDetail UpsertquestionLibrary(QuestionLibraryDetail data, int personID, int companyID)
        {
            QuestionLibrary result = new QuestionLibrary();
            if (!string.IsNullOrEmpty(data.auto_generate_code))
            {
                data.code = data.auto_generate_code;
            }
            if (data.id == 0)
            {
                // Company, creator and is_deleted = false are stamped only on new rows, so updates
                // keep the stored company.
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                result = new QuestionLibrary(data);
                result = this.Insert(result);

                // Code generation runs only when auto_generate_code is given, and then replaces
                // the code stored above.
                if (!string.IsNullOrEmpty(data.auto_generate_code))
                {
                    //generate code
                    String selectSql = String.Format("SELECT question_library_last_seq_no as question_last_seq_no, question_library_code_prefix as question_code_prefix  FROM cat_code_generation_setting ;");
                    // Reads the first settings row, so the table must hold at least one row or
                    // index 0 throws. The code is the prefix joined to the current last number,
                    // e.g. prefix "QL" with 41 gives "QL41".
                    var invitableList = this.QueryContext<CATQuestion>(selectSql).ToList();
                    var code = invitableList[0].question_code_prefix + invitableList[0].question_last_seq_no;

                    //UPDATE THE CODE
                    String updateSqlcode = String.Format("UPDATE cat_question_library SET code = '" + code.Replace("'", "''") + "' WHERE id = '" + result.id + "';");
                    // The new row is targeted by the id Insert returned, and single quotes in the
                    // code are doubled so the literal stays intact.
                    this.ExecuteQuery(updateSqlcode);

                    //To UPDATE THE SEQUENCE NUMBER AFTER GENERATE CODE
                    string updateSql = string.Empty;
                    // Sets the counter to the number read above plus one (41 becomes 42) on every
                    // settings row not flagged deleted.
                    updateSql = String.Format("UPDATE cat_code_generation_setting SET question_library_last_seq_no = '" + invitableList[0].question_last_seq_no + "'+1 WHERE is_deleted = false;");
                    this.ExecuteQuery(updateSql);
                }
            }
            else
            {
                // Existing records only get last_update and last_user refreshed from the caller
                // before Update.
                data.last_update = DateTime.Now;
                data.last_user = personID;
                result = new QuestionLibrary(data);
                result = this.Update(result);
            }
            return new QuestionLibraryDetail(result);
        }

        /// <summary>
        /// Soft delete. The is_deleted = false guard makes a repeat call change nothing, and 0
        /// skips the statement. The given id is returned whether or not a row matched.
        /// </summary>
        public int DeletequestionLibrary(int question_group_id)
        {
            string sqlQuery = string.Empty;

            if (question_group_id != 0)
            {
                sqlQuery = string.Format("UPDATE cat_question_library SET is_deleted = true WHERE id = {0} and is_deleted = false;", question_group_id);
                this.ExecuteQuery(sqlQuery);
            }
            return question_group_id;
        }

        public List<POCOs.Generic_DropdownList> GetquestionLibraryList(int company_id,int type)
        {
            List<POCOs.Generic_DropdownList> _items = new List<POCOs.Generic_DropdownList>();
            // Options come from cat_library_group filtered by company and the type argument, read
            // through QuestionGroupDetail only for its id and title.
            var sqlQuery = String.Format("SELECT id,title FROM cat_library_group WHERE company_id = {0} and is_deleted = false and type = {1};", company_id,type);
            var _listReceived = this.QueryContext<QuestionGroupDetail>(sqlQuery).ToList();
            foreach (var dr in _listReceived.ToList())
            {
                _items.Add(new POCOs.Generic_DropdownList { value = dr.id, text = dr.title });
            }
            return _items;
        }
        public List<POCOs.Generic_DropdownList> GetDifficultyLevelList(int company_id)
        {
            List<POCOs.Generic_DropdownList> _items = new List<POCOs.Generic_DropdownList>();
            // The company's difficulty levels that are not flagged deleted become value/text pairs
            // the same way.
            var sqlQuery = String.Format("SELECT id,title FROM cat_difficulty_level WHERE company_id = {0} and is_deleted = false;", company_id);
            var _listReceived = this.QueryContext<QuestionGroupDetail>(sqlQuery).ToList();
            foreach (var dr in _listReceived.ToList())
            {
                _items.Add(new POCOs.Generic_DropdownList { value = dr.id, text = dr.title });
            }
            return _items;
        }
        public List<QuestionLibrary> Get_Code()
        {
            List<QuestionLibrary> item = new List<QuestionLibrary>();
            // Previews the next number as the stored value plus one without writing it back,
            // delivered in QuestionLibrary's prefix and sequence fields.
            var select_sql = String.Format("SELECT question_library_code_prefix,(question_library_last_seq_no + 1) as question_library_last_seq_no FROM cat_code_generation_setting ;");
            return this.QueryContext<QuestionLibrary>(select_sql).ToList();
        }
        public List<QuestionLibrary> Question_Get_Code()
        {
            List<QuestionLibrary> item = new List<QuestionLibrary>();
            // Same preview as Get_Code but from the question prefix and counter columns. These are
            // aliased to the library column names so the same QuestionLibrary properties receive
            // them.
            var select_sql = String.Format("SELECT question_code_prefix as question_library_code_prefix,(question_last_seq_no + 1) as question_library_last_seq_no FROM cat_code_generation_setting ;");
            return this.QueryContext<QuestionLibrary>(select_sql).ToList();
        }
        public string UpdateCodeGenerationSetting_SeqNo(string id)
        {
            // Reads the library counter and writes it back plus one, as the insert path does; the
            // id argument is returned unchanged.
            var select_sql = String.Format("SELECT question_library_last_seq_no  FROM cat_code_generation_setting ;");
            var item = this.QueryContext<QuestionLibrary>(select_sql).ToList();

            string updateSql = string.Empty;
            updateSql = String.Format("UPDATE cat_code_generation_setting SET question_library_last_seq_no = '" + item[0].question_library_last_seq_no + "'+1 WHERE is_deleted = false;", id);
            this.ExecuteQuery(updateSql);
            return id;
        }

        public List<CATQuestionDetail> SearchQuestionsByLibraryID(int id)
        {
          // Lists every non-deleted active question with its group and difficulty titles, and the
          // left joins keep questions that lack a group or level. correct_flag is true only when
          // an active, non-deleted cat_question_add_library row links the question to this library
          // id. A question linked to library 7 shows true when id is 7 and false for any other id.
          string selectSql = String.Format(@"select cat_question.id, cat_question.que_description, cat_question.code, cat_question.que_type, 
                                            cat_question.que_group_a, cat_question_group_a.title as groupname_a, 
                                            cat_question.que_group_b, cat_question_group_b.title as groupname_b, 
                                            cat_question.que_group_c, cat_question_group_c.title as groupname_c,
                                            cat_question.difficulty_level, cat_difficulty_level.title as difficultylevel_name, 
                                            cat_question_add_library.library_id,
                                            case when cat_question_add_library.is_check = true then cat_question_add_library.is_check else false end as correct_flag
                                            from cat_question
                                            left join cat_question_group_a on cat_question_group_a.id = cat_question.que_group_a
                                            left join cat_question_group_b on cat_question.que_group_b = cat_question_group_b.id
                                            left join cat_question_group_c on cat_question.que_group_c = cat_question_group_c.id
                                            left join cat_difficulty_level on cat_question.difficulty_level = cat_difficulty_level.id
                                            left join(select id, true as is_check, cat_que_id, library_id from cat_question_add_library where is_deleted = false and is_active_record = true and library_id = {0}) as cat_question_add_library on cat_question_add_library.cat_que_id = cat_question.id
                                            where cat_question.is_deleted = false and is_active = true", id);
            return this.QueryContext<CATQuestionDetail>(selectSql).ToList();
        }
        #endregion "QuestionLibrary"
    }
}

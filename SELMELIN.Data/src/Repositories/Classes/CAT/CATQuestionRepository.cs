/*
 * Stores and reads assessment questions, their answer choices and the libraries each question is
 * linked to. It mixes the inherited Insert and Update, which run the SQL templates overridden
 * here, with hand-built SQL strings run through ExecuteQuery and QueryContext. UpsertCATQuestion
 * is the main write path: id 0 inserts the question, may assign it a generated code and advances
 * the counter in cat_code_generation_setting; any other id updates the question, replaces its
 * library links and claims pending choice rows. Text values are spliced into SQL between single
 * quotes after EscapeSqlLiteral doubles any quotes inside them. Deletion through DeleteCATQuestion
 * is soft and spans four tables, while the lookup methods turn rows into value/text dropdown
 * pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using SynoTo.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using SELMELIN.POCOs.CAT;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    /// <summary>
    /// Repository for cat_question rows; the SQL template properties below are what the inherited
    /// CRUD calls execute.
    /// </summary>
    public class CATQuestionRepository : DapperRepository<CATQuestion>
    {
        private Newtonsoft.Json.Converters.IsoDateTimeConverter DateOnlyConvert = new Newtonsoft.Json.Converters.IsoDateTimeConverter
        {
            DateTimeFormat = "d/M/yyyy",
        };


        public CATQuestionRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn){ }
        public CATQuestionRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn){ }

        /// <summary>
        /// Reads go through cat_question_view while every write targets the cat_question table. The
        /// {where}, {orderby}, {page_offset} and {page_limit} tokens are left to be replaced, so
        /// one template serves filtered, sorted and paged queries.
        /// </summary>
        public override string selectSql {
        	get{ return @"SELECT * from cat_question_view {where} {orderby} {page_offset} {page_limit};"; }
        }

        /// <summary>
        /// Shares the {where} token with selectSql, so a count taken with the same filter matches
        /// the unpaged result size.
        /// </summary>
        public override string countSql {
        	get { return @"SELECT count(id) FROM cat_question_view {where};";}
        }

        /// <summary>
        /// create_date and last_update come from the database's now(), not from the DateTime values
        /// set in UpsertCATQuestion. RETURNING echoes the stored row, so the object that Insert
        /// returns carries the generated id.
        /// </summary>
        public override string insertSql{
			get {
			return  @"INSERT INTO cat_question(que_description, code, reference_code, que_hint_text, que_type, que_group_a, que_group_b, que_group_c, difficulty_level, library, is_active,create_date,create_user,last_update,last_user,company_id,is_deleted,is_randomize,combination_score,que_comment)
						VALUES (:que_description,:code,:reference_code,:que_hint_text,:que_type,:que_group_a,:que_group_b,:que_group_c,:difficulty_level,:library,:is_active,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:is_randomize,:combination_score,:que_comment)
                        RETURNING id,que_description, code, reference_code, que_hint_text, que_type, que_group_a, que_group_b, que_group_c, difficulty_level, library, is_active,create_date,create_user,last_update,last_user,company_id,is_deleted,is_randomize,combination_score,que_comment;";
			}
        }

		/// <summary>
		/// Writes choices_flag but leaves code, the create fields, company_id, last_update,
		/// last_user and is_deleted as they are in the row.
		/// </summary>
		public override string updateSql {
        get{
        return @"UPDATE cat_question 
                            SET que_description=:que_description, reference_code=:reference_code, que_hint_text=:que_hint_text, que_type=:que_type, que_group_a=:que_group_a, que_group_b=:que_group_b, que_group_c=:que_group_c, difficulty_level=:difficulty_level, library=:library, is_active=:is_active, choices_flag=:choices_flag,is_randomize=:is_randomize,combination_score=:combination_score,que_comment=:que_comment
                         WHERE id=:id
                            RETURNING id,que_description, code, reference_code, que_hint_text, que_type, que_group_a, que_group_b, que_group_c, difficulty_level, library, is_active,create_date,create_user,last_update,last_user,company_id,is_deleted,is_randomize,combination_score,que_comment;";
			}
        }


		/// <summary>
		/// A hard delete of the row, unlike DeleteCATQuestion, which only sets is_deleted flags.
		/// </summary>
		public override string deleteSql{
			get{
			return @"DELETE FROM cat_question WHERE id=:id;";
			}
		}

        /// <summary>
        /// Doubles each single quote so the text stays inside one SQL literal, e.g. it's becomes
        /// it''s. A null input stays null and concatenates into the SQL as an empty string.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Convert.ToString turns a null object into an empty string and a bool into True or False.
        /// Numbers come out as their plain text.
        /// </summary>
        private static string SqlLiteral(object value)
        {
            return EscapeSqlLiteral(Convert.ToString(value));
        }

        /// <summary>
        /// Inserts the question when data.id is 0 and updates it otherwise, stamping company and
        /// user fields on data first. Returns a detail object built from the row the database
        /// returned.
        /// </summary>
        public CATQuestionDetail UpsertCATQuestion(CATQuestionDetail data, int personID, int companyID)
        {
            CATQuestion cat_question = new CATQuestion();
            if(data.id == 0)
            {
                // The supplied auto code is only a first value; further down it is overwritten
                // with prefix plus sequence number read from the settings table.
                if (!string.IsNullOrEmpty(data.auto_generate_code))
                {
                    data.code = data.auto_generate_code;
                }
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                cat_question = new CATQuestion(data);
                // The returned object carries the new id, which the library link inserts below
                // depend on.
                cat_question = this.Insert(cat_question);

                var MasterSQL = @"select max(id) as id from cat_question where que_description = '" + EscapeSqlLiteral(data.que_description) + "' and is_deleted = false and choices_flag = '' ;";

                List<CATQuestionDetail> CATQUESTION = this.QueryContext<CATQuestionDetail>(MasterSQL).ToList();

                // Adds one cat_question_add_library row per selected library, each through its own
                // statement.
                if(data.LibraryVisibleToUser != null && data.LibraryVisibleToUser.Count > 0)
                {
                    string strSQL = string.Empty;
                    for (int i = 0; i < data.LibraryVisibleToUser.Count; i++)
                    {
                        strSQL = string.Format(@"INSERT INTO cat_question_add_library(cat_que_id, create_date, create_user, last_update, last_user, company_id, is_deleted, library_id) VALUES('" + SqlLiteral(cat_question.id) + "'" + ",now(),'" + SqlLiteral(data.create_user) + "'" + ",now(),'" + SqlLiteral(data.last_user) + "','" + SqlLiteral(data.company_id) + "','" + SqlLiteral(data.is_deleted) + "','" + SqlLiteral(data.LibraryVisibleToUser[i].library_id) + "'); ");
                        this.ExecuteQuery(strSQL);
                    }
                }

                if (!string.IsNullOrEmpty(data.auto_generate_code))
                {
                    // Reads settings without a filter and uses the first row, so an empty
                    // cat_code_generation_setting table makes the [0] index throw.
                    var MasterSQL_CodeGenerationSetting = string.Format(@"SELECT question_last_seq_no, question_code_prefix  FROM cat_code_generation_setting ;");
                    List<CATQuestion> CODE_GENERATION_SETTING = this.QueryContext<CATQuestion>(MasterSQL_CodeGenerationSetting).ToList();
                    // Prefix and stored sequence are concatenated as text, e.g. prefix Q with
                    // last_seq_no 41 gives Q41.
                    string code = CODE_GENERATION_SETTING[0].question_code_prefix + CODE_GENERATION_SETTING[0].question_last_seq_no;

                    var sql_update = @"UPDATE cat_question SET code = '" + EscapeSqlLiteral(code) + "' WHERE id = '" + SqlLiteral(cat_question.id) + "';";

                    this.ExecuteQuery(sql_update);

                    string strSQL_1 = string.Empty;
                    // The value read above is quoted and then added to 1, so a stored 41 becomes
                    // 42. Every settings row with is_deleted false receives that number.
                    strSQL_1 = string.Format(@"UPDATE cat_code_generation_setting SET question_last_seq_no = '" + CODE_GENERATION_SETTING[0].question_last_seq_no + "'+1 WHERE is_deleted = false;");
                    this.ExecuteQuery(strSQL_1);
                }
            }
            else
            {
                // Update path; the id in data picks the row that updateSql rewrites.
                data.company_id = companyID;                                
                data.last_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                // Writes choices_flag as "added" through updateSql.
                data.choices_flag = "added";
                cat_question = new CATQuestion(data);
                cat_question = this.Update(cat_question);

                // A non-null list, even an empty one, replaces every link for this question: all
                // rows are deleted, then the list is reinserted. A null list leaves the links
                // untouched.
                if (data.LibraryVisibleToUser != null)
                {
                    string LibrarySQL = string.Format(@"Delete From cat_question_add_library WHERE cat_que_id = {0};", data.id);
                    this.ExecuteQuery(LibrarySQL);

                    string strSQL = string.Empty;
                    for (int i = 0; i < data.LibraryVisibleToUser.Count; i++)
                    {
                        strSQL = string.Format(
                            @"INSERT INTO cat_question_add_library(cat_que_id, create_date, create_user, last_update, last_user, company_id, is_deleted, library_id) " +
                            "VALUES('" + SqlLiteral(data.id) + "'" + ",now(),'" + SqlLiteral(data.create_user) + "'" + ",now(),'" + SqlLiteral(data.last_user) + "','" + SqlLiteral(data.company_id) + "','" + SqlLiteral(data.is_deleted) + "','" + SqlLiteral(data.LibraryVisibleToUser[i].library_id) + "'); ");
                        this.ExecuteQuery(strSQL);

                    }
                }

                string Updatestr = string.Empty;
                // Attaches every choice row still marked que_flag -1 with question_id 0 to this
                // question and sets que_flag to 1. No company or user filter is applied.
                Updatestr = string.Format(@"Update cat_question_choice SET que_flag = 1, question_id = '" + SqlLiteral(data.id) + "' where que_flag = -1 and question_id = 0 ; ");
                this.ExecuteQuery(Updatestr);

            }

            return new CATQuestionDetail(cat_question);
        }

        /// <summary>
        /// Soft-deletes a question by matching the argument against cat_question.id and the
        /// question columns of the choice, library-link and level tables. Zero is skipped, and the
        /// argument is always returned unchanged.
        /// </summary>
        public int DeleteCATQuestion(int question_group_id)
        {
            string strSQL = string.Empty;
            string strSQL_1 = string.Empty;
            string strSQL_2 = string.Empty;
            string strSQL_3 = string.Empty;

            if (question_group_id != 0)
            {
                strSQL_1 = string.Format(@"UPDATE cat_question_choice SET is_deleted = true WHERE question_id = {0} and is_deleted = false;", question_group_id);
                this.ExecuteQuery(strSQL_1);

                strSQL_2 = string.Format(@"UPDATE cat_question_add_library SET is_deleted = true WHERE cat_que_id = {0} and is_deleted = false;", question_group_id);
                this.ExecuteQuery(strSQL_2);

                strSQL = string.Format(@"UPDATE cat_question SET is_deleted = true WHERE id = {0} and is_deleted = false;", question_group_id);
                this.ExecuteQuery(strSQL);

                strSQL_3 = string.Format(@"UPDATE cat_level_question SET is_deleted = true WHERE cat_question_id = {0} and is_deleted = false;", question_group_id);
                this.ExecuteQuery(strSQL_3);
            }
            return question_group_id;
        }

        /// <summary>
        /// True when any cat_question row, deleted or not, has reference_code equal to the
        /// argument. The argument is compared only with reference_code.
        /// </summary>
        public Boolean Check_Que_Choices(string description)
        {
            string strSQL = string.Empty;
            strSQL = @"select * from cat_question WHERE reference_code = '" + EscapeSqlLiteral(description) + "'";
            List<CATQuestionChoice> Que_Library = this.QueryContext<CATQuestionChoice>(strSQL).ToList();
            if(Que_Library.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Dispatches on request.type: 1 inserts a choice with que_flag 1, 2 rewrites the choice
        /// found by choice_id, and 3 soft-deletes it. Any other type runs nothing, yet true is
        /// returned in every case.
        /// </summary>
        public Boolean AddQuestionChoice(CATQuestionChoice request)
        {
            string strSQL = string.Empty;
            if(request.type ==  1)
            {
                strSQL = @"INSERT INTO cat_question_choice(description,comment,default_point,correct_flag,question_id,create_date,create_user,last_update,last_user,company_id,is_deleted,que_flag) values('" + EscapeSqlLiteral(request.description) + "', '" + EscapeSqlLiteral(request.comment) + "','" + Convert.ToInt32(request.default_point) + "','" + SqlLiteral(request.correct_flag) +"', '"+ SqlLiteral(request.question_id) +"' , now() ,'" + SqlLiteral(request.create_user) + "', now() ,'" + SqlLiteral(request.last_user) + "','" + SqlLiteral(request.company_id) + "','"+ SqlLiteral(request.is_deleted) + "',1);";
                this.ExecuteQuery(strSQL);
            }
            else if (request.type == 2)
            {
                strSQL = @"UPDATE cat_question_choice SET description = '" + EscapeSqlLiteral(request.description) + "',comment = '" + EscapeSqlLiteral(request.comment) + "',default_point = '" + Convert.ToInt32(request.default_point) + "',correct_flag = '" + SqlLiteral(request.correct_flag) 
                    + "',question_id = '" + SqlLiteral(request.question_id) + "',last_update = now(),last_user = '" + SqlLiteral(request.last_user) + "',company_id = '" + SqlLiteral(request.company_id) + "',is_deleted = '" + SqlLiteral(request.is_deleted) 
                    + "' where choice_id = '" + SqlLiteral(request.choice_id) + "'";
                this.ExecuteQuery(strSQL);
            }
            else if (request.type == 3)
            {
                strSQL = string.Format(@"UPDATE cat_question_choice SET is_deleted = true where choice_id = '" + SqlLiteral(request.choice_id) + "'");
                this.ExecuteQuery(strSQL);
            }

           return true;
        }

        /// <summary>
        /// Lists the non-deleted groups of one company, filtered by the given type.
        /// </summary>
        public List<Generic_DropdownList> GetCATQuestionGroupList(int company_id, int type)
        {
            List<Generic_DropdownList> GetList = new List<Generic_DropdownList>();
            string MasterSQL = string.Format(@"SELECT id,title FROM cat_question_group WHERE company_id = {0} and is_deleted = false and type = {1};", company_id, type);

            var final_master = this.QueryContext<QuestionGroupDetail>(MasterSQL).ToList();
            foreach (var data in final_master)
            {
                GetList.Add(new Generic_DropdownList { value = data.id, text = data.title });
            }
            return GetList;
        }

        public List<Generic_DropdownList> GetDifficultyLevelList(int company_id)
        {
            List<Generic_DropdownList> GetList = new List<Generic_DropdownList>();
            // No is_deleted filter here, so soft-deleted difficulty levels are listed too.
            string MasterSQL = string.Format(@"SELECT id,title FROM cat_difficulty_level WHERE company_id = {0};", company_id);

            var final_master = this.QueryContext<DifficultyLevelDetail>(MasterSQL).ToList();
            foreach (var data in final_master)
            {
                GetList.Add(new Generic_DropdownList { value = data.id, text = data.title });
            }
            return GetList;
        }

        /// <summary>
        /// Previews the next question code without changing the counter, e.g. stored 41 is returned
        /// as 42. Settings rows with question_manual_input true are excluded, which leaves the list
        /// empty when manual input is on.
        /// </summary>
        public List<CATQuestion> Get_Code()
        {
            List<CATQuestion> GetList = new List<CATQuestion>();
            var MasterSQL = string.Format(@"SELECT question_code_prefix,(question_last_seq_no + 1) as question_last_seq_no FROM cat_code_generation_setting WHERE question_manual_input = false;");
            return this.QueryContext<CATQuestion>(MasterSQL).ToList();
        }

        /// <summary>
        /// Maps choice rows onto CATQuestion objects and includes soft-deleted choices.
        /// </summary>
        public List<CATQuestion> Get_CAT_QuestionChoice(int id)
        {
            List<CATQuestion> GetList = new List<CATQuestion>();
            var MasterSQL = string.Format(@"SELECT choice_id, description, comment, default_point, correct_flag, question_id, create_date, create_user, last_update, last_user, company_id, is_deleted FROM cat_question_choice where question_id = {0};",id);
            return this.QueryContext<CATQuestion>(MasterSQL).ToList();
        }

        /// <summary>
        /// Advances the question counter by one on every non-deleted settings row. The id argument
        /// plays no part in the SQL and is returned as given.
        /// </summary>
        public string UpdateCodeGenerationSetting_SeqNo(string id)
        {
            string CodeGenerationSettingSQL = string.Format(@"SELECT question_last_seq_no  FROM cat_code_generation_setting ;");
            List<CATQuestion> CODE_GENERATION_SETTING = this.QueryContext<CATQuestion>(CodeGenerationSettingSQL).ToList();
            string strSQL = string.Empty;
            strSQL = string.Format(@"UPDATE cat_code_generation_setting SET question_last_seq_no = '" + CODE_GENERATION_SETTING[0].question_last_seq_no + "'+1 WHERE is_deleted = false;", id);
            this.ExecuteQuery(strSQL);
            return id;
        }
        /// <summary>
        /// Aliasing title as library lets the rows map onto CATQuestionDetail.library before they
        /// become dropdown pairs.
        /// </summary>
        public List<Generic_DropdownList> GetLibraryList(int company_id)
        {
            List<Generic_DropdownList> GetList = new List<Generic_DropdownList>();
            string MasterSQL = string.Format(@"SELECT id,title as library FROM cat_question_library WHERE company_id = {0} and is_deleted = false and is_active_record = true;", company_id);

            var final_master = this.QueryContext<CATQuestionDetail>(MasterSQL).ToList();
            foreach (var data in final_master)
            {
                GetList.Add(new Generic_DropdownList { value = data.id, text = data.library });
            }
            return GetList;
        }

        /// <summary>
        /// Runs the same library query as GetLibraryList and returns libraries, not questions.
        /// </summary>
        public List<Generic_DropdownList> GetQuestionList(int company_id)
        {
            List<Generic_DropdownList> GetList = new List<Generic_DropdownList>();
            string MasterSQL = string.Format(@"SELECT id,title as library FROM cat_question_library WHERE company_id = {0} and is_deleted = false and is_active_record = true;", company_id);

            var final_master = this.QueryContext<CATQuestionDetail>(MasterSQL).ToList();
            foreach (var data in final_master)
            {
                GetList.Add(new Generic_DropdownList { value = data.id, text = data.library });
            }
            return GetList;
        }

        /// <summary>
        /// Returns an empty list unless both ids are non-zero. The join supplies each linked
        /// library's title as its label.
        /// </summary>
        public List<CATQuestionLibraryVisibleTo> GetExistingVisibleTo(int company_id, int que_id)
        {
            List<CATQuestionLibraryVisibleTo> GetList = new List<CATQuestionLibraryVisibleTo>();
            string MasterSQL = string.Empty;
            if (company_id != 0 && que_id != 0)
            {
                MasterSQL = string.Format(@"SELECT evu.library_id, p.title AS label FROM cat_question_add_library evu INNER JOIN cat_question_library p ON p.id = evu.library_id WHERE evu.company_id = {0} AND evu.cat_que_id = {1} AND evu.is_deleted = false", company_id, que_id);
                GetList = this.QueryContext<CATQuestionLibraryVisibleTo>(MasterSQL).ToList();
            }
            return GetList;
        }

        /// <summary>
        /// Looks the question up by id alone. Returns an empty detail when queid is not positive
        /// and null when no row matches. On an exception it logs the message and returns null.
        /// </summary>
        public CATQuestionDetail GetQuestion(int queid,int companyID)
        {
            try
            {
                CATQuestionDetail question = new CATQuestionDetail();
                if (queid > 0)
                {
                    String masterSQL = "SELECT c.* FROM cat_question c WHERE id = " + queid;
                    question = this.QueryContext<CATQuestionDetail>(masterSQL).FirstOrDefault<CATQuestionDetail>();
                }
                return question;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionService:GetQuestion", "queid: " + queid);
                return null;
            }
        }

        public List<Generic_DropdownList> Get_QuestionList(int company_id)
        {
            List<Generic_DropdownList> GetList = new List<Generic_DropdownList>();
            string MasterSQL = string.Format(@"SELECT id,que_description FROM cat_question WHERE company_id = {0} and is_deleted = false and is_active = true;", company_id);

            var final_master = this.QueryContext<CATQuestionDetail>(MasterSQL).ToList();
            foreach (var data in final_master)
            {
                GetList.Add(new Generic_DropdownList { value = data.id, text = data.que_description });
            }
            return GetList;
        }

        /// <summary>
        /// The inner join keeps only choices whose question row exists, and soft-deleted choices
        /// are excluded.
        /// </summary>
        public List<CATQuestionChoice> GetExistingQueChoice(int company_id, int que_id)
        {
            List<CATQuestionChoice> GetList = new List<CATQuestionChoice>();
            string MasterSQL = string.Empty;
            if (company_id != 0 && que_id != 0)
            {
                MasterSQL = string.Format(@"SELECT es.* FROM cat_question_choice es " +
                    "INNER JOIN cat_question e ON e.id = es.question_id " +
                    "WHERE es.company_id = {0} AND es.question_id = {1} AND es.is_deleted = false;", company_id, que_id);
                GetList = this.QueryContext<CATQuestionChoice>(MasterSQL).ToList();
            }
            return GetList;
        }

        /// <summary>
        /// Hard-deletes every question link of the given library; id 0 is skipped.
        /// </summary>
        public void DeleteAssignedLibraryToQuestion(int id)
        {
            string strSQL = string.Empty;
            if (id != 0)
            {
                strSQL = string.Format(@"DELETE FROM cat_question_add_library WHERE library_id = {0};", id);
                this.ExecuteQuery(strSQL);
            }
        }

        /// <summary>
        /// Replaces a library's question links: all existing rows are deleted first, then each
        /// entry is inserted with display_order taken from its 1-based position, e.g. three entries
        /// get 1, 2 and 3. personID fills both the create_user and last_user columns, and the
        /// returned list is always new and empty.
        /// </summary>
        public List<CATQuestionLibraryVisibleTo> AddAssignedLibraryToQuestion(List<CATQuestionLibraryVisibleTo> visibleTo, int LibraryID, int companyID, int personID)
        {
            string strSQL = string.Empty;
            string strSQL_1 = string.Empty;
            strSQL = string.Format(@"DELETE FROM cat_question_add_library WHERE library_id = {0};", LibraryID);
            this.ExecuteQuery(strSQL);
            if (visibleTo!= null)
            {
                for (int i = 0; i < visibleTo.Count; i++)
                {
                    strSQL_1 = string.Format(@"Insert into cat_question_add_library (cat_que_id, library_id, create_date, create_user, last_update, last_user, company_id, is_deleted, is_active_record, display_order) values({0},{1},now(),{3},now(),{3},{2},false,true,{4})", visibleTo[i].id, LibraryID, companyID, personID, i + 1);
                    this.ExecuteQuery(strSQL_1);
                }
            }

            return new List<CATQuestionLibraryVisibleTo>();
        }

        /// <summary>
        /// Exact title match among non-deleted rows; this and the lookups below return every match,
        /// so duplicate titles yield several rows.
        /// </summary>
        public List<CATQuestionGroup_ADetail> CAT_Question_Group_A(string title)
        {
            List<CATQuestionGroup_ADetail> GetList = new List<CATQuestionGroup_ADetail>();
            string MasterSQL = string.Format(@"select * from cat_question_group_a where title = '{0}' and is_deleted = false;", EscapeSqlLiteral(title));
            return this.QueryContext<CATQuestionGroup_ADetail>(MasterSQL).ToList();
        }

        public List<CATQuestionGroup_BDetail> CAT_Question_Group_B(string title)
        {
            List<CATQuestionGroup_BDetail> GetList = new List<CATQuestionGroup_BDetail>();
            string MasterSQL = string.Format(@"select * from cat_question_group_b where title = '{0}' and is_deleted = false;", EscapeSqlLiteral(title));
            return this.QueryContext<CATQuestionGroup_BDetail>(MasterSQL).ToList();
        }

        public List<CATQuestionGroup_CDetail> CAT_Question_Group_C(string title)
        {
            List<CATQuestionGroup_CDetail> GetList = new List<CATQuestionGroup_CDetail>();
            string MasterSQL = string.Format(@"select * from cat_question_group_c where title = '{0}' and is_deleted = false;", EscapeSqlLiteral(title));
            return this.QueryContext<CATQuestionGroup_CDetail>(MasterSQL).ToList();
        }

        public List<DifficultyLevelDetail> Difficulty_Level(string title)
        {
            List<DifficultyLevelDetail> GetList = new List<DifficultyLevelDetail>();
            string MasterSQL = string.Format(@"select * from cat_difficulty_level where title = '{0}' and is_deleted = false;", EscapeSqlLiteral(title));
            return this.QueryContext<DifficultyLevelDetail>(MasterSQL).ToList();
        }

        /// <summary>
        /// Also requires is_active_record to be true.
        /// </summary>
        public List<QuestionLibrary> QuestionLibrary(string title)
        {
            List<QuestionLibrary> GetList = new List<QuestionLibrary>();
            string MasterSQL = string.Format(@"select * from cat_question_library where title = '{0}' and is_deleted = false and is_active_record = true;", EscapeSqlLiteral(title));
            return this.QueryContext<QuestionLibrary>(MasterSQL).ToList();
        }

        /// <summary>
        /// Reads tasklist_library, aliasing title as library so the rows map onto
        /// CATQuestionDetail.
        /// </summary>
        public List<Generic_DropdownList> GetTasklistLibrary(int company_id)
        {
            List<Generic_DropdownList> GetList = new List<Generic_DropdownList>();
            string MasterSQL = string.Format(@"SELECT id,title as library FROM tasklist_library WHERE company_id = {0} and is_deleted = false and is_active_record = true;", company_id);

            var final_master = this.QueryContext<CATQuestionDetail>(MasterSQL).ToList();
            foreach (var data in final_master)
            {
                GetList.Add(new Generic_DropdownList { value = data.id, text = data.library });
            }
            return GetList;
        }
    }
}

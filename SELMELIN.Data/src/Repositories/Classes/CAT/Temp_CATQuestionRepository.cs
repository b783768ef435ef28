/*
 * Reads and writes staging copies of CAT questions, their answer choices and their links to
 * question libraries, and builds id and text lists for dropdowns. The overridden SQL properties
 * supply the statements that the generic Dapper base class uses for its select, count, insert,
 * update and delete calls. The other methods build SQL text with string.Format or concatenation
 * and run it through QueryContext or ExecuteQuery. Text is passed through EscapeSqlText before it
 * is placed in quotes, while integer arguments are formatted in directly. When UpsertCATQuestion
 * updates a question, it attaches pending choices (question_id 0, que_flag -1) to that question.
 */
using SynoTo.Data.Dapper;
using SELMELIN.POCOs.CAT;
using SELMELIN.POCOs;
using Newtonsoft.Json.Converters;
using SELMELIN.Utilities;
using System.Collections.Generic;
using System;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.CAT
{
    /// <summary>
    /// The generic argument is the row type for the base operations. The Detail type is used for
    /// upsert input and for several lookups.
    /// </summary>
    public class Temp_CATQuestionRepository : DapperRepository<Temp_CATQuestion>
    {
       
        /// <summary>
        /// Writes dates in day/month/year order, with no leading zeros on day or month and a
        /// four-digit year.
        /// </summary>
        private IsoDateTimeConverter DateOnlyConvert = new IsoDateTimeConverter { DateTimeFormat = "d/M/yyyy" };
        public Temp_CATQuestionRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public Temp_CATQuestionRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            // The brace tokens are not SQL, so they must be replaced with filter, ordering and
            // paging text before the statement runs. Reads come from the view, not from the
            // cat_temp_question table.
            get { return @"SELECT * from cat_temp_question_view {where} {orderby} {page_offset} {page_limit};"; }
        }

        public override string countSql
        {
            // Uses the same {where} token as selectSql but has no paging tokens, so it counts
            // every row that matches the filter.
            get { return "SELECT count(id) FROM cat_temp_question_view {where};"; }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from the database's now(), so the DateTime.Now
                // values set in UpsertCATQuestion are not what gets stored. choices_flag is not in
                // the column list and is left to the table default. RETURNING hands back the
                // stored row, including the generated id.
                return @"INSERT INTO cat_temp_question(que_description, code, reference_code, que_hint_text, que_type, que_group_a, que_group_b, que_group_c, difficulty_level, library, is_active,create_date,create_user,last_update,last_user,company_id,is_deleted,is_randomize)
						VALUES (:que_description,:code,:reference_code,:que_hint_text,:que_type,:que_group_a,:que_group_b,:que_group_c,:difficulty_level,:library,:is_active,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:is_randomize)
                        RETURNING id,que_description, code, reference_code, que_hint_text, que_type, que_group_a, que_group_b, que_group_c, difficulty_level, library, is_active,create_date,create_user,last_update,last_user,company_id,is_deleted,is_randomize;";
            }



        }
        public override string updateSql
        {
            get
            {
                // Only the listed columns change. code, create_date, create_user, last_update,
                // last_user, company_id and is_deleted keep their stored values. choices_flag is
                // written here but is not in the RETURNING list.
                return @"UPDATE cat_temp_question 
                            SET que_description=:que_description, reference_code=:reference_code, que_hint_text=:que_hint_text, que_type=:que_type, que_group_a=:que_group_a, que_group_b=:que_group_b, que_group_c=:que_group_c, difficulty_level=:difficulty_level, library=:library, is_active=:is_active, choices_flag=:choices_flag ,is_randomize=:is_randomize
                         WHERE id=:id
                            RETURNING id,que_description, code, reference_code, que_hint_text, que_type, que_group_a, que_group_b, que_group_c, difficulty_level, library, is_active,create_date,create_user,last_update,last_user,company_id,is_deleted,is_randomize;";
            }
        }

        public override string deleteSql
        {
            // Hard-deletes one row by id. DeleteCATQuestion only flags rows as deleted.
            get { return "DELETE FROM cat_temp_question WHERE id=:id;"; }
        }

        /// <summary>
        /// An id of 0 means a new question, which goes through Insert. Any other id goes through
        /// Update and then the pending-choice reassignment. The result is built from the row that
        /// Insert or Update returns, not from the input.
        /// </summary>
        public Temp_CATQuestionDetail UpsertCATQuestion(Temp_CATQuestionDetail data, int personID, int companyID)
        {
            
          Temp_CATQuestion que = new Temp_CATQuestion();
            if (data.id == 0)
            {
                // A non-empty auto_generate_code replaces any code that was supplied. When it is
                // null or empty, the supplied code is kept.
                if (!string.IsNullOrEmpty(data.auto_generate_code))
                {
                    data.code = data.auto_generate_code;
                }
                data.company_id = companyID;
                data.create_date = System.DateTime.Now;
                data.create_user = personID;
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                // Converts the detail to the base row type before the insert, then replaces que
                // with the row the insert returns.
                que = new Temp_CATQuestion(data);
                que = Insert(que);
                // Finds the highest id among undeleted rows that have this exact description and
                // an empty choices_flag. The description is escaped before it is quoted.
                string SQLID = string.Format("select max(id) as id from cat_temp_question where que_description = '{0}' and is_deleted = false and choices_flag = '' ;", EscapeSqlText(data.que_description));
                var maxid = QueryContext<Temp_CATQuestionDetail>(SQLID).ToList();
            }
            else
            {
                data.company_id = companyID;
                data.last_user = personID;
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                // updateSql writes this value into choices_flag. insertSql never sets it, so only
                // questions that have been updated carry it.
                data.choices_flag = "added";
                que = new Temp_CATQuestion(data);
                que = Update(que);
                string choiceSQL = string.Empty;
                // Runs after the question update. Every choice row with que_flag -1 and
                // question_id 0 is moved to this question and given que_flag 1. No company filter
                // is applied, so all pending rows move, whatever their company.
                choiceSQL = string.Format("Update cat_temp_question_choice SET que_flag = 1, question_id = '" + data.id + "' where que_flag = -1 and question_id = 0 ; ");
                ExecuteQuery(choiceSQL);
            }
            return new Temp_CATQuestionDetail(que);
        }

        /// <summary>
        /// Soft-deletes the choices, then the library links, then the question itself. An id of 0
        /// skips every statement and returns 0. Each statement includes is_deleted = false, so
        /// calling it again changes nothing. The return value is always the input id, whether or
        /// not any rows changed.
        /// </summary>
        public int DeleteCATQuestion(int question_group_id)
        {
	
            string SQL = string.Empty;
            string SQLchoice = string.Empty;
            string SQLLibrary = string.Empty;
            if (question_group_id != 0)
            {
                SQLchoice = string.Format("UPDATE cat_temp_question_choice SET is_deleted = true WHERE question_id = {0} and is_deleted = false;", question_group_id);
                ExecuteQuery(SQLchoice);
                SQLLibrary = string.Format("UPDATE cat_temp_question_add_library SET is_deleted = true WHERE cat_que_id = {0} and is_deleted = false;", question_group_id);
                ExecuteQuery(SQLLibrary);
                SQL = string.Format("UPDATE cat_temp_question SET is_deleted = true WHERE id = {0} and is_deleted = false;", question_group_id);
                ExecuteQuery(SQL);

            }
            return question_group_id;
        }


        /// <summary>
        /// Empties the choice, library-link and question staging tables completely, with no filter.
        /// Child tables are cleared before the question table. Returns true once all three
        /// statements have run.
        /// </summary>
        public bool DeleteCATTempQuestion()
        {
            string SQL = string.Empty;
            string SQLchoice = string.Empty;
            string SQLLibrary = string.Empty;
            SQLchoice = string.Format("DELETE FROM cat_temp_question_choice;");
            ExecuteQuery(SQLchoice);
            SQLLibrary = string.Format("DELETE FROM cat_temp_question_add_library;");
            ExecuteQuery(SQLLibrary);
            SQL = string.Format("DELETE FROM cat_temp_question;");
            ExecuteQuery(SQL);
            return true;
        }

        

        /// <summary>
        /// Returns true when at least one staging question has exactly this description. The rows
        /// are mapped to CATQuestionChoice only so they can be counted. A null description escapes
        /// to null, which string.Format renders as empty, so the query then matches an empty
        /// description.
        /// </summary>
        public bool Check_Que_Choices(string description)
        {

            string SQL = string.Empty;
            SQL = string.Format(@"select * from cat_temp_question WHERE que_description = '{0}'", EscapeSqlText(description));
            List<CATQuestionChoice> Tempch = QueryContext<CATQuestionChoice>(SQL).ToList();
            if (Tempch.Count > 0)
            {
                return true;
            }
            return false;
        }



        /// <summary>
        /// type 1 inserts a choice, type 2 updates the choice with the given choice_id, and type 3
        /// soft-deletes it. Any other type runs nothing, and the method returns true in every case.
        /// </summary>
        public bool AddQuestionChoice(Temp_CATQuestionChoice request)
        {
            string SQL = string.Empty;
           
            if (request.type == 1)
            {

                // Every value, numbers included, is written as a quoted literal, so the database
                // must convert it to the column type. New choices get que_flag 1 at once, so the
                // reassignment in UpsertCATQuestion, which looks for -1, leaves them alone.
                SQL = "INSERT INTO cat_temp_question_choice(description,comment,default_point,correct_flag,question_id,create_date,create_user,last_update,last_user,company_id,is_deleted,que_flag) values('"
                     + EscapeSqlText(request.description) + "', '"
                     + EscapeSqlText(request.comment) + "','"
                     + Convert.ToInt32(request.default_point) + "','"
                     + EscapeSqlText(Convert.ToString(request.correct_flag)) + "', '"
                     + EscapeSqlText(Convert.ToString(request.question_id)) + "' , now() ,'"
                     + EscapeSqlText(Convert.ToString(request.create_user)) + "', now() ,'"
                     + EscapeSqlText(Convert.ToString(request.last_user)) + "','"
                     + EscapeSqlText(Convert.ToString(request.company_id)) + "','"
                     + EscapeSqlText(Convert.ToString(request.is_deleted)) + "',1)";
                ExecuteQuery(SQL);
            }
            else if (request.type == 2)
            {
                // que_flag, create_date and create_user are not in the SET list and keep their
                // stored values.
                SQL = "UPDATE cat_temp_question_choice SET description = '"
                    + EscapeSqlText(request.description) + "',comment = '"
                    + EscapeSqlText(request.comment) + "',default_point = '"
                     + Convert.ToInt32(request.default_point) + "',correct_flag = '"
                    + EscapeSqlText(Convert.ToString(request.correct_flag)) + "',question_id = '"
                    + EscapeSqlText(Convert.ToString(request.question_id)) + "',last_update = now(),last_user = '"
                    + EscapeSqlText(Convert.ToString(request.last_user)) + "',company_id = '"
                    + EscapeSqlText(Convert.ToString(request.company_id)) + "',is_deleted = '"
                    + EscapeSqlText(Convert.ToString(request.is_deleted)) + "' where choice_id = '"
                    + EscapeSqlText(Convert.ToString(request.choice_id)) + "'";
                ExecuteQuery(SQL);
            }
            else if (request.type == 3)
            {

                // Sets only is_deleted. The row stays in the table, so Get_CAT_QuestionChoice
                // still returns it.
                SQL = string.Format("UPDATE cat_temp_question_choice SET is_deleted = true where choice_id = '" + EscapeSqlText(Convert.ToString(request.choice_id)) + "'");
                ExecuteQuery(SQL);
            }

            return true;
        }


        /// <summary>
        /// Lists the company's undeleted question groups of the given type, mapping id to value and
        /// title to text.
        /// </summary>
        public List<Generic_DropdownList> GetCATQuestionGroupList(int company_id, int type)
        {

            List<Generic_DropdownList> lstQuestionGroupList = new List<Generic_DropdownList>();
            string SQL = string.Format("SELECT id,title FROM cat_question_group WHERE company_id = {0} and is_deleted = false and type = {1};", company_id,type);
            foreach (QuestionGroupDetail questiongroup in QueryContext<QuestionGroupDetail>(SQL).ToList())
            {

                lstQuestionGroupList.Add(new Generic_DropdownList { value = questiongroup.id, text = questiongroup.title });
            }

            return lstQuestionGroupList;
        }


        /// <summary>
        /// Unlike Difficulty_Level, this query has no is_deleted filter, so it lists every level
        /// the company has.
        /// </summary>
        public List<Generic_DropdownList> GetDifficultyLevelList(int company_id)
        {

            List<Generic_DropdownList> lstDifficultyLevelList = new List<Generic_DropdownList>();
            string SQL = string.Format("SELECT id,title FROM cat_difficulty_level WHERE company_id = {0};", company_id);
            foreach (DifficultyLevelDetail difficultyLevelDetail in QueryContext<DifficultyLevelDetail>(SQL).ToList())
            {

                lstDifficultyLevelList.Add(new Generic_DropdownList { value = difficultyLevelDetail.id, text = difficultyLevelDetail.title });
            }

            return lstDifficultyLevelList;
        }

        /// <summary>
        /// Computes the next sequence number in SQL, so a stored 41 comes back as 42. Only settings
        /// rows where question_manual_input is false are read. Nothing is stored here;
        /// UpdateCodeGenerationSetting_SeqNo writes the increment.
        /// </summary>
        public List<Temp_CATQuestion> Get_Code()
        {

            List<Temp_CATQuestion> Templst = new List<Temp_CATQuestion>();
            string SQLcode = string.Format("SELECT question_code_prefix,(question_last_seq_no + 1) as question_last_seq_no FROM cat_code_generation_setting WHERE question_manual_input = false;");
            return QueryContext<Temp_CATQuestion>(SQLcode).ToList();

        }

        /// <summary>
        /// Returns every choice for the question id, soft-deleted ones included, typed as
        /// Temp_CATQuestion rather than as a choice type.
        /// </summary>
        public List<Temp_CATQuestion> Get_CAT_QuestionChoice(int id)
        {

            List<Temp_CATQuestion> Templst = new List<Temp_CATQuestion>();
            string SQLcode = string.Format("SELECT choice_id, description, comment, default_point, correct_flag, question_id, create_date, create_user, last_update, last_user, company_id, is_deleted FROM cat_temp_question_choice where question_id = {0};",id);
            return QueryContext<Temp_CATQuestion>(SQLcode).ToList();

        }

        /// <summary>
        /// Reads question_last_seq_no from the first settings row and writes that value plus one to
        /// every undeleted settings row. For example, 41 is embedded as '41'+1 and stored as 42.
        /// The read and the write are separate statements. An empty settings table makes
        /// TempICode[0] throw. The id argument has no placeholder in the format string and is only
        /// returned.
        /// </summary>
        public string UpdateCodeGenerationSetting_SeqNo (string id)
        {
            string codeGeneratesql = string.Format("SELECT question_last_seq_no  FROM cat_code_generation_setting ;");
            List<Temp_CATQuestion> TempICode = QueryContext<Temp_CATQuestion>(codeGeneratesql).ToList();
            string SQL = string.Empty;
            SQL = string.Format("UPDATE cat_code_generation_setting SET question_last_seq_no = '" + TempICode[0].question_last_seq_no +  "'+1 WHERE is_deleted = false;", id);
            ExecuteQuery(SQL);
            return id;


        }

        /// <summary>
        /// Aliases title as library so that it maps onto Temp_CATQuestionDetail.library. Lists only
        /// the company's active, undeleted libraries.
        /// </summary>
        public List<Generic_DropdownList> GetLibraryList(int company_id)
        {

            List<Generic_DropdownList> lstLC = new List<Generic_DropdownList>();
            string SQL = string.Format("SELECT id,title as library FROM cat_question_library WHERE company_id = {0} and is_deleted = false and is_active_record = true;", company_id);
            foreach (Temp_CATQuestionDetail tempdetails in QueryContext<Temp_CATQuestionDetail>(SQL).ToList())
            {

                lstLC.Add(new Generic_DropdownList { value = tempdetails.id, text = tempdetails.library });
            }

            return lstLC;
        }

        /// <summary>
        /// Runs the same library query as GetLibraryList, so its items are library ids and titles.
        /// </summary>
        public List<Generic_DropdownList> GetQuestionList(int company_id)
        {

            List<Generic_DropdownList> lstLC = new List<Generic_DropdownList>();
            string SQL = string.Format("SELECT id,title as library FROM cat_question_library WHERE company_id = {0} and is_deleted = false and is_active_record = true;", company_id);
            foreach (Temp_CATQuestionDetail tempdetails in QueryContext<Temp_CATQuestionDetail>(SQL).ToList())
            {

                lstLC.Add(new Generic_DropdownList { value = tempdetails.id, text = tempdetails.library });
            }

            return lstLC;
        }

        /// <summary>
        /// Lists the libraries linked to one question, with each library's title as the label. If
        /// either id is 0, it returns an empty list without querying.
        /// </summary>
        public List<Temp_CATQuestionLibraryVisibleTo> GetExistingVisibleTo(int company_id, int que_id)
        {
            List<Temp_CATQuestionLibraryVisibleTo> exisiting_qlv = new List<Temp_CATQuestionLibraryVisibleTo>();
            string SQL = string.Empty;
            if (company_id != 0 && que_id != 0)
            {
                SQL = string.Format("SELECT evu.library_id, p.title AS label FROM cat_temp_question_add_library evu INNER JOIN cat_question_library p ON p.id = evu.library_id WHERE evu.company_id = {0} AND evu.cat_que_id = {1} AND evu.is_deleted = false", company_id,que_id);
                exisiting_qlv = QueryContext<Temp_CATQuestionLibraryVisibleTo>(SQL).ToList();
            }

            return exisiting_qlv;
        }

        /// <summary>
        /// A queid of 0 or less returns an empty detail object. No matching row returns null from
        /// FirstOrDefault. The query filters on id only, so companyID and is_deleted have no
        /// effect. On an exception, the message is logged with the question id and null is
        /// returned.
        /// </summary>
        public Temp_CATQuestionDetail GetQuestion(int queid, int companyID)
        {
            try
            {
                Temp_CATQuestionDetail que = new Temp_CATQuestionDetail();

                if (queid > 0)
                {
                    string SQLChoice = @"SELECT c.* FROM cat_temp_question c WHERE id = " + queid;
                    que = QueryContext<Temp_CATQuestionDetail>(SQLChoice).FirstOrDefault();
                }

                return que;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionService:GetQuestion", "queid: " + queid);
                return null;
            }
        }

        /// <summary>
        /// Lists the company's active, undeleted staging questions, with the description as the
        /// text.
        /// </summary>
        public List<Generic_DropdownList> Get_QuestionList(int company_id)
        {

            List<Generic_DropdownList> lstLibraryChoice = new List<Generic_DropdownList>();
            string SQL = string.Format("SELECT id,que_description FROM cat_temp_question WHERE company_id = {0} and is_deleted = false and is_active = true;", company_id);
            foreach (Temp_CATQuestionDetail tempdetails in QueryContext<Temp_CATQuestionDetail>(SQL).ToList())
            {

                lstLibraryChoice.Add(new Generic_DropdownList { value = tempdetails.id, text = tempdetails.que_description });
            }

            return lstLibraryChoice;
        }

        /// <summary>
        /// The inner join drops choices whose question_id has no staging question row. Only
        /// undeleted choices are returned, and a zero company or question id gives an empty list
        /// without a query.
        /// </summary>
        public List<Temp_CATQuestionChoice> GetExistingQueChoice(int company_id, int que_id)
        {
            List<Temp_CATQuestionChoice> exisiting_cc = new List<Temp_CATQuestionChoice>();
            string SQL = string.Empty;
            if (company_id != 0 && que_id != 0)
            {
                SQL = string.Format("SELECT es.* FROM cat_temp_question_choice es  INNER JOIN cat_temp_question e ON e.id = es.question_id WHERE es.company_id = {0} AND es.question_id = {1} AND es.is_deleted = false;", company_id, que_id);
                exisiting_cc = QueryContext<Temp_CATQuestionChoice>(SQL).ToList();
            }

            return exisiting_cc;
        }

        /// <summary>
        /// Hard-deletes every link to this library across all questions. An id of 0 runs nothing.
        /// </summary>
        public void DeleteAssignedLibraryToQuestion(int id)
        {
            string SQL = string.Empty;
            if (id != 0)
            {
                SQL = string.Format("DELETE FROM cat_temp_question_add_library WHERE library_id = {0};", id);
                ExecuteQuery(SQL);
            }
        }

        /// <summary>
        /// Replaces all links for one library. It first deletes every existing link, then inserts
        /// one row per list item, using the item's id as cat_que_id. In the format string, {3}
        /// (personID) fills both create_user and last_user, and {2} fills company_id. A null list
        /// leaves the library with no links. The returned list is always new and empty.
        /// </summary>
        public List<Temp_CATQuestionLibraryVisibleTo> AddAssignedLibraryToQuestion(List<Temp_CATQuestionLibraryVisibleTo> visibleTo, int LibraryID, int companyID, int personID)
        {
            string SQL = string.Empty;
            string sqlQuerry = string.Empty;
            SQL = string.Format("DELETE FROM cat_temp_question_add_library WHERE library_id = {0};", LibraryID);
            ExecuteQuery(SQL);

            if (visibleTo != null)
            {
                for (int i = 0; i < visibleTo.Count; i++)
                {
                    sqlQuerry = string.Format("Insert into cat_temp_question_add_library (cat_que_id, library_id, create_date, create_user, last_update, last_user, company_id, is_deleted, is_active_record) values({0},{1},now(),{3},now(),{3},{2},false,true)", visibleTo[i].id, LibraryID, companyID, personID);
                    ExecuteQuery(sqlQuerry);
                }
            }

            return new List<Temp_CATQuestionLibraryVisibleTo>();
        }

        /// <summary>
        /// Exact title match among undeleted group A rows; an empty list means no match.
        /// </summary>
        public List<CATQuestionGroup_ADetail> CAT_Question_Group_A(string title)
        {
            List<CATQuestionGroup_ADetail> Temp_CATQuestionGroup_A = new List<CATQuestionGroup_ADetail>();
            string SQLA = string.Format("select * from cat_question_group_a where title = '{0}' and is_deleted = false;", EscapeSqlText(title));
            return QueryContext<CATQuestionGroup_ADetail>(SQLA).ToList();

        }

        /// <summary>
        /// Same lookup as CAT_Question_Group_A, against the group B table.
        /// </summary>
        public List<CATQuestionGroup_BDetail> CAT_Question_Group_B(string title)
        {
            List<CATQuestionGroup_BDetail> Temp_CATQuestionGroup_A = new List<CATQuestionGroup_BDetail>();
            string SQLA = string.Format("select * from cat_question_group_b where title = '{0}' and is_deleted = false;", EscapeSqlText(title));
            return QueryContext<CATQuestionGroup_BDetail>(SQLA).ToList();

        }

        /// <summary>
        /// Same lookup as CAT_Question_Group_A, against the group C table.
        /// </summary>
        public List<CATQuestionGroup_CDetail> CAT_Question_Group_C(string title)
        {
            List<CATQuestionGroup_CDetail> Temp_CATQuestionGroup_A = new List<CATQuestionGroup_CDetail>();
            string SQLA = string.Format("select * from cat_question_group_c where title = '{0}' and is_deleted = false;", EscapeSqlText(title));
            return QueryContext<CATQuestionGroup_CDetail>(SQLA).ToList();

        }


        /// <summary>
        /// Exact title match among undeleted difficulty levels of all companies.
        /// </summary>
        public List<DifficultyLevelDetail> Difficulty_Level(string title)
        {
            List<DifficultyLevelDetail> Temp_CATQuestionGroup_A = new List<DifficultyLevelDetail>();
            string SQLA = string.Format("select * from cat_difficulty_level where title = '{0}' and is_deleted = false;", EscapeSqlText(title));
            return QueryContext<DifficultyLevelDetail>(SQLA).ToList();

        }

        /// <summary>
        /// Matches a library title only when the library is both undeleted and active.
        /// </summary>
        public List<QuestionLibraryDetail> QuestionLibrary(string title)
        {
            List<QuestionLibraryDetail> Temp_CATQuestionGroup_A = new List<QuestionLibraryDetail>();
            string SQLA = string.Format("select * from cat_question_library where title = '{0}' and is_deleted = false and is_active_record = true;", EscapeSqlText(title));
            return QueryContext<QuestionLibraryDetail>(SQLA).ToList();

        }
        /// <summary>
        /// Hard-deletes one question first, then its library links, then its choices. The order
        /// differs from the other delete methods, which remove child rows first.
        /// </summary>
        public void TruncateTempData(int id)
        {
            string SQL = string.Format("Delete from cat_temp_question where id = {0}", id);
            ExecuteQuery(SQL);
            SQL = string.Format("Delete from cat_temp_question_add_library where cat_que_id = {0}", id);
            ExecuteQuery(SQL);
            SQL = string.Format("Delete from cat_temp_question_choice where question_id = {0}", id);
            ExecuteQuery(SQL);
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a quoted SQL literal. For example,
        /// it's becomes it''s, which the database reads back as it's. A null value passes through
        /// as null.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }


    }
}

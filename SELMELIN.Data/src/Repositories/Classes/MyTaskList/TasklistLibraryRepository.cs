/*
 * Manages task list libraries in tasklist_library, reading through tasklist_library_view, on top
 * of DapperRepository and its SQL templates. UpsertquestionLibrary inserts or updates a library.
 * When an automatic code is requested, it gives a new library a code built from the prefix and
 * sequence counter in tasklist_generation_setting, then advances that counter. Get_Code previews
 * the next number without changing it, and UpdateCodeGenerationSetting_SeqNo advances the counter
 * on its own. Deletion is a soft delete through is_deleted, and the list and detail readers skip
 * deleted rows.
 */
using SynoTo.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.CAT;
using SELMELIN.POCOs.MyTaskList;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.MyTaskList
{
    public class TasklistLibraryRepository : DapperRepository<TasklistLibrary>
    {
        public TasklistLibraryRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public TasklistLibraryRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql =>
                   @"SELECT * from tasklist_library_view {where} {orderby} {page_offset} {page_limit};";

        public override string countSql =>
                    @"SELECT count(id) FROM tasklist_library {where};";

        public override string insertSql =>
            @"INSERT INTO tasklist_library(title,code,reference_code,library_group_b,library_group_c,difficulty_level,description,library_group,is_active_record,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,:code,:reference_code,:library_group_b,:library_group_c,:difficulty_level,:description,:library_group,:is_active_record,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,code,reference_code,library_group_b,library_group_c,difficulty_level,title,description,library_group,is_active_record,create_date,create_user,last_update,last_user,company_id,is_deleted;";

        /// <summary>
        /// Update leaves create_date, create_user, company_id and is_deleted untouched.
        /// </summary>
        public override string updateSql =>
            @"UPDATE tasklist_library 
                            SET title=:title, code=:code, reference_code=:reference_code, library_group_b=:library_group_b, library_group_c=:library_group_c, difficulty_level=:difficulty_level, description=:description, library_group=:library_group, is_active_record=:is_active_record
                         WHERE id=:id
                            RETURNING id,title,description,is_active_record,create_date,create_user,last_update,last_user,company_id,is_deleted;";

        public override string deleteSql =>
            @"DELETE FROM tasklist_library WHERE id=:id;";

        /// <summary>
        /// A zero data.id inserts with companyID as owner and personID as creator and last editor;
        /// any other id updates and stamps last_update and last_user. The entity returned by the
        /// base call is wrapped into a TasklistLibraryDetail.
        /// </summary>
        public TasklistLibraryDetail UpsertquestionLibrary(TasklistLibraryDetail data, int personID, int companyID)
        {
            TasklistLibrary Entity = new TasklistLibrary();
            // An empty or null auto_generate_code keeps the caller's code.
            if (!string.IsNullOrEmpty(data.auto_generate_code))
            {
                data.code = data.auto_generate_code;
            }
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                Entity = new TasklistLibrary(data);
                Entity = base.Insert(Entity);
                // The generated code is written after Insert because it needs the new row's id.
                // With a stored prefix P and last number 7, the row gets code "P7" and the counter
                // becomes 8; with no settings row, Get_Code[0] throws ArgumentOutOfRangeException.
                if (!string.IsNullOrEmpty(data.auto_generate_code))
                {
                    // The columns are aliased to the question_* property names of CATQuestion.
                    string sql_Get = $@"SELECT question_library_last_seq_no as question_last_seq_no, question_library_code_prefix as question_code_prefix  FROM tasklist_generation_setting ;";
                    List<CATQuestion> Get_Code = QueryContext<CATQuestion>(sql_Get).ToList<CATQuestion>();
                    string code = Get_Code[0].question_code_prefix + Get_Code[0].question_last_seq_no;
                    string sqlUpdated = string.Format("UPDATE tasklist_library SET code = '" + code + "' WHERE id = '" + Entity.id + "';");
                    base.ExecuteQuery(sqlUpdated);
                    // Entity.code is set here as well, so the returned detail shows the generated
                    // code instead of the value inserted first.
                    Entity.code = code;
                    string updateSql = string.Empty;
                    // The counter is raised on every settings row not marked deleted.
                    updateSql = string.Format("UPDATE tasklist_generation_setting SET question_library_last_seq_no = '" + Get_Code[0].question_last_seq_no + "'+1 WHERE is_deleted = false;");
                    base.ExecuteQuery(updateSql);
                }
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                Entity = new TasklistLibrary(data);
                Entity = base.Update(Entity);
            }

            return new TasklistLibraryDetail(Entity);
        }

        /// <summary>
        /// Soft-deletes a library; an id of zero skips the query, and the id is returned either
        /// way.
        /// </summary>
        public int DeletequestionLibrary(int question_group_id)
        {
            string sql = string.Empty;
            if (question_group_id != 0)
            {
                sql = string.Format("UPDATE tasklist_library SET is_deleted = true WHERE id = {0} and is_deleted = false;", question_group_id);
                base.ExecuteQuery(sql);

            }
            return question_group_id;
        }
        /// <summary>
        /// Builds a dropdown of the company's non-deleted library groups of the given type from
        /// cat_library_group, mapping id to value and title to text.
        /// </summary>
        public List<Generic_DropdownList> GetquestionLibraryList(int company_id, int type)
        {
            List<Generic_DropdownList> LibraryList = new List<Generic_DropdownList>();
            string sql = string.Format("SELECT id,title FROM cat_library_group WHERE company_id = {0} and is_deleted = false and type = {1};", company_id, type);
            List<TasklistLibraryDetail> result = QueryContext<TasklistLibraryDetail>(sql).ToList<TasklistLibraryDetail>();
            foreach (var data in result)
            {
                LibraryList.Add(new Generic_DropdownList
                {
                    value = data.id,
                    text = data.title
                });
            }
            return LibraryList;
        }
        /// <summary>
        /// Same mapping for the company's difficulty levels from cat_difficulty_level.
        /// </summary>
        public List<Generic_DropdownList> GetDifficultyLevelList(int company_id)
        {
            List<Generic_DropdownList> LibraryList = new List<Generic_DropdownList>();
            string sql = string.Format("SELECT id,title FROM cat_difficulty_level WHERE company_id = {0} and is_deleted = false;", company_id);
            List<TasklistLibraryDetail> result = QueryContext<TasklistLibraryDetail>(sql).ToList<TasklistLibraryDetail>();
            foreach (var data in result)
            {
                LibraryList.Add(new Generic_DropdownList
                {
                    value = data.id,
                    text = data.title
                });
            }
            return LibraryList;
        }
        /// <summary>
        /// Previews the next code number as the stored last value plus one, without writing.
        /// Question_Get_Code reads the same pair from cat_code_generation_setting under the same
        /// property names.
        /// </summary>
        public List<TasklistLibrary> Get_Code()
        {
            List<TasklistLibrary> Detail = new List<TasklistLibrary>();
            string sql = string.Format("SELECT question_library_code_prefix,(question_library_last_seq_no + 1) as question_library_last_seq_no FROM tasklist_generation_setting ;");
            return QueryContext<TasklistLibrary>(sql).ToList<TasklistLibrary>();
        }
        
        public List<TasklistLibrary> Question_Get_Code()
        {
            List<TasklistLibrary> Detail = new List<TasklistLibrary>();
            string sql = string.Format("SELECT question_code_prefix as question_library_code_prefix,(question_last_seq_no + 1) as question_library_last_seq_no FROM cat_code_generation_setting ;");
            return QueryContext<TasklistLibrary>(sql).ToList<TasklistLibrary>();
        }
        
        /// <summary>
        /// Advances the tasklist_generation_setting counter by one: it reads the first row's value
        /// and writes that value plus one (for example, 7 becomes 8) to every non-deleted settings
        /// row. The value is passed as the :seq parameter and cast to integer in SQL. The id
        /// argument is only returned.
        /// </summary>
        public string UpdateCodeGenerationSetting_SeqNo(string id)
        {
            
            string sql_Get = $@"SELECT question_library_last_seq_no  FROM tasklist_generation_setting ;";

            // An empty settings table makes Get_Code[0] throw before any update runs.
            List<TasklistLibrary> Get_Code = QueryContext<TasklistLibrary>(sql_Get).ToList<TasklistLibrary>();

            
            
            
            string updateSql = string.Empty;
            updateSql = "UPDATE tasklist_generation_setting SET question_library_last_seq_no = CAST(:seq AS integer)+1 WHERE is_deleted = false;";
            Dapper.SqlMapper.Execute(this.context.conn, updateSql, new { seq = Get_Code[0].question_library_last_seq_no });

            
            return id;
        }

        /// <summary>
        /// Returns all non-deleted libraries of the company from the view, with no ordering
        /// applied.
        /// </summary>
        public List<TasklistLibraryDetail> GetTasklistLibrary(int company)
        {
            List<TasklistLibraryDetail> Detail = new List<TasklistLibraryDetail>();
            string sql = string.Format("SELECT * FROM tasklist_library_view WHERE company_id = {0} and is_deleted = false ;", company);
            return QueryContext<TasklistLibraryDetail>(sql).ToList<TasklistLibraryDetail>();
        }

        /// <summary>
        /// Returns one library of the company by id, or null when it is missing or deleted.
        /// </summary>
        public TasklistLibraryDetail GetTasklistLibrarydetils(int company, int id)
        {
            string sql = $@"SELECT * FROM tasklist_library_view WHERE company_id = {company} and id= {id} and is_deleted = false ;";
            return QueryContext<TasklistLibraryDetail>(sql).FirstOrDefault<TasklistLibraryDetail>();


        }
    }
}

/*
 * Keeps company task lists in company_tasklists on top of DapperRepository, which receives the
 * select, count, insert, update and delete SQL below. Upsertcompanytask stamps ownership and audit
 * fields, then calls the base Insert or Update depending on whether the id is zero. Deletion here
 * is a soft delete through is_deleted, and the readers skip deleted rows. The remaining methods
 * build dropdown lists, read code-generation settings and look up library links for a task list.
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
    public class CopmanyTasklistRepository : DapperRepository<CompanyTsklists>
    {
        public CopmanyTasklistRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public CopmanyTasklistRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        /// <summary>
        /// The brace tokens are not SQL; they mark where filter, ordering and paging text goes, and
        /// they need to stay when the query is edited.
        /// </summary>
        public override string selectSql =>
                   @"SELECT * from company_tasklists {where} {orderby} {page_offset} {page_limit};";

        public override string countSql =>
                    @"SELECT count(id) FROM company_tasklists {where};";

        /// <summary>
        /// now() fills create_date and last_update from the database clock, so the DateTime.Now
        /// values set in Upsertcompanytask do not reach those columns; RETURNING hands back the
        /// stored row.
        /// </summary>
        public override string insertSql =>
            @"INSERT INTO company_tasklists(title,description,assignment_type,estimated_time,priority,task_template_id,library_id,create_date,create_user,last_update,last_user,company_id,start_date,deadline,release_date,start_time,end_time,quality_value,comments,true_false,status,quality)
						VALUES (:title,:description,:assignment_type,:estimated_time,:priority,:task_template_id,:library_id,now(),:create_user,now(),:last_user,:company_id,:start_date,:deadline,:release_date,:start_time,:end_time,:quality_value,:comments,:true_false,:status,:quality)
                        RETURNING id,description,assignment_type,estimated_time,priority,task_template_id,title,library_id,create_date,create_user,last_update,last_user,company_id,start_date,deadline,release_date,start_time,end_time,quality_value,comments,true_false,status,quality;";

        /// <summary>
        /// Update writes only title, description, assignment_type, priority and status; every other
        /// column keeps its stored value.
        /// </summary>
        public override string updateSql =>
            @"UPDATE company_tasklists 
                            SET title=:title, description=:description, assignment_type=:assignment_type, priority=:priority ,status=:status
                         WHERE id=:id
                            RETURNING id,description,assignment_type,estimated_time,priority,task_template_id,title,library_id,is_active,create_date,create_user,last_update,last_user,company_id,start_date,deadline,release_date,status;";

        public override string deleteSql =>
            @"DELETE FROM company_tasklists WHERE id=:id;";

        /// <summary>
        /// A zero data.id inserts a new row owned by companyID, with personID as creator and last
        /// editor; any other id only refreshes last_update and last_user before Update. The entity
        /// from the base call is wrapped back into a CompanyTsklistsDetail.
        /// </summary>
        public CompanyTsklistsDetail Upsertcompanytask(CompanyTsklistsDetail data, int personID, int companyID)
        {
            CompanyTsklists Entity = new CompanyTsklists();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                Entity = new CompanyTsklists(data);
                Entity = base.Insert(Entity);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                Entity = new CompanyTsklists(data);
                Entity = base.Update(Entity);
            }

            return new CompanyTsklistsDetail(Entity);
        }

        /// <summary>
        /// Soft-deletes one task list. An id of zero skips the query, and the is_deleted = false
        /// condition makes a repeat call change nothing. The id is returned either way.
        /// </summary>
        public int DeleteLibrary(int question_group_id)
        {
            string sql = string.Empty;
            if (question_group_id != 0)
            {
                sql = string.Format("UPDATE company_tasklists SET is_deleted = true WHERE id = {0} and is_deleted = false;", question_group_id);
                base.ExecuteQuery(sql);

            }
            return question_group_id;
        }
        /// <summary>
        /// Maps the id and title of the company's non-deleted task lists of the given type to
        /// dropdown value and text.
        /// </summary>
        public List<Generic_DropdownList> GetLibraryList(int company_id, int type)
        {
            List<Generic_DropdownList> LibraryList = new List<Generic_DropdownList>();
            string sql = string.Format("SELECT id,title FROM company_tasklists WHERE company_id = {0} and is_deleted = false and type = {1};", company_id, type);
            List<TaskTemplateDetail> result = QueryContext<TaskTemplateDetail>(sql).ToList<TaskTemplateDetail>();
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
        /// Same mapping without the type filter.
        /// </summary>
        public List<Generic_DropdownList> GetDifficultyLevelList(int company_id)
        {
            List<Generic_DropdownList> LibraryList = new List<Generic_DropdownList>();
            string sql = string.Format("SELECT id,title FROM company_tasklists WHERE company_id = {0} and is_deleted = false;", company_id);
            List<TaskTemplateDetail> result = QueryContext<TaskTemplateDetail>(sql).ToList<TaskTemplateDetail>();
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
        /// Previews the next sequence number as the stored last value plus one, without changing
        /// the setting; for example, 41 gives 42.
        /// </summary>
        public List<TaskTemplate> Get_Code()
        {
            List<TaskTemplate> Detail = new List<TaskTemplate>();
            string sql = string.Format("SELECT question_library_code_prefix,(question_library_last_seq_no + 1) as question_library_last_seq_no FROM tasklist_generation_setting ;");
            return QueryContext<TaskTemplate>(sql).ToList<TaskTemplate>();
        }
        
        /// <summary>
        /// Reads the pair from cat_code_generation_setting, aliased to the question_library names
        /// so that it maps onto TaskTemplate.
        /// </summary>
        public List<TaskTemplate> Question_Get_Code()
        {
            List<TaskTemplate> Detail = new List<TaskTemplate>();
            string sql = string.Format("SELECT question_code_prefix as question_library_code_prefix,(question_last_seq_no + 1) as question_library_last_seq_no FROM cat_code_generation_setting ;");
            return QueryContext<TaskTemplate>(sql).ToList<TaskTemplate>();
        }
        

        /// <summary>
        /// Same soft delete as DeleteLibrary.
        /// </summary>
        public int DeleteAllTemplate(int id)
        {
            string sqlUpdate = string.Empty;
                
                if (id != 0)
                {
                    sqlUpdate = string.Format("UPDATE company_tasklists SET is_deleted = true WHERE id = {0} and is_deleted = false;", id);
                    base.ExecuteQuery(sqlUpdate);

                }
            return id;
        }

        /// <summary>
        /// Lib_id is a comma-separated id list: null counts as empty, entries are trimmed, and
        /// empty or non-digit entries are dropped, so " 3, x,12,," becomes "3,12". If nothing
        /// remains, an empty list is returned without a query.
        /// </summary>
        public List<TaskTemplateDetail> GetTaskTemplate(int company,string Lib_id)
        {
            List<TaskTemplateDetail> Detail = new List<TaskTemplateDetail>();
            string ids = string.Join(",", (Lib_id ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => s.Length > 0 && s.All(char.IsDigit)));
            if (ids.Length == 0)
            {
                return Detail;
            }
            string sql = string.Format("SELECT * FROM company_tasklists WHERE company_id = {0} and id in ({1}) and is_deleted = false ;", company,ids);
            return QueryContext<TaskTemplateDetail>(sql).ToList<TaskTemplateDetail>();
        }

        public CompanyTsklistsDetail GetTaskTemplatedetils(int company, int id)
        {
            // The INNER JOIN on create_user means a task list whose creator has no person row is
            // not found; null is returned when nothing matches.
            string sql = $@"SELECT ct.id,ct.quality,ct.title,ct.description,ct.status,ct.assignment_type,ct.start_date,ct.deadline,ct.release_date,ct.create_date,ct.task_template_id,ct.start_time,ct.end_time,ct.comments,ct.true_false ,p.first_name FROM company_tasklists ct INNER JOIN person p ON p.person_id = ct.create_user WHERE company_id = {company} and id= {id} and is_deleted = false ;";
            var result = QueryContext<CompanyTsklistsDetail>(sql).FirstOrDefault<CompanyTsklistsDetail>();
            if (result == null)
            {
                return null;
            }
            // A status with no TasklistStatus member gives its digits as the name, for example
            // "7".
            Enums.TasklistStatus p = (Enums.TasklistStatus)result.status;
            string status_name = p.ToString();
            result.statas_name = status_name;
            return result;


        }

        /// <summary>
        /// Lists the libraries linked to a task list, with each library's title as label and
        /// deleted links left out; a zero argument returns an empty list without a query.
        /// </summary>
        public List<TasklistLibraryDetail> GetExistingVisibleTo(int company_id, int que_id)
        {
            List<TasklistLibraryDetail> task_library = new List<TasklistLibraryDetail>();
            string sql = string.Empty;

            if (company_id != 0 && que_id != 0)
            {
                sql = string.Format("SELECT evu.library_id, p.title AS label FROM company_tasklists_add_library evu INNER JOIN tasklist_library p ON p.id = evu.library_id WHERE evu.company_id = {0} AND evu.company_tasklists_id = {1} AND evu.is_deleted = false", company_id, que_id);
                task_library = QueryContext<TasklistLibraryDetail>(sql).ToList<TasklistLibraryDetail>();
            }


            return task_library;
        }
        /// <summary>
        /// Reads template ids from task_template_add_library, where que_id is compared with
        /// library_id; a zero argument returns an empty list.
        /// </summary>
        public List<TasklistLibraryDto> GetExistingVisibleToApi(int company_id, int que_id)
        {
            List<TasklistLibraryDto> task_library = new List<TasklistLibraryDto>();
            string sql = string.Empty;

            if (company_id != 0 && que_id != 0)
            {
                sql = string.Format("SELECT evu.task_template_id FROM task_template_add_library evu  WHERE evu.company_id = {0} AND evu.library_id = {1} AND evu.is_deleted = false", company_id, que_id);
                task_library = QueryContext<TasklistLibraryDto>(sql).ToList<TasklistLibraryDto>();
            }            
            return task_library;
        }
    }
}

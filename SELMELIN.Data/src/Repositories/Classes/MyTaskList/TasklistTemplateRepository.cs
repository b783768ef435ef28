/*
 * Stores task templates in task_template and links each one to tasklist libraries through
 * task_template_add_library. Upserttemplate writes the template through the DapperRepository base,
 * then adds one link row per library listed in LibraryVisibleToUser. The two link readers look the
 * links up from either side. Deletion only sets is_deleted, and the other readers skip deleted
 * templates while building dropdown items or detail lists for one company. Get_Code and
 * Question_Get_Code read a code prefix and the next sequence number from two settings tables
 * without changing them.
 */
using System;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MyTaskList;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using Dapper;

namespace SELMELIN.Data.Repositories.Classes.MyTaskList
{
	
	/// <summary>
	/// Repository class for <see cref="TaskTemplate"/> class.
	/// </summary>
	public class TasklistTemplateRepository : DapperRepository<TaskTemplate>
	{
		public TasklistTemplateRepository(string connstr, string providerName, string keyColumn)
			: base(connstr, providerName, keyColumn) { }
        public TasklistTemplateRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

		#region RawQueries
			
		public override string selectSql
		{
			get
			{
				// Reads from task_template_view while countSql counts the base table, so a filter
				// used with both must name columns present in each.
				return @"SELECT * from task_template_view {where} {orderby} {page_offset} {page_limit};";
			}
		}
		
		public override string countSql
		{
			get
			{
				return "SELECT count(id) FROM task_template {where};";
			}
		}
		
		public override string insertSql
		{
			get
			{
				// create_date and last_update come from the database's now(), not from the values
				// Upserttemplate sets on the entity.
				return @"INSERT INTO task_template(title,description,assignment_type,estimated_time,priority,parent_task_id,lib_id,is_active,create_date,create_user,last_update,last_user,company_id,is_deleted,is_quality,is_time,is_status,is_date,comments,true_false,is_comments)
						VALUES (:title,:description,:assignment_type,:estimated_time,:priority,:parent_task_id,:lib_id,:is_active,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:is_quality,:is_time,:is_status,:is_date,:comments,:true_false,:is_comments)
                        RETURNING id,description,assignment_type,estimated_time,priority,parent_task_id,title,lib_id,is_active,create_date,create_user,last_update,last_user,company_id,is_deleted,is_quality,is_time,is_status,is_date,comments,true_false,is_comments;";
			}
		}
		
		public override string updateSql
		{
			get
			{
				// parent_task_id, company_id, is_deleted and the create_* columns are not in the
				// SET list, so an update keeps them. last_update again uses now().
				return @"UPDATE task_template 
                            SET title=:title, description=:description, assignment_type=:assignment_type, priority=:priority, lib_id=:lib_id, is_active=:is_active,is_quality=:is_quality,is_time=:is_time,is_status=:is_status,is_date=:is_date,comments=:comments,true_false=:true_false,estimated_time=:estimated_time,is_comments=:is_comments,last_update=now(),last_user=:last_user
                         WHERE id=:id
                            RETURNING id,description,assignment_type,estimated_time,priority,parent_task_id,title,lib_id,is_active,create_date,create_user,last_update,last_user,company_id,is_deleted,is_quality,is_time,is_status,is_date,comments,true_false,is_comments;";
			}
		}
		
		public override string deleteSql
		{
			get
			{
                return "DELETE FROM task_template WHERE id=:id;";
			}
		}

        #endregion RawQueries

        public TaskTemplateDetail Upserttemplate(TaskTemplateDetail data, int personID, int companyID)
        {
            var detailentity = new TaskTemplate();
            // An id of 0 is a new template: company, audit users and is_deleted = false are set
            // before the insert. Other ids go through updateSql.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                detailentity = new TaskTemplate(data);
                detailentity = this.Insert(detailentity);

                // Link rows need the new template's id, so they are written only after Insert
                // returns detailentity carrying it. is_deleted.ToString() yields True or False,
                // which the database reads as a boolean.
                if (data.LibraryVisibleToUser != null && data.LibraryVisibleToUser.Count > 0)
                {
                    string Query = string.Empty;
                    for (int i = 0; i < data.LibraryVisibleToUser.Count; i++)
                    {
                        Query = string.Format("INSERT INTO task_template_add_library(task_template_id, create_date, create_user, last_update, last_user, company_id, is_deleted, library_id) VALUES('" + detailentity.id + "',now(),'" + data.create_user + "',now(),'" + data.last_user + "','" + data.company_id + "','" + data.is_deleted.ToString() + "','" + data.LibraryVisibleToUser[i].library_id + "'); ");
                        ExecuteQuery(Query);
                    }
                }
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                detailentity = new TaskTemplate(data);
                detailentity = this.Update(detailentity);

                // Inserts a link row for each listed library under data.id and leaves links
                // already stored for the template as they are. An empty or null list adds nothing.
                if (data.LibraryVisibleToUser != null && data.LibraryVisibleToUser.Count > 0)
                {
                    string Query = string.Empty;
                    for (int i = 0; i < data.LibraryVisibleToUser.Count; i++)
                    {
                        Query = string.Format("INSERT INTO task_template_add_library(task_template_id, create_date, create_user, last_update, last_user, company_id, is_deleted, library_id) VALUES('" + data.id + "',now(),'" + personID + "',now(),'" + personID + "','" + companyID + "','" + data.is_deleted.ToString() + "','" + data.LibraryVisibleToUser[i].library_id + "'); ");
                        ExecuteQuery(Query);
                    }
                }
                
            }

            return new TaskTemplateDetail(detailentity);
        }

        public int Deletetemplate(int question_group_id)
        {
            var DeleteQuery = string.Empty;
            if (question_group_id != 0)
            {
                // The soft delete only touches a row that is not already deleted. An id of 0 runs
                // nothing, and the given id is returned either way.
                DeleteQuery = string.Format("UPDATE task_template SET is_deleted = true WHERE id = {0} and is_deleted = false;", question_group_id);
                ExecuteQuery(DeleteQuery);

            }
            return question_group_id;
        }

        public List<Generic_DropdownList> GetquestionLibraryList(int company_id,int type)
        {
            var List = new List<Generic_DropdownList>();
            // Filters on the type column as well as company and is_deleted, then maps id and title
            // to the dropdown's value and text.
            var Query = string.Format("SELECT id,title FROM task_template WHERE company_id = {0} and is_deleted = false and type = {1};", company_id,type);
            var ResultSet = QueryContext<TaskTemplateDetail>(Query).ToList();
            foreach (var item in ResultSet)
            {
                List.Add(new Generic_DropdownList { value = item.id, text = item.title });
            }
            return List;
        }

        public List<Generic_DropdownList> GetDifficultyLevelList(int company_id)
        {
            var List = new List<Generic_DropdownList>();
            // Uses the same mapping as GetquestionLibraryList but without a type filter, so every
            // live template of the company is listed.
            var Query = string.Format("SELECT id,title FROM task_template WHERE company_id = {0} and is_deleted = false;", company_id);
            var ResultSet = QueryContext<TaskTemplateDetail>(Query).ToList();
            foreach (var item in ResultSet)
            {
                List.Add(new Generic_DropdownList { value = item.id, text = item.title });
            }
            return List;
        }

        public List<TaskTemplate> Get_Code()
        {
            // Returns the stored last sequence number plus one, so 41 becomes 42. The table is
            // only read, so repeated calls give the same number, and every row of the settings
            // table is returned.
            var Query = string.Format("SELECT question_library_code_prefix,(question_library_last_seq_no + 1) as question_library_last_seq_no FROM tasklist_generation_setting ;");
            var ResultSet = QueryContext<TaskTemplate>(Query);
            return ResultSet.ToList();

        }

        public List<TaskTemplate> Question_Get_Code()
        {
            // Aliases the question columns to the task-library names so the rows map onto the same
            // TaskTemplate properties as Get_Code.
            var Query = string.Format("SELECT question_code_prefix as question_library_code_prefix,(question_last_seq_no + 1) as question_library_last_seq_no FROM cat_code_generation_setting ;");
            var ResultSet = QueryContext<TaskTemplate>(Query);
            return ResultSet.ToList();

        }


        public int DeleteAllTemplate(int id)
        {
            var DeleteQuery = string.Empty;
            if (id != 0)
            {
                // Same soft delete as Deletetemplate: only a row with this id that is not already
                // deleted changes.
                DeleteQuery = string.Format("UPDATE task_template SET is_deleted = true WHERE id = {0} and is_deleted = false;", id);
                ExecuteQuery(DeleteQuery);

            }
            return id;
        }

        /// <summary>
        /// Lib_id is a comma-separated list. Entries that do not parse as a long are dropped; for
        /// example, "3, x,7" becomes "3,7". If nothing survives, an empty list is returned without querying.
        /// </summary>
        public List<TaskTemplateDetail> GetTaskTemplate(int company, string Lib_id)
        {
            // long.TryParse also accepts a leading sign, so "-3" is kept. Duplicate ids are kept
            // too, and the IN list simply matches them once.
            var idList = string.Join(",", (Lib_id ?? string.Empty).Split(',').Select(s => s.Trim()).Where(s => { long n; return long.TryParse(s, out n); }));
            if (idList.Length == 0)
                return new List<TaskTemplateDetail>();
            var Query = string.Format("SELECT * FROM task_template WHERE company_id = {0} and id in ({1}) and is_deleted = false ;", company, idList);
            var output = QueryContext<TaskTemplateDetail>(Query);

            return output.ToList();
        }

        public TaskTemplateDetail GetTaskTemplatedetils(int company, int id)
        {
            // Returns null when the id belongs to another company or is soft-deleted.
            var Query = string.Format("SELECT * FROM task_template WHERE company_id = {0} and id= {1} and is_deleted = false ;", company,id);
            return QueryContext<TaskTemplateDetail>(Query).FirstOrDefault();
        }

        public List<TasklistLibraryDetail> GetExistingVisibleTo(int company_id, int que_id)
        {
            var list = new List<TasklistLibraryDetail>();
            var Query = string.Empty;
            // Both ids must be nonzero; otherwise an empty list comes back without a query. que_id
            // is the template id, and the join supplies each library's title as label.
            if (company_id != 0 && que_id != 0)
            {
                Query = string.Format("SELECT evu.library_id, p.title AS label FROM task_template_add_library evu INNER JOIN tasklist_library p ON p.id = evu.library_id WHERE evu.company_id = {0} AND evu.task_template_id = {1} AND evu.is_deleted = false", company_id, que_id);
                list = QueryContext<TasklistLibraryDetail>(Query).ToList();
            }

            return list;
        }

        public List<TasklistLibraryDto> GetExistingVisibleToApi(int company_id, int que_id)
        {
            var list = new List<TasklistLibraryDto>();
            var Query = string.Empty;
            if (company_id != 0 && que_id != 0)
            {
                // Here que_id is compared with library_id, so this returns the ids of templates
                // linked to one library, the reverse of GetExistingVisibleTo.
                Query = string.Format("SELECT evu.task_template_id FROM task_template_add_library evu  WHERE evu.company_id = {0} AND evu.library_id = {1} AND evu.is_deleted = false", company_id, que_id);
                list = QueryContext<TasklistLibraryDto>(Query).ToList();
            }

            return list;
        }
    }
}

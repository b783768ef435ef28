/*
 * Search and lookup queries behind task targeting, questionnaire setup and messaging, added to the
 * shared SearchEngine class. Most methods build SQL text with string.Format, run it through a new
 * SQLExecute opened from ConnectionHelpers, and map the rows to TaskBuildTargetDTO,
 * Generic_ListItem or view objects. The messaging methods instead go through the db context,
 * either calling the search_messages and search_conversations database functions or handing
 * filtered queryables to Search. Every method except SearchGKApprovalView catches exceptions, logs
 * them through ErrorHandler and returns null. Callers must therefore tell null (failure) apart
 * from an empty list (no match).
 */
using Binarytree.Data;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data
{
   public partial class SearchEngine
    {
        /// <summary>
        /// Returns store, store-area and store-group choices whose text or code contains the search
        /// text. Each value carries a type prefix: "s_" for stores, "a_" for areas and "g_" for
        /// groups, followed by the row id. Only stores are filtered on active=true, and only stores
        /// are also matched on their code. A null or empty param matches everything, because the
        /// patterns become '%%'.
        /// </summary>
        public List<TaskBuildTargetDTO> SearchOperatingHoursStores(string param, int companyID)
        {
            try
            {
                if (string.IsNullOrEmpty(param))
                {
                    param = string.Empty;
                }
                else
                {
                    // Doubles single quotes so that a quote in the search text stays inside the
                    // '%...%' SQL literals.
                    param = param.Replace("'", "''");
                }

                var q = string.Format(@" select 's_'||store_id as value,
											                                    store_code||' - '||description as text
									                            from company_stores
								                                where active=true
									                            AND company_id = {1}
                                                                   AND (lower(description) like '%{0}%' or lower(store_code) like '%{0}%')
								                                UNION
											                        select 'a_'||store_area_id as value,
														                    area_code ||' - '|| description as text
												                        from company_store_area
											                            where company_id = {1} AND lower(description) like '%{0}%'
                                                                UNION
                                                                    SELECT 'g_' || store_group_id AS VALUE,
                                                                           group_code || ' - ' || description AS TEXT
                                                                    FROM company_store_group
                                                                    WHERE company_id = {1}
                                                                    AND LOWER (description) LIKE '%{0}%'", param.ToLower(), companyID.ToString());

                // With no search text, the whole union is wrapped in a subquery and cut to 20
                // rows. A non-empty search returns every match.
                if (string.IsNullOrEmpty(param)) { q = string.Format(@"select * from ({0}) x limit 20;", q); }

                List<TaskBuildTargetDTO> res = new List<TaskBuildTargetDTO>();

                String description = "All Stores";

                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    res = exe.Query<TaskBuildTargetDTO>(q);
                }

                // Group rows are moved to the top. Ids are numeric, so only the "g_" prefix
                // contains a "g". The LINQ sort is stable, so stores and areas keep the order the
                // query returned.
                res = res.OrderByDescending(u => u.value.Contains("g")).ToList();

                // A synthetic "All Stores" entry with value "s_-1" is put first when the search is
                // empty or is part of "all stores". For example, "all" or "stor" add it, but
                // "north" does not.
                if (description.ToLower().Contains(param.ToLower()) || string.IsNullOrEmpty(param))
                {
                    res.Insert(0, new TaskBuildTargetDTO { value = "s_-1", text = description });
                }




                return res;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchTaskStoreTargets", "Search Parameter: " + param);
                return null;
            }
        }

        /// <summary>
        /// Lists the prefixed store ids ("s_" plus store_id) of every store in a group, limited to
        /// the given company. long.Parse makes the group id enter the SQL as a number. A
        /// non-numeric or null id throws, is logged, and returns null.
        /// </summary>
        public List<string> SearchStoreGroupTargets(string store_group_id, int companyID)
        {
            try
            {
                var q = string.Format(@"SELECT 's_' || store_id
                                                FROM company_stores
                                                WHERE store_id IN (SELECT store_id FROM company_store_group_stores WHERE store_group_id = {0})
                                                AND company_id = {1}
			                                    ;", long.Parse(store_group_id), companyID.ToString());

                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return exe.Query<string>(q);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchStoreGroupTargets", "Search Parameter: " + store_group_id);
                return null;
            }
        }

        /// <summary>
        /// Builds an approval view for one task action. It loads its top-level tasks
        /// (parent_task_id = 0), each task's direct subtasks, and the action's support material.
        /// There is no try/catch, so database errors reach the caller.
        /// </summary>
        public GKApprovalsView SearchGKApprovalView(int task_action_id, int companyID)
        {
            GKApprovalsView res = new GKApprovalsView();
            List<TaskActionTask> task_result = new List<TaskActionTask>();
            List <TaskActionSupportMaterial> taskActionSupport = new List<TaskActionSupportMaterial>();
            // Kept in step with the foreach so that task_result[taskIndex] is always the current
            // task.
            int taskIndex = 0;
            var q = string.Format(@"SELECT * from task_action_task WHERE task_action_id=" + task_action_id + " AND parent_task_id = 0 AND company_id = " + companyID + "");
            var supportMaterialQuery = string.Format(@"SELECT * from task_action_support_material WHERE task_action_header_id=" + task_action_id + " AND company_id = " + companyID + "");
       
            using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                
                task_result = exe.Query<TaskActionTask>(q);
                foreach (TaskActionTask task in task_result)
                {
                    string subtaskQuery = string.Format(@"SELECT * from task_action_task WHERE task_action_id=" + task_action_id + " AND parent_task_id=" + task.task_id + " AND company_id = " + companyID + "");
                     task_result[taskIndex].subtasks = exe.Query<TaskActionTask>(subtaskQuery);
                    // Support material is only read inside the loop, so an action with no
                    // top-level tasks returns an empty support_material list.
                    taskActionSupport = exe.Query<TaskActionSupportMaterial>(supportMaterialQuery);
                    foreach (TaskActionTask subTask in task_result[taskIndex].subtasks)
                    {
                        // Subtasks take on their parent's priority, overwriting whatever priority
                        // was stored on the subtask row.
                        subTask.priority = task.priority;
                    }
                    taskIndex++;
                }
                 
            }
            res.support_material = taskActionSupport;
            res.task = task_result;
            res.task_action_id = task_action_id;
            res.company_id = companyID;
           
            return res;
        }

        /// <summary>
        /// Finds people of the company, matched on username, employee code, first name or last
        /// name, and limited to one store_id. The value is the bare person_id with no prefix, and
        /// the text is "first last code". A null param returns an empty list rather than null.
        /// </summary>
        public List<POCOs.TaskBuildTargetDTO> SearchTaskUserTargetsByStoreID(string param, int companyID, int store_id)
        {
            try
            {
                List<POCOs.TaskBuildTargetDTO> res = null;

                if (param == null) { return new List<POCOs.TaskBuildTargetDTO>(); }

                param = param.Replace("'", "''");

                // The join to company_stores is on company_id only, and the store_id condition is
                // what picks the store. The store id is compared as a quoted text literal.
                var q = string.Format(@"select u.person_id as value,  u.first_name || ' ' || u.last_name || ' ' || u.employee_code  as text FROM person u INNER JOIN company_people r ON u.person_id = r.person_id join company_stores on company_stores.company_id = r.company_id WHERE r.company_id = {1} AND (lower(username) like '%{0}%' or lower(employee_code) like '%{0}%' or lower(first_name) like '%{0}%' or lower(last_name) like '%{0}%') and store_id = '{2}'",
                                                                                   param.ToLower(), companyID.ToString(), store_id);

                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    res = exe.Query<TaskBuildTargetDTO>(q);
                }
                return res;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchTaskUserTargets", "Search Parameter: " + param);
                return null;
            }
        }


        /// <summary>
        /// Searches three kinds of message or task recipients in one union. Users ("u_" +
        /// person_id) are matched on username or employee code. Roles ("r_" + role_id) are matched
        /// on description, and tags ("t_" + tag_id) on title or description. Each text is labelled
        /// "User : ", "Role : " or "Tag : ". A null param returns an empty list, and an empty param
        /// matches all rows.
        /// </summary>
        public List<POCOs.TaskBuildTargetDTO> SearchTaskUserTargets(string param, int companyID)
        {
            try
            {
                if (param == null) { return new List<POCOs.TaskBuildTargetDTO>(); }

                param = param.Replace("'", "''");

                var q = string.Format(@"select 'u_'||u.person_id as value, ( 'User : ' || u.employee_code || '-' || u.last_name || ' ' || u.first_name ) as text FROM person u INNER JOIN company_people r ON u.person_id = r.person_id WHERE company_id = {1} AND (lower(username) like '%{0}%' or lower(employee_code) like '%{0}%')
                                              UNION
                                              select 'r_'||role_id as value, 'Role : ' || description as text from company_role where company_id = {1} AND lower(description) like '%{0}%'
                                               UNION
                                                SELECT 't_' || tag_id AS VALUE , 'Tag : ' || description AS TEXT FROM company_tag WHERE company_id = {1} AND ( LOWER (title) LIKE '%{0}%' OR LOWER (description) LIKE '%{0}%' )",
                                                                                   param.ToLower(), companyID.ToString());

                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return exe.Query<TaskBuildTargetDTO>(q);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchTaskUserTargets", "Search Parameter: " + param);
                return null;
            }
        }

       

        /// <summary>
        /// Returns company members as id/description pairs. The description is "employee_code -
        /// username - last first", and only that combined text is searched. The inner select builds
        /// it before the LIKE, so one pattern covers all four fields. An empty or null search
        /// returns the first 20 members.
        /// </summary>
        public List<POCOs.Generic_ListItem> SearchCompanyUsersByParam(string param, int companyID)
        {
            try
            {
                if (string.IsNullOrEmpty(param)) { param = string.Empty; } else { param = param.Replace("'", "''"); }

                var q = string.Format(@"select person_id as id,description
											from (
												select p.person_id, p.employee_code||' - '||p.username||' - '||p.last_name||' '||p.first_name as description
												from person p join company_people cp on p.person_id = cp.person_id
												where cp.company_id={1} ) x
											where lower(x.description) like '%{0}%'", param.ToLower(), companyID.ToString());

                if (string.IsNullOrEmpty(param)) { q = string.Format(@"SELECT * FROM ({0}) x LIMIT 20;", q); }

                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return exe.Query<POCOs.Generic_ListItem>(q);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchCompanyUsersByParam", "Search Parameter: " + param + " ,CompanyID:" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Searches question templates by template description, question type name or category
        /// name. The type names come from the 'en' translation. A null param throws at the Replace,
        /// is logged, and returns null.
        /// </summary>
        public List<POCOs.Generic_ListItem> SearchQuestionTemplates(string param, int companyId)
        {
            try
            {
                param = param.Replace("'", "''");

                // The category suffix is added only when a category exists. This gives "Type -
                // Template (Category)" or just "Type - Template". Because of the LEFT JOINs, a
                // template without a translation or category is still returned when its own
                // description matches.
                var q = string.Format(@"SELECT qqt.questionnaire_question_template_id as customid,
										qqtt.type_name||' - '||qqt.description ||
										case when qqtc.description IS NULL then '' ELSE  ' (' || COALESCE(qqtc.description, '') || ')' END as description
										FROM questionnaire_question_template qqt
										LEFT JOIN sys_questionnaire_question_type_translation qqtt
										ON qqt.question_type = qqtt.type_id AND language = 'en'
										LEFT JOIN questionnaire_question_template_category qqtc
										ON qqt.questionnaire_question_template_category_id = qqtc.questionnaire_question_template_category_id
										WHERE LOWER(qqt.description) LIKE LOWER('%{0}%') OR
										LOWER(qqtt.type_name) LIKE LOWER('%{0}%') OR
										LOWER(qqtc.description) LIKE LOWER('%{0}%')", param);

                List<POCOs.Generic_ListItem> res = new List<POCOs.Generic_ListItem>();

                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    res = exe.Query<POCOs.Generic_ListItem>(q);
                }

                // The id field is overwritten with the row position 0..n-1. The database key stays
                // in customid, and the list index becomes the item id callers see.
                for (int i = 0; i < res.Count; i++)
                {
                    res[i].id = i;
                }

                return res;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchQuestionTemplates", "Search Parameter: " + param);
                return null;
            }
        }

        /// <summary>
        /// Reads the categories text stored on one questionnaire and passes it to
        /// SearchQuestionnairesCategoriesByQuestID. The ids of the result are then renumbered
        /// 0..n-1. An unknown questionnaire id gives an empty list.
        /// </summary>
        public List<POCOs.Generic_ListItem> SearchQuestionnairesCategoriesByQuestionnaireID(int questID, int companyID)
        {
            try
            {
                var q = string.Format(@"select p.categories description
                                                from questionnaire p
                                                where p.questionnaire_id = {0}
                                                limit 1", questID);


                List<POCOs.Generic_ListItem> technicalCategories = new List<POCOs.Generic_ListItem>();
                List<POCOs.Generic_ListItem> res = new List<POCOs.Generic_ListItem>();

                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    technicalCategories = exe.Query<POCOs.Generic_ListItem>(q);

                    if (technicalCategories.Count != 0)
                    {
                        // This second lookup runs while the outer SQLExecute is still open inside
                        // the using block.
                        res = SearchQuestionnairesCategoriesByQuestID(technicalCategories[0].description, companyID);
                    }
                }

                for (int i = 0; i < res.Count; i++)
                {
                    res[i].id = i;
                }

                return res;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchQuestionnairesCategoriesByQuestionnaireID", "Questionnaire ID: " + questID);
                return null;
            }
        }

        /// <summary>
        /// Turns a questionnaire's comma-separated target_stores text back into named items: stores
        /// as "s_" + id and store groups as "d_" + id. Each id is tested with two LIKE patterns,
        /// one for the last token and one for a token followed by a comma. For "s_3,d_7", store 3
        /// matches '%s_3,%' and group 7 matches '%d_7'.
        /// </summary>
        public List<POCOs.Generic_ListItem> SearchQuestionnairesStoresTargetByQuestID(int questID, int companyID)
        {
            try
            {
                var q = string.Format(@"select 's_'||cs.store_id customid,cs.description
                                               from company_stores cs
                                                    where (select target_stores from questionnaire where questionnaire_id = {0} AND company_id = {1} limit 1) like '%s_'||cs.store_id::character varying
                                                        OR (select target_stores from questionnaire where questionnaire_id = {0} AND company_id = {1} limit 1) like '%s_'||cs.store_id::character varying||',%'
                                            UNION
                                                select 'd_'||csg.store_group_id customid,csg.description
                                                from company_store_group csg
                                                    where (select target_stores from questionnaire where questionnaire_id = {0} AND company_id = {1} limit 1) like '%d_'||csg.store_group_id::character varying
                                                    OR (select target_stores from questionnaire where questionnaire_id = {0} AND company_id = {1} limit 1) like '%d_'||csg.store_group_id::character varying||',%'", questID, companyID);

                List<POCOs.Generic_ListItem> res = new List<POCOs.Generic_ListItem>();

                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    res = exe.Query<POCOs.Generic_ListItem>(q);
                }

                for (int i = 0; i < res.Count; i++)
                {
                    res[i].id = i;
                }

                return res;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchQuestionnairesStoresTargetByQuestID", "Questionnaire ID: " + questID);
                return null;
            }
        }

        /// <summary>
        /// Returns the notification targets of a questionnaire. Rows with target_type 10 are joined
        /// to person and shown as "User : username (email)", with the email in code. Rows with
        /// target_type 20 are joined to company_role and shown as "Role : description", with the
        /// role id as text in code. The target type itself is returned in custom_int_id.
        /// </summary>
        public List<POCOs.Generic_ListItem> SearchQuestionnairesMailTargetByQuestID(int questID, int companyID)
        {
            try
            {
                var q = string.Format(@"SELECT 'u_' || qn.target_id customid,'User : ' || p.username || ' (' || p.email || ')' description,
                                               p.email code,qn.target_type custom_int_id
                                               FROM questionnaire_notifier qn
                                               INNER JOIN person p ON p.person_id = qn.target_id
                                               WHERE qn.questionnaire_id = {0} AND qn.company_id = {1} AND qn.target_type = {2}
                                               UNION
                                               SELECT 'r_' || qn.target_id customid,'Role : ' || r.description description,
                                               r.role_id::TEXT code,qn.target_type custom_int_id
                                               FROM questionnaire_notifier qn
                                               INNER JOIN company_role r ON r.role_id = qn.target_id
                                               WHERE qn.questionnaire_id = {0} AND qn.company_id = {1} AND qn.target_type = {3};", questID, companyID, 10, 20);

                List<POCOs.Generic_ListItem> res = new List<POCOs.Generic_ListItem>();

                using (SQLExecute exe = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    res = exe.Query<POCOs.Generic_ListItem>(q);
                }

                for (int i = 0; i < res.Count; i++)
                {
                    res[i].id = i;
                }

                return res;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchQuestionnairesMailTargetByQuestID", "Questionnaire ID: " + questID);
                return null;
            }
        }

        /// <summary>
        /// Builds one SQL condition string from the paging filters. It passes that string, together
        /// with the current user and folder, to the search_messages database function twice: once
        /// for the requested page and once, without a limit, to count rows. It returns the page
        /// count, the row count and the rows as an anonymous object.
        /// </summary>
        public object SearchMessages(LoginInfo LoginUser, PagingQuery Paging)
        {
            try
            {
                int sfolderId = 1;
                // Starting from "1=1" lets every filter below be appended as " and ...", whatever
                // filters are present.
                string sfilter = "1=1";
                string srcdateformat = SELMELIN.Utilities.languagefunctions.convertDateFormat_ClnToSrv("dd/MM/yyyy");
                // Fixed time-zone value passed to TimeConvert_UserToServer for every date filter.
                string stimezone = "1430";
                foreach (FilterNode filter in Paging.filter)
                {
                    switch (filter.key)
                    {
                        case "folder_id":
                            sfolderId = int.Parse(filter.value);
                            // Folder 1 restricts to messages where the logged-in user is a
                            // recipient, and folder 3 to messages where they are the sender. Any
                            // other folder id adds no person condition but is still passed to
                            // search_messages.
                            if (sfolderId == 1) { sfilter += " and receipient.person_id = " + LoginUser.person_id + " "; }
                            if (sfolderId == 3) { sfilter += " and sender.person_id = " + LoginUser.person_id + " "; }
                            break;
                        case "sendername":
                            // Quotes are doubled here because sfilter is later placed inside a
                            // single-quoted argument of search_messages. The database function
                            // therefore receives single quotes.
                            var sname = @"(select sender.first_name || (SELECT CAST('' '' AS VARCHAR) AS EmptyStringColumn FROM company LIMIT 1) || sender.last_name)::character varying";
                            sfilter += " and LOWER(" + sname + ") like ''%" + EscapeSqlValue(filter.value) + "%'' ";
                            break;
                        case "allrecipientsname":
                            var rname = @"(select recp.first_name || (SELECT CAST('' '' AS VARCHAR) AS EmptyStringColumn FROM company LIMIT 1) || recp.last_name from person as recp where recp.person_id::character varying in (messaging_message.recipients))::character varying";
                            sfilter += " and LOWER(" + rname + ") like ''%" + EscapeSqlValue(filter.value) + "%'' ";
                            break;
                        case "subject":
                            sfilter += " and LOWER(messaging_message.subject) like ''%" + EscapeSqlValue(filter.value) + "%'' ";
                            break;
                        case "messagedate":
						   // A date filter keeps only the day. The day is taken at midnight, moved
						   // to server time, and compared with create_date as a "DD MM YYYY" date.
						   // "equal/greater" and "equal/smaller" set lower and upper bounds, and
						   // other marks add nothing.
						   if (filter.mark == "equal/greater")
							{
							System.DateTime dt1 = SELMELIN.Utilities.languagefunctions.parseDate(filter.value, srcdateformat);
							System.DateTime dtClient = new DateTime(dt1.Year, dt1.Month, dt1.Day, 0, 0, 0);
							// Put it in server time
							System.DateTime dtServer = SELMELIN.Utilities.WebFunctions.TimeConvert_UserToServer(stimezone, dtClient, dtClient.TimeOfDay);
							string strdate = dtServer.Day.ToString("D2") + " " + dtServer.Month.ToString("D2") + " " + dtServer.Year.ToString("D4");
							sfilter += " and messaging_message.create_date >= to_date(''" + strdate + "'', ''DD MM YYYY'')";
							}
						if (filter.mark == "equal/smaller")
							{
							System.DateTime dt1 = SELMELIN.Utilities.languagefunctions.parseDate(filter.value, srcdateformat);
							System.DateTime dtClient = new DateTime(dt1.Year, dt1.Month, dt1.Day, 0, 0, 0);
							// Put it in server time
							System.DateTime dtServer = SELMELIN.Utilities.WebFunctions.TimeConvert_UserToServer(stimezone, dtClient, dtClient.TimeOfDay);
							string strdate = dtServer.Day.ToString("D2") + " " + dtServer.Month.ToString("D2") + " " + dtServer.Year.ToString("D4");
							sfilter += " and messaging_message.create_date <= to_date(''" + strdate + "'', ''DD MM YYYY'')";
							}
						break;
                    }
                }

                // The row offset of the page, based on pageIndex counting from 1. For pageSize
                // "10" and pageIndex "3", the offset is 20. For "ALL" it is 0, and the limit text
                // becomes " LIMIT ALL OFFSET 0".
                int pgOffset = Paging.pageSize != "ALL" ? (Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1)) : 0;

                string param = "";
                param += "'" + CurrentProfile.LoginUser.person_id + "'";
                param += ", '" + sfolderId + "' ";
                param += ", '" + sfilter + "' ";
                param += ",' LIMIT " + Paging.pageSize + " OFFSET " + pgOffset + "' ";

                string countParam = "";
                countParam += "'" + CurrentProfile.LoginUser.person_id + "'";
                countParam += ", '" + sfolderId + "' ";
                countParam += ", '" + sfilter + "' ";
                // The count call passes an empty limit argument, so count(*) covers every matching
                // message, not just the page.
                countParam += ", '' ";

                List<message_vm> all = new List<message_vm>();
                int rCount = 0;
                all = db.Database.SqlQuery<message_vm>("select * from search_messages(" + param + ")").ToList();
                rCount = db.Database.SqlQuery<int>("select count(*) from search_messages(" + countParam + ")").ToList()[0];
                int rem = 0;
                int pgCount = rCount;
                if (Paging.pageSize != "ALL")
                {
                    // Page count rounded up. 45 rows at page size 10 give 4 full pages plus
                    // remainder 5, so 5 pages. With "ALL", pgCount stays equal to the row count.
                    pgCount = rCount / Convert.ToInt32(Paging.pageSize);
                    Math.DivRem(rCount, Convert.ToInt32(Paging.pageSize), out rem);
                    if (rem > 0) { pgCount++; }
                }

                return new { pageCount = pgCount, rowCount = rCount, data = all };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:SearchNotifications", "Filters" + Paging.filter);
                return null;
            }
        }

        /// <summary>
        /// Returns messaging roles through Search, sorted by "code". It first appends a company_id
        /// filter to the caller's Paging.filter, which changes that object for the caller too. With
        /// no search term, the base queryable is all messaging_roles.
        /// </summary>
        public object MessagesRoles(LoginInfo LoginUser, PagingQuery Paging, string searchterm)
        {
            try
            {
                Paging.filter.Add(new FilterNode { value = LoginUser.company.ToString(), mark = "equals", key = "company_id" });
                var allrolesearch = db.messaging_roles.AsQueryable();
                if (searchterm != null && searchterm != "")
                {
                    // A leading '*' switches to a contains match on the rest of the term. For
                    // example, "*ops" finds "devops". Without it, code or description must start
                    // with the term. Both branches also restrict to the login company.
                    if (searchterm[0] == '*')
                    {
                        searchterm = searchterm.Substring(1, searchterm.Length - 1);
                        allrolesearch = db.messaging_roles.Where(p => p.company_id == LoginUser.company && (p.code.ToLower().Contains(searchterm.ToLower()) || p.description.ToLower().Contains(searchterm.ToLower())));
                    }
                    else
                    {
                        allrolesearch = db.messaging_roles.Where(p => p.company_id == LoginUser.company && (p.code.ToLower().StartsWith(searchterm.ToLower()) || p.description.ToLower().StartsWith(searchterm.ToLower())));
                    }
                }
                return Search<EntityModels.messaging_roles>(Paging, allrolesearch, "code");
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:MessagesRoles", "Filters" + Paging.filter);
                return null;
            }
        }
	   /// <summary>
	   /// Returns the people assigned to one messaging role, sorted by first_name through Search.
	   /// query must hold the numeric role id. A non-numeric value throws, is logged, and returns
	   /// null, while a null string converts to 0.
	   /// </summary>
	   public object MessagesRolesPeople(LoginInfo LoginUser, PagingQuery Paging, string query)
        {
            try
            {
                int role_id = System.Convert.ToInt32(query);
                // The Any check returns no people unless the role belongs to the login company.
                // The join then swaps each role-person link for its person row.
                var people = db.messaging_roles_people.Where(o => o.role_id == role_id && db.messaging_roles.Any(r => r.role_id == role_id && r.company_id == LoginUser.company)).Join(db.person, o => o.person_id, p => p.person_id, (o, p) => p);
                
                return Search<EntityModels.person>(Paging, people, "first_name");
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:MessagesRolesPeople", "Filters" + Paging.filter);
                return null;
            }
        }

		/// <summary>
		/// Loads every conversation of a person from search_conversations and reorders them. It
		/// then fills a readable last-activity text and returns the rows with row and page counts.
		/// </summary>
		public object search_conversations(PagingQuery Paging, int person_id)
        {
            try
            {

                var allMessages = db.Database.SqlQuery<ConvConversation>("select * from search_conversations(" + person_id.ToString() + ")").ToList();
                int rCount = db.Database.SqlQuery<int>("select count(*) from search_conversations(" + person_id.ToString() + ")").ToList()[0];
                int rem = 0;
                int pgCount = rCount;

                // Conversations whose last_msg_id is 0 are placed first, followed by all others,
                // each group in the order the function returned.
                var convWithMessages = allMessages.Where(s => s.last_msg_id == 0).ToList();
                var convWithoutMessages = allMessages.Where(s => s.last_msg_id != 0).ToList();

                List<ConvConversation> MsgsList = new List<ConvConversation>();
                MsgsList.AddRange(convWithMessages);
                MsgsList.AddRange(convWithoutMessages);
                foreach (ConvConversation s in MsgsList)
                {
                    // The stored date and time-of-day are merged into one DateTime and shown as
                    // "yyyy/MM/dd HH:mm". For example, 14:05 is added to the date at midnight.
                    s.last_activity_date = s.last_activity_date.Add(s.last_activity_time);
                    s.last_activity_date_descr = string.Format("{0:yyyy/MM/dd HH:mm}", s.last_activity_date);
                }
                allMessages = MsgsList;
                


                if (Paging.pageSize != "ALL")
                {
                    // Same rounding-up page count as in SearchMessages. The data list, however,
                    // holds every conversation, since no offset or limit is applied here.
                    pgCount = rCount / Convert.ToInt32(Paging.pageSize);
                    Math.DivRem(rCount, Convert.ToInt32(Paging.pageSize), out rem);
                    if (rem > 0) { pgCount++; }
                }

                return new { pageCount = pgCount, rowCount = rCount, data = allMessages };
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SearchEngine:search_conversations", "person_id:" + person_id);
                return null;
            }
        }


    }
}

/*
 * Supplies the SQL text that a Dapper-based base repository uses to read, count, insert, update
 * and delete rows of company_task_material, keyed by material_id. It also copies one
 * support-material file from a task action onto the tasks that action produced for a chosen
 * employee, store or area. It first resolves the target task ids. Then, for each task, it inserts
 * a new material row and reads the file bytes back, pairing them with the new id. Text values are
 * embedded in the SQL through ToStringLiteral, and numbers are embedded directly.
 */
using System;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Tasks;
using static SELMELIN.POCOs.Enums;
using System.Linq;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories
{
    public  class TaskMaterialRepository : DapperRepository<POCOs.Tasks.TaskMaterial>
    {
        public TaskMaterialRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public TaskMaterialRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// The {where} and {orderby} tokens stay in the text as placeholders, and every select
        /// reads file_data along with the descriptive columns.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @" SELECT material_id,file_data,task_id,file_extension,file_name,create_date,create_user,last_update,last_user,company_id,is_action_overview
                        FROM company_task_material {where} {orderby} ";
            }
        }

        public override string countSql
        {
            get
            {
                return @" SELECT count(*)
                        FROM company_task_material {where} {orderby} ";
            }
        }


        public override string insertSql
        {
            get
            {
                // create_date and last_update come from the database's now(), so client clocks
                // play no part, and RETURNING hands back the generated material_id together with
                // the stored values.
                return @"   INSERT INTO company_task_material(task_id,file_extension,file_data,file_name,create_date,create_user,last_update,last_user,company_id,is_action_overview)
                            VALUES (:task_id,:file_extension,:file_data,:file_name, now(),:create_user,now(),:last_user,:company_id,:is_action_overview)
                            RETURNING material_id,file_extension,file_data,file_name,create_date,create_user,last_update,last_user,company_id,is_action_overview
                             ";
            }
        }

        public override string updateSql
        {
            get
            {
                // file_name, create_date and create_user are absent from the SET list, so an
                // update leaves them as first written, and material_id is both assigned and
                // matched on, so it keeps its value.
                return @"
                        UPDATE company_task_material
                        SET
                        task_id  =:task_id,
                        material_id  =:material_id,
                        file_extension  =:file_extension,
                        file_data  =:file_data,                        
                        last_update  =now(),
                        last_user  =:last_user,
                        company_id  =:company_id,
                        is_action_overview =:is_action_overview
                        WHERE material_id = :material_id
                        ";
            }
        }

        public override string deleteSql
        {
            get { return @"
                    DELETE FROM company_task_material WHERE material_id = :material_id
                "; }
        }

        /// <summary>
        /// Returns one ReturningMaterial per matched task, each carrying the newly inserted
        /// material_id and the copied file_data, and targetType picks which join narrows the
        /// action's tasks down to those matching targetCode.
        /// </summary>
        public List<ReturningMaterial> CopyTaskActionMaterialToTarget(int taskActionID, SmartAttachDistributionHelper helper, int personID, int companyID)
        {
            string query = string.Empty;
            List<int> targetTasksIDs = new List<int>();
            switch (helper.targetType)
            {
                case TargetType.Employee:
                    query = string.Format(@"SELECT distinct(task.task_id)
												FROM company_task task
												JOIN task_action_header action ON task.task_action_header_id = action.task_action_id
												JOIN company_task_assignee assignee ON assignee.task_id = task.task_id
												JOIN person p ON assignee.person_id = p.person_id
												WHERE action.task_action_id={0} AND p.employee_code={1};", taskActionID, ToStringLiteral(helper.targetCode));
                    break;

                case TargetType.Store:
                    query = string.Format(@"SELECT distinct(task.task_id)
												FROM company_task task
												JOIN task_action_header action ON task.task_action_header_id = action.task_action_id
												JOIN company_stores store ON task.store_id = store.store_id
												WHERE action.task_action_id={0} AND store.store_code={1};", taskActionID, ToStringLiteral(helper.targetCode));
                    break;

                case TargetType.Area:
                    query = string.Format(@"SELECT distinct(task.task_id)
												FROM company_task task
												JOIN task_action_header action ON task.task_action_header_id = action.task_action_id
												JOIN company_stores store ON task.store_id = store.store_id
												JOIN company_store_area_stores csas ON csas.store_id = store.store_id
												JOIN company_store_area csa ON csa.store_area_id = csas.store_area_id
												WHERE action.task_action_id={0} AND csa.area_code={1};", taskActionID, ToStringLiteral(helper.targetCode));
                    break;

                // For Unassigned and any other target type no filter is built and query stays the
                // empty string.
                case TargetType.Unassigned:
                    break;
                default:
                    break;
            }

            targetTasksIDs = QueryContext<int>(query).ToList();

            // Copy task action material of action and append it, to relevant tasks of target
            query = string.Empty;
            List<ReturningMaterial> combination = new List<ReturningMaterial>();
            // Each target task gets its own insert, which copies the extension and name from the
            // action's support material but not file_data, whose bytes are fetched by the second
            // query below.
            targetTasksIDs.ForEach(id =>
            {
                query = string.Format(@"INSERT INTO company_task_material(task_id, file_extension, file_name, create_date, create_user, last_update, last_user, company_id)
										SELECT {0} as task_id,file_extension,file_name,utcnow(),{1} as create_user,utcnow(),{1} as last_user,{2} as company_id
										FROM task_action_support_material WHERE task_action_header_id={3} AND record_id={4} RETURNING material_id", id, personID, companyID, taskActionID, helper.actionMaterialID);
                var SmallReturing =QueryContext<ReturningMaterial>(query).ToList();
                query=string.Empty;
                // Only format arguments 3 and 4, taskActionID and actionMaterialID, appear in this
                // text, so every task reads the same source row's file_data.
                query = string.Format(@"SELECT file_data FROM task_action_support_material WHERE task_action_header_id={3} AND record_id={4}",id, personID, companyID, taskActionID, helper.actionMaterialID);
                var BigReturningList = QueryContext<ReturningMaterial>(query).ToList();
                // If no source row matches task_action_header_id and record_id, both lists are
                // empty and indexing [0] throws ArgumentOutOfRangeException, after any earlier
                // tasks' inserts have already run.
                BigReturningList[0].material_id=SmallReturing[0].material_id;
                combination.Add(BigReturningList[0]);
            });
            return combination;
        }

        /// <summary>
        /// Builds a PostgreSQL escape-string literal by doubling backslashes first and then single
        /// quotes, so A'B\C becomes E'A''B\\C', and a null value throws on the first Replace call.
        /// </summary>
        private static string ToStringLiteral(string value)
        {
            return "E'" + value.Replace("\\", "\\\\").Replace("'", "''") + "'";
        }

    }

}

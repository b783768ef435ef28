/*
 * Maps task action support material rows (attached files stored with their binary data) to and
 * from the database through SQL templates that override the base DapperRepository's properties for
 * select, count, insert, update and delete. Inserts and updates take their timestamps from the
 * database with now(), and both statements return the stored row, including the generated
 * record_id and the server timestamps. GetViewDataForTaskBuildDTO is a lighter read from a view
 * that leaves out the file data.
 */
using SynoTo.Data.Dapper;
using SELMELIN.POCOs;
using System.Collections.Generic;

namespace SELMELIN.Data.Repositories
{
    public class TaskActionSupportMaterialRepository : DapperRepository<TaskActionSupportMaterial>
    {
        public TaskActionSupportMaterialRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public TaskActionSupportMaterialRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                // {where} and {orderby} are tokens, not SQL, and must be replaced before this text
                // can run.
                return @"SELECT record_id, task_action_header_id, file_name, file_extension, file_data,
							create_date, create_user, last_update, last_user, company_id, is_deleted, smart_attach_info
						 FROM task_action_support_material {where} {orderby} ";
            }
        }
        public override string countSql
        {
            get
            {
                return @" SELECT count(record_id) FROM task_action_support_material {where} {orderby} ";
            }
        }
        public override string insertSql
        {
            get
            {
                // is_deleted is fixed to false and both timestamps come from the database clock,
                // so the entity's values for those properties are ignored on insert.
                return @"INSERT INTO task_action_support_material (task_action_header_id, file_name, file_extension, file_data, create_date, create_user, last_update, last_user, company_id, is_deleted,smart_attach_info)
						VALUES ( :task_action_header_id, :file_name, :file_extension, :file_data, now(), :create_user, now(), :last_user, :company_id, false,:smart_attach_info)
						RETURNING record_id, task_action_header_id, file_name, file_extension, file_data, create_date, create_user, last_update, last_user, company_id, is_deleted,smart_attach_info
					";
            }
        }
        public override string updateSql
        {
            get
            {
                // create_date and create_user are not in SET, so an update keeps the values
                // written at insert.
                return @"
                        UPDATE task_action_support_material
                        SET
                        task_action_header_id  =:task_action_header_id,
                        file_name  =:file_name,
                        file_extension  =:file_extension,
                        file_data  =:file_data,
                        last_update  =now(),
                        is_deleted  =:is_deleted,
                        last_user  =:last_user,
                        company_id  =:company_id,
						smart_attach_info=:smart_attach_info
                        WHERE record_id = :record_id
						RETURNING record_id, task_action_header_id, file_name, file_extension, file_data, create_date, create_user, last_update, last_user, company_id, is_deleted,smart_attach_info
                        ";
            }
        }
        public override string deleteSql
        {
            get
            {
                return @"
                    DELETE FROM task_action_support_material WHERE record_id = :record_id
                ";
            }
        }

        public IEnumerable<TaskActionSupportMaterialView> GetViewDataForTaskBuildDTO(int taskActionID)
        {
            // Leaves out file_data so no file contents are loaded, and returns only rows not
            // marked deleted for the given header; taskActionID is an int, so the formatted text
            // always holds a plain number.
            string strSQL = string.Format(@"SELECT record_id, file_name, file_extension, is_deleted, smart_attach_info
											FROM task_action_support_material_view
											WHERE is_deleted=false AND task_action_header_id={0};", taskActionID);

            return QueryContext<TaskActionSupportMaterialView>(strSQL);
        }

    }
}

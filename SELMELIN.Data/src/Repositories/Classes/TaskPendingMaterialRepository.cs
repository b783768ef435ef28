/*
 * Stores pending task material files in company_pending_task_material. Files are added through the
 * base insertSql and read through selectSql, then removed in bulk by id with
 * DeletePendingTaskMaterials. Count, update and the base delete throw NotSupportedException.
 */
using System.Linq;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Tasks;

namespace SELMELIN.Data.Repositories.Classes
{
    public class TaskPendingMaterialRepository : DapperRepository<TaskPendingMaterial>
    {
        public TaskPendingMaterialRepository(string connstr, string providerName, string keyColumn)
       : base(connstr, providerName, keyColumn) { }

        public TaskPendingMaterialRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                return @" SELECT record_id,file_extension,file_data,file_name,create_date
                        FROM company_pending_task_material {where} {orderby} ";
            }
        }

        public override string countSql
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date comes from now(), and RETURNING gives back the generated record_id
                // with the stored values.
                return @"   INSERT INTO company_pending_task_material(file_extension,file_data,file_name,create_date)
                            VALUES (:file_extension,:file_data,:file_name,now())
                            RETURNING record_id,file_extension,file_data,file_name,create_date
                             ";
            }
        }

        public override string updateSql
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }

        public override string deleteSql
        {
            get
            {
                throw new System.NotSupportedException();
            }
        }

        public void DeletePendingTaskMaterials(string MaterialIDs)
        {
            long parsedID;
            // Splits the id list on commas, trims each entry and keeps only entries that parse as
            // long; for example, "12, ab,7" becomes "12,7". A null list is treated as empty.
            string safeIDs = string.Join(",", (MaterialIDs ?? string.Empty).Split(',')
                .Select(id => id.Trim())
                .Where(id => long.TryParse(id, out parsedID)));
            // When no id survives the filter, the method returns without touching the database.
            if (safeIDs.Length == 0)
                return;
            string query = string.Format(@"DELETE FROM company_pending_task_material WHERE record_id IN ({0})", safeIDs);
            base.ExecuteQuery(query);
        }
    }
}

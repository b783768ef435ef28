/*
 * Stores task material files as binary data in company_task_material, keyed by material_id. The
 * parameter-based insert lets the database assign the id. The class can also copy materials across
 * with their existing ids, writing the bytes into the SQL as a hex literal, and it reads one
 * file's bytes back by id.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using SynoTo.Data.Dapper;

using SELMELIN.POCOs.Tasks;

namespace SELMELIN.Data.Repositories.Classes
{
    public class TaskMaterialFileRepository : DapperRepository<TaskMaterial>
    {
        public TaskMaterialFileRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {

        }

        public TaskMaterialFileRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }


        public override string selectSql
        {
            get
            {
                return @"SELECT material_id,file_data 
                        FROM company_task_material {where} {order}";
            }
        }

        public override string deleteSql
        {
            get {
                return @"DELETE FROM company_task_material WHERE material_id = :material_id ";
            }
        }

        public override string insertSql
        {
            get {
                return @"INSERT INTO company_task_material(file_data)
                        VALUES (:file_data)
                        RETURNING material_id";
            }
        }

        public void  CopyTaskActionMaterialToTarget(List<ReturningMaterial> Material)
        {
            // Inserts each material in list order through InsertFile; an exception stops the loop
            // at that item.
            Material.ForEach(material => {
                InsertFile(material);
            });
        }

        public byte[] ReturnFileData(int material_id)
        {
            string sql = string.Format("SELECT file_data from company_task_material where material_id = {0}", material_id);
            var material = this.QueryContext<ReturningMaterial>(sql);
            // Takes the first row; when no row has that id, indexing the empty list throws
            // ArgumentOutOfRangeException.
            return material.ToList()[0].file_data;
        }

        public void InsertFile(ReturningMaterial material)
        {

            // Each byte becomes two uppercase hex digits inside an escape string, which is
            // PostgreSQL's bytea hex input form: bytes 0x0A and 0xFF give the SQL text E'\\x0AFF',
            // read by the database as \x0AFF. A null file_data throws ArgumentNullException here.
            var hex = "E'\\\\x" + String.Concat(material.file_data.Select(b => b.ToString("X2")).ToArray()) + "'";
            // material_id is given explicitly, so the copy keeps the source id instead of taking a
            // generated one.
            string SQlUp2 = @"INSERT INTO company_task_material(material_id,file_data) 
                                        VALUES(" + material.material_id + "," + hex + ")";
            ExecuteQuery(SQlUp2);
        }
    }
}

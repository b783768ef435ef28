/*
 * DLoadFiles maps stored file records onto sys_dload_files. Each record has a code, a file name, a
 * path, an active flag and audit fields.
 */
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;
using System;

namespace SELMELIN.POCOs.Company
{
    public class DLoadFiles
    {
        public int table_id { get; set; }
        public string code { get; set; }
        public string filename { get; set; }
        public string path { get; set; }        
        public bool active { get; set; }
        public int create_user { get; set; }
        public DateTime create_datetime { get; set; }
        public int last_user { get; set; }
        public DateTime last_datetime { get; set; }       
    }
    public class DLoadFilesMap : EntityMap<DLoadFiles>
    {
        public DLoadFilesMap()
        {
            EntityName = "sys_dload_files";

            // table_id is the key. It is flagged read-only for SpInsert only and sorted in
            // descending order.
            Map(f => f.table_id).Column("table_id").Key().
                ReadOnly(dbCommandType.SpInsert).OrderBy(dbSortDirection.Descending);
            Map(f => f.code).Column("code");
            Map(f => f.filename).Column("filename");
            Map(f => f.path).Column("path");
            Map(f => f.active).Column("active");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_datetime).Column("create_datetime");
            Map(f => f.last_user).Column("last_user");
            // The audit column here is last_datetime, not last_updatetime as in the store tables.
            Map(f => f.last_datetime).Column("last_datetime");            

            AutoMap();
        }
    }
}

/*
 * Maps task action categories onto task_action_category, each tied to a company. The id key is set
 * up in two ways: the PrimaryKey attribute and the map's Key call.
 */
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs.Company
{
    public class TaskActionCategory
    {        
        [PrimaryKey]
        public int id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comment { get; set; }
        public bool is_deleted { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
    }

    public class TaskActionCategoryMap : EntityMap<TaskActionCategory>
    {
        public TaskActionCategoryMap()
        {
            EntityName = "task_action_category";

            // Only id is mapped explicitly, with the key flagged read-only for SpInsert. Every
            // other column is left to AutoMap.
            Map(f => f.id).Column("id").Key().
                ReadOnly(dbCommandType.SpInsert).OrderBy(dbSortDirection.Descending);            

            AutoMap();
        }
    }
}

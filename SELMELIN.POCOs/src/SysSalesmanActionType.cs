/*
 * Defines a salesman action type record and its map to sys_daily_salesman_action_type in one file,
 * with action_type_id as a read-only key.
 */
using System;
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    public class SysSalesmanActionType
    {
        public int action_type_id { get; set; }
        public string action_type_description { get; set; }
        public DateTime create_date { get; set; }
        /// <summary>
        /// create_user is typed string here, unlike the int audit ids on the other records in this
        /// project.
        /// </summary>
        public string create_user { get; set; }
    }


    public class SysSalesmanActionTypeMap : EntityMap<SysSalesmanActionType>
    {
        public SysSalesmanActionTypeMap()
        {
            EntityName = "sys_daily_salesman_action_type";

            Map(f => f.action_type_id).Column("action_type_id").Key().ReadOnly();
            Map(f => f.action_type_description).Column("action_type_description");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_user).Column("create_user");

            AutoMap();
        }
    }

}

/*
 * Reads task approval rows from task_approvals_view into a plain class with no base entity or
 * audit fields. Only task_action_id is mapped by hand, as the key and without a Column call; every
 * other property is left to AutoMap.
 */
using System;
using System.Linq;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
    public class TaskActionHeaderApprovalView
    {
        [PrimaryKey]
        public int task_action_id { get; set; }
        public string title { get; set; }
        public int priority { get; set; }
        public int status { get; set; }
        public string department { get; set; }
        public string category { get; set; }
        public DateTime start_date { get; set; }
        public DateTime due_date { get; set; }
        public string requestor { get; set; }
        /// <summary>
        /// company_id is declared here because this class has no base entity to supply it.
        /// </summary>
        public int company_id { get; set; }
        public string description { get; set; }
    }
    public class TaskActionHeaderApprovalViewMap : EntityMap<TaskActionHeaderApprovalView>
    {
        public TaskActionHeaderApprovalViewMap()
        {
            EntityName = "task_approvals_view";

            Map(f => f.task_action_id).Key().ReadOnly(dbCommandType.Select);

            AutoMap();
        }
    }

}

/*
 * Declares an approvals view model, its entity map and a request to set a task action's start and
 * end dates. The view model holds a task action id, lists of support materials and tasks, and a
 * company id.
 */
using Binarytree.Data.Mapping;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace SELMELIN.POCOs.Tasks
{
    public class GKApprovalsView
    {
        public int task_action_id { get; set; }
        public List<TaskActionSupportMaterial> support_material { get; set; }
        public List<TaskActionTask> task { get; set; }
        public int company_id { get; set; }
    }




    public class GKApprovalsViewMap : EntityMap<GKApprovalsView>
    {
        public GKApprovalsViewMap()
        {

            EntityName = "gk_approvals_view";

            // task_action_id is the only member mapped explicitly, to a same-named column, before
            // AutoMap runs; no member is marked Key in this map.
            Map(f => f.task_action_id).Column("task_action_id");
            AutoMap();
        }
    }
   
    public class TaskActionUpdateDatesRequest 
    {

        public int task_action_id { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
    }


}

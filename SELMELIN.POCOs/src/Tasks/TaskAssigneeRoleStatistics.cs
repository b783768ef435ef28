/*
 * Holds per-role counts for a task: the role id and label, the total and completed task counts,
 * and a State excluded from AutoMapper.
 */
using AutoMapper;
using BTInfra.Data;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;


namespace SELMELIN.POCOs.Tasks
{
    public class TaskAssigneeRoleStatistics : IObjectWithState
    {
        public int task_id { get; set; }
        public int role_id { get; set; }
        public string task_assignee_role { get; set; }
        public int role_total_tasks { get; set; }
        public int role_completed_tasks { get; set; }

        [IgnoreMap]
        public State State { get; set; }
    }
}

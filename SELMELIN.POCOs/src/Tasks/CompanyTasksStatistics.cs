/*
 * Groups integer task counts under one task_action_header_id: done, notdoable and overdue counts
 * next to sum_tasks, with no logic linking them.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;

namespace SELMELIN.POCOs.Tasks
{
    public class CompanyTasksStatistics
    {
        public int task_action_header_id { get; set; }
        public int done_tasks { get; set; }
        public int notdoable_tasks { get; set; }
        public int overdue_tasks { get; set; }
        public int sum_tasks { get; set; }
    }
}

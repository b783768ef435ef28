/*
 * Gathers task counts and a task list; the constructor zeroes the counters and allocates the list,
 * so an empty instance still has a non-null list.
 */
namespace SELMELIN.POCOs
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Threading.Tasks;
    using SELMELIN.POCOs.Tasks;


    public  class TaskActionTaskOverviewDetail
    {
        public int total_not_doable_count { get; set; }

        public int total_unread_not_do_able { get; set; }

        public int total_overdue_count { get; set; }


        /// <summary>
        /// Fully qualified because both imported namespaces contain a type named Task.
        /// </summary>
        public List<SELMELIN.POCOs.Tasks.Task> tasks { get; set; }

        public TaskActionTaskOverviewDetail()
        {
            this.total_not_doable_count = 0;
            this.total_unread_not_do_able = 0;
            this.total_overdue_count = 0;
            this.tasks = new List<Tasks.Task>();
        }

    }
}

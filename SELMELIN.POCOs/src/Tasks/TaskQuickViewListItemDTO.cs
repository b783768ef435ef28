/*
 * Carries a task summary for a list: id and title, integer status, assignment type, priority and
 * department, start and deadline dates, store, four boolean flags and a person description.
 */
using AutoMapper;
using BTInfra.Data;

using System;

namespace SELMELIN.POCOs.Tasks
{

    public class TaskQuickViewListItemDTO : IObjectWithState
    {
        public int task_id { get; set; }
        public string title { get; set; }
        public int status { get; set; }
        public int assignment_type { get; set; }
        public int priority { get; set; }
        public DateTime start_date { get; set; }

        public DateTime deadline { get; set; }

        public int department { get; set; }

        public int store_id { get; set; }

        public bool allow_main_reassignment { get; set; }

        public bool allow_subtask_creation { get; set; }

        public bool dropbox_taken {
            get;
            set;
        }

        public bool is_new { get; set; }

        /// <summary>
        /// State and image carry [IgnoreMap], so AutoMapper skips both; image is a string here,
        /// unlike the byte arrays in Images.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
        [IgnoreMap]
        public string image { get; set; }

        public string person_description { get; set; }
    }
}

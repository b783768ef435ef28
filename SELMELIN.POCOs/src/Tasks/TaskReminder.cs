using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// A reminder set on a task; is_reminder_sent tells whether it has gone out.
    /// </summary>
    public class TaskReminder : IObjectWithState
    {
        public int record_id { get; set; }
        public int task_id { get; set; }
        public int reminder_id { get; set; }
        public DateTime reminder_date { get; set; }
        public bool is_reminder_sent { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        [IgnoreMap]
        public State State { get; set; }
    }

    /// <summary>
    /// A reminder not sent yet, with the title of its task.
    /// </summary>
    public class TaskReminderDTO
    {
        public int record_id { get; set; }
        public int task_id { get; set; }
        public int reminder_id { get; set; }
        public DateTime reminder_date { get; set; }
        public int company_id { get; set; }
        public string title { get; set; }
    }
}

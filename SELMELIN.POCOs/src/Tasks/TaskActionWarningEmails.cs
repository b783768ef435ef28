/*
 * Holds a warning-email record for a task action: its own id, the task action id, the creation
 * date, the time the last email was sent, the company id and State.
 */
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Tasks
{
    public class TaskActionWarningEmails : IObjectWithState
    {
        public int task_action_warning_email_id { get; set; }
        public int task_action_id { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_email_sent { get; set; }
        public int company_id { get; set; }
        public State State { get; set; }

    }
}

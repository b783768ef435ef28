/*
 * Holds an email record's id, its task action, its creation date and its company; State here
 * carries no [IgnoreMap].
 */
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Tasks
{
    public class TaskActionMidLifeEmails : IObjectWithState
    {
        public int task_action_midlife_email_id { get; set; }
        public int task_action_id { get; set; }
        public DateTime create_date { get; set; }
        public int company_id { get; set; }
        public State State { get; set; }

    }
}

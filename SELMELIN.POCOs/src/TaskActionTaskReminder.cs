/*
 * Keeps a stored reminder entity and a transfer object that adds selection, hours, days, type and
 * title fields. A constructor on each side copies the ten shared fields and State from the other.
 * Converting the entity to the transfer object marks it selected and leaves the extra fields at
 * their defaults; converting back drops them, so a round trip keeps only the shared fields.
 */
namespace SELMELIN.POCOs
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using BTInfra.Data;
    using AutoMapper;

    [Serializable]
    public class TaskActionTaskReminder : IObjectWithState
    {
        public int record_id { get; set; }

        public int reminder_id { get; set; }

        public int task_action_task_id { get; set; }

        public int task_action_id { get; set; }

        public DateTime reminder_date { get; set; }
        
        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }
        public TaskActionTaskReminder() { }
        /// <summary>
        /// Only reminder_date carries the time into the entity; hours, days, reminder_type, title
        /// and is_selected are not read. A null argument throws NullReferenceException.
        /// </summary>
        public TaskActionTaskReminder(TaskActionTaskReminderDTO rawReminder)
        {
            this.record_id = rawReminder.record_id;
            this.reminder_id = rawReminder.reminder_id;
            this.task_action_task_id = rawReminder.task_action_task_id;
            this.task_action_id = rawReminder.task_action_id;
            this.reminder_date = rawReminder.reminder_date;
            this.create_date = rawReminder.create_date;
            this.create_user = rawReminder.create_user;
            this.last_update = rawReminder.last_update;
            this.last_user = rawReminder.last_user;
            this.company_id = rawReminder.company_id;
            this.State = rawReminder.State;
        }
    }

    [Serializable]
    public class TaskActionTaskReminderDTO : IObjectWithState
    {
        public int record_id { get; set; }

        public int reminder_id { get; set; }

        public int task_action_task_id { get; set; }

        public int task_action_id { get; set; }

        public bool is_selected { get; set; }

        public DateTime reminder_date { get; set; }

        /// <summary>
        /// Neither constructor in this file reads or writes hours or days.
        /// </summary>
        public int hours { get; set; }
    
        public int days { get; set; }

        public int reminder_type { get; set; }

        public string title { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }
        public TaskActionTaskReminderDTO() { }
        /// <summary>
        /// Every object built from a stored reminder has is_selected set to true, while hours, days
        /// and reminder_type stay 0 and title stays null.
        /// </summary>
        public TaskActionTaskReminderDTO(TaskActionTaskReminder reminder)
        {
            this.record_id = reminder.record_id;
            this.reminder_id = reminder.reminder_id;
            this.task_action_task_id = reminder.task_action_task_id;
            this.task_action_id = reminder.task_action_id;          
            this.reminder_date = reminder.reminder_date;
            this.create_date = reminder.create_date;
            this.create_user = reminder.create_user;
            this.last_update = reminder.last_update;
            this.last_user = reminder.last_user;
            this.company_id = reminder.company_id;
            this.is_selected = true;
            this.State = reminder.State;

        }

        /// <summary>
        /// IgnoreMap keeps AutoMapper away from State, which the constructors copy directly.
        /// </summary>
        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }
    }
}

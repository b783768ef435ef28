/*
 * Entity for a task template, keyed by id, with is_quality, is_time, is_status, is_date and
 * is_comments flags alongside assignment, priority and audit fields. It implements
 * IObjectWithState, with State excluded from AutoMapper. It converts from TaskTemplateDetail,
 * which has the reverse constructor.
 */
using AutoMapper;
using BTInfra;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyTaskList
{
    public class TaskTemplate : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string title { get; set; }
        public string library_name { get; set; }
        public string description { get; set; }
        public int assignment_type { get; set; }
        public int estimated_time { get; set; }
        public int priority { get; set; }
        public int parent_task_id { get; set; }
        public int lib_id { get; set; }
        public System.DateTime create_date { get; set; }
        public int create_user { get; set; }
        public System.DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public bool is_active { get; set; }
        public bool is_quality { get; set; }
        public bool is_time { get; set; }
        public bool is_status { get; set; }
        public bool is_date { get; set; }
        public string comments { get; set; }
        public bool is_comments { get; set; }
        public bool true_false { get; set; }
        /// <summary>
        /// Separate from library_name by case only, and not set by the detail constructor.
        /// </summary>
        public string Library_name { get; set; }
        public int task_id { get; set; }

        /// <summary>
        /// status, start_date and deadline have no counterpart in TaskTemplateDetail, so the
        /// copying constructor leaves them at 0 and DateTime.MinValue.
        /// </summary>
        public int status { get; set; }  
        public System.DateTime start_date { get; set; }
        public System.DateTime deadline { get; set; }

        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }

        /// <summary>
        /// Kept explicit because the copying constructor removes the implicit parameterless one.
        /// </summary>
        public TaskTemplate() { }

        /// <summary>
        /// Copies the detail's shared fields, while task_id, Library_name and State keep their
        /// defaults. The detail's library_id and LibraryVisibleToUser are not carried over.
        /// </summary>
        public TaskTemplate(TaskTemplateDetail data)
        {
            id = data.id;
            title = data.title;
            library_name=data.library_name;
            is_quality=data.is_quality;
            is_time = data.is_time;
            is_status = data.is_status;
            is_date = data.is_date;
            comments = data.comments;
            is_comments = data.is_comments;
            true_false = data.true_false;
            description=data.description;
            is_active=data.is_active;
            assignment_type =data.assignment_type;
            estimated_time = data.estimated_time;
            priority = data.priority;
            parent_task_id = data.parent_task_id;
            lib_id = data.lib_id;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;          
        }

    }
}

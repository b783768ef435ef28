/*
 * Detail view of a task template, carrying the entity's core fields plus library_id and the list
 * of libraries visible to the user. Its constructor copies a TaskTemplate entity, the reverse of
 * TaskTemplate's own constructor.
 */
using BTInfra.Data;
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.MyTaskList
{
    public class TaskTemplateDetail
    {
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
        /// Not filled by the copying constructor, so it stays null until set, and code that reads
        /// it must allow for that.
        /// </summary>
        public List<TasklistLibraryDetail> LibraryVisibleToUser { get; set; }
        /// <summary>
        /// Also left at 0 by the copying constructor.
        /// </summary>
        public int library_id { get; set; }

        public TaskTemplateDetail() { }

        /// <summary>
        /// Copies the entity's shared fields; the entity's status, start_date, deadline, task_id
        /// and Library_name are not carried over.
        /// </summary>
        public TaskTemplateDetail(TaskTemplate data)
       
        {
            id = data.id;
            title = data.title;
            library_name = data.library_name;
            is_quality = data.is_quality;
            is_time = data.is_time;
            is_status = data.is_status;
            is_date = data.is_date;
            comments = data.comments;
            is_comments = data.is_comments;
            true_false = data.true_false;
            description = data.description;
            is_active = data.is_active;
            assignment_type = data.assignment_type;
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

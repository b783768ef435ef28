/*
 * Detail view of a company task-list item, holding the entity's fields plus template flags, a
 * status name and a first name. Its constructor copies from a CompanyTsklists entity, mirroring
 * the entity's own constructor from this class, so the two types convert both ways.
 */
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.MyTaskList
{
    public class CompanyTsklistsDetail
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
        /// <summary>
        /// These four flags, statas_name and first_name have no entity counterpart. Converting from
        /// an entity leaves them false or null, so a round trip through CompanyTsklists loses them.
        /// </summary>
        public bool is_quality { get; set; }
        public bool is_time { get; set; }
        public bool is_status { get; set; }
        public bool is_date { get; set; }
        public int library_id { get; set; }
        public int status { get; set; }
        public int task_template_id { get; set; }    
        public System.DateTime start_date { get; set; }
        public System.DateTime release_date { get; set; }
        public System.DateTime deadline { get; set; }
        public System.DateTime start_time { get; set; }
        public System.DateTime end_time { get; set; }
        public int quality_value { get; set; }
        public string comments { get; set; }
        public bool true_false { get; set; }
        public string statas_name { get; set; }    
        public string quality { get; set; }
        public string first_name { get; set; }


        /// <summary>
        /// Kept explicit because the copying constructor removes the implicit parameterless one.
        /// </summary>
        public CompanyTsklistsDetail() { }

        /// <summary>
        /// Copies the entity's fields one by one; the entity's task_id and Library_name have no
        /// place here and are not carried over.
        /// </summary>
        public CompanyTsklistsDetail(CompanyTsklists data)
       
        {
            id = data.id;
            title = data.title;
            library_name = data.library_name;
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
            status = data.status;
            task_template_id = data.task_template_id;
            start_date = data.start_date;
            release_date = data.release_date;
            deadline = data.deadline;
            library_id = data.library_id;
            start_time = data.start_time;
            end_time = data.end_time;
            quality_value = data.quality_value;
            comments = data.comments;
            true_false = data.true_false;
            quality = data.quality;
        }
    }
}

/*
 * Entity for a company task-list item, keyed by id, carrying scheduling, quality, assignment and
 * audit fields. It implements IObjectWithState, and its State property is excluded from AutoMapper
 * mapping. A constructor copies a CompanyTsklistsDetail into the entity field by field, and
 * CompanyTsklistsDetail has the matching reverse constructor, so the two types convert in both
 * directions.
 */
using System;
using AutoMapper;
using BTInfra;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyTaskList
{
    public class CompanyTsklists : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string title { get; set; }
        public string library_name { get; set; }
        public string description { get; set; }
        public int status { get; set; }
        public int task_template_id { get; set; }
        public int library_id { get; set; }
        public System.DateTime start_date { get; set; }
        public System.DateTime release_date { get; set; }
        public System.DateTime deadline { get; set; }
        public System.DateTime start_time { get; set; } 
        public System.DateTime end_time { get; set; }
        public int quality_value { get; set; }
        public string comments { get; set; }
        public bool true_false { get; set; } 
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
        public string quality { get; set; }
        public int task_id { get; set; }
        /// <summary>
        /// A separate property from library_name, differing only in case; the detail constructor
        /// fills only library_name, leaving this one null.
        /// </summary>
        public string Library_name { get; set; }
        

        /// <summary>
        /// Marked IgnoreMap so AutoMapper skips it when mapping this type.
        /// </summary>
        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }

        /// <summary>
        /// Needed explicitly because declaring the copying constructor removes the implicit
        /// parameterless one.
        /// </summary>
        public CompanyTsklists() { }

        /// <summary>
        /// Copies each detail field that exists here, while task_id, Library_name and State keep
        /// their defaults. The detail's is_quality, is_time, is_status, is_date, statas_name and
        /// first_name have no counterpart and are dropped.
        /// </summary>
        public CompanyTsklists(CompanyTsklistsDetail data)
        {
            id = data.id;
            title = data.title;
            library_name=data.library_name;
            description=data.description;
            is_active=data.is_active;           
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

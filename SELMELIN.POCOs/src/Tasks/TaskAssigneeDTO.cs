/*
 * Carries an assignee as shown to callers: the assignment ids plus the person's names, employee
 * code, store, position code and description, thumbnail bytes and audit fields. TaskAssignee's
 * constructor reads only its record, task, person, audit, company and State values.
 */
using AutoMapper;
using BTInfra.Data;
using Binarytree.Data.Mapping;
using System;
using System.Linq.Expressions;

namespace SELMELIN.POCOs.Tasks
{
    public class TaskAssigneeDTO : IObjectWithState
    {
        public int record_id { get; set; }
        public int task_id { get; set; }
        public int person_id { get; set; }
        public int store_id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string employee_code { get; set; }
        /// <summary>
        /// profile_picture_path, has_different_assignee and State are marked [IgnoreMap], so
        /// AutoMapper skips them.
        /// </summary>
        [IgnoreMap]
        public string profile_picture_path { get; set; }
        [IgnoreMap]
        public bool has_different_assignee { get; set; }
        /// <summary>
        /// Thumbnail bytes are mapped normally, unlike the path field above.
        /// </summary>
        public byte[] image_thumbnail { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public int position_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        [IgnoreMap]
        public State State { get; set; }
    }
}

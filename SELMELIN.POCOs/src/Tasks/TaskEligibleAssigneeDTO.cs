/*
 * Carries an eligible assignee row together with the person's names, employee code, picture,
 * position and store. The TaskEligibleAssignee constructor copies only the ids, the audit columns,
 * company_id and State from it, so position_id, code, description and store_id are lost in that
 * conversion.
 */
using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// Eligible assignee with person details: names, employee code, thumbnail and role code and
    /// description, read from company_task_eligible_assignee_full.
    /// </summary>
    public class TaskEligibleAssigneeDTO : IObjectWithState
    {
        public int record_id { get; set; }
        public int task_id { get; set; }
        public int person_id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string employee_code { get; set; }
        public string profile_picture_path { get; set; }
        public byte[] image_thumbnail { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public int position_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public int store_id { get; set; }
        /// <summary>
        /// [IgnoreMap] keeps State out of AutoMapper mappings, so the TaskEligibleAssignee
        /// constructor copies it explicitly.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
    }
}

/*
 * Carries a task comment together with the writer's first and last name, picture path and
 * thumbnail. The TaskComment constructor builds a storable comment from it by copying the shared
 * columns and State, and leaves the person details behind.
 */
using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// A task comment with its writer's names and thumbnail, read from company_task_comment_full.
    /// </summary>
    public class TaskCommentDTO : IObjectWithState
    {
        public int record_id { get; set; }
        public int task_id { get; set; }
        public int person_id { get; set; }
        public string comment { get; set; }
        public int type_id { get; set; }
        public string type_name { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string profile_picture_path { get; set; }
        public byte[] image_thumbnail { get; set; }
        /// <summary>
        /// [IgnoreMap] keeps State out of AutoMapper mappings, so it has to be copied by hand, as
        /// the TaskComment constructor does.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
    }
}

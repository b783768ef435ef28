/*
 * Holds a task's support file with its bytes inline in file_data, plus audit columns.
 * ReturningMaterial carries the same material_id with only the bytes.
 */
using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// A support file attached to a task (company_task_material).
    /// </summary>
    public class TaskMaterial : IObjectWithState
    {
        public int material_id { get; set; }
        public int task_id { get; set; }
        public string file_extension { get; set; }
        public byte[] file_data { get; set; }
        public string file_name { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        /// <summary>
        /// Through task_action_id, these last three columns tie the file to a task action as well
        /// as to task_id.
        /// </summary>
        public bool is_action_overview { get; set; }
        public int task_action_id { get; set; }
        public bool is_action_material { get; set; }
        [IgnoreMap]
        public State State { get; set; }
    }
}

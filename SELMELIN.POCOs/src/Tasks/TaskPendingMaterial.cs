/*
 * Holds a file's name, extension and bytes, with no task_id or company_id, so nothing in this row
 * links it to a task or a company.
 */
using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Tasks
{
    /// <summary>
    /// A file uploaded before its task exists (company_pending_task_material).
    /// </summary>
    public class TaskPendingMaterial : IObjectWithState
    {
        public int record_id { get; set; }
        public string file_extension { get; set; }
        public byte[] file_data { get; set; }
        public string file_name { get; set; }
        public DateTime create_date { get; set; }
        [IgnoreMap]
        public State State { get; set; }
    }
}

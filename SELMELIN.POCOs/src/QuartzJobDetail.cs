using System;
using BTInfra.Data;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Quartz Job Details includes all data needed for task execution.
    /// </summary>
    public class QuartzJobDetail
    {
        /// <summary>
        /// Record ID
        /// </summary>
        public int detail_id { get; set; }
        /// <summary>
        /// Job ID that this detail is associated to
        /// </summary>
        public int job_id { get; set; }
        /// <summary>
        /// Job Type.  The relevant value can be found in SystemCronTaskType table.
        /// To add a new type, make sure to reflect this with the actual business logic.
        /// </summary>
        public int job_type { get; set; }
        /// <summary>
        /// The actual serialized object that is the result of the Serialization of the  
        /// Job's parameters before any kind of processing.
        /// </summary>
        public byte[] job_details { get; set; }
    }
}

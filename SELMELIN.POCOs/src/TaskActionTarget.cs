/*
 * Links a task action to a target given by a type id and a target id, and adds a view that also
 * carries the type and the target as text. The view drops is_deleted and State and does not
 * implement IObjectWithState.
 */
namespace SELMELIN.POCOs
{
    using SELMELIN.POCOs.Helpers;
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using BTInfra.Data;
    using AutoMapper;

    [Serializable]
    public  class TaskActionTarget : IObjectWithState
    {
        [Key]
        public int record_id { get; set; }
        
        public int task_action_id { get; set; }
        
        public int target_type_id { get; set; }
        
        public int target_id { get; set; }

        public DateTime create_date { get; set; }
        
        public int create_user { get; set; }
        
        public DateTime last_update { get; set; }
        
        public int last_user { get; set; }
        
        public int company_id { get; set; }

        public bool is_deleted { get; set; }

        /// <summary>
        /// IgnoreMap keeps AutoMapper from mapping the tracking state.
        /// </summary>
        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }
    }
    public class TaskActionTargetView
    {
        /// <summary>
        /// Marked with the PrimaryKey attribute from the Helpers namespace, while the entity above
        /// uses the DataAnnotations Key attribute.
        /// </summary>
        [PrimaryKey]
        public int record_id { get; set; }

        public int task_action_id { get; set; }

        public int target_type_id { get; set; }

        public int target_id { get; set; }

        public string target_type { get; set; }

        public string target { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }
    }
}

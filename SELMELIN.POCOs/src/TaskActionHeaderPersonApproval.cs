/*
 * Holds one user's approval result, date and rejection comment for a task action. Unlike sibling
 * entities, State has no IgnoreMap, so AutoMapper is not told to skip it.
 */
namespace SELMELIN.POCOs
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using BTInfra.Data;
    using AutoMapper;

    public  class TaskActionHeaderPersonApproval : IObjectWithState
    {
        [Key]
        public int record_id { get; set; }

        public int task_action_id { get; set; }

        public int approval_result { get; set; }

        public string rejection_comment { get; set; }

        public DateTime approval_date { get; set; }
        public int company_id { get; set; }

        public int approval_user { get; set; }
        
        public BTInfra.Data.State State { get; set; }
    }
}

/*
 * Wraps one Task and a list of Task objects with a review_roles string and an is_not_subtask flag;
 * State is skipped by AutoMapper.
 */
using AutoMapper;
using BTInfra.Data;
using System.Collections.Generic;

namespace SELMELIN.POCOs.Tasks
{
    
        public class TaskViewFullDTO : IObjectWithState
        {
        public Task TaskViewDTO { get; set; }
         public List<Task> ListTaskViewDTO { get; set; }
        public string review_roles { get; set; }
        public bool is_not_subtask { get; set; }

        [IgnoreMap]
        public State State { get; set; }
    }
    
    
}

/*
 * Records one selected target of a task action by area, store, role and person ids, with an
 * assignment type and audit fields, and serves as a serializable object that carries a State.
 */
using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs
{
    [Serializable]
    public class TaskActionSelectedTargetNode : IObjectWithState
    {
        public int record_id { get; set; }
        public int task_action_id { get; set; }
        public int area_id { get; set; }
        public int store_id { get; set; }
        public int role_id { get; set; }
        public int person_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public int assignment_type { get; set; }

        /// <summary>
        /// IgnoreMap keeps AutoMapper from copying State between objects.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
    }
}

/*
 * Defines a follower record with the same fields as TaskAssignee: record, task and person ids,
 * audit users and dates, company and State. TaskFollowerMap binds it to company_task_follower.
 */
using AutoMapper;
using BTInfra.Data;
using Binarytree.Data.Mapping;
using System;
using System.Linq.Expressions;


namespace SELMELIN.POCOs.Tasks
{
    public class TaskFollower : IObjectWithState
    {
        public int record_id { get; set; }
        public int task_id { get; set; }
        public int person_id { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        [IgnoreMap]
        public State State { get; set; }
    }

    public class TaskFollowerMap : EntityMap<TaskFollower>
    {
        public TaskFollowerMap()
        {
            EntityName = "company_task_follower";

            // record_id is the only explicit mapping, as the key flagged ReadOnly for the Insert
            // command type; AutoMap is then called for the other members.
            Map(f => f.record_id).Key().ReadOnly(Binarytree.Data.Enums.dbCommandType.Insert, null);

            AutoMap();
        }
    }
}

/*
 * Defines a record linking a task to a person, with creating and updating users and dates and a
 * company id. Its second constructor fills it from a TaskAssigneeDTO, and TaskAssigneeMap binds it
 * to company_task_assignee. The class implements IObjectWithState through State, which AutoMapper
 * is told to skip.
 */
using AutoMapper;
using BTInfra.Data;
using Binarytree.Data.Mapping;
using System;
using System.Linq.Expressions;


namespace SELMELIN.POCOs.Tasks
{
    public class TaskAssignee : IObjectWithState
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

        /// <summary>
        /// Leaves every field at its default, for callers and mappers that set properties
        /// afterwards.
        /// </summary>
        public TaskAssignee()
        {

        }

        /// <summary>
        /// Copies the matching properties of a TaskAssigneeDTO; properties that exist only in the DTO are ignored.
        /// </summary>
        /// <param name="taskAssigneeDTO"></param>
        public TaskAssignee(TaskAssigneeDTO taskAssigneeDTO)
        {
            // taskAssigneeDTO is dereferenced without a check, so a null argument throws
            // NullReferenceException here.
            record_id = taskAssigneeDTO.record_id;
            task_id = taskAssigneeDTO.task_id;
            person_id = taskAssigneeDTO.person_id;
            create_user = taskAssigneeDTO.create_user;
            create_date = taskAssigneeDTO.create_date;
            last_user = taskAssigneeDTO.last_user;
            last_update = taskAssigneeDTO.last_update;
            company_id = taskAssigneeDTO.company_id;
            // State is copied by hand even though both classes mark it [IgnoreMap], because this
            // constructor does not go through AutoMapper.
            State = taskAssigneeDTO.State;
        }
    }

    

    public class TaskAssigneeMap : EntityMap<TaskAssignee>
    {
        public TaskAssigneeMap()
        {
            EntityName = "company_task_assignee";

            // record_id is the key and is flagged ReadOnly for the Insert command type; every
            // other member is left to AutoMap.
            Map(f=> f.record_id).Key().ReadOnly(Binarytree.Data.Enums.dbCommandType.Insert, null);

            AutoMap();
        }
    }



}

/*
 * Holds a task's id, title and description with a recursive Subtasks list of the same type, so
 * details can form a tree. AutoMapper ignores Subtasks, and it stays null until assigned.
 */
using AutoMapper;
using System.Collections.Generic;

namespace SELMELIN.POCOs.Tasks
{
    public class TaskDetailDTO
    {
        public int task_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }

        [IgnoreMap]
        public List<TaskDetailDTO> Subtasks { get; set; }

        public TaskDetailDTO()
        {


        }
    }
}

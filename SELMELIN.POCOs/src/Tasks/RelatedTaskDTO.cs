/*
 * Holds one related-task entry: the two task ids, title, description, assignee, store, and the
 * is_parent and is_subtask flags. The two flags are independent booleans, and nothing in the type
 * ties them to each other.
 */
using AutoMapper;

namespace SELMELIN.POCOs.Tasks
{
    public class RelatedTaskDTO
    {
        public int task_id { get; set; }
        public int related_task_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int assignee_id { get; set; }
        public int store_id { get; set; }
        public bool is_parent { get; set; }
        public bool is_subtask { get; set; }

        public RelatedTaskDTO()
        {

        }
    }
}

/*
 * Links a task and its task action to a role, with an integer status and a role description.
 */
namespace SELMELIN.POCOs.Tasks
{
    public class TaskAssigneeRole
    {
        public int task_id { get; set; }
        public int task_action_id { get; set; }
        public int role_id { get; set; }
        public int status { get; set; }
        public string role_description { get; set; }
    }
}

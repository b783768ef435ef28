/*
 * Holds the input for a task template: task and action ids with titles, plus three independent
 * booleans (TaskInfoFlag, AssignmentFlag, MaterialFlag) that this class does not interpret.
 */
namespace SELMELIN.POCOs.Tasks
{
    public class TaskTemplateInput
    {
        public int TaskID { get; set; }
        public string TaskTitle { get; set; }
        public int ActionID { get; set; }
        public string ActionTitle { get; set; }
        public bool TaskInfoFlag { get; set; }
        public bool AssignmentFlag { get; set; }
        public bool MaterialFlag { get; set; }

        public TaskTemplateInput()
        {

        }
    }
}

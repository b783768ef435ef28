/*
 * Holds one task search result: id, code, title and status as plain properties with no logic.
 */
namespace SELMELIN.POCOs.Tasks
{
    public class TaskSearchItem
    {
        public int TaskID { get; set; }
        public string TaskCode { get; set; }
        public string TaskTitle { get; set; }
        public int TaskStatus { get; set; }

        public TaskSearchItem()
        {

        }

    }
}

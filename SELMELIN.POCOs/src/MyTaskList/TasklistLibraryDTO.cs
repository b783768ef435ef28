/*
 * Carries a single task template id between layers.
 */
using BTInfra.Data;

namespace SELMELIN.POCOs.MyTaskList
{
    public class TasklistLibraryDto
    {
        public int task_template_id { get; set; }

        public TasklistLibraryDto() { }
    }
}

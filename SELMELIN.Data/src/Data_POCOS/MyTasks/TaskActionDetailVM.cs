/*
 * Pairs one task action with a permission flag for its page.
 */
using SELMELIN.POCOs;

namespace SELMELIN.Data.Data_POCOS.MyTasks
{
    public class TaskActionDetailVM : BasePageConfig
    {
        public TaskAction TaskAction { get; set; }
        public bool Permission { get; set; }
    }
}

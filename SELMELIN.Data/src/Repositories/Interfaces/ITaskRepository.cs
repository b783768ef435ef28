using System.Collections.Generic;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface ITaskRepository
    {
        #region Methods
        /// <summary>
        /// This reads a task together with its children, by header id.
        /// </summary>
        SELMELIN.POCOs.Tasks.Task GetDataDeep(int header_id);

        /// <summary>
        /// Saves the task and its children in one transaction.
        /// </summary>
        SELMELIN.POCOs.Tasks.Task SaveDataDeepTransaction(SELMELIN.POCOs.Tasks.Task taskToSave);
        List<SELMELIN.POCOs.Tasks.Task> SaveDataDeepTransaction(List<SELMELIN.POCOs.Tasks.Task> taskListToSave);

        #endregion
    }
}

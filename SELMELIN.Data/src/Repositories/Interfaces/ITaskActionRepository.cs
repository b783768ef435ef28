/*
 * Reads a TaskAction by header id and saves one, returning the saved object.
 */
using SELMELIN.POCOs;

namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface ITaskActionRepository
    {
        #region Methods
        TaskAction GetDataDeep(int header_id);

        TaskAction SaveDataDeepTransaction(TaskAction taskBuildToSave, bool keepDbConnectionOpen, int company_id);

        #endregion
    }
}

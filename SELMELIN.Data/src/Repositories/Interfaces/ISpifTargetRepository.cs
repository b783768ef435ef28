/*
 * Deletes a SPIF's targets and returns an int, and inserts targets from a string array.
 */
namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface ISPIFTargetRepository
    {
        int DeleteAllSpifTargets(int company_id, int spif_header_id, bool keepDbConnectionOpen = false);
        bool insertSpifTargets(int spif_id, int company_id, int person_id, string[] list);
    }
}

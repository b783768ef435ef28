/*
 * Updates a SPIF's integer status for a company and person, and returns a bool.
 */
using SELMELIN.POCOs.SpifNew;


namespace SELMELIN.Data.Repositories.Interfaces
{
    public interface ISPIFHeaderRepository
    {
        bool UpdateSpifStatus(int spif_id, int status, int company_id, int person_id);
    }
}

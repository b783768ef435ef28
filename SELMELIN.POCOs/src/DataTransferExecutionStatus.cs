/*
 * Execution states of a data transfer; Pending and Ready share 1000.
 */
namespace SELMELIN.POCOs
{
    public enum DataTransferExecutionStatus
    {
        Pending = 1000,
        Ready = 1000,
        Running = 2000,
        Finished = 3000,
        Failed = 4000
    }
}

/*
 * Each transfer object exposes its request status, a status message and a pagecode.
 */
namespace SELMELIN.POCOs
{
    public interface IDataTransferObject
    {
        DataTransferStatus req_status { get; set; }
        string req_status_msg { get; set; }
        string pagecode { get; set; }
    }
}

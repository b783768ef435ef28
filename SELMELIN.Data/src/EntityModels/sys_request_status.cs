/*
 * Holds one request status with code and description.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_request_status
    {
        public int status_id { get; set; }
        public string status_code { get; set; }
        public string status_Description { get; set; }
    }
}

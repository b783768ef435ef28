/*
 * Holds one request folder with code, description and an orderby number.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_request_folder
    {
        public int folder_id { get; set; }
        public string folder_code { get; set; }
        public string folder_Description { get; set; }
        public int orderby { get; set; }
    }
}

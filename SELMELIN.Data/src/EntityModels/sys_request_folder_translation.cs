/*
 * Holds one request folder's name in one language, matched by folder_id.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_request_folder_translation
    {
        public int folder_id { get; set; }
        public string language { get; set; }
        public string folder_name { get; set; }
    }
}

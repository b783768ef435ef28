/*
 * Holds a single integer file_id and nothing else.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_upload_files
    {
        public int file_id { get; set; }
    }
}

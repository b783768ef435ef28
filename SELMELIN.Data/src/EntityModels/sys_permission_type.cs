/*
 * Holds one permission type with code, description and an integer pcode.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_permission_type
    {
        public int permission_id { get; set; }
        public string permission_code { get; set; }
        public string permission_description { get; set; }
        public int pcode { get; set; }
    }
}

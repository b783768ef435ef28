/*
 * Holds one permission type's name in one language, matched by permission_id.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_permission_type_translation
    {
        public int permission_id { get; set; }
        public string language { get; set; }
        public string name { get; set; }
    }
}

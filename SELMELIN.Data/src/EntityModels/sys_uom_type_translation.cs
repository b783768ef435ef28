/*
 * Holds one unit type's name in one language, matched by uom_type_id.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_uom_type_translation
    {
        public int uom_type_id { get; set; }
        public string language { get; set; }
        public string uom_type_name { get; set; }
    }
}

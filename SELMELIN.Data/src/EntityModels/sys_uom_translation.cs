/*
 * Holds one unit of measure's name in one language, matched by uom_id.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_uom_translation
    {
        public int uom_id { get; set; }
        public string language { get; set; }
        public string uom_name { get; set; }
    }
}

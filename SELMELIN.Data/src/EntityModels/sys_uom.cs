/*
 * Holds one unit of measure with description, code, int active flag and its unit type id.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_uom
    {
        public int uom_id { get; set; }
        public string uom_description { get; set; }
        public string uom_code { get; set; }
        public int active { get; set; }
        public int uom_type_id { get; set; }
    }
}

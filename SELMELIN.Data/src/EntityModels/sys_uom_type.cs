/*
 * Holds one unit type with description, code and an int active flag.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_uom_type
    {
        public int uom_type_id { get; set; }
        public string uom_type_description { get; set; }
        public string uom_type_code { get; set; }
        public int active { get; set; }
    }
}

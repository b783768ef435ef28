/*
 * Holds one global product type name in one language, matched by type_id.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_global_product_types_translation
    {
        public int type_id { get; set; }
        public string language { get; set; }
        public string type_name { get; set; }
    }
}

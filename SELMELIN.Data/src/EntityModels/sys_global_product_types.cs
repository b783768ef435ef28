/*
 * Holds one global product type with title and code.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_global_product_types
    {
        public int type_id { get; set; }
        public string type_title { get; set; }
        public string type_code { get; set; }
    }
}

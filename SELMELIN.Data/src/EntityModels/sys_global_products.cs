/*
 * Holds one global product with code and name, linked by ids to a global group, a unit of measure
 * and a category.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_global_products
    {
        public int product_id { get; set; }
        public int global_group_id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public int uom_id { get; set; }
        public int category_id { get; set; }
    }
}

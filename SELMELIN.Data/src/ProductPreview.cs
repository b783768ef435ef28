/*
 * Holds one product row for display, with every field, the average price included, kept as text.
 */
namespace SELMELIN.Data
{
    public class ProductPreview
    {
        public string code { get; set; }

        public string name { get; set; }

        public string avg_price { get; set; }

        public string category { get; set; }

        public string uom { get; set; }
    }
}

/*
 * Flat product record with no behaviour. Identifiers, prices, classification values and audit
 * columns are plain settable properties. Reference fields such as uom_id, currency_id and
 * product_brand are bare ints with no navigation objects, so an unset one reads as 0.
 */
using System;

namespace SELMELIN.POCOs.Warehouse
{
    public class CompanyProduct
    {
        public int product_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public int uom_id { get; set; }
        /// <summary>
        /// avg_price and gross_price are independent decimals. Nothing here derives one from the
        /// other, and both default to 0.
        /// </summary>
        public decimal avg_price { get; set; }
        public int currency_id { get; set; }
        public int company_id { get; set; }
        public int global_id { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public decimal gross_price { get; set; }

        /// <summary>
        /// String fields such as image_link stay null until set.
        /// </summary>
        public string image_link { get; set; }
        public int product_group { get; set; }
        public int product_category { get; set; }
        public int product_subcategory { get; set; }
        public int product_brand { get; set; }
        public string global_code { get; set; }
        public int global_group_id { get; set; }
        public string name { get; set; }
        public DateTime last_update { get; set; }


    }
}

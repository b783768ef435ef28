/*
 * Describes one product belonging to a company, with a code, name, description, unit of measure,
 * currency, two price figures, a category, global identifiers, audit fields and an image link.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Product table
    /// </summary>
    public class company_product
    {
        #region ..Properties..

        /// <summary>
        /// Server Primary Key
        /// </summary>
        public int product_id { get; set; }

        /// <summary>
        /// Store Code (Internal)
        /// </summary>
        public string code { get; set; }

        public string description { get; set; }

        public string name { get; set; }

        public int uom_id { get; set; }

        /// <summary>
        /// avg_price and gross_price are decimals stored separately; neither is computed from the
        /// other here.
        /// </summary>
        public decimal avg_price { get; set; }

        public int currency_id { get; set; }

        public int company_id { get; set; }

        /// <summary>
        /// The Entity Framework Column attribute maps this property to the "product_category"
        /// column instead of one named category_id.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.Column("product_category")]
        public int category_id { get; set; }

        public int global_id { get; set; }

        public string global_code { get; set; }

        public int global_group_id { get; set; }

        /// <summary>
        /// The audit dates here are strings, not DateTime, so any date format check must happen
        /// outside this class.
        /// </summary>
        public string last_update { get; set; }

        public string last_user { get; set; }

        public string create_date { get; set; }

        public string create_user { get; set; }

        public decimal gross_price { get; set; }

        public string image_link { get; set; }

        #endregion

    }

}

/*
 * Describes one product category under a company. parent_id can point to another category id to
 * form a hierarchy.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Product Category table
    /// </summary>
    public class company_product_category
    {
        #region ..Properties..

        /// <summary>
        /// Server Primary Key
        /// </summary>
        public int category_id { get; set; }

        /// <summary>
        /// Store Code (Internal)
        /// </summary>
        public string code { get; set; }

        public string description { get; set; }

        public string comments { get; set; }

        public int company_id { get; set; }

        public bool active { get; set; }

        /// <summary>
        /// last_update and create_date are strings rather than DateTime values, and the users are
        /// strings too.
        /// </summary>
        public string last_update { get; set; }

        public string last_user { get; set; }

        public string create_date { get; set; }

        public string create_user { get; set; }

        /// <summary>
        /// parent_id is a plain int; no value is reserved here to mark a top-level category.
        /// </summary>
        public int parent_id { get; set; }

        #endregion
    }

}

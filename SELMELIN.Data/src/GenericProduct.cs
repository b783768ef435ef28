/*
 * Describes a product by string id, code, name and description, an integer uom_id, an average
 * price with its currency id, and a global type and a category, each given both as an id and as a
 * description. Every property passes straight through to its own field, with no checks.
 */
namespace SELMELIN.Data
{
    public class GenericProduct
    {
        /// <summary>
        /// The product id is a string, unlike the integer ids used for uom, currency, global type
        /// and category.
        /// </summary>
        private string _product_id;
        public string product_id
        {
            get { return _product_id; }
            set { _product_id = value; }
        }

        private string _product_code;
        public string product_code
        {
            get { return _product_code; }
            set { _product_code = value; }
        }

        private string _product_description;
        public string product_description
        {
            get { return _product_description; }
            set { _product_description = value; }
        }

        private string _product_name;
        public string product_name
        {
            get { return _product_name; }
            set { _product_name = value; }
        }
        
        private int _uom_id;
        public int uom_id
        {
            get { return _uom_id; }
            set { _uom_id = value; }
        }

        /// <summary>
        /// A decimal, so prices keep exact base-10 values; for example 0.1 + 0.2 is exactly 0.3,
        /// which a double would not give.
        /// </summary>
        private decimal _avg_price;
        public decimal avg_price
        {
            get { return _avg_price; }
            set { _avg_price = value; }
        }

        private int _currency_id;
        public int currency_id
        {
            get { return _currency_id; }
            set { _currency_id = value; }
        }

        private int _Global_type;
        public int Global_type
        {
            get { return _Global_type; }
            set { _Global_type = value; }
        }

        private string _Global_type_description;
        public string Global_type_description
        {
            get { return _Global_type_description; }
            set { _Global_type_description = value; }
        }

        private int _Category_id;
        public int Category_id
        {
            get { return _Category_id; }
            set { _Category_id = value; }
        }

        private string _Category_description;
        /// <summary>
        /// The property capitalises Description while its field does not, so code that matches by
        /// member name must use Category_Description.
        /// </summary>
        public string Category_Description
        {
            get { return _Category_description; }
            set { _Category_description = value; }
        }
    }
}

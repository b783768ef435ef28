/*
 * Describes one line of a quote request: its own id and the request's id, the product, category
 * and unit with their ids and descriptions, a source id, comments, a quantity, a target cost and
 * an offer count.
 */
namespace SELMELIN.Data
{
    public class QuoteRequestItem
    {
        private int _request_item_id;
        private int _quote_id;
        private int _product_id;
        private string _product_descr;
        private int _category_id;
        private string _category_descr;
        private int _source_id;
        private int _uom_id;
        private string _uom_descr;
        private string _comments;
        /// <summary>
        /// The quantity is a decimal, so a fractional amount such as 2.5 is kept exactly.
        /// </summary>
        private decimal _qty;
        /// <summary>
        /// The target cost is text while qty is decimal, so a line total such as 2.5 times "4.00"
        /// needs the cost parsed first.
        /// </summary>
        private string _target_cost;
        private int _offersCount;

        public int request_item_id
        {
            get { return _request_item_id; }
            set { _request_item_id = value; }
        }

        /// <summary>
        /// quote_id is an int, as on QuoteRequest; nothing here checks it against any header.
        /// </summary>
        public int quote_id
        {
            get { return _quote_id; }
            set { _quote_id = value; }
        }

        public int product_id
        {
            get { return _product_id; }
            set { _product_id = value; }
        }

        public string product_descr
        {
            get { return _product_descr; }
            set { _product_descr = value; }
        }

        public int category_id
        {
            get { return _category_id; }
            set { _category_id = value; }
        }

        public string category_descr
        {
            get { return _category_descr; }
            set { _category_descr = value; }
        }

        public int source_id
        {
            get { return _source_id; }
            set { _source_id = value; }
        }

        public int uom_id
        {
            get { return _uom_id; }
            set { _uom_id = value; }
        }

        public string uom_descr
        {
            get { return _uom_descr; }
            set { _uom_descr = value; }
        }

        public string comments
        {
            get { return _comments; }
            set { _comments = value; }
        }

        public decimal qty
        {
            get { return _qty; }
            set { _qty = value; }
        }

        public string target_cost
        {
            get { return _target_cost; }
            set { _target_cost = value; }
        }
        /// <summary>
        /// offersCount is camel case, unlike the other members; it reads 0 until set.
        /// </summary>
        public int offersCount
        {
            get { return _offersCount; }
            set { _offersCount = value; }
        }
    }
}

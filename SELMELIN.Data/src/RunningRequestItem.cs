/*
 * Holds one line of a running request together with the offer made against it: first the requested
 * item, then, from offer_item_id on, the offered product, quantity, price, unit, expiry and
 * delivery. Most quantities, prices and dates are strings passed through without parsing, so their
 * format is whatever the setter supplied. Ints and the bool start at 0 and false, and strings
 * start at null.
 */
namespace SELMELIN.Data
{
    public class RunningRequestItem
    {
        private int				_quote_item_id;
		private int				_quote_id;
		/// <summary>
		/// An int used as a flag-like value; nothing here restricts it to 0 or 1.
		/// </summary>
		private int				_isInTopRanking;
		private string			_itemDescr;
		private string			_itemCode;
		private string			_itemGroup;
		private string			_itemGroupdescr;
		/// <summary>
		/// The unit of measure appears as three separate strings (the unit, its description and its
		/// code), and nothing keeps them consistent.
		/// </summary>
		private string			_UOM;
		private string			_UOMdescr;
		private string			_uomCode;
		/// <summary>
		/// Quantity and maxCpUOM are text, so "10" and "10.00" are different values here, and no
		/// arithmetic can be done on them without parsing.
		/// </summary>
		private string			_qty;
		private string			_maxCpUOM;
		/// <summary>
		/// isDeleted is a real bool while itemIsOffered below is an int, so the two flags are
		/// tested differently.
		/// </summary>
		private bool			_isDeleted;
		private int				_itemIsOffered;
        // Item Offer
		private int				_offer_item_id ;
		private int				_offer_product_id ;
		private string			_offer_productDescr;
		/// <summary>
		/// Unlike offer_product_id, which is an int, the source id is a string.
		/// </summary>
		private string			_offer_source_id;

		private string			_offer_itemGroup ;
		private string			_offer_qty;
        /// <summary>
        /// The offer price is text, like best_offer_item_price, so comparing the two means parsing
        /// both first; compared as strings, "9" sorts after "10".
        /// </summary>
        private string          _offer_price;
		private string			_offer_itemGroupdescr ;

		private string			_offer_UOM;
		private string			_offer_UOMdescr;
		private string			_offer_uomCode;
        
        /// <summary>
        /// Stored as a string, whereas Goff_Item keeps its expire date as a DateTime, so moving a
        /// value between them needs a conversion.
        /// </summary>
        private string          _offer_expire_date;
		/// <summary>
		/// The status is a bare int; this type does not define what its values mean.
		/// </summary>
		private int				_offer_status;
        private int				_enable_upgrade_offer ;
        private string          _best_offer_item_price;
        private string          _deliverydate;
        private string          _deliverycost;

        public int quote_item_id
        {
            get
            {
                return this._quote_item_id;
            }
            set
            {
                this._quote_item_id = value;
            }
        }
        public int quote_id
        {
            get
            {
                return this._quote_id;
            }
            set
            {
                this._quote_id = value;
            }
        }
        public int isInTopRanking
        {
            get
            {
                return this._isInTopRanking;
            }
            set
            {
                this._isInTopRanking = value;
            }
        }
        public string itemDescr
        {
            get
            {
                return this._itemDescr;
            }
            set
            {
                this._itemDescr = value;
            }
        }
        public string itemCode
        {
            get
            {
                return this._itemCode;
            }
            set
            {
                this._itemCode = value;
            }
        }
        public string itemGroup
        {
            get
            {
                return this._itemGroup;
            }
            set
            {
                this._itemGroup = value;
            }
        }
        public string itemGroupdescr
        {
            get
            {
                return this._itemGroupdescr;
            }
            set
            {
                this._itemGroupdescr = value;
            }
        }
        public string UOM
        {
            get
            {
                return this._UOM;
            }
            set
            {
                this._UOM = value;
            }
        }
        public string UOMdescr
        {
            get
            {
                return this._UOMdescr;
            }
            set
            {
                this._UOMdescr = value;
            }
        }
        public string uomCode
        {
            get
            {
                return this._uomCode;
            }
            set
            {
                this._uomCode = value;
            }
        }
        /// <summary>
        /// The property is named QTY while its field is _qty, so anything matching members by exact
        /// name sees QTY, not qty.
        /// </summary>
        public string QTY
        {
            get
            {
                return this._qty;
            }
            set
            {
                this._qty = value;
            }
        }
        public string maxCpUOM
        {
            get
            {
                return this._maxCpUOM;
            }
            set
            {
                this._maxCpUOM = value;
            }
        }
        /// <summary>
        /// A plain pass-through: setting it to true changes only this flag and removes nothing.
        /// </summary>
        public bool isDeleted
        {
            get
            {
                return this._isDeleted;
            }
            set
            {
                this._isDeleted = value;
            }
        }
        /// <summary>
        /// An int, so the offered state can be any integer; an item reads 0 until it is set.
        /// </summary>
        public int itemIsOffered
        {
            get
            {
                return this._itemIsOffered;
            }
            set
            {
                this._itemIsOffered = value;
            }
        }

        // Item Offer
        public int offer_item_id
        {
            get
            {
                return this._offer_item_id;
            }
            set
            {
                this._offer_item_id = value;
            }
        }
        public int offer_product_id
        {
            get
            {
                return this._offer_product_id;
            }
            set
            {
                this._offer_product_id = value;
            }
        }
        /// <summary>
        /// The offered product's description, kept apart from itemDescr so the requested and
        /// offered products can differ.
        /// </summary>
        public string offer_productDescr
        {
            get
            {
                return this._offer_productDescr;
            }
            set
            {
                this._offer_productDescr = value;
            }
        }
        public string offer_source_id
        {
            get
            {
                return this._offer_source_id;
            }
            set
            {
                this._offer_source_id = value;
            }
        }

        public string offer_itemGroup
        {
            get
            {
                return this._offer_itemGroup;
            }
            set
            {
                this._offer_itemGroup = value;
            }
        }
        /// <summary>
        /// offer_QTY likewise wraps _offer_qty and keeps the upper-case property name for the
        /// offered quantity.
        /// </summary>
        public string offer_QTY
        {
            get
            {
                return this._offer_qty;
            }
            set
            {
                this._offer_qty = value;
            }
        }
        public string offer_price
        {
            get
            {
                return this._offer_price;
            }
            set
            {
                this._offer_price = value;
            }
        }
        public string offer_itemGroupdescr
        {
            get
            {
                return this._offer_itemGroupdescr;
            }
            set
            {
                this._offer_itemGroupdescr = value;
            }
        }

        /// <summary>
        /// The offer carries its own unit fields, separate from the requested UOM trio, so an offer
        /// can state a different unit from the request.
        /// </summary>
        public string offer_UOM
        {
            get
            {
                return this._offer_UOM;
            }
            set
            {
                this._offer_UOM = value;
            }
        }
        public string offer_UOMdescr
        {
            get
            {
                return this._offer_UOMdescr;
            }
            set
            {
                this._offer_UOMdescr = value;
            }
        }
        public string offer_uomCode
        {
            get
            {
                return this._offer_uomCode;
            }
            set
            {
                this._offer_uomCode = value;
            }
        }

        public string offer_expire_date
        {
            get
            {
                return this._offer_expire_date;
            }
            set
            {
                this._offer_expire_date = value;
            }
        }
        public int offer_status
        {
            get
            {
                return this._offer_status;
            }
            set
            {
                this._offer_status = value;
            }
        }
        /// <summary>
        /// The same int type as enable_upgrade_offer in Goff_Item, so a value can pass between them
        /// without conversion.
        /// </summary>
        public int enable_upgrade_offer
        {
            get
            {
                return this._enable_upgrade_offer;
            }
            set
            {
                this._enable_upgrade_offer = value;
            }
        }

        /// <summary>
        /// Held separately from offer_price; nothing here keeps it equal to the lowest offer or
        /// checks it against this item's price.
        /// </summary>
        public string best_offer_item_price
        {
            get
            {
                return this._best_offer_item_price;
            }
            set
            {
                this._best_offer_item_price = value;
            }
        }
        /// <summary>
        /// Delivery date and cost are strings too, so an empty, null or malformed value is kept
        /// exactly as given.
        /// </summary>
        public string deliverydate
        {
            get
            {
                return this._deliverydate;
            }
            set
            {
                this._deliverydate = value;
            }
        }
        public string deliverycost
        {
            get
            {
                return this._deliverycost;
            }
            set
            {
                this._deliverycost = value;
            }
        }
    }
}

/*
 * Keeps a quote request preset in typed private fields but exposes most of them as strings,
 * parsing on set and formatting on get. SetQuoteRequestPreset then copies all sixteen values onto
 * a quote_request_preset entity and parses the strings back to numbers, so every numeric value
 * makes a string round trip on its way out.
 */
using SELMELIN.Data.EntityModels;
using System;

namespace SELMELIN.Data
{
    public class QuoteRequestPreset
    {
		private int		_request_preset_id;
        private string  _request_preset_name;
		private int		_company_id;
		private string	_product_descr;
		private int		_product_group;
		private int		_product_id;
		private int		_qty;
		private decimal	_maxcost;
		private int		_startdate_offset;
		private int		_duration_span;
		private int		_uom;
		private string	_product_group_descr;
		private int		_delivery_id;
		private int		_delivery_offset;
		private int		_deliverycostin;
		private string	_extra_rules;

        /// <summary>
        /// Reading gives the int as text, so an unset preset reads "0". Writing parses with
        /// Convert.ToInt32: null becomes 0, "42" becomes 42, and text such as "4.2" or "abc" throws
        /// FormatException.
        /// </summary>
        public string request_preset_id
        {
            get
            {
                return this._request_preset_id.ToString();
            }
            set
            {
                this._request_preset_id = Convert.ToInt32(value);
            }
        }
        public string request_preset_name
        {
            get
            {
                return this._request_preset_name;
            }
            set
            {
                this._request_preset_name = value;
            }
        }

        /// <summary>
        /// The same string-to-int pattern repeats for every numeric property below; a value beyond
        /// the int range, such as "3000000000", throws OverflowException instead of being stored.
        /// </summary>
        public string company_id
		{
			get
			{
				return this._company_id.ToString();
			}
			set
			{
				this._company_id = Convert.ToInt32(value);
			}
		}
		public string product_descr
		{
			get
			{
				return this._product_descr;
			}
			set
			{
				this._product_descr = value;
			}
		}

		public string product_group
		{
			get
			{
				return this._product_group.ToString();
			}
			set
			{
				this._product_group = Convert.ToInt32(value);
			}
		}
		public string product_id
		{
			get
			{
				return this._product_id.ToString();
			}
			set
			{
				this._product_id = Convert.ToInt32(value);
			}
		}
		/// <summary>
		/// Stored as an int even though SetQuoteRequestPreset writes qty to the entity as a
		/// decimal, so this property cannot hold a fractional quantity.
		/// </summary>
		public string qty
		{
			get
			{
				return this._qty.ToString();
			}
			set
			{
				this._qty = Convert.ToInt32(value);
			}
		}
		/// <summary>
		/// Convert.ToDecimal and ToString both use the current culture, so "12.5" round-trips in a
		/// culture with a dot separator, while another culture may parse the same text to a
		/// different value or fail.
		/// </summary>
		public string maxcost
		{
			get
			{
				return this._maxcost.ToString();
			}
			set
			{
				this._maxcost = Convert.ToDecimal(value);
			}
		}
		public string startdate_offset
		{
			get
			{
				return this._startdate_offset.ToString();
			}
			set
			{
				this._startdate_offset = Convert.ToInt32(value);
			}
		}
		public string duration_span
		{
			get
			{
				return this._duration_span.ToString();
			}
			set
			{
				this._duration_span = Convert.ToInt32(value);
			}
		}
		public string uom
		{
			get
			{
				return this._uom.ToString();
			}
			set
			{
				this._uom = Convert.ToInt32(value);
			}
		}
		public string product_group_descr
		{
			get
			{
				return this._product_group_descr;
			}
			set
			{
				this._product_group_descr = value;
			}
		}
		public string delivery_id
		{
			get
			{
				return this._delivery_id.ToString();
			}
			set
			{
				this._delivery_id = Convert.ToInt32(value);
			}
		}
		public string delivery_offset
		{
			get
			{
				return this._delivery_offset.ToString();
			}
			set
			{
				this._delivery_offset = Convert.ToInt32(value);
			}
		}
		public string deliverycostin
		{
			get
			{
				return this._deliverycostin.ToString();
			}
			set
			{
				this._deliverycostin = Convert.ToInt32(value);
			}
		}
		public string extra_rules
		{
			get
			{
				return this._extra_rules;
			}
			set
			{
				this._extra_rules = value;
			}
		}

		/// <summary>
		/// Writes each of the sixteen values onto the passed entity, overwriting what it held.
		/// String members are copied as is and may be null. Numeric members go through Convert
		/// again, so a qty of "12" becomes the decimal 12, and a preset that was never filled gives
		/// 0 for every numeric member.
		/// </summary>
		public void SetQuoteRequestPreset(ref quote_request_preset requestPreset)
		{
  	  		requestPreset.request_preset_id		= Convert.ToInt32(this.request_preset_id);
            requestPreset.request_preset_name   = this.request_preset_name;
            requestPreset.company_id			= Convert.ToInt32(this.company_id);
			requestPreset.product_descr			= this.product_descr;
			requestPreset.product_group			= Convert.ToInt32(this.product_group);
			requestPreset.product_id			= Convert.ToInt32(this.product_id);
			requestPreset.qty					= Convert.ToDecimal(this.qty);
			requestPreset.maxcost				= Convert.ToDecimal(this.maxcost);
			requestPreset.startdate_offset		= Convert.ToInt32(this.startdate_offset);
			requestPreset.duration_span			= Convert.ToInt32(this.duration_span);
			requestPreset.uom					= Convert.ToInt32(this.uom);
			requestPreset.product_group_descr	= this.product_group_descr;
			requestPreset.delivery_id			= Convert.ToInt32(this.delivery_id);
			requestPreset.delivery_offset		= Convert.ToInt32(this.delivery_offset);
			requestPreset.deliverycostin		= Convert.ToInt32(this.deliverycostin);
			requestPreset.extra_rules			= this.extra_rules;
		}
    }
}

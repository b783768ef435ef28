/*
 * Defines three data holders with no logic beyond getters and setters. Goff_Item describes one
 * offered product line: the product and its group, the offer and request item it links to, a unit
 * of measure in three forms, a price, a quantity and an expiry date. Global_type holds a title id
 * and a description. Generic_ListItemCustom carries integer and string identifiers alongside
 * descriptions, a code and an image path. Nothing here converts or validates values, so whatever a
 * caller sets is read back as is.
 */
using System;
using BarcodeLib;
using SELMELIN.Utilities;
using System.Web;
using System.Drawing.Imaging;
using SELMELIN.POCOs;
using System.Xml.XPath;
using Npgsql;
using System.Data.SqlClient;
using Dapper;
using Newtonsoft.Json;
using C1.C1Excel;
using BTInfra.Data;
using SELMELIN.Data.EntityModels;


namespace SELMELIN.Data
{
    /// <summary>
    /// Value-type members start at their defaults, so an unset offer item reads 0 for its ids,
    /// price and qty, and DateTime.MinValue for its expiry date, rather than null.
    /// </summary>
    public class Goff_Item
    {
        private int _product_id;
        private int _offer_id;
        private int _offer_item_id;
        private string _product_descr;
        private string _product_group_descr;
        private string _product_group;
        private int _request_item_id;
        /// <summary>
        /// Non-nullable, so this type alone cannot tell a missing expiry apart from
        /// DateTime.MinValue.
        /// </summary>
        private DateTime _expire_date;
        /// <summary>
        /// An int rather than a bool, so it can hold values other than 0 and 1; nothing here limits
        /// it.
        /// </summary>
        private int _enable_upgrade_offer;
        /// <summary>
        /// The unit of measure appears three ways: this numeric id plus the description and code
        /// strings below, which are set independently and are not kept in step.
        /// </summary>
        private int _uom_id;
        private string _uom_description;
        private string _uom_code;
        /// <summary>
        /// Decimal keeps exact base-ten amounts, so a price of 0.10 times a qty of 3 gives exactly
        /// 0.30 with no binary rounding.
        /// </summary>
        private decimal _price;
        private decimal _qty;

        public int product_id
        {
            get { return this._product_id; }
            set { this._product_id = value; }
        }
        public int offer_id
        {
            get { return this._offer_id; }
            set { this._offer_id = value; }
        }
        public int offer_item_id
        {
            get { return this._offer_item_id; }
            set { this._offer_item_id = value; }
        }
        public string product_descr
        {
            get { return this._product_descr; }
            set { this._product_descr = value; }
        }
        public string product_group_descr
        {
            get { return this._product_group_descr; }
            set { this._product_group_descr = value; }
        }
        public string product_group
        {
            get { return this._product_group; }
            set { this._product_group = value; }
        }
        public int request_item_id
        {
            get { return this._request_item_id; }
            set { this._request_item_id = value; }
        }
        public DateTime expire_date
        {
            get { return this._expire_date; }
            set { this._expire_date = value; }
        }
        public int enable_upgrade_offer
        {
            get { return this._enable_upgrade_offer; }
            set { this._enable_upgrade_offer = value; }
        }
        public int uom_id
        {
            get { return this._uom_id; }
            set { this._uom_id = value; }
        }

        public string uom_description
        {
            get { return this._uom_description; }
            set { this._uom_description = value; }
        }
        public string uom_code
        {
            get { return this._uom_code; }
            set { this._uom_code = value; }
        }

        public decimal price
        {
            get { return this._price; }
            set { this._price = value; }
        }
        public decimal qty
        {
            get { return this._qty; }
            set { this._qty = value; }
        }
    }
    /// <summary>
    /// Same shape as Title: two string properties over private fields, null until set.
    /// </summary>
    public class Global_type
    {
        private string _title_id;
        private string _title_description;
        public string title_id
        {
            get { return _title_id; }
            set { _title_id = value; }
        }

        public string title_description
        {
            get { return this._title_description; }
            set { _title_description = value; }
        }
    }

    /// <summary>
    /// Offers two integer ids, id and idPlus, a third in custom_int_id and a string customid, so
    /// one list item can carry both numeric and text keys; all its strings start null.
    /// </summary>
    public class Generic_ListItemCustom
    {
        private int _id;
        private int _idPlus;
        private string _description;
        private string _descriptionPlus;
        private string _imagepath;
        private string _code;
        private string _customid;
        private int _custom_int_id;

        public int id
        {
            get { return this._id; }
            set { this._id = value; }
        }
        public int idPlus
        {
            get { return this._idPlus; }
            set { this._idPlus = value; }
        }
        public string description
        {
            get { return this._description; }
            set { this._description = value; }
        }
        public string descriptionPlus
        {
            get { return this._descriptionPlus; }
            set { this._descriptionPlus = value; }
        }
        public string imagepath
        {
            get { return this._imagepath; }
            set { this._imagepath = value; }
        }
        public string code
        {
            get { return this._code; }
            set { this._code = value; }
        }
        public string customid
        {
            get { return this._customid; }
            set { this._customid = value; }
        }
        public int custom_int_id
        {
            get { return this._custom_int_id; }
            set { this._custom_int_id = value; }
        }

    }
}

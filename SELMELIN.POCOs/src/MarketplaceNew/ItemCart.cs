/*
 * Models one line of a person's marketplace cart. ItemCart is the stored row, and ItemCartDetail
 * adds price values, titles and image bytes to the same nineteen columns. The two copy
 * constructors copy only those shared columns: extra detail members are lost when going to
 * ItemCart and stay at 0 or null when coming from it. itemcartView is the display shape of a line,
 * and itemcartDTO is the item and quantity that the app sends in.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MarketplaceNew
{
    /// <summary>
    /// One item in a person's marketplace cart (marketplace_item_cart).
    /// </summary>
    public class ItemCart : IObjectWithState
    {
        /// <summary>
        /// Primary key of the cart line.
        /// </summary>
        [Key]
        public int id { get; set; }
        public int item_id { get; set; }
        public int person_id { get; set; }
        /// <summary>
        /// quantity is an int while total_quantity is a string; nothing here converts between them
        /// or keeps them in step.
        /// </summary>
        public int quantity { get; set; }
        public int rewardtype_id { get; set; }
        public string rewardtype_name { get; set; }
        public string total_quantity { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        /// <summary>
        /// vat is held as text, so any calculation with it needs parsing first.
        /// </summary>
        public string vat { get; set; }
        /// <summary>
        /// Both dates are nullable, and nothing here checks that date_from comes before date_to.
        /// </summary>
        public DateTime? date_from { get; set; }
        public DateTime? date_to { get; set; }
        /// <summary>
        /// IsActive is separate from is_deleted, and both copy constructors copy it as it is.
        /// </summary>
        public bool IsActive { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        [IgnoreMap]
        public State State { get; set; }

        public ItemCart() { }

        /// <summary>
        /// Copies the nineteen shared columns. The detail's marketplace_price_value,
        /// price_list_value, item_full_title, title and file_data have no home here and are
        /// dropped.
        /// </summary>
        public ItemCart(ItemCartDetail data)
        {
            this.id = data.id;
            this.item_id = data.item_id;
            this.person_id = data.person_id;
            this.quantity = data.quantity;
            this.rewardtype_id = data.rewardtype_id;
            this.rewardtype_name = data.rewardtype_name;
            this.total_quantity = data.total_quantity;
            this.code = data.code;
            this.description = data.description;
            this.vat = data.vat;
            this.date_from = data.date_from;
            this.date_to = data.date_to;
            this.IsActive = data.IsActive;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    public class ItemCartDetail
    {
        public int id { get; set; }
        public int item_id { get; set; }
        public int person_id { get; set; }
        public int quantity { get; set; }
        public int rewardtype_id { get; set; }
        public string rewardtype_name { get; set; }
        public string total_quantity { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string vat { get; set; }
        public DateTime? date_from { get; set; }
        public DateTime? date_to { get; set; }
        public bool IsActive { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// These five members exist only on the detail, so a detail built from an ItemCart leaves
        /// the decimals at 0 and the strings and bytes null.
        /// </summary>
        public decimal marketplace_price_value { get; set; }
        public decimal price_list_value { get; set; }
        public string item_full_title { get; set; }
        public string title { get; set; }
        /// <summary>
        /// Raw image bytes. itemcartView.image is a string, so converting to the view means
        /// encoding these bytes.
        /// </summary>
        public byte[] file_data { get; set; }

        public ItemCartDetail() { }

        /// <summary>
        /// Copies the nineteen shared columns from the row; the five detail-only members keep their
        /// defaults.
        /// </summary>
        public ItemCartDetail(ItemCart data)
        {
            this.id = data.id;
            this.item_id = data.item_id;
            this.person_id = data.person_id;
            this.quantity = data.quantity;
            this.rewardtype_id = data.rewardtype_id;
            this.rewardtype_name = data.rewardtype_name;
            this.total_quantity = data.total_quantity;
            this.code = data.code;
            this.description = data.description;
            this.vat = data.vat;
            this.date_from = data.date_from;
            this.date_to = data.date_to;
            this.IsActive = data.IsActive;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    /// <summary>
    /// A cart line as the app shows it, with its price, points and image.
    /// </summary>
    public class itemcartView
    {
        public int id { get; set; }
        public decimal price_list_value { get; set; }
        public string item_full_title { get; set; }
        public string title { get; set; }
        public int quantity { get; set; }
        /// <summary>
        /// A decimal in the view that none of the cart types shown here fill or compute.
        /// </summary>
        public decimal total_point { get; set; }
        public string image { get; set; }
    }

    /// <summary>
    /// Item and quantity the app puts into the cart.
    /// </summary>
    public class itemcartDTO
    {
        /// <summary>
        /// Carries only the item and quantity. The person, reward type and other ItemCart columns
        /// are not part of this input.
        /// </summary>
        public int item_id { get; set; }
        public int quantity { get; set; }
    }
}

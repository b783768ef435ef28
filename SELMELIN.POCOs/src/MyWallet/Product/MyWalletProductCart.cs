/*
 * Stores one cart row as an entity: a product, a reward type, a person, the redemption price
 * value, quantities, audit columns, a display name and image data. It can be filled from a
 * MyWalletProductCartDetail by copying each field.
 */
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet.Product
{
    public class MyWalletProductCart : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int product_id { get; set; }
        public int rewardtype_id { get; set; }
        public int person_id { get; set; }
        public string rewardtype_name { get; set; }
        /// <summary>
        /// Held as int in both this entity and its detail, so values pass between the two without
        /// conversion.
        /// </summary>
        public int redemption_price_value { get; set; }
        public int qty { get; set; }
        public int total_qty { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Binary image content kept next to the image string. The constructor assigns the array
        /// reference, so an entity built from a detail shares the same byte array.
        /// </summary>
        public byte[] file_data { get; set; }
        public string image { get; set; }
        [AutoMapper.IgnoreMap]
        public State State { get; set; }

        public MyWalletProductCart() { }

        /// <summary>
        /// Copies all seventeen shared fields. Because file_data is copied by reference, changing
        /// its bytes through either object changes both.
        /// </summary>
        public MyWalletProductCart(MyWalletProductCartDetail data)
        {
            id = data.id;
            product_id = data.product_id;
            rewardtype_id = data.rewardtype_id;
            person_id = data.person_id;
            rewardtype_name = data.rewardtype_name;
            redemption_price_value = data.redemption_price_value;
            qty = data.qty;
            total_qty = data.total_qty;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;
            name = data.name;
            file_data = data.file_data;
            image = data.image;
        }
    }
}

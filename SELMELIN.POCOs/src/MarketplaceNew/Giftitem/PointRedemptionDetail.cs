/*
 * PointRedemptionDetail holds a redemption record's contact, points, gift, delivery and audit
 * fields together with its order lines and dates. Its second constructor builds one from a
 * PointRedemption by copying the shared fields one by one. PointRedemptionDTO carries only the
 * chosen address, delivery type and default pharmacy, plus a list of GiftordersDetail items.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.MarketplaceNew.Giftitem
{
    public class PointRedemptionDetail
    {
        public int id { get; set; }

        public string address { get; set; }

        public string name { get; set; }

        public string post_code { get; set; }

        public string mobile { get; set; }

        public string surname { get; set; }

        public int points { get; set; }

        public int reward_type_id { get; set; }

        public int gift_id { get; set; }

        public int address_id { get; set; }
        
        public int delivery_type_id { get; set; }
        
        public int default_pharmacy_id { get; set; }

        public int balance_points { get; set; }
        
        public int person_id { get; set; }

        public System.DateTime create_date { get; set; }

        public int create_user { get; set; }

        public System.DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }
        
        public bool isactive { get; set; }
        
        /// <summary>
        /// The copy constructor fills none of orderDetail, total_point, shipping_date or
        /// order_date. After a conversion they stay null or at DateTime's default until set
        /// separately.
        /// </summary>
        public List<GiftordersDetail.GiftOrderDetail> orderDetail { get; set; }

        /// <summary>
        /// Unlike points and balance_points, this is nullable, so an absent total can be told apart
        /// from zero.
        /// </summary>
        public int? total_point { get; set; }

        public System.DateTime shipping_date { get; set; }

        public System.DateTime order_date { get; set; }


        public PointRedemptionDetail()
        {

        }

        /// <summary>
        /// Copies field by field from the PointRedemption; a null data argument throws
        /// NullReferenceException at the first read.
        /// </summary>
        public PointRedemptionDetail(PointRedemption data)
        {
            this.id = data.id;
            this.address = data.address;
            this.name = data.name;
            this.post_code = data.post_code;
            this.mobile = data.mobile;
            this.surname = data.surname;
            this.points = data.points;
            this.reward_type_id = data.reward_type_id;
            this.gift_id = data.gift_id;
            this.address_id = data.address_id;
            this.delivery_type_id = data.delivery_type_id;
            this.default_pharmacy_id = data.default_pharmacy_id;
            this.balance_points = data.balance_points;
            // This assigns the same property that this.person_id would; leaving out the prefix
            // changes nothing.
            person_id = data.person_id;
            this.isactive = data.isactive;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    public class PointRedemptionDTO
    {
        public int address_id { get; set; }

        public int delivery_type_id { get; set; }

        public int default_pharmacy_id { get; set; }

        public List<GiftordersDetail> items { get; set; }
    }

}

/*
 * Mirrors MarketPlaceCategory as a plain object without tracking state and adds attachmentId. It
 * can be built from an entity by copying each matching field.
 */
namespace SELMELIN.POCOs.MyWallet.Product
{    using System;
  
    public class MarketPlaceCategoryDetail
    {
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string logo { get; set; }
        public bool active { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        /// <summary>
        /// Has no counterpart on the entity, so a detail built from an entity holds 0 here until a
        /// caller assigns it.
        /// </summary>
        public int attachmentId { get; set; }

        public MarketPlaceCategoryDetail() { }

        /// <summary>
        /// Copies every entity column except State, which the detail does not carry.
        /// </summary>
        public MarketPlaceCategoryDetail(MarketPlaceCategory data)
        {
            id = data.id;
            title = data.title;
            description = data.description;
            logo = data.logo;
            active = data.active;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;
        }
    }
}

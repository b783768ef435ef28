/*
 * Mirrors MarketPlaceSubFamily without tracking state, including marketplace_item_family_id,
 * familyname and value. It builds itself from an entity by copying each matching column.
 */
using System;

namespace SELMELIN.POCOs.MyWallet.Product
{
    public class MarketPlaceSubFamilyDetail
    {
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public bool active { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int marketplace_item_family_id { get; set; }
        public string familyname { get; set; }
        public int value { get; set; }

        public MarketPlaceSubFamilyDetail() { }

        /// <summary>
        /// Takes all thirteen columns from the entity. A field added to one type is lost in the
        /// conversion unless it is also added to the other type and to both constructors.
        /// </summary>
        public MarketPlaceSubFamilyDetail(MarketPlaceSubFamily data)
        {
            id = data.id;
            title = data.title;
            description = data.description;
            active = data.active;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;
            marketplace_item_family_id = data.marketplace_item_family_id;
            familyname = data.familyname;
            value = data.value;
        }
    }
}

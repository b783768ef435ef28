/*
 * Stores one marketplace sub-family entity with audit columns, a soft-delete flag and three extra
 * fields: marketplace_item_family_id, familyname and value. It is built from a
 * MarketPlaceSubFamilyDetail by copying each shared field.
 */
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet.Product
{
    public class MarketPlaceSubFamily : IObjectWithState
    {
        [Key]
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
        /// <summary>
        /// These three fields are copied in both directions like the other columns, so a change to
        /// them must be made in both types.
        /// </summary>
        public int marketplace_item_family_id { get; set; }
        public string familyname { get; set; }
        public int value { get; set; }
        [AutoMapper.IgnoreMap]
        public State State { get; set; }

        public MarketPlaceSubFamily() { }

        /// <summary>
        /// Copies all thirteen columns. State is left at its default for the caller to set.
        /// </summary>
        public MarketPlaceSubFamily(MarketPlaceSubFamilyDetail data)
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

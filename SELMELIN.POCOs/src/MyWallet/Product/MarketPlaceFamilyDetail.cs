/*
 * Mirrors MarketPlaceFamily field for field without the tracking State, and copies itself from an
 * entity through the second constructor.
 */
using System;

namespace SELMELIN.POCOs.MyWallet.Product
{
    public class MarketPlaceFamilyDetail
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

        public MarketPlaceFamilyDetail() { }

        /// <summary>
        /// Takes all ten columns from the entity. Building a detail and then a new entity from it
        /// reproduces the same column values, but not the State.
        /// </summary>
        public MarketPlaceFamilyDetail(MarketPlaceFamily data)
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
        }
    }
}

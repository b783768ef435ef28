/*
 * Stores one marketplace group as an entity with audit columns, a company scope and a soft-delete
 * flag. It copies its fields from a MarketPlaceGroupDetail when built from one.
 */
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MyWallet.Product
{
    public class MarketPlaceGroup : IObjectWithState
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
        /// IgnoreMap keeps AutoMapper from writing State, so the saving code decides it.
        /// </summary>
        [AutoMapper.IgnoreMap]
        public State State { get; set; }

        public MarketPlaceGroup() { }

        /// <summary>
        /// Copies the ten shared columns. State stays at its default because the detail has no such
        /// field.
        /// </summary>
        public MarketPlaceGroup(MarketPlaceGroupDetail data)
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

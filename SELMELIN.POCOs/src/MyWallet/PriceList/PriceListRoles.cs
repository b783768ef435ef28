/*
 * Links a price-list header, and a detail line through pricelist_detail_id, to a role_id, with an
 * active flag, audit fields and extra person and target fields. It implements IObjectWithState
 * through State. It can be built empty or from a PriceListRoles_Detail.
 */
using System;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
namespace SELMELIN.POCOs.MyWallet.PriceList
{
    public class PriceListRoles : IObjectWithState
    {
        public PriceListRoles()
        {
        }
        /// <summary>
        /// Copies ids, role, active flag and audit fields. person_id, person_name, type, target_id
        /// and target_name are not copied, so they keep 0 or null, as does State.
        /// </summary>
        public PriceListRoles(PriceListRoles_Detail data)
        {
            this.id = data.id;
            this.id = data.id;
            this.pricelist_header_id = data.pricelist_header_id;
            this.pricelist_detail_id=data.pricelist_detail_id;
            this.role_id = data.role_id;
            this.IsActive = data.IsActive;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
            [Key()]
        public int id { get; set; }
        public int pricelist_header_id { get; set; }
        public int pricelist_detail_id { get; set; }

        public int role_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public bool IsActive { get; set; }
        public int person_id { get; set; }
        public string person_name { get; set; }
        public int type { get; set; }
         public int target_id { get; set; }
        public string target_name { get; set; }
        /// <summary>
        /// Excluded from AutoMapper mapping, so State must be set on each object directly.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
    }
}

/*
 * Detail view of a price-list role assignment that adds person and target description fields to
 * the stored role link. Its constructor copies from a PriceListRoles record, and the parameterless
 * one allows empty construction.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SELMELIN.POCOs.MyWallet.PriceList
{
    public class PriceListRoles_Detail
    {
        public int id { get; set; }
        
        public int pricelist_header_id { get; set; }
       
        public int pricelist_detail_id { get; set; }
        
        public int role_id { get; set; }
             
        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public Boolean is_deleted { get; set; }
        
        public Boolean IsActive { get; set; }

        /// <summary>
        /// person_id through type_name are not set by the copying constructor; they stay 0 or null
        /// unless filled afterwards.
        /// </summary>
        public int person_id { get; set; }

        public string person_name { get; set; }

        public int type { get; set; }
        
        public int target_id { get; set; }
        
        public string target_name { get; set; }

        public int target_type { get; set; }

        public string type_name { get; set; }

        public PriceListRoles_Detail() { }

        /// <summary>
        /// Copies the header, detail and role ids, the IsActive and is_deleted flags, and the
        /// create and update audit fields.
        /// </summary>
        public PriceListRoles_Detail(PriceListRoles data)
        {
            id = data.id;
            pricelist_header_id = data.pricelist_header_id;
            pricelist_detail_id = data.pricelist_detail_id;
            role_id = data.role_id;
            IsActive = data.IsActive;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;

        }
    
    }
}

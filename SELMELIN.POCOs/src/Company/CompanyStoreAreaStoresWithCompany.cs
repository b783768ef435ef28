/*
 * Maps the company_store_area_store_view view. It carries the same link fields as
 * CompanyStoreAreaStores plus company_id, so area-store pairs can be read together with their
 * company.
 */
using SELMELIN.POCOs;
using Binarytree.Data;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs.Company
{
    public class CompanyStoreAreaStoresWithCompany
    {
        public int store_area_id { get; set; }
        public int store_id { get; set; }
        public int create_user { get; set; }
        public DateTime create_datetime { get; set; }
        public int last_user { get; set; }
        public DateTime last_updatetime { get; set; }

        public int company_id { get; set; }
    }

    public class CompanyStoreAreaStoresWithCompanyMap : EntityMap<CompanyStoreAreaStoresWithCompany>
    {
        public CompanyStoreAreaStoresWithCompanyMap()
        {
            EntityName = "company_store_area_store_view";

            // Only the two key columns are mapped explicitly here. The audit columns and
            // company_id are left to AutoMap.
            Map(f => f.store_area_id).Column("store_area_id").Key();
            Map(f => f.store_id).Column("store_id").Key();


            AutoMap();
        }
    }
}

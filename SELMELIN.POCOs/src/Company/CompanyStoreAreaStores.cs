/*
 * Maps the link rows between store areas and stores onto company_store_area_stores. Each row
 * records one area id and one store id, along with who created and last changed it and when.
 */
using Binarytree.Data;
using Binarytree.Data.Mapping;
using SELMELIN.Utilities.Reporting;
using System;

namespace SELMELIN.POCOs.Company
{
    public class CompanyStoreAreaStores
    {
        public int store_area_id { get; set; }
        public int store_id { get; set; }
        public int create_user { get; set; }
        public DateTime create_datetime { get; set; }
        public int last_user { get; set; }
        public DateTime last_updatetime { get; set; }
    }

    public class CompanyStoreAreaStoresMap : EntityMap<CompanyStoreAreaStores>
    {
        public CompanyStoreAreaStoresMap()
        {
            EntityName = "company_store_area_stores";

            // store_area_id and store_id are both marked as key, so a row is identified by the
            // pair and not by either id alone.
            Map(f => f.store_area_id).Column("store_area_id").Key();
            Map(f => f.store_id).Column("store_id").Key();
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_datetime).Column("create_datetime");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_updatetime).Column("last_updatetime");
            

            AutoMap();
        }
    }
}

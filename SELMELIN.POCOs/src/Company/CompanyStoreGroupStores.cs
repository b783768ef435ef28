/*
 * Maps the link rows between store groups and stores onto company_store_group_stores, with audit
 * fields recording who created and last changed each row.
 */
using Binarytree.Data;
using Binarytree.Data.Mapping;
using System;

namespace SELMELIN.POCOs.Company
{
    public class CompanyStoreGroupStores
    {       
        public int store_group_id { get; set; }
        public int store_id { get; set; }
        public int create_user { get; set; }
        public DateTime create_datetime { get; set; }
        public int last_user { get; set; }
        public DateTime last_updatetime { get; set; }
    }

    public class CompanyStoreGroupStoresMap : EntityMap<CompanyStoreGroupStores>
    {
        public CompanyStoreGroupStoresMap()
        {
            EntityName = "company_store_group_stores";

            // Both ids form the key, so a row is identified by the group and store pair.
            Map(f => f.store_group_id).Column("store_group_id").Key();
            Map(f => f.store_id).Column("store_id").Key();
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_datetime).Column("create_datetime");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_updatetime).Column("last_updatetime");
            

            AutoMap();
        }
    }
}

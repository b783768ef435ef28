/*
 * Describes one row that joins a store with an area and a role, each given as an id and a
 * description. The map binds the six columns by name but declares no key column.
 */
using AutoMapper;
using BTInfra.Data;
using Binarytree.Data;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.Company
{
    public class CompanyStoresAndGroupStores : IObjectWithState
    {
        public int store_id { get; set; }
        public string store_description { get; set; }
        public int area_id { get; set; }
        public string area_description { get; set; }
        public int role_id { get; set; }
        public string role_description { get; set; }
        /// <summary>
        /// IgnoreMap makes AutoMapper skip State, so mapping between objects never copies it.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

    }
    public class CompanyStoresAndGroupStoresMap : EntityMap<CompanyStoresAndGroupStores>
    {
        public CompanyStoresAndGroupStoresMap()
        {
            EntityName = "";





            // None of these columns is marked Key, unlike the other maps in this namespace.
            Map(f => f.store_id).Column("store_id");
            Map(f => f.store_description).Column("store_description");
            Map(f => f.area_id).Column("area_id");
            Map(f => f.area_description).Column("area_description");
            Map(f => f.role_id).Column("role_id");
            Map(f => f.role_description).Column("role_description");
            


            AutoMap();
        }
    }
}

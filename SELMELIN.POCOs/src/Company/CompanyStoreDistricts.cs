/*
 * Maps store districts onto company_store_districts. Each district belongs to one company through
 * company_id and has a code, a description, an active flag and audit fields.
 */
using Binarytree.Data;
using Binarytree.Data.Mapping;
using System;

namespace SELMELIN.POCOs.Company
{
    public class CompanyStoreDistricts
    {
        public int district_id { get; set; }

        public int company_id { get; set; }

        public string code { get; set; }

        public string description { get; set; }

        public bool active { get; set; }

        /// <summary>
        /// The creating and updating users are strings here, while the other entities in this
        /// namespace use int for these fields.
        /// </summary>
        public string create_user { get; set; }

        public DateTime create_date { get; set; }

        public TimeSpan create_time { get; set; }

        /// <summary>
        /// This property is named differently from its column: the map binds it to last_user.
        /// </summary>
        public string update_user { get; set; }

        public DateTime last_update { get; set; }

        public TimeSpan last_time { get; set; }
    }

    public class CompanyStoreDistrictsMap : EntityMap<CompanyStoreDistricts>
    {
        public CompanyStoreDistrictsMap()
        {
            EntityName = "company_store_districts";

            // district_id is the key, flagged read-only for SpInsert only, with a descending sort.
            Map(f => f.district_id).Column("district_id").
                ReadOnly(Binarytree.Data.Enums.dbCommandType.SpInsert).
                OrderBy(Binarytree.Data.Enums.dbSortDirection.Descending).
                Key();
            Map(f => f.company_id).Column("company_id");
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            Map(f => f.active).Column("active");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            // The property name and the column name differ, so renaming either side means changing
            // this mapping too.
            Map(f => f.update_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_time).Column("last_time");

            AutoMap();
        }
    }
}

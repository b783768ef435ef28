/*
 * Defines two entity and map pairs for store groups. CompanyStoreGroup maps to the
 * company_store_group table, which holds the group's own fields. CompanyStoreGroupSearch maps to
 * the company_store_group_view view, which has the same columns plus teams_code and
 * teams_descriptions. Both maps use store_group_id as the key and mark it ReadOnly with no command
 * type given. Use the search type for lookups that need the team fields, and the plain type when
 * writing to the table.
 */
using Binarytree.Data;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs.Company
{
    public class CompanyStoreGroup
    {
        public int store_group_id { get; set; }
        public int company_id { get; set; }
        public string group_code { get; set; }
        public string description { get; set; }
        public int create_user { get; set; }
        public System.DateTime create_datetime { get; set; }
        public int last_user { get; set; }
        public System.DateTime last_updatetime { get; set; }
        public string comment { get; set; }
    }

    
    public class CompanyStoreGroupMap : EntityMap<CompanyStoreGroup>
    {
        public CompanyStoreGroupMap()
        {
            EntityName = "company_store_group";

            // Unlike the keys in other maps here, ReadOnly is called without a dbCommandType
            // argument.
            Map(f => f.store_group_id).Column("store_group_id").Key().ReadOnly();
            Map(f => f.company_id).Column("company_id");
            Map(f => f.group_code).Column("group_code");
            Map(f => f.description).Column("description");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_datetime).Column("create_datetime");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_updatetime).Column("last_updatetime");
            Map(f => f.comment).Column("comment");

            AutoMap();
        }
    }




    /// <summary>
    /// Read model for the view. It repeats every CompanyStoreGroup field so that one query returns
    /// the group together with its team text.
    /// </summary>
    public class CompanyStoreGroupSearch
    {
        public int store_group_id { get; set; }
        public int company_id { get; set; }
        public string group_code { get; set; }
        public string description { get; set; }
        public int create_user { get; set; }
        public System.DateTime create_datetime { get; set; }
        public int last_user { get; set; }
        public System.DateTime last_updatetime { get; set; }
        public string comment { get; set; }
        /// <summary>
        /// These two fields exist only in the view, so there is no table column to write them back
        /// to.
        /// </summary>
        public string teams_code { get; set; }
        public string teams_descriptions { get; set; }

    }
    /// <summary>
    /// Keep these column mappings in line with CompanyStoreGroupMap. The two team columns at the
    /// end are the only extra ones.
    /// </summary>
    public class CompanyStoreGroupSearchMap : EntityMap<CompanyStoreGroupSearch>
    {
        public CompanyStoreGroupSearchMap()
        {
            EntityName = "company_store_group_view";

            Map(f => f.store_group_id).Column("store_group_id").Key().ReadOnly();
            Map(f => f.company_id).Column("company_id");
            Map(f => f.group_code).Column("group_code");
            Map(f => f.description).Column("description");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_datetime).Column("create_datetime");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_updatetime).Column("last_updatetime");
            Map(f => f.comment).Column("comment");
            Map(f => f.teams_code).Column("teams_code");
            Map(f => f.teams_descriptions).Column("teams_descriptions");

            AutoMap();
        }
    }


}

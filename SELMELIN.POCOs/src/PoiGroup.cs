/*
 * Models groups of points of interest and their links to points and to users, each as an entity
 * map over its own table. A PoiGroup header row is identified by company_group_poi_id.
 * PoiGroupDetail rows attach a poi_id to that header, and PoiGroupUser rows attach a user_id to it
 * through company_group_poi. PoiGroupPoiView pairs the detail link with a point's address,
 * description and phone. Each of the three mapped rows carries company_id, audit user and date
 * fields, and an is_deleted flag.
 */
using Binarytree.Data.Mapping;
using System;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using SELMELIN.Utilities.Reporting;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Unlike the other classes here, the header implements IObjectWithState and marks its key with
    /// PrimaryKeyAttribute as well as the Key() call in PoiGroupMap.
    /// </summary>
    public class PoiGroup : IObjectWithState
    {
        [PrimaryKeyAttribute]
        public int company_group_poi_id { get; set; }
        public string title { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public int company_id { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public bool is_deleted { get; set; }

        [IgnoreAttribute]
        public State State { get; set; }
    }

    public class PoiGroupMap : EntityMap<PoiGroup>
    {
        public PoiGroupMap()
        {
            EntityName = "company_group_poi_header";
            // All three maps in this file order by their key descending, so the highest id comes
            // first, for example 42 before 41.
            Map(f => f.company_group_poi_id).Column("company_group_poi_id").Key().ReadOnly().OrderBy(Binarytree.Data.Enums.dbSortDirection.DESC);
            // Each Column argument here is spelled exactly like its property, so no column is
            // renamed.
            Map(f => f.company_id).Column("company_id");
            Map(f => f.title).Column("title");
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            Map(f => f.comments).Column("comments");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.is_deleted).Column("is_deleted");
            AutoMap();
        }
    }

    public class PoiGroupDetail
    {
        public int company_group_poi_detail_id { get; set; }
        public int company_group_poi_id { get; set; }
        /// <summary>
        /// poi_id and company_group_poi_id are the two sides of the link; PoiGroupPoiView pairs the
        /// same two ids with a point's address, description and phone.
        /// </summary>
        public int poi_id { get; set; }
        public int company_id { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public bool is_deleted { get; set; }
    }

    public class PoiGroupDetailMap : EntityMap<PoiGroupDetail>
    {
        public PoiGroupDetailMap()
        {
            EntityName = "company_group_poi_detail";
            Map(f => f.company_group_poi_detail_id).Key().ReadOnly().OrderBy(Binarytree.Data.Enums.dbSortDirection.DESC);
            Map(f => f.company_group_poi_id);
            Map(f => f.poi_id);
            Map(f => f.company_id);
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.is_deleted).Column("is_deleted");
            AutoMap();
        }
    }

    public class PoiGroupUser
    {
        /// <summary>
        /// Here the key is company_group_poi_user and the group reference is company_group_poi,
        /// both without the _id suffix the other classes use.
        /// </summary>
        public int company_group_poi_user { get; set; }
        public int user_id { get; set; }
        public int company_group_poi { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
    }

    public class PoiGroupUserMap : EntityMap<PoiGroupUser>
    {
        public PoiGroupUserMap()
        {
            EntityName = "company_group_poi_user";
            Map(f => f.company_group_poi_user).Key().ReadOnly().OrderBy(Binarytree.Data.Enums.dbSortDirection.DESC);
            Map(f => f.user_id);
            Map(f => f.company_group_poi);
            Map(f => f.create_user);
            Map(f => f.create_date);
            Map(f => f.last_update);
            Map(f => f.last_user);
            Map(f => f.company_id);
            Map(f => f.is_deleted);
            AutoMap();
        }
    }

    /// <summary>
    /// Has no IObjectWithState or report attributes, and lacks the audit user and date fields of
    /// the rows above.
    /// </summary>
    public class PoiGroupPoiView
    { 
        public int company_group_poi_detail_id { get; set; }
        public int poi_id { get; set; }
        public int company_group_poi_id { get; set; }
        public string address { get; set; }
        public string description { get; set; }
        public string phone { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
    }
}

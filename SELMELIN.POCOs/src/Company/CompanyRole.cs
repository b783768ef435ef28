/*
 * Describes a company role as an object that carries a State, and maps it onto the company_role
 * table. CompanyRole holds the stored columns and also two lists, related role codes and
 * per-module permissions. CompanyRoleMap leaves both lists out of the mapping, so other code fills
 * and reads them. The map names each column explicitly and then calls AutoMap.
 */
using BTInfra.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.Company
{
    public class CompanyRole : IObjectWithState
    {       
        public int role_id { get; set; }
        public int company_id { get; set; }        
        public string code { get; set; }
        public string description { get; set; }     
        public bool active { get; set; }
        public string comments { get; set; }        
        public bool show_in_my_team { get; set; }
        public bool is_default_member_role { get; set; }
        /// <summary>
        /// The map ignores this list, so a role read from company_role has it unset until other
        /// code fills it.
        /// </summary>
        public List<string> relatedRoles { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public TimeSpan last_time { get; set; }
        public int power { get; set; }
        /// <summary>
        /// Also ignored by the map. In each entry the setter turns a non-positive permission value
        /// into 1000.
        /// </summary>
        public List<CompanyRoleModulePermissionInfo> PermissionsInfo { get; set; }

        /// <summary>
        /// The attribute keeps State out of the table mapping. The property comes from
        /// IObjectWithState.
        /// </summary>
        [Ignore]
        public State State { get; set; }
    }

    public class CompanyRoleMap : EntityMap<CompanyRole>
    {
        public CompanyRoleMap()
        {
            EntityName = "company_role";

            // role_id is the key. It is flagged read-only for SpInsert only, and is the column
            // given a descending sort.
            Map(f => f.role_id).Column("role_id").Key().
                ReadOnly(dbCommandType.SpInsert).OrderBy(dbSortDirection.Descending);
            Map(f => f.company_id).Column("company_id");           
            Map(f => f.code).Column("code");
            Map(f => f.description).Column("description");
            Map(f => f.active).Column("active");
            Map(f => f.comments).Column("comments");
            Map(f => f.show_in_my_team).Column("show_in_my_team");
            Map(f => f.relatedRoles).Ignore();
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_time).Column("last_time");
            Map(f => f.power).Column("power");
            Map(f => f.is_default_member_role).Column("is_default_member_role");
            Map(f => f.PermissionsInfo).Ignore();

            AutoMap();
        }
    }
}

/*
 * Links a role within a company to a related role, which is given by a code. The
 * CompanyRoleRelatedRoleMap binds the class to the company_role_related_role entity, keys it on
 * relationship_id and orders rows by that key in descending order.
 */
using System;
using System.Linq;

using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

using SELMELIN.POCOs.Helpers;
using SELMELIN.Utilities;
using SELMELIN.Utilities.Reporting;
using SELMELIN.POCOs.Knockout;

using Newtonsoft.Json;

namespace SELMELIN.POCOs.Company
{
    public class CompanyRoleRelatedRole
    {
        [PrimaryKey]
        public int relationship_id { get; set; }
        public int role_id { get; set; }
        public int company_id { get; set; }
        /// <summary>
        /// The related role is stored as a string code, while role_id refers to its role by an int
        /// id.
        /// </summary>
        public string related_role_code { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
    }

    public class CompanyRoleRelatedRoleMap : EntityMap<CompanyRoleRelatedRole>
    {
        public CompanyRoleRelatedRoleMap()
        {
            EntityName = "company_role_related_role";

            // relationship_id is the read-only key, and the descending OrderBy sets the row order
            // for this entity.
            Map(f => f.relationship_id).Column("relationship_id").Key().ReadOnly().OrderBy(dbSortDirection.Desc);
            Map(f => f.role_id).Column("role_id");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.related_role_code).Column("related_role_code");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");

            AutoMap();
        }
    }
}

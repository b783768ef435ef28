using Binarytree.Data.Mapping;
using Binarytree.Data;
using Binarytree.Data.Enums;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Maps Oiler onto the company oiler table. company_id and the audit columns belong to the base
    /// entity, yet they are still mapped here by name.
    /// </summary>
    public class OilerMap : EntityMap<Oiler>
    {
        public OilerMap()
        {
            EntityName = "company_oiler";

            #region manual setting required when your field is named differently somewhere
            //See /Data/Mapping/EntityMap.cs to prevent massive inserts and updates not explicitly marked unchanged.
            Map(f => f.oiler_id).Column("oiler_id").ReadOnly(dbCommandType.None).Key();
            // Code, description and enabled use identical column names. A column rename needs only
            // a change to the string.
            Map(f => f.oiler_code).Column("oiler_code");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.oiler_description).Column("oiler_description");
            Map(f => f.enabled).Column("enabled");
            // Create and last-change audit fields come from SelmelinBaseEntity and are mapped in
            // the same order in every map of this set.
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_time).Column("last_time");
            // Comes last so the explicit maps above take precedence.
            AutoMap(); //automatically pop in the remainders of the fields using camelcase2snakecase rule - otherwise fieldnames will be the same as the attribute names we've chosen in the poco
            #endregion
        }
    }
}

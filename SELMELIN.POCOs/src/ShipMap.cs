using Binarytree.Data.Mapping;
using Binarytree.Data;
using Binarytree.Data.Enums;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Maps Ship onto the company ships table, with the same layout as the port and oiler maps.
    /// </summary>
    public class ShipMap : EntityMap<Ship>
    {
        public ShipMap()
        {
            EntityName = "company_ships";

            #region manual setting required when your field is named differently somewhere
            //See /Data/Mapping/EntityMap.cs to prevent massive inserts and updates not explicitly marked unchanged.
            Map(f => f.ship_id).Column("ship_id").ReadOnly(dbCommandType.None).Key();
            // Code, description and enabled map to identically named columns.
            Map(f => f.ship_code).Column("ship_code");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.ship_description).Column("ship_description");
            Map(f => f.enabled).Column("enabled");
            // The audit columns are inherited. Keep them in step with PortMap and OilerMap when
            // the base entity changes.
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

using Binarytree.Data.Mapping;
using Binarytree.Data;
using Binarytree.Data.Enums;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Maps Port onto the company ports table. This is the same layout as the ship and oiler maps,
    /// so a change to the base entity columns affects all three.
    /// </summary>
    public class PortMap : EntityMap<Port>
    {
        public PortMap()
        {
            EntityName = "company_ports";

            #region manual setting required when your field is named differently somewhere
            // The key is marked ReadOnly with dbCommandType.None. Here ReadOnly comes before Key,
            // the reverse of some other maps.
            Map(f => f.port_id).Column("port_id").ReadOnly(dbCommandType.None).Key();
            Map(f => f.port_code).Column("port_code");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.port_description).Column("port_description");
            Map(f => f.enabled).Column("enabled");
            // The audit columns are inherited from SelmelinBaseEntity.
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_time).Column("last_time");
            // Comes last so the explicit column names above win.
            AutoMap(); //automatically pop in the remainders of the fields using camelcase2snakecase rule - otherwise fieldnames will be the same as the attribute names we've chosen in the poco
            #endregion
        }
    }
}

/*
 * Gives the archive view two mappings: a database mapping that reads the view's columns, and a
 * Knockout client object for the same type. The client object shows reference_date as
 * day-month-year.
 */
using SELMELIN.POCOs.Knockout;
using System.Web;
using SELMELIN.Utilities;
using SELMELIN.Utilities.Reporting;
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Maps the read-only archive view; the same view also backs RalreTroFuelPriceMap, so renaming a
    /// column here means changing both maps.
    /// </summary>
    public class RalreTroArchiveViewMap : EntityMap<RalreTroArchiveView>
    {
        public RalreTroArchiveViewMap()
        {
            EntityName = "company_ralretro_archive_view";
            Map(f => f.reference_date).Column("reference_date");
            Map(f => f.rule_code).Column("rule_code");
            Map(f => f.port_description).Column("port_description");
            Map(f => f.oiler_description).Column("oiler_description");
            Map(f => f.fuel_description).Column("fuel_description");
            Map(f => f.fixing_price).Column("fixing_price");
            Map(f => f.gas_oil_price).Column("gas_oil_price");
            Map(f => f.fuel_hs_price).Column("fuel_hs_price");
            Map(f => f.fuel_ls_price).Column("fuel_ls_price");
            Map(f => f.rule_result_dollar).Column("rule_result_dollar");
            Map(f => f.rule_result_euro).Column("rule_result_euro");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.ifo_180_ls_price).Column("ifo_180_ls_price");
            Map(f => f.mgo_01_ld_price).Column("mgo_01_ld_price");
            // AutoMap runs after the explicit Map calls, as it does in every map in this project.
            AutoMap();
        }
    }

    public class RalreTroArchiveViewKO : KoObject<RalreTroArchiveView>
    {
        public RalreTroArchiveViewKO()
        {
            ObjectName = "RalreTroArchiveView";
			// Format holds a moment.js expression. #Data# marks where the field's value goes, so a
			// stored date comes out as a two-digit day, a two-digit month and a four-digit year,
			// joined by dashes.
			Map(f => f.reference_date).Format("moment(#Data#).format('DD-MM-YYYY')");
            AutoMap();
        }
    }
}

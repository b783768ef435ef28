/*
 * Loads export rows for RalreTroFuelPrice straight from company_ralretro_archive_view, renaming
 * view columns to the export's property names.
 */
using Binarytree.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs
{
    public class RalreTroFuelPriceMap : EntityMap<RalreTroFuelPrice>
    {
        public RalreTroFuelPriceMap()
        {
            EntityName = "company_ralretro_archive_view";

            // Property and column names differ here. For example, entry_date reads reference_date,
            // fuel_type reads fuel_description, and result_dollars reads rule_result_dollar.
            Map(f => f.entry_date).Column("reference_date");
            Map(f => f.port_description).Column("port_description");
            Map(f => f.oiler_description).Column("oiler_description");
            Map(f => f.fuel_type).Column("fuel_description");
            Map(f => f.result_dollars).Column("rule_result_dollar");
            Map(f => f.result_euro).Column("rule_result_euro");

            AutoMap();
        }
    }
}

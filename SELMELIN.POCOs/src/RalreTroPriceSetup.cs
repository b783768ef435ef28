/*
 * Defines a company fuel type with a code, description and enabled flag, mapped to
 * company_fuel_type and exposed to the Knockout client as FuelType. It does not derive from
 * SelmelinBaseEntity, so company_id is declared here and no audit columns are mapped.
 */
using SELMELIN.Utilities.Reporting;

namespace SELMELIN.POCOs
{
    public class FuelType
    {
        [Helpers.PrimaryKey]
        public int fuel_id { get; set; }
        public string fuel_code { get; set; }
        public int company_id { get; set; }
        public string fuel_description { get; set; }
        public bool enabled { get; set; }
    }

    public class FuelTypeMap : Binarytree.Data.Mapping.EntityMap<FuelType>
    {
        public FuelTypeMap()
        {
            EntityName = "company_fuel_type";
            // fuel_id is the read-only key.
            Map(f => f.fuel_id).Column("fuel_id").ReadOnly().Key();
            Map(f => f.fuel_code).Column("fuel_code");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.fuel_description).Column("fuel_description");
            Map(f => f.enabled).Column("enabled");
            AutoMap();
        }
    }

    public class FuelTypeKo : SELMELIN.POCOs.Knockout.KoObject<FuelType>
    {
        public FuelTypeKo()
        {
            ObjectName = "FuelType";
            AutoMap();
        }
    }
}

/*
 * Plain property bag for one store row of a company, with no logic of its own. Creation and last
 * change are each kept as a user name plus a separate date value and time-of-day value.
 */
namespace SELMELIN.Data.EntityModels
{
    public class company_stores
    {
        public System.Int32 store_id { get; set; }

        public System.Int32 company_id { get; set; }

        public System.String store_code { get; set; }

        public System.String description { get; set; }

        public System.String create_user { get; set; }

        public System.DateTime create_date { get; set; }

        public System.TimeSpan create_time { get; set; }

        public System.String last_user { get; set; }

        public System.DateTime last_update { get; set; }

        public System.TimeSpan last_time { get; set; }

        public System.Int32 location_id { get; set; }

        public System.String location_descr { get; set; }

        public System.Boolean active { get; set; }

        public System.Int32 district_id { get; set; }

        public System.Int32 poi_id { get; set; }

        public System.Guid mobile_id { get; set; }

        public System.String erp_store_code { get; set; }

        public System.Boolean country_side { get; set; }

    }


}

/*
 * Holds one state or region of a country, tied by country_id, with an int active flag.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_state
    {
        public int state_id { get; set; }
        public string state_code { get; set; }
        public string state_description { get; set; }
        public int active { get; set; }
        public int country_id { get; set; }
    }
}

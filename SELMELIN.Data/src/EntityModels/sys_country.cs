/*
 * Holds one country with code and description; active is an int, not a bool.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_country
    {
        public int country_id { get; set; }
        public string country_code { get; set; }
        public string country_description { get; set; }
        public int active { get; set; }
    }
}

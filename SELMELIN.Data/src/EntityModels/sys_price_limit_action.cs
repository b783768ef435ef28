/*
 * Holds one price limit action with code, description, comments and a bool active flag.
 */
namespace SELMELIN.Data.EntityModels
{
    public class sys_price_limit_action
    {
        public int action_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public bool active { get; set; }
    }
}

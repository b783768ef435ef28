/*
 * Carries a mobile user's login identity, owning company and an integer permissions value.
 */
namespace SELMELIN.POCOs.Mobile
{
    public class User
    {
        private const string SETTINGS_PERMISSION = "BLOCK_SETTINGS";

        public int user_id { get; set; }
        public string name { get; set; }
        public string user_name { get; set; }
        public string password { get; set; }
        public int company_id { get; set; }
        public int permissions { get; set; }
    }
}

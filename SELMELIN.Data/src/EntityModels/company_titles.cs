/*
 * A title of a company: title and company ids, a code, description, active flag and comments.
 */
namespace SELMELIN.Data.EntityModels
{
    public class company_titles
    {
        public int title_id { get; set; }
        public int company_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public bool active { get; set; }
        public string comments { get; set; }
        /// <summary>
        /// The create and update dates are strings, as are the users.
        /// </summary>
        public string create_date { get; set; }
        public string create_user { get; set; }
        public string last_update { get; set; }
        public string last_user { get; set; }
    }
}

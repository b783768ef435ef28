/*
 * Holds a media source's code, description, two icon paths, active flag, audit fields and company.
 */
namespace SELMELIN.POCOs
{
    public class CompanyMediaSource
    {
        public int id { get; set; }

        public string code { get; set; }

        public string description { get; set; }

        public string comments { get; set; }

        public bool active { get; set; }

        public string icon_path { get; set; }

        public string frontend_icon_path { get; set; }

        public int create_user { get; set; }

        public System.DateTime create_date { get; set; }

        public int last_user { get; set; }

        public System.DateTime last_update { get; set; }

        public int company_id { get; set; }

        public CompanyMediaSource()
        {

        }

        /// <summary>
        /// Fills only code, description and the two icon paths; id, company_id and both user ids
        /// stay 0, active stays false and both dates stay DateTime.MinValue.
        /// </summary>
        public CompanyMediaSource(string code, string description, string iconPath, string frontIconPath)
        {
            this.code = code;
            this.description = description;
            this.icon_path = iconPath;
            this.frontend_icon_path = frontIconPath;
        }
    }
}

/*
 * Holds the same post counts and ratings as CompanyTeamWallProfile, but identifies the store by
 * its code and description instead of its id.
 */
using SELMELIN.POCOs;

namespace SELMELIN.POCOs.Company
{
    public class CompanyTeamWallProfileView
    {
        public string store_code { get; set; }
        public string store_description { get; set; }
        public int total_posts { get; set; }
        public int quarter_posts { get; set; }
        public decimal average_total_rating { get; set; }
        public decimal average_quarter_rating { get; set; }
    }
}

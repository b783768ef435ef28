/*
 * Holds team wall post statistics for one store: total and quarterly post counts and average
 * ratings. No map is defined for it here.
 */
using Binarytree.Data;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs;

namespace SELMELIN.POCOs.Company
{
    public class CompanyTeamWallProfile
    {
        public int store_id { get; set; }
        public int total_posts { get; set; }
        public int quarter_posts { get; set; }
        public decimal average_total_rating { get; set; }
        public decimal average_quarter_rating { get; set; }
    }
}

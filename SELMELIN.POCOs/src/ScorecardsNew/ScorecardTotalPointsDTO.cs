/*
 * Holds one total-points line per scorecard, entity and period, with a first and last name, store
 * and area details, and company and store ranking numbers.
 */
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardTotalPointsDTO
    {
        [PrimaryKey]
		public int id { get; set; }
        public int scorecard_id { get; set; }
        public int entity_id { get; set; }
        public int period_id { get; set; }
        public decimal total_points {get;set;}
        public String first_name { get; set; }
        public String last_name { get; set; }
        public int store_id { get; set; }
        public String store_name { get; set; }
        public int store_area_id { get; set; }
        public String area_code { get; set; }
        public String area_name { get; set; }
        /// <summary>
        /// The rankings are ints here, while ScorecardRankingExclusionDTO holds them as decimals.
        /// </summary>
        public int company_ranking { get; set; }
        public int store_ranking { get; set; }
    }
}

/*
 * Defines one item of a KPI scale, linked through scorecard_kpi_id and holding a title,
 * description, points, a from_value to to_value range, a scale type id, a point incremental ratio,
 * an upper point limit and a color, plus audit fields; ScorecardKpiScaleItemMap binds it to the
 * scn_kpi_scale_item entity.
 */
using BTInfra.Data;
using Binarytree.Data.Mapping;
using System;
using SELMELIN.POCOs.Helpers;
using AutoMapper;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardKpiScaleItem : IObjectWithState
    {

		#region Properties

		[PrimaryKey]
        public int id { get; set; }
        public int scorecard_kpi_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public decimal points { get; set; }
        /// <summary>
        /// This class does not check that from_value is at most to_value.
        /// </summary>
        public decimal from_value { get; set; }
        public decimal to_value { get; set; }
        public int scale_type_id { get; set; }
        public decimal point_incremental_ratio { get; set; }
        public decimal upper_point_limit { get; set; }
        public String color { get; set; }
        public string comment { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

		#endregion
		
		#region IObjectWithState Members
		
		[Ignore]
		[IgnoreMap]
		public State State { get; set; }
		
		#endregion
    }
}

/*
 * Carries one KPI for a scorecard preview: its title, description, symbol and color, its
 * category's id, title, description, color and order, the points, target, coverage and calculated
 * points, lower and upper point limits, calculation and incremental settings with their names,
 * several flags and its scale items.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardPreviewKpiDTO
    {
        public int id { get; set; }
        public String title { get; set; }
        public String description { get; set; }
        public int category_management_id { get; set; }
        public String category_title { get; set; }
        public String category_description { get; set; }
        public String symbol { get; set; }
        public String color { get; set; }
        public String category_color { get; set; }
        public decimal points { get; set; }
        public decimal target { get; set; }
        public decimal coverage { get; set; }
        public decimal calculated_points { get; set; }
        public decimal lower_point_limit { get; set; }
        public decimal upper_point_limit { get; set; }
        public int calculation_type_id { get; set; }
        public int incremental_type { get; set; }
        public decimal per_item_ratio { get; set; }
        public bool malus_bonus { get; set; }
        public bool negative { get; set; }
        /// <summary>
        /// hyper_achievement and hyper_achievement_enabled are separate flags;
        /// ScorecardCalculatedData stores only hyper_achievement_enabled.
        /// </summary>
        public bool hyper_achievement { get; set; }
        public bool hyper_achievement_enabled { get; set; }
        public int points_spnp { get; set; }
        public int order_no { get; set; }
        public int category_order_no { get; set; }
        public String calculation_name { get; set; }
        public String incremental_name { get; set; }
        /// <summary>
        /// ScaleItems holds the entity type ScorecardKpiScaleItem itself, State included, and is
        /// null until assigned.
        /// </summary>
        public List<ScorecardKpiScaleItem> ScaleItems { get; set; }
    }
}

/*
 * Holds one band of a reusable scale template. It has the same range, points, ratio and limit
 * fields as KpiScaleItem, but carries kpi_scale_templates_id where KpiScaleItem carries kpi_id.
 */
using Binarytree.Data.Mapping;
using System;
using System.Linq.Expressions;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs.ScorecardsNew
{
    /// <summary>
    /// Unlike KpiScaleItem, it does not implement IObjectWithState and has no State property, so
    /// nothing on it tracks a change state.
    /// </summary>
    public class KpiScaleItemTemplates
    {
        [PrimaryKey]
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public decimal points { get; set; }
        public decimal from_value { get; set; }
        public decimal to_value { get; set; }
        public int kpi_scale_templates_id { get; set; }
        public int scale_type_id { get; set; }
        public decimal point_incremental_ratio { get; set; }
        public decimal upper_point_limit { get; set; }
        public string comment { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        /// <summary>Muiti-Company Info</summary>
        public int company_id { get; set; }
        /// <summary>For Delete Status</summary>
        public bool is_deleted { get; set; }
    }
}

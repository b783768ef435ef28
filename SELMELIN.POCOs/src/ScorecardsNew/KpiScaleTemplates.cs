/*
 * Holds the header of a scale template: a title, a description and a comment, with audit, company
 * and delete fields. It holds no list of bands; KpiScaleItemTemplates carries a
 * kpi_scale_templates_id field for that.
 */
using Binarytree.Data.Mapping;
using System;
using System.Linq.Expressions;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class KpiScaleTemplates
    {
        [PrimaryKey]
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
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

/*
 * Holds one KPI as attached to a scorecard. It has the same scoring fields as KpiManagement plus
 * scorecard_id, kpi_template_id and order_no, and it is keyed on id alone, with no version.
 * ScaleItems nests the KPI's scale rows in memory, and the three name fields and State travel with
 * it. All five of those members are marked Ignore and IgnoreMap, so AutoMapper leaves them unset.
 */
using BTInfra.Data;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardKpi : IObjectWithState
    {

        [PrimaryKey]
        public int id { get; set; }
        public int scorecard_id { get; set; }
        public string title { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string symbol { get; set; }
        public int category_management_id { get; set; }
        public decimal target { get; set; }
        public int calculation_type_id { get; set; }
        public decimal? per_item_ratio { get; set; }
        public bool hyper_achievement { get; set; }
        public int? incremental_type { get; set; }
        public decimal? incremental_value { get; set; }
        public string color { get; set; }
        public decimal lower_point_limit { get; set; }
        public decimal upper_point_limit { get; set; }
        public bool malus_bonus { get; set; }
        public bool negative { get; set; }
        /// <summary>
        /// kpi_template_id and order_no are the columns this type adds over KpiManagement; both are
        /// non-nullable ints, so an unset value is 0.
        /// </summary>
        public int kpi_template_id { get; set; }
        public int order_no { get; set; }
        public decimal hyper_achievement_upper_point_limit { get; set; }

        public string comment { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }


        /// <summary>
        /// ScaleItems has no initializer, so it is null until something assigns a list.
        /// </summary>
        [Ignore]
        [IgnoreMap]
        public List<ScorecardKpiScaleItem> ScaleItems { get; set; }
        [Ignore]
        [IgnoreMap]
        public string category_name { get; set; }
        [Ignore]
        [IgnoreMap]
        public string calculation_name { get; set; }
        [Ignore]
        [IgnoreMap]
        public string incremental_name { get; set; }
        [Ignore]
        [IgnoreMap]
        public State State { get; set; }

    }

}

/*
 * Holds one KPI definition row with its scoring settings and audit fields. The two PrimaryKey
 * properties, id and version, together identify a row, so one id can appear in several versions,
 * and current_version is stored as a flag on each of them. Three display names and State ride
 * along with the row; calculation_name, incremental_name and State are marked IgnoreMap, so
 * AutoMapper leaves them unset.
 */
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using System;
using AutoMapper;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class KpiManagement : IObjectWithState
    {

        /// <summary>
        /// RowsCount and rec_no carry no attributes, so unlike the Ignore-marked members below,
        /// AutoMapper copies them like any other property.
        /// </summary>
        public int RowsCount { get; set; }
        public int rec_no { get; set; }

        [PrimaryKey]
        public int id { get; set; }

        [PrimaryKey]
        public int version { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string symbol { get; set; }

        public int category_management_id { get; set; }
        public decimal target { get; set; }

        public int calculation_type_id { get; set; }

        /// <summary>
        /// per_item_ratio, incremental_type and incremental_value are nullable, so an absent value
        /// stays null instead of becoming zero; read them with a null check.
        /// </summary>
        public decimal? per_item_ratio { get; set; }
        public bool hyper_achievement { get; set; }
        public int? incremental_type { get; set; }
        public decimal? incremental_value { get; set; }
        public string color { get; set; }
        public decimal lower_point_limit { get; set; }
        public decimal upper_point_limit { get; set; }
        public bool malus_bonus { get; set; }
        public bool negative { get; set; }
        public decimal hyper_achievement_upper_point_limit { get; set; }
        public bool current_version { get; set; }
        public string comment { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        /// <summary>
        /// category_name has neither Ignore nor IgnoreMap, unlike calculation_name and
        /// incremental_name, so AutoMapper copies it by name.
        /// </summary>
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

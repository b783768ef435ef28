/*
 * Holds one ranking parameter: a title, a description, a mapping_name and an optional
 * calculation_id, with audit, company and delete fields. Unlike several sibling classes, it does
 * not implement IObjectWithState.
 */
using Binarytree.Data.Mapping;
using System;
using System.Linq.Expressions;
using SELMELIN.POCOs.Helpers;
using AutoMapper;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class RankingParametersManagement
    {
        [PrimaryKey]
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string mapping_name { get; set; }
        public int? calculation_id { get; set; }
        public string comment { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        /// <summary>Muiti-Company Info</summary>
        public int company_id { get; set; }
        /// <summary>For Delete Status</summary>
        public bool is_deleted { get; set; }

        /// <summary>
        /// scorecard_id and is_selected are marked Ignore and IgnoreMap, so AutoMapper skips them
        /// and the map gives them no columns. Both exist only on the object in memory.
        /// </summary>
        [Ignore]
        [IgnoreMap]
        public int scorecard_id { get; set; }

        [Ignore]
        [IgnoreMap]
        public bool is_selected { get; set; }
    }
}

/*
 * Holds a period template row: a code, title, item_type and optional parent_id, plus audit,
 * company and delete fields. PeriodItemList and State are both marked Ignore and IgnoreMap, so
 * AutoMapper skips them and the map gives them no columns.
 */
using BTInfra.Data;
using Binarytree.Data.Mapping;
using System;
using System.Collections.Generic;
using SELMELIN.POCOs.Helpers;
using AutoMapper;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class PeriodsQuartalsTemplates : IObjectWithState
    {
        [PrimaryKey]
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int item_type { get; set; }
        /// <summary>
        /// parent_id is nullable, so a row may have no parent at all. item_type is a plain int with
        /// no values defined here.
        /// </summary>
        public int? parent_id { get; set; }
        public string comment { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public string code { get; set; }
        /// <summary>Muiti-Company Info</summary>
        public int company_id { get; set; }
        /// <summary>For Delete Status</summary>
        public bool is_deleted { get; set; }

        /// <summary>
        /// PeriodItemList has no initializer, so it is null until some code assigns a list.
        /// </summary>
        [Ignore]
        [IgnoreMap]
        public List<PeriodItemTemplates> PeriodItemList { get; set; }

        /// <summary>Used by IObjectWithState.</summary>
        [Ignore]
        [IgnoreMap]
        public State State { get; set; }
    }
}

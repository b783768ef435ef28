/*
 * Defines the scorecard header row, ScorecardManagement, keyed on id, with its scoring settings,
 * tooltips and audit fields, plus two lists held in memory for ranking parameters and scorecard
 * ranking rows. ScorecardTempKpiIds pairs an old KPI id with a new one, and ScorecardTargetDTO
 * carries one target or watcher entry with a value and display text. The nested lists and State
 * are marked Ignore and IgnoreMap, so AutoMapper does not copy them.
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
    public class ScorecardTempKpiIds
    {
        public int old_kpi { get; set; }
        public int new_kpi { get; set; }

    }


    public class ScorecardManagement : IObjectWithState
    {

        /// <summary>
        /// RowsCount has no Ignore attribute here, and ScorecardManagementMap maps it to a column
        /// of the same name.
        /// </summary>
        public int RowsCount { get; set; }

        [PrimaryKey]
        public int id { get; set; }
        public string title { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public decimal total_score { get; set; }
        public int target_type_id { get; set; }
        public int title_type_id { get; set; }
        public int watcher_type_id { get; set; }
        public int status { get; set; }
        public bool ranking_calculation { get; set; }
        public int incremental_factor_type_id { get; set; }
        public decimal incremental_factor_value { get; set; }
        public int decimal_places { get; set; }
        public string incremental_factor_tooltip { get; set; }
        public string hyper_achievement_tooltip { get; set; }
        public string comment { get; set; }
        public int create_user { get; set; }
        public int scorecard_template_id { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }


        /// <summary>
        /// Neither list is initialized, so both are null until assigned.
        /// </summary>
        [Ignore]
        [IgnoreMap]
        public List<RankingParametersManagement> rankingParamsList { get; set; }

        [Ignore]
        [IgnoreMap]
        public List<ScorecardRanking> scorecardRankingList { get; set; }

        [Ignore]
        [IgnoreMap]
        public State State { get; set; }


    }


    public class ScorecardTargetDTO
    {
        public int id { get; set; }
        public int entity_id { get; set; }
        public string entity_type { get; set; }
        public int target_watcher_type { get; set; }
        public string value { get; set; }
        public string text { get; set; }

    }
}

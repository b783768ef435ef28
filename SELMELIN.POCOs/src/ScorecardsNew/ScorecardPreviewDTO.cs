/*
 * Gathers what one scorecard preview shows: entity id, code, description, title and last update,
 * the basic info, the selected period and list of periods, the KPI and ranking lists, and the
 * total score.
 */
using System;
using System.Collections.Generic;
using Binarytree.Data.Mapping;
using AutoMapper;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardPreviewDTO
    {
        /// <summary>
        /// RowsCount carries [Ignore] and AutoMapper's [IgnoreMap].
        /// </summary>
        [Ignore]
        [IgnoreMap]
        public int RowsCount { get; set; }
        public int entity_id { get; set; }
        public string entity_code { get; set; }
        public string description { get; set; }
        /// <summary>
        /// last_update is nullable here, unlike the entity classes.
        /// </summary>
        public DateTime? last_update { get; set; }
        public String title { get; set; }

        public ScorecardManagement BasicInfo { get; set; }
        public ScorecardPreviewPeriodItemDTO SelectedPeriod { get; set; }
        /// <summary>
        /// These lists start out null, not empty, until assigned.
        /// </summary>
        public List<ScorecardPreviewPeriodItemDTO> Periods { get; set; }
        public List<ScorecardPreviewKpiDTO> Kpis { get; set; }
        public List<ScorecardPreviewRankingDTO> Rankings { get; set; }
        public ScorecardTotalPoints TotalScore { get; set; }
    }
}

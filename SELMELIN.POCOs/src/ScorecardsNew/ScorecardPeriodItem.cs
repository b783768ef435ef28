/*
 * Holds one period row of a scorecard: a span from date_from to date_to with a locked flag, tied
 * to its scorecard by scorecard_id and to its grouping row by periods_quartals_id. RowsCount and
 * State are marked Ignore and IgnoreMap here, so AutoMapper skips both.
 */
using BTInfra.Data;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardPeriodItem : IObjectWithState
    {

        [Ignore]
        [IgnoreMap]
        public int RowsCount { get; set; }
        [PrimaryKey]
        public int id { get; set; }
        public int scorecard_id { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Both dates are non-nullable DateTime, so an unset value is DateTime.MinValue.
        /// </summary>
        public DateTime date_from { get; set; }
        public DateTime date_to { get; set; }
        public int periods_quartals_id { get; set; }
        public bool locked { get; set; }
        public string comment { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        [Ignore]
        [IgnoreMap]
        public State State { get; set; }

    }

}

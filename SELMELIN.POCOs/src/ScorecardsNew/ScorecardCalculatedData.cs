/*
 * Defines one row of calculated scorecard data, identified by scorecard, KPI, period and entity
 * ids, with audit fields and an is_deleted flag; ScorecardCalculatedDataMap gives each property
 * except State a column.
 */
using BTInfra.Data;
using Binarytree.Data.Mapping;
using System;
using SELMELIN.POCOs.Helpers;
using AutoMapper;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardCalculatedData : IObjectWithState
    {

        #region Properties

        [PrimaryKey]
        public int id { get; set; }
        public int scorecard_id { get; set; }
        public int kpi_id { get; set; }
        public int period_id { get; set; }
        public int entity_id { get; set; }
        public decimal points { get; set; }
        public decimal value { get; set; }
        public decimal coverage { get; set; }
        public bool negative { get; set; }
        public bool hyper_achievement_enabled { get; set; }
        public string comment { get; set; }
        /// <summary>
        /// Unlike points, which is decimal, points_spnp is an int, so a fractional value cannot be
        /// held here.
        /// </summary>
        public int points_spnp { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        #endregion

        #region IObjectWithState Members

        /// <summary>
        /// [IgnoreMap] makes AutoMapper skip State when it copies between types.
        /// </summary>
        [Ignore]
        [IgnoreMap]
        public State State { get; set; }

        #endregion
    }
}

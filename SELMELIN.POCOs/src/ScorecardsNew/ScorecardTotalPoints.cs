/*
 * Records a scorecard's point totals for one entity and period, along with an incremental factor,
 * its enabled flag, a comment and audit fields.
 */
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using AutoMapper;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardTotalPoints : IObjectWithState
    {
        [PrimaryKey]
        public int id { get; set; }
        public int scorecard_id { get; set; }
        public int period_id { get; set; }
        public int entity_id { get; set; }
        /// <summary>
        /// total_points, incremental_factor_value and total_points_with_incremental_factor are
        /// stored separately. Nothing here derives the last from the others or reads
        /// incremental_factor_enabled, so whoever fills the row keeps them consistent.
        /// </summary>
        public decimal total_points { get; set; }
        public decimal incremental_factor_value { get; set; }
        public decimal total_points_with_incremental_factor { get; set; }
        public string comment { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public bool incremental_factor_enabled { get; set; }



        [Ignore]
        [IgnoreMap]
        public State State
        {
            get; set;
        }
    }
}

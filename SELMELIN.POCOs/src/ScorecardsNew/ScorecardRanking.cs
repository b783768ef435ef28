/*
 * Holds one row that ties a scorecard, through scorecard_id, to a ranking parameter, through
 * ranking_parameter_id, with audit fields. ScorecardManagement carries a list of these in
 * scorecardRankingList. State is marked Ignore and IgnoreMap, so AutoMapper skips it.
 */
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using System;
using AutoMapper;
using Binarytree.Data.Mapping;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardRanking : IObjectWithState
    {

        [PrimaryKey]
        public int id { get; set; }
        public int scorecard_id { get; set; }
        public int ranking_parameter_id { get; set; }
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

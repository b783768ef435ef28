/*
 * Holds one grouping row of a scorecard's periods, with order_no and item_type, and nests its
 * ScorecardPeriodItem rows in PeriodItems. PeriodItems and State are marked Ignore and IgnoreMap,
 * so AutoMapper leaves them unset. PeriodItems is null until a list is assigned.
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
    public class ScorecardPeriodsQuartals : IObjectWithState
    {

        [PrimaryKey]
        public int id { get; set; }
        public int scorecard_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public int item_type { get; set; }
        public int order_no { get; set; }
        public string comment { get; set; }
        public string code { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }


        //-----------  NESTED TABLES -------------------------
        [Ignore]
        [IgnoreMap]
        public List<ScorecardPeriodItem> PeriodItems { get; set; }
        [Ignore]
        [IgnoreMap]
        public State State { get; set; }

    }

}

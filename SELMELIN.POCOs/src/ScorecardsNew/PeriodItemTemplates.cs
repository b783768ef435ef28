/*
 * Holds one dated period inside a period template: a code and title with a date_from to date_to
 * span, plus periods_quartals_templates_id. It implements IObjectWithState, and State is kept out
 * of both the data map and AutoMapper. PeriodsQuartalsTemplates can hold a list of these in its
 * PeriodItemList.
 */
using BTInfra.Data;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;
using System.Linq.Expressions;
using AutoMapper;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class PeriodItemTemplates : IObjectWithState
    {
        [PrimaryKey]
        public int id { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Both dates are non-nullable DateTime, so an unset one reads as DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime date_from { get; set; }
        public DateTime date_to { get; set; }
        public int periods_quartals_templates_id { get; set; }
        public string comment { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        /// <summary>Muiti-Company Info</summary>
        public int company_id { get; set; }
        /// <summary>For Delete Status</summary>
        public bool is_deleted { get; set; }

        /// <summary>Used by IObjectWithState.</summary>
        [Ignore]
        [IgnoreMap]
        public State State { get; set; }
    }
}

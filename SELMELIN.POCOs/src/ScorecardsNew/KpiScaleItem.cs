/*
 * Holds one scale band of a KPI: a from_value to to_value range with its points, incremental ratio
 * and upper point limit, plus audit, company and delete fields. It implements IObjectWithState.
 * Its State property is marked Ignore and IgnoreMap, so AutoMapper skips it and the map gives it
 * no column.
 */
using BTInfra.Data;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System;
using System.Linq.Expressions;
using AutoMapper;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class KpiScaleItem : IObjectWithState
    {
        [PrimaryKey]
        public int id { get; set; }
        /// <summary>
        /// kpi_id is a single int, while the KPI map keys on id and version together, so this field
        /// alone does not name a KPI version.
        /// </summary>
        public int kpi_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public decimal points { get; set; }
        public decimal from_value { get; set; }
        public decimal to_value { get; set; }
        public int scale_type_id { get; set; }
        public decimal point_incremental_ratio { get; set; }
        public decimal upper_point_limit { get; set; }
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

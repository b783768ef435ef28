/*
 * Defines one imported value row, tied to a scorecard, KPI, period and entity and carrying the
 * entity's code and type, a batch_id Guid, the numeric value, a data type id, a mapping name and
 * an origin, plus audit fields; ScorecardImportedValuesMap binds it to a table.
 */
using BTInfra.Data;
using Binarytree.Data.Mapping;
using System;
using SELMELIN.POCOs.Helpers;
using AutoMapper;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardImportedValues : IObjectWithState
    {

        #region Properties

        [PrimaryKey]
        public int id { get; set; }
        public int scorecard_id { get; set; }
        public int kpi_id { get; set; }
        public int period_id { get; set; }
        public int entity_id { get; set; }
        public int entity_type { get; set; }
        public string entity_code { get; set; }
        /// <summary>
        /// batch_id is a non-nullable Guid, so an unset value is Guid.Empty.
        /// </summary>
        public Guid batch_id { get; set; }
        public decimal entity_value { get; set; }
        public int data_type_id { get; set; }
        public string mapping_name { get; set; }
        public int origin { get; set; }
        public string comment { get; set; }
        public int create_user { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        #endregion

        #region IObjectWithState Members

        [Ignore]
        [IgnoreMap]
        public State State { get; set; }

        #endregion
    }
}

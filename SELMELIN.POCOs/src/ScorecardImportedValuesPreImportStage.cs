/*
 * Holds one staged scorecard value before import, and the link between scorecards, roles and
 * fiscal periods. ScorecardImportedValuesPreImportStage is a row keyed by id. It carries each of
 * scorecard, KPI, period and entity both as a code string and as an int id, plus the value, status
 * flags and validation text. ScoreScoreCardRolePeriod has no single id; its map declares
 * scorecard_id, role_id and fiscal_period_id together as the key.
 */
using Binarytree.Data.Mapping;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

using Binarytree.Data;

namespace SELMELIN.POCOs
{
    public class ScorecardImportedValuesPreImportStage : IObjectWithState
    {

        #region Properties
        [PrimaryKey]
        public int id { get; set; } // id
        public System.Guid mtoken { get; set; } // mtoken
        public System.Guid batch_id { get; set; } // batch_id
        public int origin { get; set; } // origin
        public string scorecard_code { get; set; } // scorecard_code
        public int scorecard_id { get; set; } // scorecard_id
        public string kpi_code { get; set; } // kpi_code
        public int kpi_id { get; set; } // kpi_id
        public string period_code { get; set; } // period_code
        public int period_id { get; set; } // period_id
        public string entity_code { get; set; } // entity_code
        public int entity_id { get; set; } // entity_id
        public int entity_type { get; set; } // entity_type
        public decimal entity_value { get; set; } // entity_value
        public int data_type_id { get; set; } // data_type_id
        public string mapping_name { get; set; } // mapping_name
        /// <summary>
        /// has_error, is_imported, success and is_deleted are independent bools, so a row can carry
        /// any combination of them. validation_outcome holds free text alongside.
        /// </summary>
        public bool has_error { get; set; } // has_error
        public bool is_imported { get; set; } // is_imported
        public string validation_outcome { get; set; } // validation_outcome
        public int create_user { get; set; } // create_user
        public int last_user { get; set; } // last_user
        public System.DateTime create_date { get; set; } // create_date
        public System.DateTime last_update { get; set; } // last_update
        public bool success { get; set; } // success
        public int company_id { get; set; } // company_id
        public bool is_deleted { get; set; } // is_deleted
        public string comment { get; set; } // comment

        #endregion Properties

        #region Complex Members

        /// <summary>
        /// State is tagged with IgnoreAttribute and with AutoMapper's IgnoreMapAttribute, so
        /// AutoMapper leaves it out of maps.
        /// </summary>
        [IgnoreAttribute]
        [IgnoreMapAttribute]
        public BTInfra.Data.State State { get; set; }
        #endregion Complex Members
    }

    public class ScoreScoreCardRolePeriod
    {

        #region Properties
        /// <summary>
        /// scorecard_id
        /// </summary>
        public int scorecard_id { get; set; }

        /// <summary>
        /// role_id
        /// </summary>
        public int role_id { get; set; }

        /// <summary>
        /// fiscal_period_id
        /// </summary>
        public int fiscal_period_id { get; set; }

        /// <summary>
        /// create_user
        /// </summary>
        public int create_user { get; set; }

        /// <summary>
        /// create_date
        /// </summary>
        public System.DateTime create_date { get; set; }

        /// <summary>
        /// last_user
        /// </summary>
        public int last_user { get; set; }

        /// <summary>
        /// last_update
        /// </summary>
        public System.DateTime last_update { get; set; }

        /// <summary>
        /// company_id
        /// </summary>
        public int company_id { get; set; }

        #endregion Properties

        #region Complex Members

        /// <summary>
        /// isNew carries the same IgnoreAttribute marker as State above and defaults to false.
        /// </summary>
        [IgnoreAttribute]
        public bool isNew { get; set; }
        #endregion Complex Members
    }


    /// <summary>
    /// Three Key calls form a composite key, so a row stands for one scorecard, role and fiscal
    /// period combination. The audit columns and company_id are left to AutoMap.
    /// </summary>
    public class ScoreScoreCardRolePeriodMap : EntityMap<ScoreScoreCardRolePeriod>
    {
        public ScoreScoreCardRolePeriodMap()
        {
            EntityName = "score_scorecard_role_period";
            Map(f => f.scorecard_id).Column("scorecard_id").Key();
            Map(f => f.role_id).Column("role_id").Key();
            Map(f => f.fiscal_period_id).Column("fiscal_period_id").Key();
            AutoMap();
        }
    }
}

/*
 * Defines one target record of a scorecard, pairing an entity id with a string entity_type and a
 * target_watcher_type number, plus a comment, audit fields, company_id and is_deleted, and
 * implements IObjectWithState.
 */
using BTInfra.Data;
using Binarytree.Data.Mapping;
using System;
using SELMELIN.POCOs.Helpers;
using AutoMapper;

namespace SELMELIN.POCOs.ScorecardsNew
{
    public class ScorecardTargets : IObjectWithState
    {

        #region Properties

        [PrimaryKey]
        public int id { get; set; }
        public int scorecard_id { get; set; }
        public int entity_id { get; set; }
        /// <summary>
        /// entity_type is a string here, unlike the int entity_type of ScorecardImportedValues.
        /// </summary>
        public string entity_type { get; set; }
        public int target_watcher_type { get; set; }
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

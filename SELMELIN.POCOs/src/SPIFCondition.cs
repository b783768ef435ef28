/*
 * Represents one condition of a SPIF, keyed by spif_condition_id and linked to its header through
 * spif_id. Sales or scorecard detail objects are carried alongside it.
 */
using System;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Spif;

namespace SELMELIN.POCOs
{
    [Serializable]
    public class SPIFCondition
    {
        [PrimaryKey]
        public int spif_condition_id { get; set; }
        public int spif_id { get; set; }
        public string title { get; set; }
        public int scope { get; set; }
        public int criteria_type { get; set; }
        public int condition_type { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }

        /// <summary>
        /// SPIFConditionMap ignores both detail objects, so neither is part of the spif_condition
        /// row.
        /// </summary>
        public SalesConditionDetails SalesCriteriaParams { get; set; }
        public ScorecardConditionDetails ScorecardCriteriaParams { get; set; }
    }
}

/*
 * Holds a coded rule period with a valid_from and a valid_until date.
 */
using Binarytree.Data;
using Binarytree.Data.Mapping;
using Binarytree.Data.Enums;
using SELMELIN.Utilities;
using System;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// company_id and the audit fields that RalreTroRulePeriodMap binds are inherited from
    /// SelmelinBaseEntity.
    /// </summary>
    public class RalreTroRulePeriod : SelmelinBaseEntity
    {
        public int period_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public DateTime valid_from { get; set; }
        public DateTime valid_until { get; set; }
    }
}

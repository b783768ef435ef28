/*
 * Holds an audit copy of a rule period: the copied fields plus table_id, action_type and
 * deleted_by. No map for it appears in this document.
 */
using System;

namespace SELMELIN.POCOs
{
    public class RalreTroRulePeriod_Hist : SelmelinBaseEntity
    {
        public int table_id { get; set; }
        public int period_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public DateTime valid_from { get; set; }
        public DateTime valid_until { get; set; }
        public string action_type { get; set; }
        public int deleted_by { get; set; }
        
        public RalreTroRulePeriod_Hist()
        {
        }
    }
}

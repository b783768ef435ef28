/*
 * Row of attribution history for a loyalty account: tax ID, invoice serial, points, who issued it
 * and when, a resolved flag and a numeric status. It implements IObjectWithState, with State kept
 * out of AutoMapper mappings, and LoyaltyAttributionHistoryExport copies every other member from
 * it.
 */
using System;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.Loyalty
{
    public class LoyaltyAttributionHistory : IObjectWithState      
    {
        //id
        public int attribution_id { get; set; }
        public string loyalty_id { get; set; }
        public string tin { get; set; }
        public string invoice_serial { get; set; }
        public decimal points { get; set; }
        public string issued_by { get; set; }
        public DateTime issued_on { get; set; }
        public bool attribution_resolved { get; set; }
        public int attribution_status { get; set; }
        public int company_id { get; set; }
        #region IObjectWithState
        [IgnoreMap]
        public State State { get; set; }
        #endregion
    }
}

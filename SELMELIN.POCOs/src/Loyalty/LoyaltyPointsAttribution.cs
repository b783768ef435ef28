/*
 * Input for attributing points to a loyalty account from an invoice: batch GUID, tax ID, invoice
 * serial, points, invoice items as ID and amount pairs, and the IDs of the included documents. It
 * also carries a resolved flag, a numeric status, audit fields and a process time.
 * ResolutionFormInvoiceItem is the pair type used in invoiceItems.
 */
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.Loyalty
{
    public class LoyaltyPointsAttribution
    {
        public int attribution_id { get; set; }
        public Guid batch_id { get; set; }
        public string loyalty_id { get; set; }
        public string TIN { get; set; }
        public string invoiceSerial { get; set; }
        public decimal points { get; set; }
        public List<ResolutionFormInvoiceItem> invoiceItems { get; set; }
        public List<int> includedDocuments { get; set; }
        public bool attribution_resolved { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public DateTime proccess_on { get; set; }
        public int attribution_status { get; set; }
    }

    public class ResolutionFormInvoiceItem
    {
        public int itemID { get; set; }
        public int itemAmount { get; set; }
    }
}

/*
 * Record of a document set aside for a loyalty account. It ties the document to a batch GUID and
 * to the uploaded document's integer ID, and adds create and update audit fields and a company.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Loyalty
{
    public class LoyaltyDiscardedDocument
    {
        [Key]
        public int id { get; set; }
        public string loyalty_id { get; set; }
        public Guid batch_id { get; set; }
        public int uploaded_document_id { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
    }
}

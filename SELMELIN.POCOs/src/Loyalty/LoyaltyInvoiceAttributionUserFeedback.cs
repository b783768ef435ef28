/*
 * Feedback shape holding the attributed points total and a list of documents, each identified only
 * by a table_id.
 */
using System.Collections.Generic;

namespace SELMELIN.POCOs.Loyalty
{
    public class InvoiceAttributionUserFeedback
    {
        public decimal attributedPoints { get; set; }
        public List<InvoiceAttributionUserFeedbackDocs> documentsInfo { get; set; }
    }

    public class InvoiceAttributionUserFeedbackDocs
    {
        public int table_id { get; set; }
    }
}

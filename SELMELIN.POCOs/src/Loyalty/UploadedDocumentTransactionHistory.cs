/*
 * History row naming a document, with its creation date and the amount tied to it.
 */
using System;

namespace SELMELIN.POCOs.Loyalty
{
    public class UploadedDocumentTransactionHistory
    {
        public string document_name { get; set; }
        public DateTime create_date { get; set; }
        public decimal amount { get; set; }
    }
}

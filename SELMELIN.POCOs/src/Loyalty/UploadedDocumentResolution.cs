/*
 * Outcome for one uploaded document: the document's table_id, an accepted flag, the resolving
 * user, audit fields, a company and a resolution batch GUID.
 */
using System;
using AutoMapper;
using BTInfra.Data;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Loyalty
{
    public class UploadedDocumentResolution
    {
        [Key]
        public int record_id { get; set; }
        public int uploaded_document_table_id { get; set; }
        public bool doc_accepted { get; set; }
        public int resolved_by_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public Guid resolution_batch_id { get; set; }

    }
}

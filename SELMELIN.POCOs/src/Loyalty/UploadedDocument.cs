/*
 * Document uploaded for a loyalty account, keyed by table_id, with raw bytes, a file name, the
 * owning person and timestamps. The posted-file constructor sets both dates to the same UTC
 * instant and reads the stream into document_data. UploadedDocumentResolution points back to it
 * through uploaded_document_table_id.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Loyalty
{
    public class UploadedDocument : IObjectWithState
    {
        [Key]
        public int table_id { get; set; }
        public string loyalty_id { get; set; }
        public int person_id { get; set; }
        public string document_name { get; set; }
        public byte[] document_data { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        #region IObjectWithState
        [IgnoreMap]
        public State State
        {
            get;
            set;
        }
        #endregion

        public UploadedDocument() { }

        public UploadedDocument(string loyaltyCode, int personID, HttpPostedFile file, int companyID)
        {
            // One DateTime.UtcNow call feeds both fields, so a new document has equal create and
            // update times.
            this.create_date = this.last_update = DateTime.UtcNow;
            this.loyalty_id = loyaltyCode;
            this.person_id = personID;
            this.company_id = companyID;
            this.document_name = file.FileName;

            // Disposing the reader closes file.InputStream. ReadBytes stops at ContentLength bytes
            // or at the end of the stream, whichever comes first.
            using (var binaryReader = new System.IO.BinaryReader(file.InputStream))
            {
                this.document_data = binaryReader.ReadBytes(file.ContentLength);
            }
        }
    }
}

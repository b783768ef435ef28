/*
 * Holds one record of a batch import: its key, owning company, audit users and timestamps, and
 * flags for Excel origin, deletion and status.
 */
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs
{
    public class PYABatchImport
    {
        /// <summary>
        /// The PrimaryKey attribute marks batch_id as the record's key.
        /// </summary>
        [PrimaryKey]
        public Int32 batch_id { get; set; }
        public String description { get; set; }
        public Int32 company_id { get; set; }
        public Int32 create_user { get; set; }
        public Int32 last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
        public Boolean excel_upload { get; set; }
        public Boolean is_deleted { get; set; }
        /// <summary>
        /// Status is a plain integer, and this class gives no meaning to its values.
        /// </summary>
        public Int32 status { get; set; }
        
}
}

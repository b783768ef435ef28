/*
 * Links one customer to an import batch through batch_id, with its own record_id key and audit
 * fields.
 */
using SELMELIN.POCOs.Helpers;
using System;

namespace SELMELIN.POCOs
{
    public class PYABatchImportCustomer
    {
        [PrimaryKey]
        public Int32 record_id { get; set; }

        public Int32 batch_id { get; set; }
        public String description { get; set; }
        /// <summary>
        /// Unlike the other ids in this class, customer_id is a string, not an Int32.
        /// </summary>
        public String customer_id { get; set; }
        public Int32 company_id { get; set; }
        public Int32 create_user { get; set; }
        public Int32 last_user { get; set; }
        public DateTime create_date { get; set; }
        public DateTime last_update { get; set; }
      
    }
}

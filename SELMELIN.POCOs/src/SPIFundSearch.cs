/*
 * Holds one result row of the SPIF search: identity, code, title, description, key dates, status,
 * company, and the recalculate, deleted and country fields.
 */
using System;

namespace SELMELIN.POCOs
{
    public class SPIFundSearch
    {
        public int spif_id { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        public DateTime finalize_date { get; set; }
        public int status { get; set; }
        public int company_id { get; set; }
        public bool recalculate { get; set; }
        public bool is_deleted { get; set; }
        public int country { get; set; }
    }
}

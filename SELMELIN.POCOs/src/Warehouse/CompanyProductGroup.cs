/*
 * Product group record with no behaviour. parent_subcategory is a plain int with no navigation
 * object and defaults to 0 when unset.
 */
using System;

namespace SELMELIN.POCOs.Warehouse
{
    public class CompanyProductGroup
    {
        public int group_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public int parent_subcategory { get; set; }
        public bool active { get; set; }
        public int company_id { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
    }
}

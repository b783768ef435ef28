/*
 * Product category record with code, text, active flag, owning company_id and audit fields, and no
 * behaviour.
 */
using System;

namespace SELMELIN.POCOs.Warehouse
{
    public class CompanyProductCategory
    {
        public int category_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public int company_id { get; set; }
        public bool active { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
    }
}

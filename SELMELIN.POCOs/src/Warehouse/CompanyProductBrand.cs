/*
 * Product brand record. Its properties match one-to-one the columns mapped in
 * CompanyProductBrandMap, including the active flag and the brand_logo string.
 */
using System;

namespace SELMELIN.POCOs.Warehouse
{
    public class CompanyProductBrand
    {
        /// <summary>
        /// brand_id is declared the key and read-only by the mapping, not by this class.
        /// </summary>
        public int brand_id { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }
        public bool active { get; set; }
        public string brand_logo { get; set; }
    }
}

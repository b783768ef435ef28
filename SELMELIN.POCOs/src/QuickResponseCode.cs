/*
 * Describes one store QR code record. It holds the store and company the code belongs to, who
 * created and used it, and its creation, expiry, usage-expiry and used dates.
 */
using System;

namespace SELMELIN.POCOs
{
    public class QuickResponseCode
    {
        public int store_info_id { get; set; }
        public string unique_id { get; set; }
        public int company_id { get; set; }
        public string store_code { get; set; }
        public DateTime create_date { get; set; }
        public string create_person_username { get; set; }
        public DateTime expire_date { get; set; }
        public DateTime expire_usage_date { get; set; }
        public DateTime used_date { get; set; }
        public string used_person_username { get; set; }
    }
}

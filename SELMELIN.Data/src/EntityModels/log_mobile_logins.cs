using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Logs one mobile login with username, person, login date and time split into two fields, app
    /// version number and name, IP, device info and IMEI. The id is a long, unlike the int ids of
    /// the other log classes.
    /// </summary>
    public class log_mobile_logins
    {
        public long log_id { get; set; }
        public string username { get; set; }
        public int person_id { get; set; }
        public DateTime in_date { get; set; }
        public TimeSpan in_time { get; set; }
        public int version_number { get; set; }
        public string version_name { get; set; }
        public string ip { get; set; }
        public string device_info { get; set; }
        public string imei { get; set; }
    }
}

using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Exposes  database values into entity framework LINQ queries.
    /// 
    /// This class is automatically generated
    /// 
    /// Do not edit unless your edits will be preserved 
    /// during the next generation run.
    /// </summary>
    public class person
    {
        public string username { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public int title { get; set; }
        public System.DateTime activation_date { get; set; }
        public string activation_code { get; set; }
        public int activated { get; set; }
        public System.TimeSpan activation_time { get; set; }
        public System.DateTime create_date { get; set; }
        public System.TimeSpan create_time { get; set; }
        public System.DateTime last_update { get; set; }
        public System.TimeSpan last_time { get; set; }
        public string birthdate { get; set; }
        public string google_account { get; set; }
        public string msn_account { get; set; }
        public string facebook_account { get; set; }
        public int gender { get; set; }
        public string mobile { get; set; }
        public string phone { get; set; }
        public int person_id { get; set; }
        public string personal_description { get; set; }
        public string preferred_lang { get; set; }
        public bool is_public { get; set; }
        public int last_user { get; set; }
        public string employee_code { get; set; }
        public string pin_code { get; set; }
        public string email { get; set; }
        public bool receive_password_sms { get; set; }
        public bool receive_password_email { get; set; }
        public bool windows_authentication { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public int country { get; set; }
        public Nullable<int> age { get; set; }
        public int timezone_id { get; set; }
        public int default_pharmacy_id { get; set; }
        public int default_mobile_language_id { get; set; }
        public int min_favorite_pharmacy { get; set; }
        public int skin_type { get; set; }
        public int favorite { get; set; }
        public string preferences { get; set; }
        public int interestedin { get; set; }
    }
}

using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine
{
    /// <summary>
    /// Row of mag_member_view: a member of a company as listed in the magazine back office.
    /// </summary>
    public class MemberDTO
    {
        [Key]
        public int person_id { get; set; }
        public string username { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public DateTime? registered_date { get; set; }
        public string segment { get; set; }
        public string reviews { get; set; }
        public string comments { get; set; }
        public int company_id { get; set; }
    }
}

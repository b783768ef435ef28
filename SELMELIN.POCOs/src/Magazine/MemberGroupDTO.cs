using System;

namespace SELMELIN.POCOs.Magazine
{
    /// <summary>
    /// Row of mag_search_member_group: a member group of a company with the count of its members.
    /// </summary>
    public class MemberGroupDTO
    {
        public int id { get; set; }
        public string title { get; set; }
        public int members { get; set; }
        public bool active { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
    }
}

using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one entry of the second of three parallel grouping lists for expense items, with code,
    /// description, comments, active and can_delete flags, and audit stamps, matching the a and c
    /// classes.
    /// </summary>
    public class expense_item_group_b
    {
        public int group_id { get; set; }
        public int company_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public bool active { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public TimeSpan last_time { get; set; }
        public bool can_delete { get; set; }
    }
}

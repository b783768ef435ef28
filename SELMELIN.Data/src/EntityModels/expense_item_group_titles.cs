using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds, per company, one display title for each of the three grouping lists a, b and c, with
    /// creation and update stamps. company_id is its only id.
    /// </summary>
    public class expense_item_group_titles
    {
        public int company_id { get; set; }
        public string group_title_a { get; set; }
        public string group_title_b { get; set; }
        public string group_title_c { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public TimeSpan last_time { get; set; }
    }
}

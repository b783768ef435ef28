namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Places a messaging role under a parent_id in a company chart with day, month and year
    /// limits, the three commented flags, and final-notification, simple-approval and preview-only
    /// flags. Audit fields are strings.
    /// </summary>
    public class messaging_roles_chart
    {
        public int role_id { get; set; }
        public int parent_id { get; set; }
        public int company_id { get; set; }
        public decimal max_day { get; set; }
        public decimal max_month { get; set; }
        public decimal max_year { get; set; }
        public bool canoveride { get; set; } //pode sobrepor
        public bool cantransactover { get; set; } //pode transedire
        public bool mustapproved { get; set; } //tem que aprovar para passar
        public string last_update { get; set; }
        public string last_user { get; set; }
        public int chart_id { get; set; }
        public bool final_approval_notification { get; set; }
        public bool simple_approval { get; set; }
        public bool preview_only { get; set; }
    }
}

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
    public class quote_request_approval
    {
        public int quote_id { get; set; }
        public bool approvalrequired { get; set; }
        public int approvals_count { get; set; }
        public string create_date { get; set; }
        public string create_user { get; set; }
        public string last_update { get; set; }
        public string last_user { get; set; }
        public int approvals_current { get; set; }
        public int status { get; set; }
        public string reason { get; set; }
        public decimal max_day { get; set; }
        public decimal max_month { get; set; }
        public decimal max_year { get; set; }
        public bool canoveride { get; set; }
        public bool cantransactover { get; set; }
        public bool mustapproved { get; set; }
        public int title_id { get; set; }
        public int company_id { get; set; }
    }
}

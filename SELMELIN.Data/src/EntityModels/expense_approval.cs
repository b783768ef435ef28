/*
 * Holds the approval state of one expense: how many approvals are needed and how many are done,
 * status, whether approval is required, a reason, and daily, monthly and yearly limits with three
 * flags for a role. Its audit fields are strings rather than the DateTime and int values most
 * other classes use.
 */
namespace SELMELIN.Data.EntityModels
{
    public class expense_approval
    {
        public int expense_id { get; set; }
        public int approvals_count { get; set; }
        public string create_date { get; set; }
        public string create_user { get; set; }
        public string last_update { get; set; }
        public string last_user { get; set; }
        public int approvals_current { get; set; }
        public int status { get; set; }
        public bool approvalrequired { get; set; }
        public string reason { get; set; }
        public decimal max_day { get; set; }
        public decimal max_month { get; set; }
        public decimal max_year { get; set; }
        public bool canoveride { get; set; } //pode sobrepor
        public bool cantransactover { get; set; } //pode transedire
        public bool mustapproved { get; set; } //tem que aprovar para passar
        public int role_id { get; set; }
        public int company_id { get; set; }
    }
}

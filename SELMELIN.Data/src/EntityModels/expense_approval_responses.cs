/*
 * Records one person's answer for an expense under a role: whether it was approved, comments, and
 * a date kept as a string.
 */
namespace SELMELIN.Data.EntityModels
{
    public class expense_approval_responses
    {
        public int expense_id { get; set; }
        public int role_id { get; set; }
        public int person_id { get; set; }
        public bool approved { get; set; } //is aproved?
        public string comments { get; set; }
        public string approval_date { get; set; }
    }
}

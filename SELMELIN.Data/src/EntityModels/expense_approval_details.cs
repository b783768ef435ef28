/*
 * Holds one approval step for an expense and a role: approval date and time, comments, a link
 * code, viewed and notified flags, the same limit and flag fields as expense_approval, and
 * parent_id and lineOrder for placing the step.
 */
using System;

namespace SELMELIN.Data.EntityModels
{
    public class expense_approval_details
    {
        public int expense_id { get; set; }
        public int role_id { get; set; }
        public DateTime approval_date { get; set; }
        public TimeSpan approval_time { get; set; }
        public string comments { get; set; }
        public string approval_link_code { get; set; }
        public bool viewed { get; set; }
        /// <summary>
        /// viewed_date is a string while approval_date is a DateTime, so the two need different
        /// parsing and formatting.
        /// </summary>
        public string viewed_date { get; set; }
        public decimal max_day { get; set; }
        public decimal max_month { get; set; }
        public decimal max_year { get; set; }
        public bool canoveride { get; set; } //pode sobrepor
        public bool cantransactover { get; set; } //pode transedire
        public bool mustapproved { get; set; } //tem que aprovar para passar
        public bool notified { get; set; } //foi notificado
        public int parent_id { get; set; }
        public int lineOrder { get; set; } //this allows to ordenate the data
        /// <summary>
        /// approved is an int here but a bool on expense_approval_responses, so moving a value
        /// between them needs a conversion.
        /// </summary>
        public int approved { get; set; } //approval status
    }
}

/*
 * Describes an expense item group by id, code, description, comments, active flag and a string
 * group_type.
 */
using System;

namespace SELMELIN.Data
{
    public class ExpenseItemGroup
    {
        public int group_id { get; set; }
        public String code { get; set; }
        public String description { get; set; }
        public String comments { get; set; }
        public bool active { get; set; }
        public String group_type { get; set; }

    }
}

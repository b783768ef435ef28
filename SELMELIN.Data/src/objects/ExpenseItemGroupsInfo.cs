/*
 * One group type with its field title and ExpenseItemGroup entries; data starts null.
 */
using System.Collections.Generic;

namespace SELMELIN.Data.objects
{
    public class ExpenseItemGroupsInfo
    {
        public string group_type { get; set; }
        public string field_title { get; set; }

        public List<ExpenseItemGroup> data { get; set; }
    }
}

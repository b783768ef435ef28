/*
 * Carries an approval decision with comments and the expense items it applies to.
 */
using SELMELIN.POCOs;
using System.Collections.Generic;

namespace SELMELIN.Data
{
    public class ExpenseApproval
    {
        public int id { get; set; }
        public string comments { get; set; }
        public bool response { get; set; }
        public List<ExpenseItem> items { get; set; }
    }
}

/*
 * Lists and counts one person's expenses in one company for a given folder number, for the mobile
 * client. Both methods use the same person, company and folder filter, so when both succeed the
 * count equals the length of the list.
 */
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Mobile.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class ExpenseManager
    {
        public List<ExpenseInfoVM> Mobile_GetExpenseInfo(int person_id, int company_id, int folder)
        {
            try
            {
                List<ExpenseInfoVM> obj;
                // Newest first. Status 10 maps to Open, 20 to Pending, 30 to Approved, and any
                // other value to Rejected, so status 40 shows as Rejected. Folder 10 is Open, 20
                // is Pending, and any other folder is Closed. synced and deleted are fixed at true
                // and false for every row.
                var result = db.expense
                        .Where(e => e.person_id == person_id && e.company_id == company_id && e.folder == folder)
                        .OrderByDescending(e => e.create_date)
                        .Select(e => new ExpenseInfoVM
                        {
                            ID = 0,
                            expense_mobile_id = 0,
                            expense_id = e.expense_id,
                            person_id = e.person_id,
                            company_id = e.company_id,
                            title = e.title,
                            startdate = e.startdate,
                            enddate = e.enddate,
                            status = e.status,
                            statusStr = e.status == 10 ? "Open" : e.status == 20 ? "Pending" : e.status == 30 ? "Approved" : "Rejected",
                            folder = e.folder,
                            folderStr = e.folder == 10 ? "Open" : e.folder == 20 ? "Pending" : "Closed",
                            synced = true,
                            deleted = false
                        });

                // ToList runs the query, and no matches gives an empty list; an error gives null
                // below.
                if (result == null) obj = new List<ExpenseInfoVM>(); else obj = result.ToList();
                return obj;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:Mobile_GetExpenseInfo", "");
                return null;
            }
        }

        /// <summary>
        /// Counts in the database without loading rows.
        /// </summary>
        public int Mobile_GetExpensesCount(int person_id, int company_id, int folder)
        {
            try
            {
                return db.expense.Count(c => c.person_id == person_id && c.company_id == company_id && c.folder == folder);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:Mobile_GetExpensesCount", "person:" + person_id + ", company:" + company_id + ", folder:" + folder);
                // 0 is returned both for no matches and for a failed query; only the log, which
                // records person, company and folder, tells them apart.
                return 0;
            }
        }
    }
}

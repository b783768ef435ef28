/*
 * Builds the approval list a person sees on mobile for one folder. It finds the person's role in
 * the company, collects expenses marked as needing approval whose approval details name that role,
 * loads those expenses, and then filters them in memory by the person's own responses. The result
 * is mapped to ExpenseApprovalInfo, newest first.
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
        public List<ExpenseApprovalInfo> Mobile_GetExpenseApprovalsInfo(int person_id, int company_id, string folder)
        {
            try
            {
                // Only the first role row found is used, so a person with several roles in the
                // company is checked under one of them; FirstOrDefault gives 0 when there is none.
                int role_id = db.expense_roles_people.Where(t => t.person_id == person_id && t.company_id == company_id)
                    .Select(t => t.role_id).FirstOrDefault();
                // No role gives null, the same result as an error.
                if (role_id == 0) return null;

                List<int> expense_ids = db.expense_approval.Where(ap => ap.approvalrequired == true && ap.company_id == company_id)
                    .Select(ap => ap.expense_id).ToList();

                // approved >= 1 keeps details with any positive value; rows with 0 or less are
                // left out.
                List<int> expense_approval_ids = db.expense_approval_details
                    .Where(p => expense_ids.Contains(p.expense_id) && p.role_id == role_id && p.approved >= 1)
                    .Select(p => p.expense_id).ToList();

                List<expense> approvals = db.expense.Where(p => expense_approval_ids.Contains(p.expense_id)).ToList();
                // Responses are limited to this person under this role, so the folders reflect
                // only their own decisions.
                List<expense_approval_responses> responses = db.expense_approval_responses
                    .Where(r => expense_ids.Contains(r.expense_id) && r.person_id == person_id && r.role_id == role_id).ToList();

                // Pending means status 20 with no response yet; Approved and Disapproved need a
                // response and split on its approved flag. Any other folder string leaves the list
                // unfiltered.
                if (folder == "Pending")
                    approvals = approvals.Where(p => p.status == 20 && responses.FirstOrDefault(r => r.expense_id == p.expense_id) == null).ToList();
                else if (folder == "Approved")
                    approvals = approvals.Where(p => responses.FirstOrDefault(r => r.expense_id == p.expense_id) != null && responses.FirstOrDefault(r => r.expense_id == p.expense_id).approved).ToList();
                else if (folder == "Disapproved")
                    approvals = approvals.Where(p => responses.FirstOrDefault(r => r.expense_id == p.expense_id) != null && !responses.FirstOrDefault(r => r.expense_id == p.expense_id).approved).ToList();

                // ID is fixed at 0 and folder echoes the argument for every entry.
                return approvals.OrderByDescending(p => p.create_date).Select(p =>
                    new ExpenseApprovalInfo
                    {
                        ID = 0, startdate = p.startdate, enddate = p.enddate, title = p.title,
                        expense_id = p.expense_id, folder = folder, expense_role_id = role_id,
                        company_id = company_id
                    }).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ExpenseManager:Mobile_GetExpenseApprovalsInfo", "");
                return null;
            }
        }
    }
}

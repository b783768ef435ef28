namespace SELMELIN.Data
{
    /// <summary>
    /// Status of an expense report (expense.status): 10 draft, 20 pending approval, 30 approved,
    /// as the mobile list labels them; templates are saved with status 1.
    /// </summary>
    public enum expenseStatus
    {
        Incomplete = 10,
        FinancialReview = 20,
        Approved = 30,
        Finalized = 40,
        Cancelled = 50
    }

    /// <summary>
    /// Folder of an expense report (expense.folder): 10 open, 20 pending, higher ones closed.
    /// </summary>
    public enum expenseFolders
    {
        Unknown = 0,
        Incomplete = 10,
        FinancialReview = 20,
        Approved = 30,
        Finalized = 40
    }

    /// <summary>
    /// person_permissions.license_type: 1 is the full licence, 2 the on-premise one.
    /// </summary>
    public enum licenseType
    {
        Admin = 1,
        Broker = 3
    }
}

namespace SELMELIN.Data.DTO
{
    public class ExpenseEnums
    {
        /// <summary>
        /// expense.status on submission: Requested while approvals are pending, Not_Approved when
        /// none is needed, which counts as approved (as a company without a chart saves 30).
        /// </summary>
        public enum States
        {
            Requested = 20,
            Not_Approved = 30
        }

        /// <summary>
        /// expense_approval.status; a new header is 1, as ApprovalsManager opens a quote approval.
        /// </summary>
        public enum ApprovalStatuses
        {
            Created = 1,
            Approved = 2,
            Rejected = 3
        }
    }

    public class Helpers
    {
        /// <summary>
        /// expense_approval_details.approved: 0 not yet reached (as in ApprovalsManager), 1 waiting
        /// on this approver, then the answer; the approver's lists show the steps from 1 on.
        /// </summary>
        public enum ApprovalResults
        {
            Pending = 0,
            Awaiting = 1,
            Approved = 2,
            Rejected = 3
        }
    }
}

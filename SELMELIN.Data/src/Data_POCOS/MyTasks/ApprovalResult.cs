namespace SELMELIN.Data.Data_POCOS.MyTasks
{
    /// <summary>
    /// An approver's answer on a task action, as stored in task_action_approval.approval_result.
    /// </summary>
    public enum ApprovalResult
    {
        Approved = 1,
        NotApproved = 2
    }
}

namespace SELMELIN.POCOs.Loyalty
{
    /// <summary>
    /// Folders of a user's reward requests: All (-1) shows every request.
    /// </summary>
    public enum RewardRequestPossibleStatus
    {
        All = -1,
        ByUserPending = 0,
        ByUserApproved = 1,
        ByUserDiscarded = 2
    }
}

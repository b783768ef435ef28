namespace SELMELIN.POCOs.Loyalty
{
    /// <summary>
    /// Folders of the attribution history: All (-1) shows every attribution.
    /// </summary>
    public enum HistoryAttributionStatus
    {
        All = -1,
        NotResolved = 0,
        ResolvedApproved = 1,
        ResolvedDiscarded = 2
    }
}

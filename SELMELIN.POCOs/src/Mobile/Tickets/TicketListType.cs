namespace SELMELIN.POCOs.Mobile.Tickets
{
    /// <summary>
    /// The different types of ticket lists.
    /// </summary>
    public enum TicketListType
    {
        /// <summary>
        /// New (unattended).
        /// </summary>
        New = 1,
        /// <summary>
        /// Pending (accepted and in progress or waiting).
        /// </summary>
        Pending = 2,
        /// <summary>
        /// Resolved.
        /// </summary>
        Resolved = 4,
        /// <summary>
        /// Cancelled.
        /// </summary>
        Cancelled = 8
    }
}

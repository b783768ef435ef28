namespace SELMELIN.POCOs.Mobile
{
    /// <summary>
    /// All the possible status a web request can be.
    /// </summary>
    public enum MobileServiceRequestStatus
    {
        /// <summary>
        /// Error.
        /// </summary>
        Error = -1,
        /// <summary>
        /// Waiting to be processed.
        /// </summary>
        Pending = 0,
        /// <summary>
        /// In execution.
        /// </summary>
        Started = 1,
        /// <summary>
        /// Successfully finished execution.
        /// </summary>
        Finished = 2
    }
}

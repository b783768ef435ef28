namespace SELMELIN
{
    /// <summary>
    /// Status of a web request.
    /// </summary>
    public enum DataTransferStatus
    {
        /// <summary>
        /// Ok.
        /// </summary>
        success = 1,

        /// <summary>
        /// Internal error.
        /// </summary>
        internal_error = 2,

        /// <summary>
        /// The session has expired. That usually happens when you leave unattended for a long time a client that was previously authenticated.
        /// </summary>
        session_expired = 3,

        /// <summary>
        /// Minor session errors. The server restarted but your session is still in progress or someone tempered with the session cookie.
        /// </summary>
        not_enough_permissions = 4,

        /// <summary>
        /// Client has no previous authentications registered in the current session.
        /// </summary>
        must_authenticate = 5
    }
}

namespace SELMELIN.POCOs.Company.TTCustoms
{
    /// <summary>
    /// Constants of the ticket timeline.
    /// </summary>
    public static class TicketsConsts
    {
        /// <summary>
        /// Timeline action_type codes; they follow Enums.TicketHistory.
        /// </summary>
        public enum TicketActionCode
        {
            Comment = Enums.TicketHistory.NewComment
        }
    }
}

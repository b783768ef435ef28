/*
 * Pairs an assignee DTO with a single timeline history entry.
 */
namespace SELMELIN.POCOs.Tickets
{
    public class TicketAssigneeResult
    {
        public TicketAssigneeDTO ticketAssignee { get; set; }
        public TicketHistoryDTO Timeline { get; set; }
    }
}

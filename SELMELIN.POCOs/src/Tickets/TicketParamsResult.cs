/*
 * Pairs a ticket's parameter details with a single timeline history entry.
 */
namespace SELMELIN.POCOs.Tickets
{
    public class TicketParamsResult
    {
        public TicketParamsDetail ticketParams { get; set; }

        public TicketHistoryDTO Timeline { get; set; }
    }
}

/*
 * Pairs a Ticket with a single timeline history entry.
 */
using BTInfra.Data;

namespace SELMELIN.POCOs.Tickets
{
    public class TicketResult
    {
        public Ticket ticket { get; set; }
        public TicketHistoryDTO Timeline { get; set; }
    }
}

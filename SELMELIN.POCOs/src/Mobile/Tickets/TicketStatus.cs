/*
 * Copies a company ticket status row into a read-only view: custom_status_id becomes id,
 * status_code becomes code, status_order becomes order and sys_ticket_status_id becomes
 * sys_status.
 */
using System.Web;

namespace SELMELIN.POCOs.Mobile.Tickets {
    public class TicketStatus {
        public TicketStatus(CompanyTicketStatus status) {
            id = status.custom_status_id;
            code = status.status_code;
            description = status.description;
            order = status.status_order;
            sys_status = status.sys_ticket_status_id;
        }

        public int id { get; private set; }

        public string code { get; private set; }

        public string description { get; private set; }

        public int order { get; private set; }

        public int sys_status { get; private set; }
    }
}

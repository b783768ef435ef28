/*
 * Bundles the ticket permissions and lookup data for the mobile side. The constructor creates
 * every collection empty and their setters are private, so callers add items rather than replace
 * the collections, and none is null after construction.
 */
using System.Collections.Generic;
using System.Web;

namespace SELMELIN.POCOs.Mobile.Tickets {
    public class TicketInit {
        public bool can_read { get; set; }

        public bool can_write { get; set; }

        public List<TicketCategory> categories { get; private set; }

        public List<TicketStatus> statuses { get; private set; }

        public List<TicketParam> prms { get; private set; }

        public Dictionary<int, Dictionary<int, string>> masters { get; private set; }

        public TicketInit() {
            categories = new List<TicketCategory>();
            statuses = new List<TicketStatus>();
            prms = new List<TicketParam>();
            masters = new Dictionary<int, Dictionary<int, string>>();
        }
    }
}

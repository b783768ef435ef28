/*
 * Plain settable ticket summary with no behaviour of its own; category and status are carried as
 * text fields, with priority and sys_status kept as plain integers.
 */
using System;
using System.Web;

namespace SELMELIN.POCOs.Mobile.Tickets {
    public class TicketVO {
        public int id { get; set; }

        public string code { get; set; }

        public string subject { get; set; }

        public string description { get; set; }

        public string category_code { get; set; }

        public string category_description { get; set; }

        public int priority { get; set; }

        public string status_description { get; set; }

        public int sys_status { get; set; }

        public DateTime date { get; set; }

        public string cancelled_by { get; set; }
    }
}

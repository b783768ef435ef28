/*
 * Builds a read-only mobile view of a ticket from its detail record, with every property fixed at
 * construction. The constructor copies scalar fields, then reads the shared history list twice:
 * once into comments sorted by date, and once into a timeline. It then gathers attachments and
 * custom parameter values, and allow_private decides at each step whether private entries are
 * included. Each nested type wraps one history entry or attachment record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using SELMELIN.POCOs.Company.TTCustoms;
using SELMELIN.POCOs.Tickets;

namespace SELMELIN.POCOs.Mobile.Tickets
{
    public class Ticket
    {
        public int id { get; private set; }
        public string code { get; private set; }
        public string subject { get; private set; }
        public string description { get; private set; }
        public string status { get; private set; }
        public int priority { get; private set; }
        public DateTime? start { get; private set; }
        public DateTime? end { get; private set; }
        public int estimation { get; private set; }
        public string creator { get; private set; }
        public DateTime create { get; private set; }
        public DateTime update { get; private set; }
        public string category { get; private set; }
        public string team { get; private set; }
        public List<TicketComment> comments { get; private set; }
        public List<TicketTimeline> timeline { get; private set; }
        public List<TicketAttachment> attachments { get; private set; }
        public List<Tuple<int, int, string>> prms { get; private set; } 
        public int company_id { get; private set; }

        public Ticket(TicketDetail ticket, bool allow_private)
        {
            id = ticket.ticket_id;
            // Zero-padded to eight digits, so ticket 42 gives "00000042"; larger ids print in
            // full.
            code = ticket.ticket_id.ToString("00000000");
            subject = ticket.subject;
            description = ticket.description;
            // Joins the custom status text and code, e.g. description "Open" with code 2 gives
            // "Open(2)".
            status = String.Format("{0}({1})", ticket.custom_status_description, ticket.custom_status_code);
            priority = ticket.priority;
            start = ticket.start_date;
            end = ticket.due_date;
            estimation = ticket.estimated_time;
            creator = ticket.create_user_full_name;
            create = ticket.create_date;
            update = ticket.last_update;
            category = ticket.category_description;
            team = ticket.store_description;
            // Because | binds tighter than &&, an entry is kept when it is a comment and is either
            // public or allow_private is true.
            comments = ticket.Timeline.Where(t => !t.is_private|allow_private&&t.action_type==(int) TicketsConsts.TicketActionCode.Comment)
                    .Select(c => new TicketComment(c)).ToList();
            // Sorts comments oldest first; the timeline below is not sorted and keeps the order of
            // ticket.Timeline.
            comments.Sort((t1, t2)=>t1.date.CompareTo(t2.date));
            // Takes every visible history entry of any action type, so comment entries appear here
            // as well.
            timeline = ticket.Timeline.Where(t => !t.is_private|allow_private).Select(t => new TicketTimeline(t)).ToList();
            attachments = ticket.PublicAttachments.Select(a => new TicketAttachment(a)).ToList();

            // Public attachments come first, and private ones are appended after them only when
            // allow_private is set.
            if(allow_private)
                attachments.AddRange(ticket.PrivateAttachments.Select(a => new TicketAttachment(a)));

            this.prms = new List<Tuple<int, int, string>>();
            TicketParamsDetail p = ticket.TicketParametres;

            // Each visible setting names a property of TicketParametres through param_column; that
            // property must exist, since GetProperty returns null otherwise and GetValue is then
            // called on it.
            foreach (var param in ticket.TicketParameterSettings.Where(t => !t.is_private | allow_private))
            {
                object ob = p.GetType().GetProperty(param.param_column).GetValue(p);
                string value = null;

                // A DateTime, including one boxed from a DateTime? that has a value, is written as
                // yyyy-MM-dd with no time part. Other non-null values use ToString, and null stays
                // null.
                if (ob != null && ob.GetType() == typeof(DateTime))
                    value = (ob as DateTime?).Value.ToString("yyyy-MM-dd");
                else if(ob != null)
                    value = ob.ToString();

                // The tuple holds the parameter type, the number after the last underscore in
                // param_column, and the text value; e.g. "col_12" yields 12. A name with no
                // underscore is parsed whole, and a non-numeric suffix makes int.Parse throw.
                prms.Add(Tuple.Create(param.param_type, int.Parse(param.param_column.Substring(param.param_column.LastIndexOf("_") + 1)), value));
            }
        }

        /// <summary>
        /// One history entry reduced to its date, action type and actor name.
        /// </summary>
        public class TicketTimeline
        {
            public DateTime date { get; private set; }
            public int type { get; private set; }
            public string user { get; private set; }

            public TicketTimeline(TicketHistoryDTO dto)
            {
                date = dto.action_date;
                type = dto.action_type;
                user = dto.person_full_name;
            }
        }

        /// <summary>
        /// A comment entry with its message text, date, author and privacy flag.
        /// </summary>
        public class TicketComment
        {
            public string comment { get; private set; }
            public DateTime date { get; private set; }
            public string user { get; private set; }
            public bool is_private { get; private set; }

            public TicketComment(TicketHistoryDTO dto)
            {
                comment = dto.message;
                date = dto.action_date;
                user = dto.person_full_name;
                is_private = dto.is_private;
            }
        }

        public class TicketAttachment
        {
            public int id { get; set; }
            public int ticket_id { get; set; }
            public string extension { get; set; }
            public bool is_private { get; set; }
            public string file { get; set; }

            public TicketAttachment(SELMELIN.POCOs.Tickets.TicketAttachment dto)
            {
                id = dto.record_id;
                ticket_id = dto.ticket_id;
                // Every dot is removed, so ".pdf" becomes "pdf".
                extension = dto.file_extension.Replace(".", "");
                file = dto.file_name;
                is_private = dto.is_private;
            }
        }
    }
}

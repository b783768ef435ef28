/*
 * Holds the ticket search filters; prms starts as an empty list and cannot be replaced from
 * outside.
 */
using SELMELIN.POCOs.Mobile.Data;
using System;
using System.Collections.Generic;
using System.Web;

namespace SELMELIN.POCOs.Mobile.Tickets {
    public class TicketSearchRequest : RequestInfo {
        public int category_id { get; set; }

        public string code { get; set; }

        public string description { get; set; }

        public TicketPriority priority { get; set; }

        public string subject { get; set; }

        public int status_id { get; set; }

        public DateTime? start { get; set; }

        public DateTime? end { get; set; }

        public List<Tuple<int, int, string>> prms { get; private set; }

        public int? page { get; set; }

        public int? size { get; set; }

        private const string RANGE_SEPARATOR = "|";

        /// <summary>
        /// Splits a range written as low|high: first true returns the part before the separator,
        /// false the part after. Without a separator, first gives an empty string and the second
        /// part gives the whole value, so 10|20 yields 10 and 20, while 15 yields an empty string
        /// and 15.
        /// </summary>
        public static string GetRangeValue(bool first, string val) {
            var separatorIndex = val.IndexOf(RANGE_SEPARATOR);
            if (separatorIndex == -1 && !first)
                return val;

            if (separatorIndex == -1)
                return string.Empty;

            if (!first)
                return val.Substring(separatorIndex + 1);

            return val.Substring(0, separatorIndex);
        }

        public enum TicketPriority {
            Invalid = 0,
            Normal = 10,
            High = 20,
            Critical = 30
        }

        public TicketSearchRequest() {
            prms = new List<Tuple<int, int, string>>();
        }
    }
}

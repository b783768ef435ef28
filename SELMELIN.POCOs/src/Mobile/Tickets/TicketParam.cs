/*
 * Projects a ticket parameter setting into a read-only shape, parsing its column number and
 * casting its type to TicketParamsType.
 */
using static SELMELIN.POCOs.Enums;
using System;
using System.Web;

namespace SELMELIN.POCOs.Mobile.Tickets {
    public class TicketParam {
        public TicketParam(TicketParamSettings setting) {
            id = setting.param_id;
            title = setting.title;
            name = setting.param_name;
            // Takes the digits after the last underscore, so col_12 gives 12. With no underscore
            // the whole string is parsed, and non-numeric text throws.
            column = int.Parse(setting.param_column.Substring(setting.param_column.LastIndexOf('_') + 1));
            type = (TicketParamsType)setting.param_type;
            list_id = setting.list_id;
            is_private = setting.is_private;
        }

        public int id { get; private set; }

        public string title { get; private set; }

        public string name { get; private set; }

        public int column { get; private set; }

        public TicketParamsType type { get; private set; }

        public int list_id { get; private set; }

        public bool is_private { get; private set; }
    }
}

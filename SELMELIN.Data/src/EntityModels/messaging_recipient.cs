using System;

namespace SELMELIN.Data.EntityModels
{
    /// <summary>
    /// Holds one recipient of a message: order, placement, folder and subfolder, an int read flag,
    /// and a creation date and time split into two fields.
    /// </summary>
    public class messaging_recipient
    {
        public int message_id { get; set; }
        public int person_id { get; set; }
        public int recipient_order { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public string placement { get; set; }
        public int folder_id { get; set; }
        public int read { get; set; }
        public int subfolder_id { get; set; }
    }
}

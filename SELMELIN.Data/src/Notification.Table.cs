/*
 * Describes a row of the Notifications table for attribute-driven mapping, where ID is tied to
 * notification_id and the two DateTime members to last_date and last_time.
 */
using System;

namespace SELMELIN.Data
{
    [TableName("Notifications", true, true, true)]
    public class Notification
    {
        [Column("notification_id", true, true, false, true)]
        public int ID { get; set; }

        /// <summary>
        /// These members carry no Column attribute, unlike ID and the two date members.
        /// </summary>
        public int person_id { get; set; }
        public string source { get; set; }
        public string message { get; set; }
        public string subject { get; set; }
        public int read { get; set; }
        public string type { get; set; }
        public int sticky { get; set; }
        public int folder_id { get; set; }

        [Column("last_date", false, false, false, true)]
        public DateTime lastdate { get; set; }

        [Column("last_time", false, false, false, true)]
        public DateTime lasttime { get; set; }

    }
}

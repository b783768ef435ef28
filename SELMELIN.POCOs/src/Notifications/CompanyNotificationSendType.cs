/*
 * Records one send type against notif_id for a company, with a notification_type and the create
 * and update audit fields; id is the Key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Binarytree.Data.Mapping;
using BTInfra.Data;

namespace SELMELIN.POCOs.Notifications
{
    public class CompanyNotificationSendType : IObjectWithState
    {
        [Key]
        public int id { get; set; }

        public int notif_id { get; set; }

        /// <summary>
        /// Held as an int here, whereas CompanyNotification keeps notif_send_type as a string.
        /// </summary>
        public int notif_send_type { get; set; }

        public DateTime create_date { get; set; }

        public DateTime last_update { get; set; }

        public int notification_type { get; set; }

        public int create_user { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        [Ignore]
        public State State { get; set; }
    }
}

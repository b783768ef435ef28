/*
 * Describes a notification setting held per company: title, description, an active flag, the app
 * notification type, code and title it relates to, the sending company notification id, and
 * creation and update audit fields. Key marks id as the entity key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Binarytree.Data.Mapping;
using BTInfra.Data;

namespace SELMELIN.POCOs.Notifications
{
    public class CompanyNotification : IObjectWithState
    {
        [Key]
        public int id { get; set; }

        public string title { get; set; }

        public string description { get; set; }

        public bool active { get; set; }

        public DateTime create_date { get; set; }

        public DateTime last_update { get; set; }

        public int app_notification_type { get; set; }

        public string app_code { get; set; }

        public string app_notification_title { get; set; }

        public string app_notification_code { get; set; }

        public int create_user { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public int company_notification_id { get; set; }

        /// <summary>
        /// Send types are held here as a string, beside notif_send_type_lst, a list of ints marked
        /// Ignore; nothing in this class converts one into the other.
        /// </summary>
        public string notif_send_type { get; set; }

        [Ignore]
        public List<int> notif_send_type_lst { get; set; }  

        [Ignore]
        public State State { get; set; }
    }
}

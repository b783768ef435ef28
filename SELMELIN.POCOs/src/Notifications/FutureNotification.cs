/*
 * Describes an event notification tied to an entity: who issued it, whom it targets, the entity's
 * id, type, title and description, when the event happens, and whether it has been sent. Unlike
 * the other notification classes here it has no Key attribute.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.Notifications
{
    public class FutureNotification : IObjectWithState
    {
        public int record_id { get; set; }

        public int entity_type { get; set; }

        public int event_type { get; set; }

        public int target_id { get; set; }

        public int entity_id { get; set; }

        public string entity_title { get; set; }

        public string entity_description { get; set; }

        public DateTime event_datetime { get; set; }

        public int issuer_id { get; set; }

        public DateTime create_date { get; set; }

        public DateTime last_date { get; set; }

        public int company_id { get; set; }

        public int record_type_id { get; set; }

        public int send_type { get; set; }

        /// <summary>
        /// Starts as false on a new instance.
        /// </summary>
        public bool has_sent { get; set; }

        /// <summary>
        /// IgnoreMap makes AutoMapper skip State when mapping this type.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
    }
}

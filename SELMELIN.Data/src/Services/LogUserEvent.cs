/*
 * Holds one activity event and maps it to analytics_activity, with event_id as the read-only key.
 * ActivityService fills it in LogActivity and returns it from its queries. The favourite and
 * pinned flags exist on the class but are ignored by the mapping, so no table column backs them.
 */
using Binarytree.Data.Mapping;
using System;

namespace Selmelin.Data.Services
{
    public class LogUserEvent
    {
        public int event_id { get; set; }
        public int company_id { get; set; }
        public int user_id { get; set; }
        public string user_code { get; set; }
        public DateTime event_time { get; set; }
        public int type_id { get; set; }
        public int module_id { get; set; }
        /// <summary>
        /// LogActivity sets 1 for a mobile browser and 2 otherwise.
        /// </summary>
        public int source_id { get; set; }
        public string agent_details { get; set; }
        public string address_ip { get; set; }
        /// <summary>
        /// In LogActivity this carries the object_id argument.
        /// </summary>
        public int reference_id { get; set; }
        public string reference_code { get; set; }
        public bool is_favourite { get; set; }
        public bool is_pinned { get; set; }
        public int store_id { get; set; }
        public int mobile_version { get; set; }
        public int entity_type { get; set; }
        /// <summary>
        /// Latitude, longitude and location_time are mapped but not set by LogActivity, so events
        /// inserted there keep their default values.
        /// </summary>
        public string latitude { get; set; }
        public string longitude { get; set; }
        public string os_version { get; set; }
        public DateTime location_time { get; set; }
    }

    public class LogUserActivityMap : EntityMap<LogUserEvent>
    {
        public LogUserActivityMap()
        {
            EntityName = "analytics_activity";


            Map(f => f.event_id).Key().ReadOnly();
            Map(f => f.company_id);
            Map(f => f.user_id);
            Map(f => f.user_code);
            Map(f => f.event_time);
            Map(f => f.type_id);
            Map(f => f.module_id);
            Map(f => f.source_id);
            Map(f => f.agent_details);
            Map(f => f.address_ip);
            Map(f => f.reference_id);
            Map(f => f.reference_code);
            Map(f => f.is_favourite).Ignore();
            Map(f => f.is_pinned).Ignore();
            Map(f => f.entity_type);
            Map(f => f.store_id);
            Map(f => f.mobile_version);
            Map(f => f.latitude);
            Map(f => f.longitude);
            Map(f => f.location_time);
            Map(f => f.os_version);
            AutoMap();
        }
    }
}

/*
 * Defines plain data holders for company store events, event types and event statuses, plus a
 * calendar-shaped event record. It also defines mapping classes that bind three of these holders
 * to database tables through EntityMap. Each map sets its table name, binds properties to columns
 * one by one, marks the id column as key and read-only, and ends with AutoMap(). CalendarEvent has
 * no map here and keeps its start and end nullable. CompanyStoreEvents instead keeps dates and
 * times of day as separate non-nullable fields.
 */
using System;
using System.Data.Common;
using System.Linq.Expressions;
using Binarytree.Data.Mapping;
using Newtonsoft.Json;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class CalendarEvent
    {
        public int id { get; set; }
        public string title { get; set; }
        /// <summary>
        /// start and end are nullable, so an event with no date holds null rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? start { get; set; }
        public DateTime? end { get; set; }
        public string color { get; set; }
        public string imageurl { get; set; }
        public string title_hover { get; set; }
    }

    public class CompanyStoreEvents
    {
        public int event_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        /// <summary>
        /// The date and the time of day are split: start and end carry the date, while start_time
        /// and end_time carry a TimeSpan, each read from its own column, so a full moment needs
        /// both parts combined.
        /// </summary>
        public DateTime start { get; set; }
        public DateTime end { get; set; }
        public TimeSpan start_time { get; set; }
        public TimeSpan end_time { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public TimeSpan last_time { get; set; }
        public int company_id { get; set; }
        public int store_id { get; set; }
        public int status_id { get; set; }
    }

    public class EventTypes
    {
        public int type_id { get; set; }
        public string type { get; set; }
    }

    public class EventStatus
    {
        public int status_id { get; set; }
        public string status { get; set; }
    }

    public class CompanyStoreEventsMap : EntityMap<CompanyStoreEvents>
    {
        public CompanyStoreEventsMap()
        {
            EntityName = "company_store_events";

            Map(f => f.event_id).Column("event_id").Key().ReadOnly(); //PK
            // title is bound to the event_type column rather than a title column, so the value
            // shown as an event's title is whatever event_type holds.
            Map(f => f.title).Column("event_type");
            Map(f => f.description).Column("event_description");
            Map(f => f.start).Column("start_date");
            Map(f => f.end).Column("end_date");
            Map(f => f.start_time).Column("start_time");
            Map(f => f.end_time).Column("end_time");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_time).Column("last_time");
            Map(f => f.company_id).Column("company_id");
            Map(f => f.store_id).Column("store_id");
            Map(f => f.status_id).Column("status_id");
            // AutoMap() comes after the explicit Map calls, which give title, description, start
            // and end column names that differ from their property names.
            AutoMap();
        }
    }

    public class EventTypesMap : EntityMap<EventTypes>
    {
        public EventTypesMap()
        {
            EntityName = "sys_company_event_types";

            Map(f => f.type_id).Column("type_id").Key().ReadOnly(); //PK
            Map(f => f.type).Column("type");
            AutoMap();
        }
    }

    public class EventStatusMap : EntityMap<EventStatus>
    {
        public EventStatusMap()
        {
            EntityName = "sys_company_event_status";

            Map(f => f.status_id).Column("status_id").Key().ReadOnly(); //PK
            Map(f => f.status).Column("status");
            AutoMap();
        }
    }
}

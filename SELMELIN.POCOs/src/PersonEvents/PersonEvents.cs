/*
 * Describes a calendar-style event row tied to a customer and a salesman, and maps it to the
 * PersonEvents entity. The date parts are held in DateTime fields, and the times of day are held
 * in separate TimeSpan fields. Two list properties travel with the object but are excluded from
 * the column mapping. A KoObject gives the front end a formatted start date.
 */
using System;
using System.Collections.Generic;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs.PersonEvents
{
    public class PersonEvents
    {
        public int event_id { get; set; }
        public int pce_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string cust_name { get; set; }
        public string cust_phone { get; set; }
        public string cust_code { get; set; }
        /// <summary>
        /// start and end carry the event's dates. start_time and end_time carry the times of day as
        /// TimeSpan values.
        /// </summary>
        public DateTime start { get; set; }
        public DateTime end { get; set; }
        public TimeSpan start_time { get; set; }
        public TimeSpan end_time { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        /// <summary>
        /// meet_parts and meet_parts_names are excluded from the map, so they are never filled from
        /// columns. Any code that needs them must fill them itself.
        /// </summary>
        public List<string> meet_parts { get; set; }
        public List<string> meet_parts_names { get; set; }
        public int salesman_id { get; set; }
        public string salesman_name { get; set; }
    }

    public class PersonEventsMap : EntityMap<PersonEvents>
    {
        public PersonEventsMap()
        {
            EntityName = "PersonEvents";
            Map(f => f.event_id).Column("event_id");
            Map(f => f.pce_id).Column("pce_id");
            Map(f => f.title).Column("title");
            Map(f => f.description).Column("description");
            Map(f => f.cust_name).Column("cust_name");
            Map(f => f.cust_phone).Column("cust_phone");
            Map(f => f.cust_code).Column("cust_code");
            Map(f => f.start).Column("start");
            Map(f => f.end).Column("end");
            Map(f => f.start_time).Column("start_time");
            Map(f => f.end_time).Column("end_time");
            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            // Ignore keeps the list properties out of reads and writes. A List<string> has no
            // direct column form.
            Map(f => f.meet_parts).Column("meet_parts").Ignore();
            Map(f => f.meet_parts_names).Column("meet_parts_names").Ignore();
            Map(f => f.salesman_id).Column("salesman_id");
            Map(f => f.salesman_name).Column("salesman_name");
            AutoMap();

        }
    }
    public class PersonEventsKo : KoObject<PersonEvents>
    {
        public PersonEventsKo()
        {
            ObjectName = "PersonEvents";
            // The #Data# placeholder stands for the start value. moment.utc reads that value as
            // UTC before formatting it as DD/MM/YYYY, so the shown day does not move with the
            // browser's time zone.
            Map(f => f.start).Format("moment.utc(#Data#).format('DD/MM/YYYY')");
            AutoMap();

        }

    }
}

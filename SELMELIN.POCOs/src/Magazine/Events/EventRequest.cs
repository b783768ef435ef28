/*
 * Defines an event request entity and a detail shape with the same fields. Each class has a
 * constructor that takes the other and copies every field by hand, so the two convert in either
 * direction. State exists only on the entity; it is skipped by AutoMapper and never copied. The
 * time of the event is held in event_date_time and event_time, alongside separate Hours and Minute
 * integers.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine.Events
{
    public class EventRequest : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string approval { get; set; }

        public string uname { get; set; }
        public int status { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int mag_event_id { get; set; }
        public int duration { get; set; }
        public string place { get; set; }


        public DateTime event_date_time { get; set; }
        public DateTime event_time { get; set; }

        /// <summary>
        /// Hours and Minute are stored as given; this class applies no range check to them.
        /// </summary>
        public int Hours { get; set; }
        public int Minute { get; set; }

        [IgnoreMap]
        public State State
        {
            get; set;
        }
        public EventRequest()
        {

        }
        /// <summary>
        /// Copies every field of the detail one by one and leaves State at its default. A field
        /// added to both classes must also be added to both copy constructors, or it is silently
        /// dropped in conversion.
        /// </summary>
        public EventRequest(EventRequest_Detail data)
        {
            this.id = data.id;
            this.title = data.title;
            this.description = data.description;
            this.approval = data.approval;
            this.uname = data.uname;
            this.status = data.status;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.mag_event_id = data.mag_event_id;
            this.duration = data.duration;
            this.place = data.place;

            this.event_date_time = data.event_date_time;
            this.event_time = data.event_time;

            this.Hours = data.Hours;
            this.Minute = data.Minute;


        }
    }
    /// <summary>
    /// Same fields as EventRequest but with no key attribute, no State and no interface, so it can
    /// be passed around without entity concerns.
    /// </summary>
    public class EventRequest_Detail
    {
        public int id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string approval { get; set; }

        public string uname { get; set; }
        public int status { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int mag_event_id { get; set; }
        public int duration { get; set; }
        public string place { get; set; }

        public DateTime event_date_time { get; set; }
        public DateTime event_time { get; set; }

        public int Hours { get; set; }
        public int Minute { get; set; }

        public EventRequest_Detail()
        {

        }
        /// <summary>
        /// The reverse copy. Converting an EventRequest to a detail and back keeps every field
        /// value but resets State to its default.
        /// </summary>
        public EventRequest_Detail(EventRequest data)
        {
            this.id = data.id;
            this.title = data.title;
            this.description = data.description;
            this.approval = data.approval;
            this.uname = data.uname;
            this.status = data.status;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.mag_event_id = data.mag_event_id;
            this.duration = data.duration;
            this.place = data.place;

            this.event_date_time = data.event_date_time;
            this.event_time = data.event_time;

            this.Hours = data.Hours;
            this.Minute = data.Minute;
        }
    }
}

/*
 * Row joining an event's visibility entry for a person with that person's user details (type,
 * username, email, names, title) and a status. Its id carries no Key attribute, unlike the other
 * event records, and its State stays out of AutoMapper mappings.
 */
using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Magazine.Events
{
    public class MagEventVisibleToUser : IObjectWithState
    {
        public int id { get; set; }
        public int mag_event_id { get; set; }
        public string label { get; set; }
        public int person_id { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        public int user_type { get; set; }
        public string username { get; set; }
        public string email { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string title { get; set; }
        public int status { get; set; }
        [IgnoreMap]
        public State State { get; set; }
    }
}

/*
 * Link from one event to a suggested event, with a label, nullable audit dates, a company and a
 * soft-delete flag. id is the key, and State is kept out of AutoMapper mappings.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine.Events
{
    public class MagEventSuggested : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public int mag_event_id { get; set; }
        public string label { get; set; }
        public int suggested_mag_event_id { get; set; }
        public DateTime? create_date { get; set; }
        public int create_user { get; set; }
        public DateTime? last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }
        [IgnoreMap]
        public State State { get; set; }
    }
}

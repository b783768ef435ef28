/*
 * Links one event category to one search keyword by their ids, with audit fields, a company id and
 * an is_deleted flag. Here both dates are nullable, and State is skipped by AutoMapper.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.Magazine.Events
{
    public class EventCategorySearchKeyword : IObjectWithState
    {
        [Key]
        public int id { get; set; }

        public int event_category_id { get; set; }

        public int search_keyword_id { get; set; }

        public DateTime? create_date { get; set; }

        public int create_user { get; set; }

        public DateTime? last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }
         
        [IgnoreMap]
        public State State { get; set; }

        public EventCategorySearchKeyword() { }
    }
}

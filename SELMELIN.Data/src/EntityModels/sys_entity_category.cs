/*
 * Holds one category; parent_category_id links it to a parent, and creation is split into a date
 * and a separate time of day.
 */
using System;

namespace SELMELIN.Data.EntityModels
{
    public class sys_entity_category
    {
        public int category_id { get; set; }
        public int parent_category_id { get; set; }
        public string description { get; set; }
        public string create_user { get; set; }
        public System.DateTime create_date { get; set; }
        public System.TimeSpan create_time { get; set; }
    }
}

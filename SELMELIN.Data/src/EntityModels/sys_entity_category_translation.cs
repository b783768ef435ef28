/*
 * Holds one category's name in one language, matched by category_id, with the same split creation
 * date and time.
 */
using System;

namespace SELMELIN.Data.EntityModels
{
    public class sys_entity_category_translation
    {
        public int category_id { get; set; }
        public string language { get; set; }
        public string category_name { get; set; }
        public string create_user { get; set; }
        public System.DateTime create_date { get; set; }
        public System.TimeSpan create_time { get; set; }
    }
}

/*
 * Describes one validation step for a country. sequence gives its order, and step_type, statusID
 * and requiered are shorts.
 */
using System;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class company_validation_step
    {
        public int step_id { get; set; }
        public int sequence { get; set; }
        public short step_type { get; set; }
        public string step_title { get; set; }
        public string description { get; set; }
        public string instructions { get; set; }
        public short statusID { get; set; }
        public int country_id { get; set; }
        public string create_username { get; set; }
        /// <summary>
        /// Creation keeps a DateTime date and a TimeSpan time apart, with a string user name.
        /// </summary>
        public DateTime created_date { get; set; }
        public TimeSpan created_time { get; set; }
        public short requiered { get; set; }
    }
}

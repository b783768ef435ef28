/*
 * Stores one address of a company. address_id identifies the row and company_id names its owner,
 * with a free-text address, a postcode and ids for country, state and city.
 */
using System;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class company_addresses
    {
        public int address_id { get; set; }
        public int company_id { get; set; }
        public string address { get; set; }
        /// <summary>
        /// The creation moment is split into a DateTime date and a TimeSpan time of day.
        /// </summary>
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public string postcode { get; set; }
        public int country_id { get; set; }
        public string description { get; set; }
        public int state_id { get; set; }
        public int city_id { get; set; }
    }
}

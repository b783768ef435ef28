/*
 * Describes a supplier kept under one company. It belongs to a supplier category and holds its
 * code, name and contact details, its location as ids and as text, its tax office, an active flag
 * and audit stamps.
 */
using System;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class company_internal_supplier
    {
        public int company_internal_supplier_id { get; set; }
        /// <summary>
        /// Refers to the category_id of a company_internal_supplier_category row belonging to the
        /// same company.
        /// </summary>
        public int company_internal_supplier_category_id { get; set; }
        public int company_id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string uid { get; set; }
        public string comments { get; set; }
        public string address { get; set; }
        public string postcode { get; set; }
        /// <summary>
        /// The location appears twice, as int ids for state, city and country and as free-text
        /// area, state and district strings; the two are not tied together here.
        /// </summary>
        public int state_id { get; set; }
        public int city_id { get; set; }
        public int country_id { get; set; }
        public bool active { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        /// <summary>
        /// Creation keeps the date and time of day apart, and both user fields are int ids.
        /// </summary>
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public string area { get; set; }
        public string state { get; set; }
        public string district { get; set; }
        public string tax_office { get; set; }
        public string phone_number { get; set; }
    }
}

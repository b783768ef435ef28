/*
 * Defines one supplier category under a company, with a code, a description, comments, an active
 * flag and audit stamps.
 */
using System;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class company_internal_supplier_category
    {
        public int company_internal_supplier_category_id { get; set; }
        public int company_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public bool active { get; set; }
        /// <summary>
        /// Creation is split into a DateTime and a TimeSpan; the user fields are ints, and
        /// last_update has no separate time field.
        /// </summary>
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
    }
}

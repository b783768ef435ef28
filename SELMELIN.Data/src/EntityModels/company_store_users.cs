/*
 * Assigns a user to a store of a company with a role_id, together with audit stamps.
 */
using System;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class company_store_users
    {
        public int company_id { get; set; }
        public int store_id { get; set; }
        public int user_id { get; set; }
        /// <summary>
        /// Users are strings here, while user_id is an int, and creation and last change each split
        /// the date and time of day.
        /// </summary>
        public string create_user { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public string last_user { get; set; }
        public DateTime last_update { get; set; }
        public TimeSpan last_time { get; set; }
        public int role_id { get; set; }
    }
}

/*
 * Holds one expense payment base type with code, description, comments and a bool active flag,
 * plus the same int user ids and split date and time audit fields.
 */
using System;

namespace SELMELIN.Data.EntityModels
{
    public class sys_expense_payment_base_type
    {
        public int payment_type_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public bool active { get; set; }
        public int create_user { get; set; }
        public System.DateTime create_date { get; set; }
        public System.TimeSpan create_time { get; set; }
        public int last_user { get; set; }
        public System.DateTime last_update { get; set; }
        public System.TimeSpan last_time { get; set; }
    }
}

/*
 * Links a person to a company with an employee category number and creation audit values, and
 * holds create_user as a string.
 */
using System;

namespace SELMELIN.POCOs
{
    public class CompanyPerson
    {
        public int company_id { get; set; }
        public int person_id { get; set; }
        public string create_user { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public int employee_category { get; set; }
    }
}

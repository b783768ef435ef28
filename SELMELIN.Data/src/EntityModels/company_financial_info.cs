/*
 * Holds financial and registration details for one company, found by company_id alone.
 * Registration and tax identifiers are strings, while company type, founding year, revenue class
 * and employee count are ints.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class company_financial_info
    {
        public int company_id { get; set; }
        public int company_type { get; set; }
        public string commercial_identifier { get; set; }
        public string duns_number { get; set; }
        public string global_location_identifier { get; set; }
        public string state_tax_identifier { get; set; }
        public string district_tax_identifier { get; set; }
        public string tax_identification_number { get; set; }
        public int year_founded { get; set; }
        /// <summary>
        /// annual_revenue_class is an int class value, not a decimal amount.
        /// </summary>
        public int annual_revenue_class { get; set; }
        public string stock_symbol { get; set; }
        public int employee_count { get; set; }
    }
}

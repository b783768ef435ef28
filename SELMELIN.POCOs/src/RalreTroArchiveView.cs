/*
 * Carries one archived rule result row: reference date, rule code, port, oiler and fuel
 * descriptions, several fuel prices, the result in dollars and euros, and the company id. No
 * database map or Knockout class is given for it.
 */
using SELMELIN.Utilities.Reporting;
using System;

namespace SELMELIN.POCOs
{
    public class RalreTroArchiveView
    {
        public DateTime reference_date { get; set; }
        public string rule_code { get; set; }
        public string port_description { get; set; }
        public string oiler_description { get; set; }
        public string fuel_description { get; set; }
        public decimal fixing_price { get; set; }
        public decimal gas_oil_price { get; set; }
        public decimal fuel_hs_price { get; set; }
        public decimal fuel_ls_price { get; set; }
        public decimal rule_result_dollar { get; set; }
        public decimal rule_result_euro { get; set; }
        public int company_id { get; set; }
        public decimal ifo_180_ls_price { get; set; }
        public decimal mgo_01_ld_price { get; set; }
    }    
}

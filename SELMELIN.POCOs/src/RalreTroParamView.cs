/*
 * Row shape for company_oil_params_view: one parameter value with readable port, oiler and fuel
 * descriptions.
 */
namespace SELMELIN.POCOs
{
    public class RalreTroParamView
    {
        public int param_id { get; set; }
        /// <summary>
        /// The history type RalreTroParam_Hist stores port_id, oiler_id and fuel_id, while this
        /// view row carries descriptions instead.
        /// </summary>
        public string port_description { get; set; }
        public string oiler_description { get; set; }
        public string fuel_description { get; set; }
        public decimal param_value { get; set; }
        public string param_code { get; set; }
        public int company_id { get; set; }
        public int rule_period_id { get; set; }
        public bool enabled { get; set; }
    }
}

/*
 * Carries one attribute code and value for a person within a group and company, with creation and
 * update stamps kept as strings, and an object state for the BTInfra data layer.
 */
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.Infrastructure
{
    public class ClientViewState : IObjectWithState
    {
        public int person_id { get; set; }
        public string groupcode { get; set; }

        public string attr_code { get; set; }
        public string attr_value { get; set; }

        public string create_date { get; set; }
        public string last_update { get; set; }
        public int company_id { get; set; }

        /// <summary>
        /// AutoMapper's IgnoreMap leaves State untouched when this class is the mapping
        /// destination.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }
    }
}

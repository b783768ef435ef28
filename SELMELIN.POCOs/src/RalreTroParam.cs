/*
 * Carries one decimal parameter value with its code, plus the port, oiler, fuel and rule period
 * ids it is stored against. It sits on top of the company and audit fields inherited from
 * SelmelinBaseEntity.
 */
using System;
using SELMELIN.POCOs;

/**
 * An RalreTro parameter POCO.
 */
namespace SELMELIN.POCOs
{
    public class RalreTroParam : SelmelinBaseEntity
    {
        public int param_id
        {
            get;
            set;
        }

        public int port_id
        {
            get;
            set;
        }

        public int oiler_id
        {
            get;
            set;
        }

        public int fuel_id
        {
            get;
            set;
        }

        public decimal param_value
        {
            get;
            set;
        }

        public string param_code
        {
            get;
            set;
        }

        public int rule_period_id
        {
            get;
            set;
        }

        /// <summary>
        /// An int, not a bool, so the class puts no limit on its values.
        /// </summary>
        public int recalculate
        {
            get;
            set;
        }

        public DateTime last_calculation
        {
            get;
            set;
        }

        public bool enabled
        {
            get;
            set;
        }

        public RalreTroParam()
        {

        }
    }
}

/*
 * Lookup row for a SPIF condition scope, keyed by scope_id. Beside its code, description, active
 * flag and order, it carries condition_criteria_id.
 */
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
    public class sysSPIFConditionScope
    {
        [PrimaryKey]
        public int scope_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public bool active { get; set; }
        public int order { get; set; }

        public int condition_criteria_id { get; set; }
    }
}

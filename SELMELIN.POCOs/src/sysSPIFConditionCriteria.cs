/*
 * Lookup row for a SPIF condition criterion, keyed by criteria_id, with a code, description,
 * active flag and ordering value.
 */
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
    public class sysSPIFConditionCriteria
    {
        [PrimaryKey]
        public int criteria_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public bool active { get; set; }
        public int order { get; set; }
    }
}

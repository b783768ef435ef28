/*
 * Lookup row for a SPIF reward type, keyed by reward_type_id, with a description and active flag.
 */
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
    public class sysSPIFRewardType
    {
        [PrimaryKey]
        public int reward_type_id { get; set; }
        public string description { get; set; }
        public bool active { get; set; }
    }
}

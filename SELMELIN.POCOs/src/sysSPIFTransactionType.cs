/*
 * Lookup row for a SPIF transaction type, keyed by transaction_type_id, with a code, description
 * and active flag.
 */
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
    public class sysSPIFTransactionType
    {
        [PrimaryKey]
        public int transaction_type_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public bool active { get; set; }
    }
}

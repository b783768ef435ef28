/*
 * Lookup row for a SPIF type, keyed by spif_type_id, with a code, description and active flag.
 */
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
    public class sysSPIFType
    {
        [PrimaryKey]
        public int spif_type_id { get; set; }
        public string code { get; set; }
        public string description { get; set; }
        public bool active { get; set; }
    }
}

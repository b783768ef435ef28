/*
 * Lookup row for a SPIF condition type: an id, a description and an active flag.
 */
namespace SELMELIN.POCOs
{
    public class sysSPIFConditionType
    {
        public int condition_type_id { get; set; }
        public string description { get; set; }
        public bool active { get; set; }
    }
}

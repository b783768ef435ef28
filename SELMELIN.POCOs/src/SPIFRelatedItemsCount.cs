namespace SELMELIN.POCOs
{
    /// <summary>
    /// This lists the amount of Spifs valid of all Spifs that are currently valid (active) for the current time. Useful to show the total amount of included / excluded itemcodes that concern Spifs.
    /// </summary>
    public class SPIFRelatedItemsCount
    {
        /// <summary>
        /// No property is marked as key; each row is a condition and inclusion pair with its count.
        /// </summary>
        public int condition_id { get; set; }
        public bool is_included { get; set; }
        public int count { get; set; }
    }
}

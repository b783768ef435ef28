namespace SELMELIN.POCOs
{
    /// <summary>
    /// Monthly frequency week type
    /// </summary>
    public enum MonthlyRecurOrdinal
    {
        /// <summary>
        /// First week
        /// </summary>
        First = 1000,

        /// <summary>
        /// Second week
        /// </summary>
        Second = 2000,

        /// <summary>
        /// Third week
        /// </summary>
        Third = 3000,

        /// <summary>
        /// Fourth week
        /// </summary>
        Fourth = 4000,

        /// <summary>
        /// Last day of month
        /// </summary>
        Last = 5000
    }
}

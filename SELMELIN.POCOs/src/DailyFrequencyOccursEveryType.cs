namespace SELMELIN.POCOs
{
    /// <summary>
    /// Frequency occurs daily interval type
    /// </summary>
    public enum DailyFrequencyOccursEveryType
    {
        /// <summary>
        /// Hours
        /// </summary>
        Hours = 0,

        /// <summary>
        /// Minutes
        /// </summary>
        Minutes = 1,

        /// <summary>
        /// Seconds
        /// </summary>
        Seconds = 2
    }
}

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Schedule random delay duration type
    /// </summary>
    public enum ScheduleRandomDelayType
    {
        /// <summary>
        /// Seconds
        /// </summary>
        Seconds = 1000,

        /// <summary>
        /// Minutes
        /// </summary>
        Minutes = 2000,

        /// <summary>
        /// Hours
        /// </summary>
        Hours = 3000,

        /// <summary>
        /// Days
        /// </summary>
        Days = 4000,
        SECS = 1000, MINS = 2000, HOURS = 3000, DAYS = 4000
    }
}

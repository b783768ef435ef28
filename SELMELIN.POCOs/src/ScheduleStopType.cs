namespace SELMELIN.POCOs
{
    /// <summary>
    /// Schedule repeat duration type
    /// </summary>
    public enum ScheduleStopType
    {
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
        MINS = 2000, HOURS = 3000, DAYS = 4000
    }
}

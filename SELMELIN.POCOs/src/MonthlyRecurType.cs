namespace SELMELIN.POCOs
{
    /// <summary>
    /// Monthly frequency days type
    /// </summary>
    public enum MonthlyRecurType
    {
        /// <summary>
        /// Work a specific day of the month
        /// </summary>
        Days = 1000,

        /// <summary>
        /// Work which days of which weeks
        /// <para>Eg: Every other Tuesday and Thursday of the month</para>
        /// </summary>
        On = 2000
    }
}

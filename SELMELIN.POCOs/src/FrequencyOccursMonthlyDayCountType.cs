namespace SELMELIN.POCOs
{
    /// <summary>
    /// Monthly frequency day ordinal
    /// </summary>
    public enum FrequencyOccursMonthlyDayCountType
    {
        First = 0,
        Second = 1,
        /// <summary>
        /// Member name is used as it stands; renaming it would break callers by name.
        /// </summary>
        Thirs = 2,
        Fourth = 3,
        Last = 4
    }
}

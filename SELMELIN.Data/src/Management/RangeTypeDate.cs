namespace SELMELIN.Data.Management
{
    /// <summary>
    /// Zero is the default when no range is chosen.
    /// </summary>
    public enum RangeTypeDate
    {
        undefined = 0,
        last_week = 1,
        last_two_weeks = 2,
        last_month = 3,
    }
}

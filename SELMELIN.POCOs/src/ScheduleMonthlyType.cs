namespace SELMELIN.POCOs
{
    /// <summary>
    /// How a monthly schedule recurs: on given days of the month, or on ordinal weekdays
    /// </summary>
    public enum ScheduleMonthlyType
    {
        Recurring = 1000,
        OnOrdinal = 2000
    }
}

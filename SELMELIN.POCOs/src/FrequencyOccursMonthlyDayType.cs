/*
 * Monday to Sunday take 0 to 6; Day, Weekday and WeekendDay follow as 7, 8 and 9.
 */
namespace SELMELIN.POCOs
{
    /// <summary>
    /// Monthly frequency day kind
    /// </summary>
    public enum FrequencyOccursMonthlyDayType
    {
        Monday = 0,
        Tuesday = 1,
        Wednesday = 2,
        Thursday = 3,
        Friday = 4,
        Saturday = 5,
        Sunday = 6,
        Day = 7,
        Weekday = 8,
        WeekendDay = 9
    }
}

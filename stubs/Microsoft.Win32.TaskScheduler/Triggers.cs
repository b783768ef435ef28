// Stand-in for the TaskScheduler package (Microsoft.Win32.TaskScheduler), whose host, Windows' Task Scheduler, is not
// here: the triggers that say when a task runs.
using System;

namespace Microsoft.Win32.TaskScheduler
{
    [Flags]
    public enum DaysOfTheWeek : short
    {
        Sunday = 0x1,
        Monday = 0x2,
        Tuesday = 0x4,
        Wednesday = 0x8,
        Thursday = 0x10,
        Friday = 0x20,
        Saturday = 0x40
    }

    [Flags]
    public enum MonthsOfTheYear : short
    {
        January = 0x1,
        February = 0x2,
        March = 0x4,
        April = 0x8,
        May = 0x10,
        June = 0x20,
        July = 0x40,
        August = 0x80,
        September = 0x100,
        October = 0x200,
        November = 0x400,
        December = 0x800,
        AllMonths = 0xFFF
    }

    [Flags]
    public enum WhichWeek : short
    {
        FirstWeek = 0x1,
        SecondWeek = 0x2,
        ThirdWeek = 0x4,
        FourthWeek = 0x8,
        LastWeek = 0x10
    }

    /// <summary>
    /// Runs the task again every Interval for Duration after each start.
    /// </summary>
    public class RepetitionPattern
    {
        public TimeSpan Interval { get; set; }

        public TimeSpan Duration { get; set; }

        public bool StopAtDurationEnd { get; set; }
    }

    public abstract class Trigger
    {
        protected Trigger()
        {
            Enabled = true;
            StartBoundary = DateTime.Now;
            EndBoundary = DateTime.MaxValue;
            Repetition = new RepetitionPattern();
        }

        public bool Enabled { get; set; }

        public DateTime StartBoundary { get; set; }

        public DateTime EndBoundary { get; set; }

        public TimeSpan ExecutionTimeLimit { get; set; }

        /// <summary>
        /// Each start is put off by a random time up to this.
        /// </summary>
        public TimeSpan RandomDelay { get; set; }

        public RepetitionPattern Repetition { get; private set; }
    }

    /// <summary>
    /// Runs once, at StartBoundary.
    /// </summary>
    public class TimeTrigger : Trigger
    {
    }

    public class DailyTrigger : Trigger
    {
        public DailyTrigger(short daysInterval = 1)
        {
            DaysInterval = daysInterval;
        }

        public short DaysInterval { get; set; }
    }

    public class WeeklyTrigger : Trigger
    {
        public WeeklyTrigger(DaysOfTheWeek daysOfWeek = DaysOfTheWeek.Sunday, short weeksInterval = 1)
        {
            DaysOfWeek = daysOfWeek;
            WeeksInterval = weeksInterval;
        }

        public DaysOfTheWeek DaysOfWeek { get; set; }

        public short WeeksInterval { get; set; }
    }

    public class MonthlyTrigger : Trigger
    {
        public MonthlyTrigger(int dayOfMonth = 1, MonthsOfTheYear monthsOfYear = MonthsOfTheYear.AllMonths)
        {
            DaysOfMonth = new[] { dayOfMonth };
            MonthsOfYear = monthsOfYear;
        }

        public int[] DaysOfMonth { get; set; }

        public MonthsOfTheYear MonthsOfYear { get; set; }

        public bool RunOnLastDayOfMonth { get; set; }
    }

    /// <summary>
    /// Runs on the given weekdays of the given weeks of the given months.
    /// </summary>
    public class MonthlyDOWTrigger : Trigger
    {
        public MonthlyDOWTrigger(DaysOfTheWeek daysOfWeek = DaysOfTheWeek.Sunday, MonthsOfTheYear monthsOfYear = MonthsOfTheYear.AllMonths, WhichWeek weeksOfMonth = WhichWeek.FirstWeek)
        {
            DaysOfWeek = daysOfWeek;
            MonthsOfYear = monthsOfYear;
            WeeksOfMonth = weeksOfMonth;
        }

        public DaysOfTheWeek DaysOfWeek { get; set; }

        public MonthsOfTheYear MonthsOfYear { get; set; }

        public WhichWeek WeeksOfMonth { get; set; }
    }
}

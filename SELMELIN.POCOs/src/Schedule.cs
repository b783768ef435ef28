/*
 * Holds one schedule's timing settings as a flat record: a start date and time, daily, weekly and
 * monthly recurrence choices, and optional delay, repeat, stop and expiry values. Every
 * multi-choice setting is stored in one comma-separated string, and there are five of them: weekly
 * days, months, monthly day numbers, monthly ordinals and monthly ordinal weekdays. The many
 * boolean properties are views over those strings, and none of them holds state of its own. Their
 * getters test membership in the string, and their setters call a private add or remove helper
 * that rewrites it. start_time is likewise a view over the time-of-day part of start_date. The
 * getters read their string directly, so each list must be non-null before a flag is read, while
 * the setters accept a null or empty list and start it fresh.
 */
using System;
using System.ComponentModel.DataAnnotations;
using DataAnnotationsExtensions;
using Newtonsoft.Json;
using System.Linq;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// The string fields are what gets stored; the flag properties only translate. Setting Monday
    /// to true writes straight into weekly_recur_every_days_of_week, and reading Monday recomputes
    /// the answer from that string, so the two can never disagree.
    /// </summary>
    public class Schedule : SelmelinBaseEntity
    {
        /// <summary>
        /// Record identifier, marked as the key by the attribute.
        /// </summary>
        [PrimaryKey]
        public int schedule_id { get; set; }
        /// <summary>
        /// Both this attribute and the required attribute below apply to title; the blank line
        /// between them does not detach this one from the property.
        /// </summary>
        [TranslationKey("Schedule.Title", "Title")]

        [CustomRequired(ValidationType = ValidationType.Always)]
        public string title { get; set; }

        public string description { get; set; }
        public string comments { get; set; }

        /// <summary>
        /// An integer code that this class neither reads nor checks, so any value is accepted here.
        /// </summary>
        public int trigger_type { get; set; }

        /// <summary>
        /// Carries both the start day and the start time; start_time reads and writes only the time
        /// part of this value.
        /// </summary>
        public DateTime start_date { get; set; }
        public string start_time
        {
            // Formats in 24-hour HH:mm, so seconds are dropped. A start at 09:05:30 reads back as
            // "09:05", and writing that back loses the 30 seconds.
            get { return start_date.ToString("HH:mm"); }
            set
            {
                // Text that TimeSpan cannot parse leaves start_date unchanged rather than
                // throwing, so an unreadable entry is ignored.
                TimeSpan timeSpan;
                if (TimeSpan.TryParse(value, out timeSpan))
                {
                    // Keeps the calendar day and replaces the time: start_date at 08:15 set to
                    // "14:30" becomes the same day at 14:30. TimeSpan parsing also accepts a day
                    // part such as "1.02:00", which moves start_date to 02:00 on the following
                    // day.
                    start_date = start_date.Date.Add(timeSpan);
                }
            }
        }

        /// <summary>
        /// Interval count for daily recurrence; no range is enforced here, so zero or negative
        /// values are stored as given.
        /// </summary>
        public int daily_recur_every_days { get; set; }

        /// <summary>
        /// Interval count for weekly recurrence, likewise unchecked.
        /// </summary>
        public int weekly_recur_every_weeks { get; set; }
        /// <summary>
        /// Weekday names such as "Monday,Thursday", comma-separated. The setters append days in the
        /// order they are switched on, not in calendar order, so Friday then Monday gives
        /// "Friday,Monday".
        /// </summary>
        public string weekly_recur_every_days_of_week { get; set; }
        /// <summary>
        /// Membership is a substring search, which works here because no weekday name occurs inside
        /// another. Reading any day flag while the string is null throws NullReferenceException, so
        /// the list must be set first.
        /// </summary>
        public bool Monday
        {
            get { return weekly_recur_every_days_of_week.Contains("Monday"); }
            set
            {
                // True appends the day only if it is absent, and false strips it. Setting the same
                // value twice leaves the string as it was.
                if (value)
                {
                    AddDayInWeeklyRecurDays("Monday");
                }
                else
                {
                    RemoveDayFromWeeklyRecurDays("Monday");
                }
            }
        }
        /// <summary>
        /// Same pattern as Monday; each weekday flag touches only its own name in the shared
        /// string.
        /// </summary>
        public bool Tuesday
        {
            get { return weekly_recur_every_days_of_week.Contains("Tuesday"); }
            set
            {
                if (value)
                {
                    AddDayInWeeklyRecurDays("Tuesday");
                }
                else
                {
                    RemoveDayFromWeeklyRecurDays("Tuesday");
                }
            }
        }
        public bool Wednesday
        {
            get { return weekly_recur_every_days_of_week.Contains("Wednesday"); }
            set
            {
                if (value)
                {
                    AddDayInWeeklyRecurDays("Wednesday");
                }
                else
                {
                    RemoveDayFromWeeklyRecurDays("Wednesday");
                }
            }
        }
        public bool Thursday
        {
            get { return weekly_recur_every_days_of_week.Contains("Thursday"); }
            set
            {
                if (value)
                {
                    AddDayInWeeklyRecurDays("Thursday");
                }
                else
                {
                    RemoveDayFromWeeklyRecurDays("Thursday");
                }
            }
        }
        /// <summary>
        /// Setting Friday on an empty or null list makes the list exactly "Friday", with no leading
        /// comma.
        /// </summary>
        public bool Friday
        {
            get { return weekly_recur_every_days_of_week.Contains("Friday"); }
            set
            {
                if (value)
                {
                    AddDayInWeeklyRecurDays("Friday");
                }
                else
                {
                    RemoveDayFromWeeklyRecurDays("Friday");
                }
            }
        }
        public bool Saturday
        {
            get { return weekly_recur_every_days_of_week.Contains("Saturday"); }
            set
            {
                if (value)
                {
                    AddDayInWeeklyRecurDays("Saturday");
                }
                else
                {
                    RemoveDayFromWeeklyRecurDays("Saturday");
                }
            }
        }
        /// <summary>
        /// Sunday is appended at the end like any other day when selected, so it need not come last
        /// in the list.
        /// </summary>
        public bool Sunday
        {
            get { return weekly_recur_every_days_of_week.Contains("Sunday"); }
            set
            {
                if (value)
                {
                    AddDayInWeeklyRecurDays("Sunday");
                }
                else
                {
                    RemoveDayFromWeeklyRecurDays("Sunday");
                }
            }
        }

        /// <summary>
        /// English month names, comma-separated, in the order they were selected, for example
        /// "July,January".
        /// </summary>
        public string monthly_recur_every_months { get; set; }
        /// <summary>
        /// Substring matching is enough here as well, since no month name contains another; May,
        /// for example, is not part of any other name. The string must be non-null before reading.
        /// </summary>
        public bool January
        {
            get { return monthly_recur_every_months.Contains("January"); }
            set
            {
                if (value)
                {
                    AddMonthInMonthlyRecurMonths("January");
                }
                else
                {
                    RemoveMonthFromMonthlyRecurMonths("January");
                }
            }
        }
        public bool February
        {
            get { return monthly_recur_every_months.Contains("February"); }
            set
            {
                if (value)
                {
                    AddMonthInMonthlyRecurMonths("February");
                }
                else
                {
                    RemoveMonthFromMonthlyRecurMonths("February");
                }
            }
        }
        public bool March
        {
            get { return monthly_recur_every_months.Contains("March"); }
            set
            {
                if (value)
                {
                    AddMonthInMonthlyRecurMonths("March");
                }
                else
                {
                    RemoveMonthFromMonthlyRecurMonths("March");
                }
            }
        }
        public bool April
        {
            get { return monthly_recur_every_months.Contains("April"); }
            set
            {
                if (value)
                {
                    AddMonthInMonthlyRecurMonths("April");
                }
                else
                {
                    RemoveMonthFromMonthlyRecurMonths("April");
                }
            }
        }
        /// <summary>
        /// Switching May off on "March,May" leaves "March".
        /// </summary>
        public bool May
        {
            get { return monthly_recur_every_months.Contains("May"); }
            set
            {
                if (value)
                {
                    AddMonthInMonthlyRecurMonths("May");
                }
                else
                {
                    RemoveMonthFromMonthlyRecurMonths("May");
                }
            }
        }
        public bool June
        {
            get { return monthly_recur_every_months.Contains("June"); }
            set
            {
                if (value)
                {
                    AddMonthInMonthlyRecurMonths("June");
                }
                else
                {
                    RemoveMonthFromMonthlyRecurMonths("June");
                }
            }
        }
        public bool July
        {
            get { return monthly_recur_every_months.Contains("July"); }
            set
            {
                if (value)
                {
                    AddMonthInMonthlyRecurMonths("July");
                }
                else
                {
                    RemoveMonthFromMonthlyRecurMonths("July");
                }
            }
        }
        public bool August
        {
            get { return monthly_recur_every_months.Contains("August"); }
            set
            {
                if (value)
                {
                    AddMonthInMonthlyRecurMonths("August");
                }
                else
                {
                    RemoveMonthFromMonthlyRecurMonths("August");
                }
            }
        }
        public bool September
        {
            get { return monthly_recur_every_months.Contains("September"); }
            set
            {
                if (value)
                {
                    AddMonthInMonthlyRecurMonths("September");
                }
                else
                {
                    RemoveMonthFromMonthlyRecurMonths("September");
                }
            }
        }
        public bool October
        {
            get { return monthly_recur_every_months.Contains("October"); }
            set
            {
                if (value)
                {
                    AddMonthInMonthlyRecurMonths("October");
                }
                else
                {
                    RemoveMonthFromMonthlyRecurMonths("October");
                }
            }
        }
        public bool November
        {
            get { return monthly_recur_every_months.Contains("November"); }
            set
            {
                if (value)
                {
                    AddMonthInMonthlyRecurMonths("November");
                }
                else
                {
                    RemoveMonthFromMonthlyRecurMonths("November");
                }
            }
        }
        public bool December
        {
            get { return monthly_recur_every_months.Contains("December"); }
            set
            {
                if (value)
                {
                    AddMonthInMonthlyRecurMonths("December");
                }
                else
                {
                    RemoveMonthFromMonthlyRecurMonths("December");
                }
            }
        }

        /// <summary>
        /// An integer code not read by this class; the day-number list and the two ordinal lists
        /// are maintained independently of it.
        /// </summary>
        public int monthly_recur_every_type { get; set; }
        /// <summary>
        /// Holds day-of-month tokens "1" to "31" plus the word "Last", comma-separated, for example
        /// "1,15,Last".
        /// </summary>
        public string monthly_recur_every_days_of_week { get; set; }
        public bool Day1
        {
            // Splits into whole tokens before comparing, because a substring test would let "1"
            // match inside "10" or "21". With "10,21", Day1 is false while Day10 and Day21 are
            // true. Tokens are compared exactly as stored, without trimming.
            get { return monthly_recur_every_days_of_week.Split(',').Contains("1"); }
            set
            {
                // Goes through the token-aware helpers, so adding "1" to "10" yields "10,1"
                // instead of being blocked by the "1" inside "10".
                if (value)
                {
                    AddDayInMonthlyRecurDays("1");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("1");
                }
            }
        }
        public bool Day2
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("2"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("2");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("2");
                }
            }
        }
        public bool Day3
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("3"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("3");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("3");
                }
            }
        }
        public bool Day4
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("4"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("4");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("4");
                }
            }
        }
        public bool Day5
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("5"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("5");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("5");
                }
            }
        }
        public bool Day6
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("6"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("6");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("6");
                }
            }
        }
        public bool Day7
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("7"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("7");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("7");
                }
            }
        }
        public bool Day8
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("8"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("8");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("8");
                }
            }
        }
        public bool Day9
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("9"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("9");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("9");
                }
            }
        }
        /// <summary>
        /// Day10 matches only the token "10", never the "10" prefix of a longer number.
        /// </summary>
        public bool Day10
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("10"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("10");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("10");
                }
            }
        }
        public bool Day11
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("11"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("11");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("11");
                }
            }
        }
        public bool Day12
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("12"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("12");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("12");
                }
            }
        }
        public bool Day13
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("13"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("13");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("13");
                }
            }
        }
        public bool Day14
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("14"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("14");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("14");
                }
            }
        }
        public bool Day15
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("15"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("15");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("15");
                }
            }
        }
        public bool Day16
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("16"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("16");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("16");
                }
            }
        }
        public bool Day17
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("17"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("17");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("17");
                }
            }
        }
        public bool Day18
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("18"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("18");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("18");
                }
            }
        }
        public bool Day19
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("19"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("19");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("19");
                }
            }
        }
        public bool Day20
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("20"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("20");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("20");
                }
            }
        }
        public bool Day21
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("21"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("21");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("21");
                }
            }
        }
        public bool Day22
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("22"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("22");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("22");
                }
            }
        }
        public bool Day23
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("23"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("23");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("23");
                }
            }
        }
        public bool Day24
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("24"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("24");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("24");
                }
            }
        }
        public bool Day25
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("25"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("25");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("25");
                }
            }
        }
        public bool Day26
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("26"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("26");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("26");
                }
            }
        }
        public bool Day27
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("27"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("27");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("27");
                }
            }
        }
        public bool Day28
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("28"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("28");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("28");
                }
            }
        }
        public bool Day29
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("29"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("29");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("29");
                }
            }
        }
        public bool Day30
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("30"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("30");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("30");
                }
            }
        }
        /// <summary>
        /// Day31 is just another token; nothing here checks whether a given month has 31 days.
        /// </summary>
        public bool Day31
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("31"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("31");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("31");
                }
            }
        }
        /// <summary>
        /// The "Last" token shares the list with the numbers and is matched as a whole token, just
        /// like them.
        /// </summary>
        public bool DayLast
        {
            get { return monthly_recur_every_days_of_week.Split(',').Contains("Last"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurDays("Last");
                }
                else
                {
                    RemoveDayFromMonthlyRecurDays("Last");
                }
            }
        }
        /// <summary>
        /// Ordinal words from First, Second, Third, Fourth and Last, comma-separated, for example
        /// "First,Last".
        /// </summary>
        public string monthly_recur_every_ordinal { get; set; }
        public bool First
        {
            // Substring test again; these five words never contain one another, so it gives the
            // same answer as a token test. The string must be non-null before reading.
            get { return monthly_recur_every_ordinal.Contains("First"); }
            set
            {
                if (value)
                {
                    AddSelectionInMonthlyRecurOrdinal("First");
                }
                else
                {
                    RemoveSelectionFromMonthlyRecurOrdinal("First");
                }
            }
        }
        public bool Second
        {
            get { return monthly_recur_every_ordinal.Contains("Second"); }
            set
            {
                if (value)
                {
                    AddSelectionInMonthlyRecurOrdinal("Second");
                }
                else
                {
                    RemoveSelectionFromMonthlyRecurOrdinal("Second");
                }
            }
        }
        public bool Third
        {
            get { return monthly_recur_every_ordinal.Contains("Third"); }
            set
            {
                if (value)
                {
                    AddSelectionInMonthlyRecurOrdinal("Third");
                }
                else
                {
                    RemoveSelectionFromMonthlyRecurOrdinal("Third");
                }
            }
        }
        public bool Fourth
        {
            get { return monthly_recur_every_ordinal.Contains("Fourth"); }
            set
            {
                if (value)
                {
                    AddSelectionInMonthlyRecurOrdinal("Fourth");
                }
                else
                {
                    RemoveSelectionFromMonthlyRecurOrdinal("Fourth");
                }
            }
        }
        /// <summary>
        /// This "Last" lives in the ordinal list, separate from the "Last" token that DayLast keeps
        /// in the day-number list.
        /// </summary>
        public bool Last
        {
            get { return monthly_recur_every_ordinal.Contains("Last"); }
            set
            {
                if (value)
                {
                    AddSelectionInMonthlyRecurOrdinal("Last");
                }
                else
                {
                    RemoveSelectionFromMonthlyRecurOrdinal("Last");
                }
            }
        }
        /// <summary>
        /// Weekday names for the monthly ordinal settings. They are kept apart from
        /// weekly_recur_every_days_of_week, so MonthlyMonday and Monday can differ.
        /// </summary>
        public string monthly_recur_every_ordinal_days_of_week { get; set; }
        public bool MonthlyMonday
        {
            // Same precondition as the weekly getters: the string must be set before any Monthly
            // flag is read.
            get { return monthly_recur_every_ordinal_days_of_week.Contains("Monday"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurOrdinalDays("Monday");
                }
                else
                {
                    RemoveDayFromMonthlyRecurOrdinalDays("Monday");
                }
            }
        }
        public bool MonthlyTuesday
        {
            get { return monthly_recur_every_ordinal_days_of_week.Contains("Tuesday"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurOrdinalDays("Tuesday");
                }
                else
                {
                    RemoveDayFromMonthlyRecurOrdinalDays("Tuesday");
                }
            }
        }
        public bool MonthlyWednesday
        {
            get { return monthly_recur_every_ordinal_days_of_week.Contains("Wednesday"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurOrdinalDays("Wednesday");
                }
                else
                {
                    RemoveDayFromMonthlyRecurOrdinalDays("Wednesday");
                }
            }
        }
        public bool MonthlyThursday
        {
            get { return monthly_recur_every_ordinal_days_of_week.Contains("Thursday"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurOrdinalDays("Thursday");
                }
                else
                {
                    RemoveDayFromMonthlyRecurOrdinalDays("Thursday");
                }
            }
        }
        public bool MonthlyFriday
        {
            get { return monthly_recur_every_ordinal_days_of_week.Contains("Friday"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurOrdinalDays("Friday");
                }
                else
                {
                    RemoveDayFromMonthlyRecurOrdinalDays("Friday");
                }
            }
        }
        public bool MonthlySaturday
        {
            get { return monthly_recur_every_ordinal_days_of_week.Contains("Saturday"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurOrdinalDays("Saturday");
                }
                else
                {
                    RemoveDayFromMonthlyRecurOrdinalDays("Saturday");
                }
            }
        }
        public bool MonthlySunday
        {
            get { return monthly_recur_every_ordinal_days_of_week.Contains("Sunday"); }
            set
            {
                if (value)
                {
                    AddDayInMonthlyRecurOrdinalDays("Sunday");
                }
                else
                {
                    RemoveDayFromMonthlyRecurOrdinalDays("Sunday");
                }
            }
        }

        /// <summary>
        /// Each advanced group pairs an _active flag with its value and an integer type code. This
        /// class does not link them, so a value can stay stored while its flag is false.
        /// </summary>
        public bool advanced_random_delay_active { get; set; }
        /// <summary>
        /// Nullable, so an unset delay can be stored as null rather than as zero.
        /// </summary>
        public int? advanced_random_delay { get; set; }
        public int advanced_random_delay_type { get; set; }

        public bool advanced_repeat_every_active { get; set; }
        public int? advanced_repeat_every { get; set; }
        public int advanced_repeat_every_type { get; set; }
        /// <summary>
        /// Nullable like the interval above it, so the length of the repeat window can be left
        /// empty whether or not an interval is set.
        /// </summary>
        public int? advanced_repeat_every_duration { get; set; }
        public int advanced_repeat_every_duration_type { get; set; }
        public bool advanced_repeat_every_stop_all_running { get; set; }

        public bool advanced_stop_if_longer_active { get; set; }
        /// <summary>
        /// Unlike the delay and repeat values, this one is not nullable, so an unset value reads as
        /// 0.
        /// </summary>
        public int advanced_stop_if_longer { get; set; }
        public int advanced_stop_if_longer_type { get; set; }

        public bool advanced_expire_date_active { get; set; }
        /// <summary>
        /// Null when no expiry date is stored; the flag above is held separately and is not derived
        /// from this value.
        /// </summary>
        public DateTime? advanced_expire_date { get; set; }

        /// <summary>
        /// Appends a weekday to the weekly list. A null or empty list becomes just the day, with no
        /// leading comma. Otherwise the day is added after a comma only if a substring search does
        /// not find it: "Monday" plus Friday gives "Monday,Friday", and adding Monday again changes
        /// nothing.
        /// </summary>
        private void AddDayInWeeklyRecurDays(string day)
        {
            if (string.IsNullOrEmpty(weekly_recur_every_days_of_week))
            {
                weekly_recur_every_days_of_week = day;
                return;
            }
            if (!weekly_recur_every_days_of_week.Contains(day))
            {
                weekly_recur_every_days_of_week += string.Format(",{0}", day);
            }
        }

        /// <summary>
        /// Removes a weekday by splitting on commas, keeping the entries whose trimmed text
        /// differs, and rejoining them. "Monday,Friday,Sunday" without Friday becomes
        /// "Monday,Sunday". Kept entries keep their original spacing, and removing the only day
        /// leaves an empty string, which the next add treats as empty.
        /// </summary>
        private void RemoveDayFromWeeklyRecurDays(string day)
        {
            // The pre-check skips the rewrite entirely when the list is empty or the day does not
            // occur.
            if (!string.IsNullOrEmpty(weekly_recur_every_days_of_week) && weekly_recur_every_days_of_week.Contains(day))
            {
                var components =
                    weekly_recur_every_days_of_week.Split(',').Where(itm => itm.Trim() != day).ToList();
                weekly_recur_every_days_of_week = string.Join(",", components);
            }
        }

        /// <summary>
        /// Same scheme as the weekly helper: an empty list becomes "March", and a later June gives
        /// "March,June". A month already found by substring is not added twice.
        /// </summary>
        private void AddMonthInMonthlyRecurMonths(string month)
        {
            if (string.IsNullOrEmpty(monthly_recur_every_months))
            {
                monthly_recur_every_months = month;
                return;
            }
            if (!monthly_recur_every_months.Contains(month))
            {
                monthly_recur_every_months += string.Format(",{0}", month);
            }
        }

        /// <summary>
        /// Splits, drops the entries whose trimmed text equals the month, and rejoins: "March,June"
        /// without March becomes "June".
        /// </summary>
        private void RemoveMonthFromMonthlyRecurMonths(string month)
        {
            if (!string.IsNullOrEmpty(monthly_recur_every_months) && monthly_recur_every_months.Contains(month))
            {
                var components =
                    monthly_recur_every_months.Split(',').Where(itm => itm.Trim() != month).ToList();
                monthly_recur_every_months = string.Join(",", components);
            }
        }

        /// <summary>
        /// Unlike the weekly helper, this checks trimmed whole tokens. With "10,21", adding "1"
        /// finds no "1" token and gives "10,21,1". With "1, 5", adding "5" matches the trimmed " 5"
        /// and changes nothing.
        /// </summary>
        private void AddDayInMonthlyRecurDays(string day)
        {
            if (string.IsNullOrEmpty(monthly_recur_every_days_of_week))
            {
                monthly_recur_every_days_of_week = day;
                return;
            }
            if (!monthly_recur_every_days_of_week.Split(',').Select(s => s.Trim()).Contains(day))
            {
                monthly_recur_every_days_of_week += string.Format(",{0}", day);
            }
        }

        /// <summary>
        /// Splits into raw tokens and filters out those whose trimmed text equals the day.
        /// "1,15,Last" without 15 becomes "1,Last".
        /// </summary>
        private void RemoveDayFromMonthlyRecurDays(string day)
        {
            if (!string.IsNullOrEmpty(monthly_recur_every_days_of_week))
            {
                var components = monthly_recur_every_days_of_week.Split(',').ToList();
                // When no token matches, nothing is filtered and the rejoin below reproduces the
                // original string exactly.
                if (components.Select(s => s.Trim()).Contains(day))
                {
                    components = components.Where(itm => itm.Trim() != day).ToList();
                }
                monthly_recur_every_days_of_week = string.Join(",", components);
            }
        }

        /// <summary>
        /// Adds an ordinal word using the same substring check as the weekly helper; this is sound
        /// only because the five ordinal words never contain one another.
        /// </summary>
        private void AddSelectionInMonthlyRecurOrdinal(string selection)
        {
            if (string.IsNullOrEmpty(monthly_recur_every_ordinal))
            {
                monthly_recur_every_ordinal = selection;
                return;
            }
            if (!monthly_recur_every_ordinal.Contains(selection))
            {
                monthly_recur_every_ordinal += string.Format(",{0}", selection);
            }
        }

        /// <summary>
        /// Unlike the weekly remover, there is no substring pre-check here; the decision rests only
        /// on trimmed tokens, and the string is always rejoined.
        /// </summary>
        private void RemoveSelectionFromMonthlyRecurOrdinal(string selection)
        {
            if (!string.IsNullOrEmpty(monthly_recur_every_ordinal))
            {
                var components = monthly_recur_every_ordinal.Split(',').ToList();
                // Filtering happens only when some trimmed token equals the selection; otherwise
                // the same tokens are joined back unchanged.
                if (components.Select(s => s.Trim()).Contains(selection))
                {
                    components = components.Where(itm => itm.Trim() != selection).ToList();
                }
                monthly_recur_every_ordinal = string.Join(",", components);
            }
        }

        /// <summary>
        /// Adds a weekday to the ordinal weekday list: an empty list becomes the day itself, and
        /// otherwise ",day" is appended if a substring search does not find it.
        /// </summary>
        private void AddDayInMonthlyRecurOrdinalDays(string day)
        {
            if (string.IsNullOrEmpty(monthly_recur_every_ordinal_days_of_week))
            {
                monthly_recur_every_ordinal_days_of_week = day;
                return;
            }
            if (!monthly_recur_every_ordinal_days_of_week.Contains(day))
            {
                monthly_recur_every_ordinal_days_of_week += string.Format(",{0}", day);
            }
        }

        /// <summary>
        /// Token-based removal like the monthly day helper. "Monday,Friday" without Monday becomes
        /// "Friday", and removing the last entry leaves an empty string that the next add replaces
        /// outright.
        /// </summary>
        private void RemoveDayFromMonthlyRecurOrdinalDays(string day)
        {
            if (!string.IsNullOrEmpty(monthly_recur_every_ordinal_days_of_week))
            {
                var components = monthly_recur_every_ordinal_days_of_week.Split(',').ToList();
                if (components.Select(s => s.Trim()).Contains(day))
                {
                    components = components.Where(itm => itm.Trim() != day).ToList();
                }
                monthly_recur_every_ordinal_days_of_week = string.Join(",", components);
            }
        }
    }
}

/*
 * Turns a DateTime into text relative to the local clock, such as "3 Days Ago" or "2 Hours in the
 * Future". GetRelativeTime handles the zero and 15-day cases itself. GetOffset picks the largest
 * whole unit, GetOffsetWords adds the count and plural, and GetSuffix picks the direction from the
 * signed difference.
 */
using System;
using System.Web;

namespace SELMELIN.POCOs.Helpers
{
    public class RelativeTimeGenerator
    {
        public string GetRelativeTime(DateTime time)
        {
            var difference = DateTime.Now - time;
            // The cast truncates to whole seconds, so a difference under one second in either
            // direction yields "Just Now".
            var absoluteDifference = TimeSpan.FromSeconds((int)Math.Abs(difference.TotalSeconds));

            //just now
            if (absoluteDifference.TotalSeconds == 0) return "Just Now";

            //if more than 15 days
            if (absoluteDifference.Days >= 15) return "on " + time.ToString("dd MM yyyy HH:mm");

            // Only spans under 15 days reach here. For example, 10 days goes to the week branch,
            // and 10 / 7 = 1 gives "1 Week".
            var offset = GetOffset(absoluteDifference);
            // The signed difference is passed, because the absolute one has lost the direction.
            var suffix = GetSuffix(difference);

            return string.Format("{0} {1}", offset, suffix);
        }

        private string GetOffset(TimeSpan positive)
        {
            // Integer division floors, so 13 days gives 1 Week and 14 days gives 2 Weeks.
            if (positive.Days >= 365) return GetOffsetWords(positive.Days / 365, "Year");
            if (positive.Days >= 7) return GetOffsetWords(positive.Days / 7, "Week");
            if (positive.Days >= 1) return GetOffsetWords(positive.Days, "Day");
            if (positive.Hours >= 1) return GetOffsetWords(positive.Hours, "Hour");
            if (positive.Minutes >= 1) return GetOffsetWords(positive.Minutes, "Minute");

            return GetOffsetWords(positive.Seconds, "Second");
        }

        private string GetOffsetWords(int offset, string unit)
        {
            var words = offset.ToString();
            // Any count other than 1 gets an "s", for example "1 Hour" but "5 Hours".
            if (offset != 1) unit += "s";

            return string.Format("{0} {1}", words, unit);
        }

        private string GetSuffix(TimeSpan difference)
        {
            // A positive difference means the time is in the past. Exactly zero never reaches this
            // point.
            return difference.TotalSeconds > 0 ? "Ago" : "in the Future";
        }
    }
}

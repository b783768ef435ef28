using System;
using System.Linq;

namespace SELMELIN.POCOs.Helpers
{
    public class TimeZoneConverter
    {

        /// <summary>
        /// Converts a given UTC datetime to the selected timezone
        /// </summary>
        /// <param name="timezonecode">TimeZoneID</param>
        /// <param name="date">Datetime object</param>
        /// <returns></returns>
        public DateTime? ConvertTimeFromUtc(string timezonecode, DateTime? date)
        {
            // The id is looked up before the null check, so an unknown id throws even when date is
            // null.
            TimeZoneInfo timezone = TimeZoneInfo.FindSystemTimeZoneById(timezonecode);

            if (date != null)
            {
                // The value is read as UTC whatever Kind it arrived with.
                date = DateTime.SpecifyKind(date.Value, DateTimeKind.Utc);
                date = TimeZoneInfo.ConvertTimeFromUtc(date.Value, timezone);
            }

            return date;
        }

        /// <summary>
        /// Transforms a date with a given timezone, to UTC
        /// </summary>
        /// <param name="timezonecode">TimeZoneID</param>
        /// <param name="date">Datetime object </param>
        /// <returns></returns>
        public DateTime? ConvertTimeToUtc(string timezonecode, DateTime? date)
        {
            TimeZoneInfo timezone = TimeZoneInfo.FindSystemTimeZoneById(timezonecode);

            if (date != null)
            {
                // Clearing Kind makes the clock value count as wall time in the given zone, not as
                // Local or Utc time. A time that falls in the zone's daylight-saving gap still
                // throws.
                date = DateTime.SpecifyKind(date.Value, DateTimeKind.Unspecified);
                date = TimeZoneInfo.ConvertTimeToUtc(date.Value, timezone);
            }

            return date;
        }

        /// <summary>
        /// this will return a Date object that can be intepreted as a javascript date object when returned from a controller
        /// as an ActionResult json
        /// </summary>
        /// <param name="timezonecode"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public string ConvertToJavascriptDateTimeObject(string timezonecode, DateTime? date)
        {

            // Whole milliseconds since 1970-01-01 in the "/Date(ms)/" JSON form. For example,
            // 1970-01-02 00:00 gives "/Date(86400000)/".
            DateTime unixEpoch = new DateTime(1970, 1, 1);
            if (date == null)
            {
                return null;
            }
            TimeSpan span = date.Value.Subtract(unixEpoch);
            long numericValue = (long)span.TotalMilliseconds;
            return "/Date(" +  numericValue.ToString() + ")/";
        }
    }
}

using System;

namespace SELMELIN.Utilities
{
    /// <summary>
    /// Dates as seen in a user's region (a time zone id such as "GTB Standard Time").
    /// </summary>
    public static class Regional
    {
        /// <summary>
        /// The date and time moved from the server's zone into the region's, written as a SQL
        /// date-time literal ("yyyy-MM-dd HH:mm:ss"). An unknown or empty region leaves the time
        /// as it is.
        /// </summary>
        public static string DateTime2DateDecimal(DateTime value, string region)
        {
            DateTime local = value;
            if (!string.IsNullOrEmpty(region))
            {
                try
                {
                    local = TimeZoneInfo.ConvertTime(value, TimeZoneInfo.FindSystemTimeZoneById(region));
                }
                catch (TimeZoneNotFoundException)
                {
                }
                catch (InvalidTimeZoneException)
                {
                }
            }
            return local.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

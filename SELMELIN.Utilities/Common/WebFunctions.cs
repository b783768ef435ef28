using System;
using System.Configuration;
using Npgsql;

namespace SELMELIN.Utilities
{
    /// <summary>
    /// Moves a date and time between the server's clock and a user's time zone. The zone is given
    /// by its sys_timezones.timezone_id (the callers pass e.g. "1430"); the row's code is the system
    /// time zone id, and a zone with no row or no code counts as UTC.
    /// </summary>
    public static class WebFunctions
    {
        public static DateTime TimeConvert_UserToServer(string timezoneId, DateTime date, TimeSpan time)
        {
            return TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(date.Date + time, DateTimeKind.Unspecified), UserZone(timezoneId), TimeZoneInfo.Local);
        }

        public static void TimeConvert_ServerToUser(string timezoneId, ref DateTime date, ref TimeSpan time)
        {
            DateTime user = TimeZoneInfo.ConvertTime(DateTime.SpecifyKind(date.Date + time, DateTimeKind.Unspecified), TimeZoneInfo.Local, UserZone(timezoneId));
            date = user.Date;
            time = user.TimeOfDay;
        }

        private static TimeZoneInfo UserZone(string timezoneId)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["PgSqlServices"].ConnectionString))
            using (NpgsqlCommand command = new NpgsqlCommand("select code from sys_timezones where timezone_id = @timezone_id", connection))
            {
                command.Parameters.AddWithValue("timezone_id", int.Parse(timezoneId));
                connection.Open();
                string code = command.ExecuteScalar() as string;
                return string.IsNullOrEmpty(code) ? TimeZoneInfo.Utc : TimeZoneInfo.FindSystemTimeZoneById(code);
            }
        }
    }
}

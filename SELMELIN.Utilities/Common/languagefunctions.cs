using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SELMELIN.Utilities
{
    /// <summary>
    /// Conversions between the values the client sends and shows (dates, times, amounts and
    /// comma separated lists as text) and the server's values. Date formats on the client write
    /// the month as "mm" ("dd/mm/yyyy"); the server's .NET formats write it as "MM".
    /// </summary>
    public static class languagefunctions
    {
        private const string DefaultDateFormat = "dd/MM/yyyy";

        /// <summary>A client date format turned into a server (.NET) date format.</summary>
        public static string convertDateFormat_ClnToSrv(this string clientFormat)
        {
            if (string.IsNullOrEmpty(clientFormat))
            {
                return DefaultDateFormat;
            }
            return clientFormat.Replace('m', 'M');
        }

        /// <summary>A server (.NET) date format turned into a client date format.</summary>
        public static string convertDateFormat_SrvToCln(this string serverFormat)
        {
            if (string.IsNullOrEmpty(serverFormat))
            {
                return DefaultDateFormat.Replace('M', 'm');
            }
            return serverFormat.Replace('M', 'm');
        }

        /// <summary>Reads a date written in the given server format.</summary>
        public static DateTime parseDate(this string value, string format)
        {
            DateTime result;
            string text = (value ?? string.Empty).Trim();
            if (!string.IsNullOrEmpty(format) && DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result))
            {
                return result;
            }
            if (DateTime.TryParseExact(text, DefaultDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result))
            {
                return result;
            }
            return DateTime.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>Writes a date in the given server format.</summary>
        public static string formatDate(this DateTime value, string format)
        {
            return value.ToString(string.IsNullOrEmpty(format) ? DefaultDateFormat : format, CultureInfo.InvariantCulture);
        }

        /// <summary>Reads a time of day written as hours and minutes ("14:30", "14:30:00" or "1430").</summary>
        public static TimeSpan parseTime(this string value)
        {
            string text = (value ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                return TimeSpan.Zero;
            }
            TimeSpan result;
            if (text.Length == 4 && text.All(char.IsDigit))
            {
                return new TimeSpan(int.Parse(text.Substring(0, 2)), int.Parse(text.Substring(2, 2)), 0);
            }
            if (TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return DateTime.Parse(text, CultureInfo.InvariantCulture).TimeOfDay;
        }

        /// <summary>Writes a time of day as "HH:mm".</summary>
        public static string renderTime(this TimeSpan value)
        {
            return value.ToString(@"hh\:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads an amount whose decimal mark is the given separator ("." or ","), or the one of
        /// the given culture name; the other mark is taken for a thousands separator and dropped.
        /// An empty text is 0.
        /// </summary>
        public static decimal parseDecimal(this string value, string decimalSeparator)
        {
            string text = (value ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                return 0;
            }
            string separator = DecimalMark(decimalSeparator);
            string thousands = separator == "," ? "." : ",";
            text = text.Replace(thousands, string.Empty).Replace(separator, ".");
            return decimal.Parse(text, NumberStyles.Number, CultureInfo.InvariantCulture);
        }

        /// <summary>Writes an amount with two decimals and the given decimal mark.</summary>
        public static string renderDecimal(this decimal value, string decimalSeparator)
        {
            return value.ToString("0.00", CultureInfo.InvariantCulture).Replace(".", DecimalMark(decimalSeparator));
        }

        /// <summary>Joins codes into one comma separated text.</summary>
        public static string convertCodeListToCommaSepStr(this List<string> codes)
        {
            if (codes == null)
            {
                return string.Empty;
            }
            return string.Join(",", codes.Where(c => !string.IsNullOrWhiteSpace(c)).Select(c => c.Trim()));
        }

        /// <summary>Splits a comma separated text into its codes.</summary>
        public static List<string> convertCommaSepStrToCodeList(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return new List<string>();
            }
            return text.Split(',').Select(c => c.Trim()).Where(c => c.Length > 0).ToList();
        }

        /// <summary>Splits a comma separated text of numbers into its numbers.</summary>
        public static List<int> convertCommaSepStrToIntList(this string text)
        {
            return convertCommaSepStrToCodeList(text).Select(c => int.Parse(c, CultureInfo.InvariantCulture)).ToList();
        }

        /// <summary>A date sent by the client in the default format ("dd/MM/yyyy").</summary>
        public static DateTime String2Date(this string value)
        {
            return parseDate(value, DefaultDateFormat);
        }

        /// <summary>A time of day sent by the client.</summary>
        public static TimeSpan String2Time(this string value)
        {
            return parseTime(value);
        }

        /// <summary>Joins a list into one comma separated text.</summary>
        public static string List2CommaString(this List<string> values)
        {
            return convertCodeListToCommaSepStr(values);
        }

        private static string DecimalMark(string decimalSeparator)
        {
            if (decimalSeparator == "," || decimalSeparator == ".")
            {
                return decimalSeparator;
            }
            if (!string.IsNullOrEmpty(decimalSeparator))
            {
                CultureInfo culture = CultureInfo.GetCultures(CultureTypes.AllCultures).FirstOrDefault(c => c.Name.Equals(decimalSeparator, StringComparison.OrdinalIgnoreCase));
                if (culture != null)
                {
                    return culture.NumberFormat.NumberDecimalSeparator;
                }
            }
            return ".";
        }
    }
}

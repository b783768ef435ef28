// Stand-in for the DataAnnotationsExtensions package (not served): reads the number that MinAttribute and MaxAttribute compare.
using System;
using System.Globalization;

namespace DataAnnotationsExtensions
{
    internal static class NumberText
    {
        public static bool IsEmpty(object value)
        {
            return value == null || string.IsNullOrWhiteSpace(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public static bool TryRead(object value, out double number)
        {
            number = 0;
            if (IsEmpty(value))
            {
                return false;
            }
            return double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }
    }
}

using System.Text.RegularExpressions;

namespace SELMELIN.Utilities
{
    /// <summary>Small text helpers for SQL text and for question texts shown as HTML.</summary>
    public static class Functions
    {
        /// <summary>The text made safe inside a single-quoted SQL literal (quotes doubled).</summary>
        public static string EscapeSQLString(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return value.Replace("'", "''");
        }

        /// <summary>The name in double quotes, as a quoted SQL identifier or column alias.</summary>
        public static string GetDoubleQuoteString(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        /// <summary>Text between a pair of asterisks ("*word*") is set in bold ("&lt;b&gt;word&lt;/b&gt;").</summary>
        public static string BoldifyAsterisks(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return Regex.Replace(value, @"\*([^*\r\n]+)\*", "<b>$1</b>");
        }
    }
}

using System;
using System.Text.RegularExpressions;

namespace SELMELIN.Data.Data_Helpers
{
    public static class PasswordHelpers
    {
        /// <summary>
        /// validates the password based on the following criteria:
        /// -at least 7 characters long
        /// -at least 1 character that is not a letter or digit
        /// </summary>
        /// <param name="password"></param>
        /// <returns>true if password is valid</returns>
        public static bool PasswordIsValid(string password)
        {
            try
            {
                // The lookahead (?=.{7}) requires at least 7 characters before a line break. The
                // group needs one character outside 0-9a-zA-Z, so a space or an accented letter
                // counts. For example, "abcdef!" passes, while "abcdefg" and "ab!" fail.
                var regexItem = new Regex("^(?=.{7})(.*[^0-9a-zA-Z].*)$");
                return regexItem.Match(password).Success;               
            }
            catch (Exception)
            {
                // A null password makes Match throw ArgumentNullException, so null is reported as
                // invalid instead of failing the caller.
                return false;
            }

        }
    }
}

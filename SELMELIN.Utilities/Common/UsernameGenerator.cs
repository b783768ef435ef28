using System.Linq;

namespace SELMELIN.Utilities
{
    /// <summary>
    /// Builds a user name from a person's names: the first letter of the first name and the
    /// whole last name, in lower-case Latin letters and digits ("John", "Doe" gives "jdoe").
    /// </summary>
    public static class UsernameGenerator
    {
        public static string New(string firstName, string lastName)
        {
            string first = Clean(firstName);
            string last = Clean(lastName);
            return (first.Length > 0 ? first.Substring(0, 1) : string.Empty) + last;
        }

        private static string Clean(string name)
        {
            string latin = TransformToLatin.getLatinWord((name ?? string.Empty).Trim().ToLowerInvariant());
            return new string(latin.Where(c => (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9')).ToArray());
        }
    }
}

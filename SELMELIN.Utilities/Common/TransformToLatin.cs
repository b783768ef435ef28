using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SELMELIN.Utilities
{
    /// <summary>
    /// Writes a word in plain Latin letters: Greek letters are transliterated ("ου" as "ou") and accents are
    /// dropped, so names can be used in user names and codes.
    /// </summary>
    public static class TransformToLatin
    {
        /// <summary>
        /// Keys are lower-case only. Capitals are matched through ToLowerInvariant, and only the
        /// first letter of the result is capitalised, so 'Θ' gives "Th".
        /// </summary>
        private static readonly Dictionary<char, string> greek = new Dictionary<char, string>
        {
            { 'α', "a" }, { 'β', "v" }, { 'γ', "g" }, { 'δ', "d" }, { 'ε', "e" }, { 'ζ', "z" },
            { 'η', "i" }, { 'θ', "th" }, { 'ι', "i" }, { 'κ', "k" }, { 'λ', "l" }, { 'μ', "m" },
            { 'ν', "n" }, { 'ξ', "x" }, { 'ο', "o" }, { 'π', "p" }, { 'ρ', "r" }, { 'σ', "s" },
            { 'ς', "s" }, { 'τ', "t" }, { 'υ', "y" }, { 'φ', "f" }, { 'χ', "ch" }, { 'ψ', "ps" },
            { 'ω', "o" }
        };

        public static string getLatinWord(string word)
        {
            // Null and empty both give the empty string.
            if (string.IsNullOrEmpty(word))
            {
                return string.Empty;
            }
            // FormD splits an accented letter into its base letter and a combining mark. The mark
            // is then skipped, so "ά" gives "a" and "é" gives "e".
            string decomposed = word.Normalize(NormalizationForm.FormD);
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < decomposed.Length; i++)
            {
                char c = decomposed[i];
                if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark)
                {
                    continue;
                }
                char lower = char.ToLowerInvariant(c);
                string latin;
                // The accent-skipping lookahead also pairs "ού" as "ou". Only the 'ο' decides the
                // case, so "ΟΥ" gives "Ou".
                if (lower == 'ο' && NextLetter(decomposed, i) == 'υ')
                {
                    result.Append(char.IsUpper(c) ? "Ou" : "ou");
                    // This points i at the 'υ', and the loop's i++ then steps past it.
                    i = NextLetterIndex(decomposed, i);
                    continue;
                }
                if (greek.TryGetValue(lower, out latin))
                {
                    result.Append(char.IsUpper(c) ? char.ToUpperInvariant(latin[0]) + latin.Substring(1) : latin);
                }
                else
                {
                    // Letters outside the table, including Latin ones, pass through with only
                    // their accents removed.
                    result.Append(c);
                }
            }
            // FormC recomposes whatever composable sequences are left after the marks were
            // removed.
            return result.ToString().Normalize(NormalizationForm.FormC);
        }

        private static int NextLetterIndex(string text, int index)
        {
            int next = index + 1;
            while (next < text.Length && CharUnicodeInfo.GetUnicodeCategory(text[next]) == UnicodeCategory.NonSpacingMark)
            {
                next++;
            }
            return next;
        }

        private static char NextLetter(string text, int index)
        {
            int next = NextLetterIndex(text, index);
            // '\0' at the end of the text lets a final 'ο' be mapped on its own.
            return next < text.Length ? char.ToLowerInvariant(text[next]) : '\0';
        }
    }
}

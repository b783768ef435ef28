using System.Collections.Generic;

namespace SELMELIN.Utilities.Translation
{
    /// <summary>
    /// The words of one page (module, page and page code) in one language for one company.
    /// </summary>
    public interface ITranslator
    {
        /// <summary>The word for key, or key itself when there is none.</summary>
        string Translate(string key);

        /// <summary>The word for key, or defaultValue when there is none.</summary>
        string Translate(string key, string defaultValue);

        /// <summary>
        /// Every key of the page with its word in the translator's language (the word of
        /// baseLanguage where there is none) and the company's own word, if it has one.
        /// </summary>
        List<WordTranslation> getTranslations(string baseLanguage);

        /// <summary>Adds or replaces the words of the translator's language, by key.</summary>
        void upSert(Dictionary<string, string> translations);
    }
}

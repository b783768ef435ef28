/*
 * Property attribute that exposes a translation key as its Description, along with a fallback text
 * that defaults to an empty string.
 */
using System;
using System.ComponentModel;

namespace SELMELIN.POCOs.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public class TranslationKeyAttribute : DescriptionAttribute
    {
        public string Fallback { get; set; }
        public TranslationKeyAttribute(string description)
        {
            // DescriptionValue is the DescriptionAttribute field behind Description, so
            // Description returns the key.
            this.DescriptionValue = description;
            this.Fallback = string.Empty;
        }
        public TranslationKeyAttribute(string translationKey, string defaultKeyValue)
        {
            this.DescriptionValue = translationKey;
            this.Fallback = defaultKeyValue;
        }
    }

}

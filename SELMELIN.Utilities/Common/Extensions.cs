using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace SELMELIN.Utilities
{
    public static class EnumExtensions
    {
        /// <summary>The text of the value's [Description] attribute, or the value's name.</summary>
        public static string GetDescription(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field != null)
            {
                DescriptionAttribute attribute = (DescriptionAttribute)field.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault();
                if (attribute != null)
                {
                    return attribute.Description;
                }
            }
            return value.ToString();
        }

        /// <summary>Every name of the value's enum type with its number, in the enum's order.</summary>
        public static Dictionary<string, string> ToDictionary(this Enum value)
        {
            Type type = value.GetType();
            return Enum.GetNames(type).ToDictionary(n => n, n => Convert.ToInt64(Enum.Parse(type, n)).ToString());
        }
    }

    public static class EnumerableExtensions
    {
        /// <summary>The first item of each key, in the order of the source.</summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> seen = new HashSet<TKey>();
            foreach (TSource item in source)
            {
                if (seen.Add(keySelector(item)))
                {
                    yield return item;
                }
            }
        }
    }

    public static class StringExtensions
    {
        /// <summary>The text with every white-space character removed, inside as well as at the ends.</summary>
        public static string TrimAllWhitespace(this string value)
        {
            if (value == null)
            {
                return null;
            }
            return new string(value.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }
    }
}

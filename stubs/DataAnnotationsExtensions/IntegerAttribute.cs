// Stand-in for the DataAnnotationsExtensions package (not served): IntegerAttribute, the members its callers use.
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace DataAnnotationsExtensions
{
    /// <summary>
    /// Valid when the value is empty or its text is a whole number.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public class IntegerAttribute : ValidationAttribute
    {
        public IntegerAttribute()
            : base("The field {0} must be an integer.")
        {
        }

        public override bool IsValid(object value)
        {
            if (value == null)
            {
                return true;
            }
            string text = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }
            long number;
            return long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
        }
    }
}

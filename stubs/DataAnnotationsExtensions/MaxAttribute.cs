// Stand-in for the DataAnnotationsExtensions package (not served): MaxAttribute, the members its callers use.
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace DataAnnotationsExtensions
{
    /// <summary>
    /// Valid when the value is empty or a number less than or equal to Max.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public class MaxAttribute : ValidationAttribute
    {
        public double Max { get; private set; }

        public MaxAttribute(int max)
            : this((double)max)
        {
        }

        public MaxAttribute(double max)
            : base("The field {0} must be less than or equal to {1}.")
        {
            Max = max;
        }

        public override string FormatErrorMessage(string name)
        {
            return string.Format(CultureInfo.CurrentCulture, ErrorMessageString, name, Max);
        }

        public override bool IsValid(object value)
        {
            double number;
            if (!NumberText.TryRead(value, out number))
            {
                return NumberText.IsEmpty(value);
            }
            return number <= Max;
        }
    }
}

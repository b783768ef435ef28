// Stand-in for the DataAnnotationsExtensions package (not served): MinAttribute, the members its callers use.
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace DataAnnotationsExtensions
{
    /// <summary>
    /// Valid when the value is empty or a number greater than or equal to Min.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public class MinAttribute : ValidationAttribute
    {
        public double Min { get; private set; }

        public MinAttribute(int min)
            : this((double)min)
        {
        }

        public MinAttribute(double min)
            : base("The field {0} must be greater than or equal to {1}.")
        {
            Min = min;
        }

        public override string FormatErrorMessage(string name)
        {
            return string.Format(CultureInfo.CurrentCulture, ErrorMessageString, name, Min);
        }

        public override bool IsValid(object value)
        {
            double number;
            if (!NumberText.TryRead(value, out number))
            {
                return NumberText.IsEmpty(value);
            }
            return number >= Min;
        }
    }
}

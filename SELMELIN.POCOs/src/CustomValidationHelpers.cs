/*
 * Decides whether a conditional validation should run by reading a named property from the object
 * under validation and comparing its string form with an expected string.
 * CustomValidationPrerequisite carries the property name, the operator and the expected value.
 * ApplyValidation returns true only when that comparison holds. CustomValidationResult pairs a
 * field name with an error message.
 */
using System;
using System.Reflection;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs
{
    public static class ValidationApplyHelpers
    {
        public static Boolean ApplyValidation(CustomValidationPrerequisite prerequisite, ValidationContext validationContext)
        {
            // Defaults to false, so an empty name, an unreadable property or an operator outside
            // the switch all mean "do not validate".
            Boolean res = false;

            if (!string.IsNullOrEmpty(prerequisite.PropertyName))
            {
                try
                {
                    // A missing property (GetProperty returns null) or a null property value
                    // throws here, and the catch turns that into false.
                    var value = validationContext.ObjectType.GetProperty(prerequisite.PropertyName).GetValue(validationContext.ObjectInstance, null).ToString();

                    // The comparison is a string CompareTo, not a numeric one. For example, a
                    // value of 10 with GreaterThan "9" gives "10".CompareTo("9") < 0, so the
                    // result is false.
                    switch (prerequisite.PropertyOperator)
                    {
                        case ValidationCompareOperator.Equal: if (value.CompareTo(prerequisite.PropertyValue) == 0) res = true; break;
                        case ValidationCompareOperator.NotEqual: if (value.CompareTo(prerequisite.PropertyValue) != 0) res = true; break;
                        case ValidationCompareOperator.GreaterThan: if (value.CompareTo(prerequisite.PropertyValue) > 0) res = true; break;
                        case ValidationCompareOperator.GreaterThanOrEqual: if (value.CompareTo(prerequisite.PropertyValue) >= 0) res = true; break;
                        case ValidationCompareOperator.LowerThan: if (value.CompareTo(prerequisite.PropertyValue) < 0) res = true; break;
                        case ValidationCompareOperator.LowerThanOrEqual: if (value.CompareTo(prerequisite.PropertyValue) <= 0) res = true; break;
                    }

                }
                catch (Exception)
                {
                    res = false;
                }

            }

            return res;
        }
    }

    public class CustomValidationPrerequisite
    {
        public String PropertyName
        {
            get;
            set;
        }
        public ValidationCompareOperator PropertyOperator
        {
            get;
            set;
        }
        public String PropertyValue
        {
            get;
            set;
        }
    }

    public class CustomValidationResult
    {
        public String Field
        {
            get;
            set;
        }
        public String ErrorMessage
        {
            get;
            set;
        }
    }
}

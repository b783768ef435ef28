/*
 * Checks that no two items in a list-typed property share the same non-blank value of a named
 * property. If PrerequisitePropertyName is set, ValidationApplyHelpers.ApplyValidation first reads
 * that sibling property on the object being validated and decides whether the check runs at all.
 * Each item's property is looked up by name through AsDictionary. Null, empty and "0" values are
 * skipped, and the remaining values are grouped to find repeats. Any exception during the check
 * becomes a "ConversionFailed" result instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// AllowMultiple lets one list property carry several of these attributes, each naming a
    /// different property that must be unique.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class CustomListUniquePropertyAttribute : ValidationAttribute
    {
        public CustomListUniquePropertyAttribute(string unique_property, Type list_type)
        {
            this.UniqueProperty = unique_property;
            this.ListType = list_type;
        }

        public String UniqueProperty
        {
            get;
            set;
        }
        public Type ListType
        {
            get;
            set;
        }
        /// <summary>
        /// The three prerequisite settings are only consulted when PrerequisitePropertyName is
        /// non-empty, and the comparison is done on strings.
        /// </summary>
        public String PrerequisitePropertyName
        {
            get;
            set;
        }
        public ValidationCompareOperator PrerequisitePropertyOperator
        {
            get;
            set;
        }
        public String PrerequisitePropertyValue
        {
            get;
            set;
        }
        public ValidationType ValidationType
        {
            get;
            set;
        }

        protected override ValidationResult IsValid(Object value, ValidationContext validationContext)
        {
            try
            {
                Boolean apply_validation = true;
                ValidationResult res = null;

                // With no prerequisite name, apply_validation stays true, so the uniqueness check
                // always runs.
                if (!string.IsNullOrEmpty(this.PrerequisitePropertyName))
                    apply_validation = ValidationApplyHelpers.ApplyValidation(new CustomValidationPrerequisite()
                                                                              {
                                                                                  PropertyName = this.PrerequisitePropertyName,
                                                                                  PropertyOperator = this.PrerequisitePropertyOperator,
                                                                                  PropertyValue = this.PrerequisitePropertyValue
                                                                              },
                                                                              validationContext);
                // A null list passes validation.
                if (apply_validation && value != null)
                {
                    var list = new List<Object>();
                    // These flags select public instance members declared directly on the item's
                    // type, excluding inherited ones.
                    var flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public;

                    // If value is not an IList, the as-cast gives null and the foreach throws,
                    // which the catch turns into "ConversionFailed".
                    foreach (var item in (value as System.Collections.IList))
                    {
                        // Null, empty and "0" count as unset, so several blank rows never clash.
                        // For example, values 5, 0, "", 5 leave [5, 5] in the list.
                        if (item.AsDictionary(flags)[this.UniqueProperty] != null && !string.IsNullOrEmpty(item.AsDictionary(flags)[this.UniqueProperty].ToString()) && item.AsDictionary(flags)[this.UniqueProperty].ToString() != "0")
                            list.Add(item.AsDictionary(flags)[this.UniqueProperty]);
                    }

                    // Grouping uses the default equality of the boxed values. Boxed ints 5 and 5
                    // are equal, but int 5 and string "5" are not.
                    if (list.GroupBy(n => n).Any(c => c.Count() > 1))
                        return new ValidationResult("NotUniqueProperty", new string[] { this.UniqueProperty });
                }

                // res is still null here, which DataAnnotations treats as success.
                return res;

            }
            catch (Exception)
            {
                return new ValidationResult("ConversionFailed");
            }
        }
    }
}

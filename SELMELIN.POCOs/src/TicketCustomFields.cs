/*
 * Supports configurable ticket statuses and custom ticket fields, together with their validation.
 * CompanyTicketStatus, TicketParamSettings and the two role-visibility records hold per-company
 * settings, and ManageTicketsViewModel gathers statuses, field settings and dropdown lists and
 * answers lookups over ParamSettings. The validation attributes share one pattern. When a
 * prerequisite property name is set, ValidationApplyHelpers.ApplyValidation decides whether to
 * validate at all, and a skipped check returns null, which means success. Any exception inside
 * becomes a ValidationResult with the code ConversionFailed, and failure messages are short codes
 * such as NotGreaterThan rather than display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using SELMELIN.Utilities.Reporting;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace SELMELIN.POCOs
{
    public class CompanyTicketStatus : IObjectWithState
    {
        [Key]
        public int custom_status_id { get; set; }
        public string status_code { get; set; }
        public string description { get; set; }
        /// <summary>
        /// sys_ticket_status_id pairs this company-defined status with a system ticket status id.
        /// </summary>
        public int sys_ticket_status_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public int status_order { get; set; }

        [AutoMapper.IgnoreMap]
        public State State { get; set; }
    }

    public class TicketStatusRoleVisible : IObjectWithState
    {
        public int custom_status_id { get; set; }
        public int role_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        /// <summary>
        /// Unlike CompanyTicketStatus, this record declares no [Key]; it pairs a custom_status_id
        /// with a role_id and an allow_selection flag.
        /// </summary>
        public bool allow_selection { get; set; }
        [AutoMapper.IgnoreMap]
        public State State { get; set; }
    }

    public class ManageTicketsViewModel
    {
        /// <summary>
        /// Only MasterLists is created here. CustomStatuses and ParamSettings stay null until they
        /// are assigned, and the methods below read ParamSettings, so it must be set before they
        /// are called.
        /// </summary>
        public ManageTicketsViewModel()
        {
            MasterLists = new Dictionary<string, List<Generic_DropdownList>>();
        }
        /// <summary>
        /// Returns true when at least one ParamSettings entry has exactly this param_column and
        /// active set; inactive or missing entries give false. The string match is case-sensitive,
        /// so "Param1" does not match "param1".
        /// </summary>
        public bool HasActiveCustomField(string fieldColumn)
        {
            if (ParamSettings.Where(p => p.param_column == fieldColumn && p.active).FirstOrDefault() != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the title of the first active entry, in list order, whose param_column matches,
        /// or null when none matches, so callers must handle null or check HasActiveCustomField
        /// first.
        /// </summary>
        public string GetCustomFieldTitle(string fieldColumn)
        {
            return ParamSettings.Where(p => p.param_column == fieldColumn && p.active)
                .Select(p => p.title)
                .FirstOrDefault();
        }
        /// <summary>
        /// Builds a Knockout data-bind text for a date filter by concatenation. For example,
        /// ("date", "3", "From") gives themeDatePicker: filter_date3, datePickerOptions: {
        /// placeHolder: 'From' } with a trailing space. The filter_ name built from the field and
        /// the number has to exist on the bound object.
        /// </summary>
        public string GetDateCustomFieldFilterKnockoutBindingText(string basicFieldname, string number, string placeholder)
        {
            return "themeDatePicker: filter_" + basicFieldname + number + ", datePickerOptions: { placeHolder: '" + placeholder + "' } ";
        }

        public List<CompanyTicketStatus> CustomStatuses { get; set; }
        public List<TicketParamSettings> ParamSettings { get; set; }
        /// <summary>
        /// Starts empty. Reading an absent key through the indexer throws KeyNotFoundException, so
        /// callers should check first or use TryGetValue.
        /// </summary>
        public Dictionary<string, List<Generic_DropdownList>> MasterLists { get; set; }
        /// <summary>
        /// Returns a new array holding the strings 1 to 10 on every read, so a caller who changes
        /// an element does not affect the next read.
        /// </summary>
        public string[] UtilityNumbersList
        {
            get
            {
                return new string[10] { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" };
            }
        }
    }

    public class TicketParamSettings : IObjectWithState
    {
        [Key]
        public int param_id { get; set; }  //param settings identifier
        public string param_name { get; set; }  //param name
        public string param_column { get; set; }  //param column
        public int param_type { get; set; }  //param control type , could be textfield , listbox , checkbox , date field ...
        public bool active { get; set; } //activate param 
        public string title { get; set; } //param title
        public int list_id { get; set; } //to which list is the param connected ( in case of param type listbox ) 
        public string description { get; set; } //description
        public bool is_private { get; set; } //if param is private it can only be seen by admins
        public bool is_mandatory { get; set; } //if param is mandatory the ticket can not be created without the param
        public bool visible_during_create_ticket { get; set; } //if the param is disabled for ticket editing when a ticket is being created
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }

        [AutoMapper.IgnoreMap]
        public State State { get; set; }

        /// <summary>
        /// Leaves every field at its default value: false, 0 or null.
        /// </summary>
        public TicketParamSettings()
        { }
        /// <summary>
        /// Sets only the name, column and type. active stays false, so settings built this way are
        /// not seen by HasActiveCustomField or GetCustomFieldTitle until active is set.
        /// </summary>
        public TicketParamSettings(string param_name, string param_column, int param_type)
        {
            this.param_name = param_name;
            this.param_column = param_column;
            this.param_type = param_type;
        }

        /// <summary>
        /// Copies the argument, not the instance it is called on, using MemberwiseClone. Value
        /// fields and strings are copied field by field, any reference held in a field is shared
        /// with the source, and State is copied like any other field. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public TicketParamSettings Clone(TicketParamSettings data)
        {
            return (TicketParamSettings)data.MemberwiseClone();
        }
    }

    public class TicketParamRoleVisible : IObjectWithState
    {
        /// <summary>
        /// Pairs a param_id from TicketParamSettings with a role_id. It has the same shape as
        /// TicketStatusRoleVisible but no allow_selection flag.
        /// </summary>
        public int param_id { get; set; }
        public int role_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }

        [AutoMapper.IgnoreMap]
        public State State { get; set; }
    }

    /// <summary>
    /// CUSTOM REQUIRED ATTRIBUTE
    /// </summary>
    public class CustomRequiredAttribute : RequiredAttribute
    {
        /// <summary>
        /// Extends RequiredAttribute with an optional prerequisite: the three Prerequisite
        /// properties describe a condition on another property, and the required check runs only
        /// when that condition holds.
        /// </summary>
        public string PrerequisitePropertyName { get; set; }
        public ValidationCompareOperator PrerequisitePropertyOperator { get; set; }
        public string PrerequisitePropertyValue { get; set; }
        public ValidationType ValidationType { get; set; }
        /// <summary>
        /// With no PrerequisitePropertyName, the base required check always runs. Otherwise
        /// ApplyValidation decides: true runs RequiredAttribute's own check, which fails a null
        /// value and, by default, an empty or whitespace string. False returns null, so the value
        /// passes whatever it holds.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            try
            {
                bool ProceedValidation = true;
                ValidationResult validationResult = null;

                if (!string.IsNullOrEmpty(this.PrerequisitePropertyName))
                {
                    ProceedValidation = ValidationApplyHelpers.ApplyValidation(new CustomValidationPrerequisite() { PropertyName = this.PrerequisitePropertyName, PropertyOperator = this.PrerequisitePropertyOperator, PropertyValue = this.PrerequisitePropertyValue }, validationContext);
                }

                if (ProceedValidation)
                {
                    return base.IsValid(value, validationContext);
                }

                return validationResult;
            }
            catch (Exception)
            {
                // Any exception, including one thrown during the prerequisite lookup, becomes a
                // failing result with the code ConversionFailed instead of propagating.
                return new ValidationResult("ConversionFailed");
            }
        }
    }

    /// <summary>
    /// CUSTOM LIST REQUIRED ATTRIBUTE (use for multiselect required validation)
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class CustomListRequiredAttribute : RequiredAttribute
    {
        /// <summary>
        /// Meant for list-valued properties: the value must hold at least one item, and this is
        /// checked only when the optional prerequisite holds. AllowMultiple lets several instances,
        /// for example with different prerequisites, sit on one property.
        /// </summary>
        public string PrerequisitePropertyName { get; set; }
        public ValidationCompareOperator PrerequisitePropertyOperator { get; set; }
        public string PrerequisitePropertyValue { get; set; }
        public string SecondRequiredFieldKey { get; set; }
        public ValidationType ValidationType { get; set; }
        /// <summary>
        /// Does not call RequiredAttribute's check; it casts the value to IList and fails with
        /// EmptyList when Count is 0. A null value, or one that is not an IList, makes the cast
        /// give null and the Count read throw, which the catch turns into ConversionFailed. When
        /// the prerequisite is false, short-circuit evaluation skips Count, so even null passes.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            try
            {
                bool ProceedValidation = true;
                ValidationResult validationResult = null;

                if (!string.IsNullOrEmpty(this.PrerequisitePropertyName))
                {
                    ProceedValidation = ValidationApplyHelpers.ApplyValidation(new CustomValidationPrerequisite() { PropertyName = this.PrerequisitePropertyName, PropertyOperator = this.PrerequisitePropertyOperator, PropertyValue = this.PrerequisitePropertyValue }, validationContext);
                }

                if (ProceedValidation && (value as System.Collections.IList).Count == 0)
                {
                    return new ValidationResult("EmptyList");
                }

                return validationResult;
            }
            catch (Exception)
            {
                return new ValidationResult("ConversionFailed");
            }
        }
    }

    /// <summary>
    /// CUSTOM INTEGER ATTRIBUTE
    /// </summary>
    public class CustomIntegerAttribute : DataAnnotationsExtensions.IntegerAttribute
    {
        /// <summary>
        /// Adds a ValidationType tag to IntegerAttribute from DataAnnotationsExtensions; the
        /// integer check itself is inherited unchanged.
        /// </summary>
        public ValidationType ValidationType { get; set; }
    }

    /// <summary>
    /// CUSTOM MIN ATTRIBUTE
    /// </summary>
    public class CustomMinAttribute : DataAnnotationsExtensions.MinAttribute
    {
        /// <summary>
        /// Both overloads pass the bound on to MinAttribute, so an int minimum is accepted as well
        /// as a double.
        /// </summary>
        public CustomMinAttribute(double min) : base(min) { }
        public CustomMinAttribute(int min) : base(min) { }
        public ValidationType ValidationType { get; set; }
    }

    /// <summary>
    /// CUSTOM MAX ATTRIBUTE
    /// </summary>
    public class CustomMaxAttribute : DataAnnotationsExtensions.MaxAttribute
    {
        /// <summary>
        /// Mirrors CustomMinAttribute for an upper bound, passing an int or a double on to
        /// MaxAttribute.
        /// </summary>
        public CustomMaxAttribute(double max) : base(max) { }
        public CustomMaxAttribute(int max) : base(max) { }
        public ValidationType ValidationType { get; set; }
    }

    /// <summary>
    /// CUSTOM LOOKUP REQUIRE ATTRIBUTE (use when the value must not be 0)
    /// </summary>
    public class CustomLookupRequiredAttribute : ValidationAttribute
    {
        /// <summary>
        /// Overrides the value-only IsValid, so this attribute has no prerequisite. It passes only
        /// when the value's text parses as a non-zero int: "7" passes, while "0", "abc" and numbers
        /// beyond int range fail. Null also fails, because value.ToString throws and the catch
        /// returns false.
        /// </summary>
        public ValidationType ValidationType { get; set; }
        public override bool IsValid(object value)
        {
            try
            {
                return int.Parse(value.ToString()) != 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// CUSTOM COMPARE (INTEGER) ATTRIBUTE
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class CustomCompareIntegerAttribute : ValidationAttribute
    {
        /// <summary>
        /// The first constructor compares against another property of the same object, which is
        /// read at validation time, and the second compares against a fixed int. If both Value and
        /// OtherProperty are set, OtherProperty takes precedence.
        /// </summary>
        public CustomCompareIntegerAttribute(string other_property, ValidationCompareOperator validation_operator)
        {
            this.Operator = validation_operator;
            this.OtherProperty = other_property;
        }
        public CustomCompareIntegerAttribute(int value, ValidationCompareOperator validation_operator)
        {
            this.Operator = validation_operator;
            this.Value = value;
        }
        public ValidationType ValidationType { get; set; }
        public ValidationCompareOperator Operator { get; set; }
        public string OtherProperty { get; set; }
        public int Value { get; set; }
        public string PrerequisitePropertyName { get; set; }
        public ValidationCompareOperator PrerequisitePropertyOperator { get; set; }
        public string PrerequisitePropertyValue { get; set; }
        /// <summary>
        /// Both sides are compared through int.Parse of their ToString text, so an int or an
        /// integer string works. A null value, a decimal such as 2.5 or plain text ends in
        /// ConversionFailed.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            try
            {
                bool ProceedValidation = true;
                ValidationResult validationResult = null;

                if (!string.IsNullOrEmpty(this.PrerequisitePropertyName))
                {
                    ProceedValidation = ValidationApplyHelpers.ApplyValidation(new CustomValidationPrerequisite() { PropertyName = this.PrerequisitePropertyName, PropertyOperator = this.PrerequisitePropertyOperator, PropertyValue = this.PrerequisitePropertyValue }, validationContext);
                }

                if (ProceedValidation)
                {
                    int ValueCompareTo = this.Value;

                    // A name that matches no public property makes GetProperty return null and the
                    // GetValue call throw, which gives ConversionFailed; the same happens when the
                    // other property's value is null.
                    if (!string.IsNullOrEmpty(this.OtherProperty))
                    {
                        PropertyInfo otherPropertyInfo = validationContext.ObjectType.GetProperty(this.OtherProperty);
                        var othervalue = otherPropertyInfo.GetValue(validationContext.ObjectInstance, null).ToString();
                        ValueCompareTo = int.Parse(otherPropertyInfo.GetValue(validationContext.ObjectInstance, null).ToString());
                    }

                    // Each case sets a code that names the broken relation. With GreaterThan, a
                    // value of 5 and 10 to compare to, 5 > 10 is false and the result is
                    // NotGreaterThan; a value of 12 leaves the result null, so it passes. An
                    // operator with no case here also leaves the result null.
                    switch (this.Operator)
                    {
                        case ValidationCompareOperator.Equal:
                            if (int.Parse(value.ToString()) != ValueCompareTo)
                            {
                                validationResult = new ValidationResult("NotEqual");
                            }
                            break;
                        case ValidationCompareOperator.NotEqual:
                            if (int.Parse(value.ToString()) == ValueCompareTo)
                            {
                                validationResult = new ValidationResult("Equal");
                            }
                            break;
                        case ValidationCompareOperator.GreaterThan:
                            if (!(int.Parse(value.ToString()) > ValueCompareTo))
                            {
                                validationResult = new ValidationResult("NotGreaterThan");
                            }
                            break;
                        case ValidationCompareOperator.GreaterThanOrEqual:
                            if (!(int.Parse(value.ToString()) >= ValueCompareTo))
                            {
                                validationResult = new ValidationResult("NotGreaterThanOrEqual");
                            }
                            break;
                        case ValidationCompareOperator.LowerThan:
                            if (!(int.Parse(value.ToString()) < ValueCompareTo))
                            {
                                validationResult = new ValidationResult("NotLowerThan");
                            }
                            break;
                        case ValidationCompareOperator.LowerThanOrEqual:
                            if (!(int.Parse(value.ToString()) <= ValueCompareTo))
                            {
                                validationResult = new ValidationResult("NotLowerThanOrEqual");
                            }
                            break;
                    }
                }

                // Null is ValidationResult.Success, so both a met comparison and a skipped
                // prerequisite count as valid.
                return validationResult;
            }
            catch (Exception)
            {
                return new ValidationResult("ConversionFailed");
            }
        }
    }

    /// <summary>
    /// CUSTOM COMPARE (DATETIME) ATTRIBUTE
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class CustomCompareDatetimeAttribute : ValidationAttribute
    {
        /// <summary>
        /// Has the same shape as CustomCompareIntegerAttribute, but with DateTime values. C#
        /// attribute arguments cannot be DateTime values, so when applied as an attribute only the
        /// other-property constructor can be used; the DateTime one works when the class is built
        /// in code.
        /// </summary>
        public CustomCompareDatetimeAttribute(string other_property, ValidationCompareOperator validation_operator)
        {
            this.Operator = validation_operator;
            this.OtherProperty = other_property;
        }
        public CustomCompareDatetimeAttribute(DateTime value, ValidationCompareOperator validation_operator)
        {
            this.Operator = validation_operator;
            this.Value = value;
        }
        public ValidationType ValidationType { get; set; }
        public ValidationCompareOperator Operator { get; set; }
        public string OtherProperty { get; set; }
        public DateTime Value { get; set; }
        public string PrerequisitePropertyName { get; set; }
        public ValidationCompareOperator PrerequisitePropertyOperator { get; set; }
        public string PrerequisitePropertyValue { get; set; }
        /// <summary>
        /// Both sides go through ToString and DateTime.Parse under the current culture. The value
        /// may be a DateTime or a date string in that culture's format, and null or unparseable
        /// text ends in ConversionFailed.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            try
            {
                bool ProceedValidation = true;
                ValidationResult validationResult = null;
                if (!string.IsNullOrEmpty(this.PrerequisitePropertyName))
                {
                    ProceedValidation = ValidationApplyHelpers.ApplyValidation(new CustomValidationPrerequisite() { PropertyName = this.PrerequisitePropertyName, PropertyOperator = this.PrerequisitePropertyOperator, PropertyValue = this.PrerequisitePropertyValue }, validationContext);
                }

                if (ProceedValidation)
                {
                    DateTime valueCompareTo = this.Value;

                    if (!string.IsNullOrEmpty(this.OtherProperty))
                    {
                        PropertyInfo otherPropertyInfo = validationContext.ObjectType.GetProperty(this.OtherProperty);
                        string othervalue = otherPropertyInfo.GetValue(validationContext.ObjectInstance, null).ToString();
                        valueCompareTo = DateTime.Parse(otherPropertyInfo.GetValue(validationContext.ObjectInstance, null).ToString());
                    }
                    // Uses the same code mapping as the integer version. For example,
                    // LowerThanOrEqual fails with NotLowerThanOrEqual when the value is later than
                    // the date it is compared to, and an equal date passes.
                    switch (this.Operator)
                    {
                        case ValidationCompareOperator.Equal:
                            if (!(DateTime.Parse(value.ToString()) == valueCompareTo))
                            {
                                validationResult = new ValidationResult("NotEqual");
                            }
                            break;
                        case ValidationCompareOperator.NotEqual:
                            if (!(DateTime.Parse(value.ToString()) != valueCompareTo))
                            {
                                validationResult = new ValidationResult("Equal");
                            }
                            break;
                        case ValidationCompareOperator.GreaterThan:
                            if (!(DateTime.Parse(value.ToString()) > valueCompareTo))
                            {
                                validationResult = new ValidationResult("NotGreaterThan");
                            }
                            break;
                        case ValidationCompareOperator.GreaterThanOrEqual:
                            if (!(DateTime.Parse(value.ToString()) >= valueCompareTo))
                            {
                                validationResult = new ValidationResult("NotGreaterThanOrEqual");
                            }
                            break;
                        case ValidationCompareOperator.LowerThan:
                            if (!(DateTime.Parse(value.ToString()) < valueCompareTo))
                            {
                                validationResult = new ValidationResult("NotLowerThan");
                            }
                            break;
                        case ValidationCompareOperator.LowerThanOrEqual:
                            if (!(DateTime.Parse(value.ToString()) <= valueCompareTo))
                            {
                                validationResult = new ValidationResult("NotLowerThanOrEqual");
                            }
                            break;
                    }
                }

                return validationResult;
            }
            catch (Exception)
            {
                return new ValidationResult("ConversionFailed");
            }
        }
    }

    /// <summary>
    /// VALIDATES INTEGER WITHIN SPECIFIED RANGE AND STEP
    /// </summary>
    public class CustomRangeStepAttribute : ValidationAttribute
    {
        /// <summary>
        /// RangeFrom and RangeTo hold the names of two other properties on the same object, not
        /// numbers; their values are read by reflection during validation, while the attributed
        /// value itself is treated as the step.
        /// </summary>
        public CustomRangeStepAttribute(string range_from, string range_to)
        {
            this.RangeFrom = range_from;
            this.RangeTo = range_to;
        }
        public ValidationType ValidationType { get; set; }
        public string RangeFrom { get; set; }
        public string RangeTo { get; set; }

        public string PrerequisitePropertyName { get; set; }
        public ValidationCompareOperator PrerequisitePropertyOperator { get; set; }
        public string PrerequisitePropertyValue { get; set; }
        /// <summary>
        /// Checks run in a fixed order and stop at the first failure. Empty text gives Required, a
        /// non-integer step gives RangeStepNotInteger and zero gives NotEqualToZero, and then each
        /// bound must parse as an int, with the failing property's name reported as the member
        /// name. A null value fails earlier, because value.ToString throws and the catch returns
        /// ConversionFailed.
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            try
            {
                bool ProceedValidation = true;
                ValidationResult validationResult = null;

                if (!string.IsNullOrEmpty(this.PrerequisitePropertyName))
                {
                    ProceedValidation = ValidationApplyHelpers.ApplyValidation(new CustomValidationPrerequisite() { PropertyName = this.PrerequisitePropertyName, PropertyOperator = this.PrerequisitePropertyOperator, PropertyValue = this.PrerequisitePropertyValue }, validationContext);
                }

                if (ProceedValidation)
                {
                    if (string.IsNullOrEmpty(value.ToString()))
                    {
                        validationResult = new ValidationResult("Required");
                    }
                    else
                    {
                        int step = 0;
                        if (!int.TryParse(value.ToString(), out step))
                        {
                            validationResult = new ValidationResult("RangeStepNotInteger");
                        }
                        else
                        {
                            if (step == 0)
                            {
                                validationResult = new ValidationResult("NotEqualToZero");
                            }
                            else
                            {
                                int rangeFromInt = 0;
                                int rangeToInt = 0;

                                if (!int.TryParse(validationContext.ObjectType.GetProperty(this.RangeFrom).GetValue(validationContext.ObjectInstance, null).ToString(), out rangeFromInt))
                                {
                                    validationResult = new ValidationResult("RangeFromNotInteger", new List<string> { this.RangeFrom });
                                }
                                else
                                {
                                    if (!int.TryParse(validationContext.ObjectType.GetProperty(this.RangeTo).GetValue(validationContext.ObjectInstance, null).ToString(), out rangeToInt))
                                    {
                                        validationResult = new ValidationResult("RangeToNotInteger", new List<string> { this.RangeTo });
                                    }
                                    else
                                    {
                                        // The sign of the step sets the direction: a positive step
                                        // needs RangeFrom below RangeTo, and a negative one needs
                                        // it above. Equal bounds fail either way; for example, 5
                                        // to 5 with step 1 gives RangeFromMustBeLessThanRangeTo.
                                        if (step > 0 && rangeFromInt >= rangeToInt)
                                        {
                                            validationResult = new ValidationResult("RangeFromMustBeLessThanRangeTo", new List<string> { this.RangeFrom, this.RangeTo });
                                        }
                                        else if (step < 0 && rangeFromInt <= rangeToInt)
                                        {
                                            validationResult = new ValidationResult("RangeFromMustBeGreaterThanRangeTo", new List<string> { this.RangeFrom, this.RangeTo });
                                        }
                                        else if (((rangeToInt - rangeFromInt) % step != 0) || step >= rangeToInt)
                                        {
                                            validationResult = new ValidationResult("InvalidStep");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return validationResult;
            }
            catch (Exception)
            {
                return new ValidationResult("ConversionFailed");
            }
        }
    }
}

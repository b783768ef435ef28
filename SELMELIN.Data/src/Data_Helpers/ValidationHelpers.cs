/*
 * Validates an entity graph by reading validation attributes from each public property through
 * reflection and running each matching rule through the DataAnnotations Validator, one attribute
 * at a time. Failures become translated, readable messages collected in the entity's
 * ValidationResults. Nested entities and entity lists are validated recursively before the
 * parent's list-level rules run. A second pass over the same properties copies results between
 * parent and child according to two marker attributes, prefixing child messages with the child's
 * translated label. The overall outcome is stored in IsValid and returned; each call discards the
 * entity's earlier results, so ValidationResults should be read only after a fresh call.
 */
using SELMELIN.POCOs;
using Helpers = SELMELIN.POCOs.Helpers;
using SELMELIN.Utilities;
using SELMELIN.Utilities.Translation;
using Selmelin.Data.Services;
using DataAnnotationsExtensions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace SELMELIN.Data.Data_Helpers
{
    /// <summary>
    /// Holds a single extension method. It has no fields and keeps no state between calls, so all
    /// state lives on the entities being validated and in locals for one call.
    /// </summary>
    public static class ValidationHelpers
    {
        /// <summary>
        /// Returns true only when every applicable rule on this entity and on every nested entity
        /// or entity-list item passes. The language and companyID values are used to get the
        /// translator and are passed unchanged into each recursive call. The type argument selects
        /// which conditional rules take part. The same ValidationResults and IsValid members are
        /// written on obj and on each nested entity, so validating a child also replaces whatever
        /// results that child held before.
        /// </summary>
        public static bool Validate(this SelmelinBaseEntity obj, string language, int companyID, ValidationType type = ValidationType.None)
        {
            // A translator is obtained once per call and is used for every message built at this
            // level. Each recursive call for a nested entity or list item obtains its own
            // translator with the same arguments.
            ITranslator translator = TranslatorFactory.GetTranslator(companyID, Modules.SYSTEM.GetDescription(), "System Validation", language, "system_validation", TranslatorType.Json);

            // One context is shared by every rule on this entity. Its MemberName is overwritten
            // before each rule runs, and its ObjectType is obj's runtime type, which the
            // range-step branch later uses to look up sibling properties by name.
            ValidationContext validationContext = new ValidationContext(obj, null, null);

            //Clear the ValidationResults from previous validations
            obj.ValidationResults = new List<CustomValidationResult>();

            // The flag only ever moves from true to false. Each rule result and each nested
            // IsValid is combined into it with a logical AND, so one failure anywhere makes the
            // final result false, while the remaining rules still run and record their messages.
            bool validProperty = true; //Assume the object is valid

            //Loop through every property of the object using Reflection
            foreach (PropertyInfo propInfo in obj.GetType().GetProperties())
            {
                //If the property is another type of object, call this Validate method recursively with the nested object
                if (typeof(SelmelinBaseEntity).IsAssignableFrom(propInfo.PropertyType))
                {
                    // A null nested record is skipped.
                    if (propInfo.GetValue(obj) != null)
                    {
                        // The recursive call must finish before the next line reads IsValid,
                        // because that call is what sets the child's IsValid and rebuilds its
                        // ValidationResults.
                        Validate(propInfo.GetValue(obj) as SelmelinBaseEntity, language, companyID, type);
                        // The child's outcome is combined into the parent's flag. For example, a
                        // child with one failing required field leaves IsValid false, so the
                        // parent returns false even if all of its own rules pass.
                        validProperty = (propInfo.GetValue(obj) as SelmelinBaseEntity).IsValid & validProperty;
                    }
                }
                //If the property is a list of objects, loop through the objects and call this Validate method recursively
                else if (typeof(IEnumerable<SelmelinBaseEntity>).IsAssignableFrom(propInfo.PropertyType))
                {
                    // A null list has no items to validate, but the list-level required and
                    // uniqueness rules declared on it still run, so a missing required list fails.
                    if (propInfo.GetValue(obj) != null)
                    {
                        // Each item is validated in enumeration order. The list is read again for
                        // this loop, so the items seen here are the ones the property holds at
                        // this moment.
                        foreach (SelmelinBaseEntity item in propInfo.GetValue(obj) as IEnumerable<SelmelinBaseEntity>)
                        {
                            // Items get the same language, company and validation type as the
                            // parent, so a conditional rule on an item applies under the same
                            // conditions as rules on the parent.
                            Validate(item, language, companyID, type);
                            // A single failing item is enough to make the parent invalid; passing
                            // items do not change the flag.
                            validProperty = item.IsValid & validProperty;
                        }
                    }
                    //Validation that are list specific
                    if (Attribute.IsDefined(propInfo, typeof(CustomListRequiredAttribute)))
                    {
                        // Every CustomListRequiredAttribute on the property is processed, so a
                        // list can carry several such rules, for example one per validation type,
                        // each producing its own message when it fails.
                        foreach (CustomListRequiredAttribute rqColList in propInfo.GetCustomAttributes<CustomListRequiredAttribute>().ToList())
                        {
                            // A rule declared with ValidationType.None or Always applies to
                            // every validation run. Any other rule applies only when it matches
                            // the type passed in.
                            if (rqColList.ValidationType == ValidationType.None || rqColList.ValidationType == ValidationType.Always || rqColList.ValidationType == type)
                            {
                                // A fresh results list per rule keeps each rule's failures apart,
                                // so the message built below is attached only to failures of this
                                // rule.
                                List<ValidationResult> results = new List<ValidationResult>();
                                // Setting the member name here matters because the message lambda
                                // below reads validationContext.MemberName. The ToList call at the
                                // end of that line runs the lambda right away, so each result
                                // records the name of the property being checked and not one set
                                // by a later rule.
                                validationContext.MemberName = propInfo.Name;

                                // Only this one attribute is passed to the Validator, so other
                                // attributes on the property do not run here. The list value may
                                // be null when the property is unset, and the attribute then
                                // decides whether that is a failure.
                                validProperty = Validator.TryValidateValue(propInfo.GetValue(obj, null), validationContext, results, new List<System.ComponentModel.DataAnnotations.ValidationAttribute> { rqColList }) & validProperty;

                                // The message is built even when the rule passes. It is only added
                                // to ValidationResults if the results list holds at least one
                                // entry, so a passing rule contributes nothing.
                                string fieldTranslation = translator.Translate("Field", "Field");
                                string isRequiredTranslation = translator.Translate("IsRequired", "is required");
                                // When the property has a TranslationKeyAttribute, its Description
                                // is used as the translation key and its Fallback as the text used
                                // when no translation exists. Without that attribute, the property
                                // name serves as both key and fallback.
                                string descriptionTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : propInfo.Name;
                                string fallbackTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : propInfo.Name;
                                string secondTranslatedValue = string.Empty;

                                // A rule can name a second property as an alternative requirement.
                                // That property is only used to widen the message here; whether
                                // either one is filled in is decided by the attribute itself
                                // inside the Validator call above.
                                if (rqColList.SecondRequiredFieldKey != null)
                                {
                                    // The second property is looked up on obj's own runtime type
                                    // by the exact name given in the attribute.
                                    PropertyInfo secondPropInfo = obj.GetType().GetProperty(rqColList.SecondRequiredFieldKey);
                                    string secondDescritionTranslaionValue = secondPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? secondPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : secondPropInfo.Name;
                                    string secondFallbackTranslaionValue = secondPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? secondPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : secondPropInfo.Name;
                                    secondTranslatedValue = translator.Translate(secondDescritionTranslaionValue, secondFallbackTranslaionValue);
                                }


                                // The main label is translated only after the second label, but
                                // the two are joined below in main-then-second order.
                                string translatedValue = translator.Translate(descriptionTranslationValue, fallbackTranslationValue);
                                if (!string.IsNullOrEmpty(secondTranslatedValue))
                                {
                                    // The two labels are joined by a translated "or". For example,
                                    // with labels "Phone" and "Email" the label becomes "Phone or
                                    // Email", and the final message reads "Field Phone or Email is
                                    // required."
                                    translatedValue = string.Format("{0} {1} {2}", translatedValue, translator.Translate("or","or"), secondTranslatedValue);
                                }
                                // The message has the form "{Field} {label} {is required}." For a
                                // property labelled "Lines" with the fallback texts, this gives
                                // "Field Lines is required."
                                string message = string.Format("{0} {1} {2}.", fieldTranslation, translatedValue, isRequiredTranslation);
                                // One CustomValidationResult is added per ValidationResult the
                                // rule produced. Each gets the same translated message, so the
                                // Validator's own error text is replaced rather than shown.
                                obj.ValidationResults.AddRange(results.Select(r => new CustomValidationResult { Field = validationContext.MemberName, ErrorMessage = message }).ToList());
                            }
                        }
                    }
                    // Uniqueness is checked on the list as a whole, after the items were validated
                    // and after the required rules, so messages appear in ValidationResults in
                    // that order.
                    if (Attribute.IsDefined(propInfo, typeof(CustomListUniquePropertyAttribute)))
                    {
                        // As with the required rules, every matching attribute on the property is
                        // applied, so a list can require uniqueness of several item properties
                        // with separate messages.
                        foreach (CustomListUniquePropertyAttribute uqList in propInfo.GetCustomAttributes<CustomListUniquePropertyAttribute>().ToList())
                        {
                            if (uqList.ValidationType == ValidationType.None || uqList.ValidationType == ValidationType.Always || uqList.ValidationType == type)
                            {
                                List<ValidationResult> results = new List<ValidationResult>();
                                validationContext.MemberName = propInfo.Name;

                                // The attribute receives the whole list value and reports
                                // duplicates itself. This code only turns any reported failure
                                // into a translated message.
                                validProperty = Validator.TryValidateValue(propInfo.GetValue(obj, null), validationContext, results, new List<System.ComponentModel.DataAnnotations.ValidationAttribute> { uqList }) & validProperty;

                                // In this branch the fallback phrase is "cannot be the same in
                                // more than one". The equivalent rule in the non-entity branch
                                // further down uses the fallback "must be unique in" for the same
                                // key, so the untranslated wording differs between the two
                                // branches.
                                string mustBeUniqueIn = translator.Translate("MustBeUniqueIn", "cannot be the same in more than one");
                                string fieldTranslation = translator.Translate("Field", "Field");
                                string descriptionTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : propInfo.Name;
                                string fallbackTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : propInfo.Name;
                                string translatedValue = translator.Translate(descriptionTranslationValue, fallbackTranslationValue);

                                string uniquePropTranslatedValue = string.Empty;

                                // With no UniqueProperty named, the item label stays empty and the
                                // message below contains two adjacent spaces where that label
                                // would be.
                                if (uqList.UniqueProperty != null)
                                {
                                    // The unique property is looked up on the item type declared
                                    // in the attribute's ListType, not on obj, so its label comes
                                    // from the item class's own TranslationKeyAttribute.
                                    PropertyInfo uniquePropInfo = uqList.ListType.GetProperty(uqList.UniqueProperty);
                                    string uniqueDescriptionTranslationValue = uniquePropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? uniquePropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : uniquePropInfo.Name;
                                    string uniqueFallbackTranslationValue = uniquePropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? uniquePropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : uniquePropInfo.Name;
                                    uniquePropTranslatedValue = translator.Translate(uniqueDescriptionTranslationValue, uniqueFallbackTranslationValue);
                                }

                                // The message places the item property before the list label. For
                                // example, with item property "Code" and list "Products" this
                                // gives "Field Code cannot be the same in more than one Products."
                                string message = string.Format("{0} {1} {2} {3}.", fieldTranslation, uniquePropTranslatedValue, mustBeUniqueIn, translatedValue);
                                obj.ValidationResults.AddRange(results.Select(r => new CustomValidationResult { Field = validationContext.MemberName, ErrorMessage = message }).ToList());
                            }
                        }
                    }
                }
                else
                {
                    // The else branch covers every property that is neither an entity nor an
                    // enumerable of entities, including plain values, strings and collections of
                    // non-entity types. Each attribute kind below is checked independently, so one
                    // property can collect several messages in a single run.
                    if (Attribute.IsDefined(propInfo, typeof(CustomRequiredAttribute)))
                    {
                        // Only one CustomRequiredAttribute is read per property, unlike the list
                        // and compare rules below, which loop over every instance.
                        CustomRequiredAttribute rqValidation = propInfo.GetCustomAttribute<CustomRequiredAttribute>();

                        if (rqValidation.ValidationType == ValidationType.None || rqValidation.ValidationType == ValidationType.Always || rqValidation.ValidationType == type)
                        {
                            List<ValidationResult> results = new List<ValidationResult>();
                            validationContext.MemberName = propInfo.Name;

                            // The current property value is passed directly to the Validator, so
                            // the attribute sees whatever the getter returns, null included.
                            validProperty = Validator.TryValidateValue(propInfo.GetValue(obj, null), validationContext, results, new List<System.ComponentModel.DataAnnotations.ValidationAttribute> { rqValidation }) & validProperty;

                            string fieldTranslation = translator.Translate("Field", "Field");
                            string isRequiredTranslation = translator.Translate("IsRequired", "is required");
                            string descriptionTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : propInfo.Name;
                            string fallbackTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : propInfo.Name;
                            string translatedValue = translator.Translate(descriptionTranslationValue, fallbackTranslationValue);
                            // This produces messages such as "Field Name is required." The same
                            // template is used for required lookups below, so users see the same
                            // wording for both.
                            string message = string.Format("{0} {1} {2}.", fieldTranslation, translatedValue, isRequiredTranslation);
                            obj.ValidationResults.AddRange(results.Select(r => new CustomValidationResult { Field = validationContext.MemberName, ErrorMessage = message }).ToList());
                        }
                    }

                    // The lookup rule is checked separately from the plain required rule. A
                    // property carrying both attributes can therefore get two identical "is
                    // required" messages when both fail.
                    if (Attribute.IsDefined(propInfo, typeof(CustomLookupRequiredAttribute)))
                    {
                        CustomLookupRequiredAttribute rqLookupValidation = propInfo.GetCustomAttribute<CustomLookupRequiredAttribute>();

                        if (rqLookupValidation.ValidationType == ValidationType.None || rqLookupValidation.ValidationType == ValidationType.Always || rqLookupValidation.ValidationType == type)
                        {
                            List<ValidationResult> results = new List<ValidationResult>();
                            validationContext.MemberName = propInfo.Name;

                            validProperty = Validator.TryValidateValue(propInfo.GetValue(obj, null), validationContext, results, new List<System.ComponentModel.DataAnnotations.ValidationAttribute> { rqLookupValidation }) & validProperty;

                            string fieldTranslation = translator.Translate("Field", "Field");
                            string isRequiredTranslation = translator.Translate("IsRequired", "is required");
                            string descriptionTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : propInfo.Name;
                            string fallbackTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : propInfo.Name;
                            string translatedValue = translator.Translate(descriptionTranslationValue, fallbackTranslationValue);
                            string message = string.Format("{0} {1} {2}.", fieldTranslation, translatedValue, isRequiredTranslation);
                            obj.ValidationResults.AddRange(results.Select(r => new CustomValidationResult { Field = validationContext.MemberName, ErrorMessage = message }).ToList());
                        }
                    }

                    // List-required rules are also honoured on non-entity collections here. The
                    // message logic matches the entity-list branch above, including the optional
                    // second property joined with "or".
                    if (Attribute.IsDefined(propInfo, typeof(CustomListRequiredAttribute)))
                    {
                        foreach (CustomListRequiredAttribute rqColList in propInfo.GetCustomAttributes<CustomListRequiredAttribute>().ToList())
                        {
                            if (rqColList.ValidationType == ValidationType.None || rqColList.ValidationType == ValidationType.Always || rqColList.ValidationType == type)
                            {
                                List<ValidationResult> results = new List<ValidationResult>();
                                validationContext.MemberName = propInfo.Name;

                                validProperty = Validator.TryValidateValue(propInfo.GetValue(obj, null), validationContext, results, new List<System.ComponentModel.DataAnnotations.ValidationAttribute> { rqColList }) & validProperty;

                                string fieldTranslation = translator.Translate("Field", "Field");
                                string isRequiredTranslation = translator.Translate("IsRequired", "is required");
                                string descriptionTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : propInfo.Name;
                                string fallbackTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : propInfo.Name;
                                string secondTranslatedValue = string.Empty;

                                if (rqColList.SecondRequiredFieldKey != null)
                                {
                                    PropertyInfo secondPropInfo = obj.GetType().GetProperty(rqColList.SecondRequiredFieldKey);
                                    string secondDescritionTranslaionValue = secondPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? secondPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : secondPropInfo.Name;
                                    string secondFallbackTranslaionValue = secondPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? secondPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : secondPropInfo.Name;
                                    secondTranslatedValue = translator.Translate(secondDescritionTranslaionValue, secondFallbackTranslaionValue);
                                }


                                string translatedValue = translator.Translate(descriptionTranslationValue, fallbackTranslationValue);
                                if (!string.IsNullOrEmpty(secondTranslatedValue))
                                {
                                    translatedValue = string.Format("{0} {1} {2}", translatedValue, translator.Translate("or", "or"), secondTranslatedValue);
                                }
                                string message = string.Format("{0} {1} {2}.", fieldTranslation, translatedValue, isRequiredTranslation);
                                obj.ValidationResults.AddRange(results.Select(r => new CustomValidationResult { Field = validationContext.MemberName, ErrorMessage = message }).ToList());
                            }
                        }
                    }

                    // Each integer rule produces "Field {label} must be an integer." when its
                    // attribute rejects the value.
                    if (Attribute.IsDefined(propInfo, typeof(CustomIntegerAttribute)))
                    {
                        CustomIntegerAttribute intValidation = propInfo.GetCustomAttribute<CustomIntegerAttribute>();

                        if (intValidation.ValidationType == ValidationType.None || intValidation.ValidationType == ValidationType.Always || intValidation.ValidationType == type)
                        {
                            List<ValidationResult> results = new List<ValidationResult>();
                            validationContext.MemberName = propInfo.Name;

                            // Whether a null or empty value passes this rule is decided by the
                            // attribute, not by this code.
                            validProperty = Validator.TryValidateValue(propInfo.GetValue(obj, null), validationContext, results, new List<System.ComponentModel.DataAnnotations.ValidationAttribute> { intValidation }) & validProperty;

                            string fieldTranslation = translator.Translate("Field", "Field");
                            string mustBeInteger = translator.Translate("MustBeInteger", "must be an integer");
                            string descriptionTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : propInfo.Name;
                            string fallbackTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : propInfo.Name;
                            string translatedValue = translator.Translate(descriptionTranslationValue, fallbackTranslationValue);
                            string message = string.Format("{0} {1} {2}.", fieldTranslation, translatedValue, mustBeInteger);
                            obj.ValidationResults.AddRange(results.Select(r => new CustomValidationResult { Field = validationContext.MemberName, ErrorMessage = message }).ToList());
                        }
                    }

                    // The minimum comes from the attribute itself and is shown in the message
                    // through its default string formatting.
                    if (Attribute.IsDefined(propInfo, typeof(CustomMinAttribute)))
                    {
                        CustomMinAttribute minValidation = propInfo.GetCustomAttribute<CustomMinAttribute>();

                        if (minValidation.ValidationType == ValidationType.None || minValidation.ValidationType == ValidationType.Always || minValidation.ValidationType == type)
                        {
                            List<ValidationResult> results = new List<ValidationResult>();
                            validationContext.MemberName = propInfo.Name;

                            validProperty = Validator.TryValidateValue(propInfo.GetValue(obj, null), validationContext, results, new List<System.ComponentModel.DataAnnotations.ValidationAttribute> { minValidation }) & validProperty;

                            string fieldTranslation = translator.Translate("Field", "Field");
                            // Builds the condition phrase with the bound appended. For example, a
                            // Min of 18 gives "must be greater than or equal to 18", and the full
                            // message reads "Field Age must be greater than or equal to 18."
                            string mustContainMin = string.Format("{0} {1}", translator.Translate("MustBeGreaterThanOrEqualTo", "must be greater than or equal to"), minValidation.Min);
                            string descriptionTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : propInfo.Name;
                            string fallbackTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : propInfo.Name;
                            string translatedValue = translator.Translate(descriptionTranslationValue, fallbackTranslationValue);
                            string message = string.Format("{0} {1} {2}.", fieldTranslation, translatedValue, mustContainMin);
                            obj.ValidationResults.AddRange(results.Select(r => new CustomValidationResult { Field = validationContext.MemberName, ErrorMessage = message }).ToList());
                        }
                    }

                    // The maximum rule mirrors the minimum rule, with the attribute's Max shown in
                    // the message.
                    if (Attribute.IsDefined(propInfo, typeof(CustomMaxAttribute)))
                    {
                        CustomMaxAttribute maxValidation = propInfo.GetCustomAttribute<CustomMaxAttribute>();

                        if (maxValidation.ValidationType == ValidationType.None || maxValidation.ValidationType == ValidationType.Always || maxValidation.ValidationType == type)
                        {
                            List<ValidationResult> results = new List<ValidationResult>();
                            validationContext.MemberName = propInfo.Name;

                            validProperty = Validator.TryValidateValue(propInfo.GetValue(obj, null), validationContext, results, new List<System.ComponentModel.DataAnnotations.ValidationAttribute> { maxValidation }) & validProperty;

                            string fieldTranslation = translator.Translate("Field", "Field");
                            // For example, a Max of 100 gives "must be less than or equal to 100",
                            // so the message reads "Field Quantity must be less than or equal to
                            // 100."
                            string mustBeLessThan = string.Format("{0} {1}", translator.Translate("MustBeLessThanOrEqualTo", "must be less than or equal to"), maxValidation.Max);
                            string descriptionTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : propInfo.Name;
                            string fallbackTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : propInfo.Name;
                            string translatedValue = translator.Translate(descriptionTranslationValue, fallbackTranslationValue);
                            string message = string.Format("{0} {1} {2}.", fieldTranslation, translatedValue, mustBeLessThan);
                            obj.ValidationResults.AddRange(results.Select(r => new CustomValidationResult { Field = validationContext.MemberName, ErrorMessage = message }).ToList());
                        }
                    }

                    // All compare attributes on the property are applied in turn, so a value can
                    // be limited from both sides, for example greater than one field and less than
                    // another, with a separate message for each failed comparison.
                    if (Attribute.IsDefined(propInfo, typeof(CustomCompareIntegerAttribute)))
                    {
                        foreach (CustomCompareIntegerAttribute compareListValidation in propInfo.GetCustomAttributes<CustomCompareIntegerAttribute>().ToList())
                        {
                            if (compareListValidation.ValidationType == ValidationType.None || compareListValidation.ValidationType == ValidationType.Always || compareListValidation.ValidationType == type)
                            {
                                List<ValidationResult> results = new List<ValidationResult>();
                                validationContext.MemberName = propInfo.Name;

                                // The attribute does the comparison, including any read of another
                                // property. It can do this because the shared context carries obj
                                // as its object instance.
                                validProperty = Validator.TryValidateValue(propInfo.GetValue(obj, null), validationContext, results, new List<System.ComponentModel.DataAnnotations.ValidationAttribute> { compareListValidation }) & validProperty;

                                string comparisonEnumTranslation = string.Empty;
                                string fieldTranslation = translator.Translate("Field", "Field");

                                // The operator only picks the wording. The fallback phrases here
                                // start with a capital "Must", so untranslated messages read like
                                // "Field Total Must be greater than '0'."
                                switch (compareListValidation.Operator)
                                {
                                    case ValidationCompareOperator.Equal:
                                        comparisonEnumTranslation = translator.Translate("MustBeEqualTo", "Must be equal to");
                                        break;
                                    case ValidationCompareOperator.NotEqual:
                                        comparisonEnumTranslation = translator.Translate("MustBeNotEqualTo", "Must be not equal to");
                                        break;
                                    case ValidationCompareOperator.GreaterThan:
                                        comparisonEnumTranslation = translator.Translate("MustBeGreaterThan", "Must be greater than");
                                        break;
                                    case ValidationCompareOperator.GreaterThanOrEqual:
                                        comparisonEnumTranslation = translator.Translate("MustBeGreaterThanOrEqualTo", "Must be greater than or equal to");
                                        break;
                                    case ValidationCompareOperator.LowerThan:
                                        comparisonEnumTranslation = translator.Translate("MustBeLessThan", "Must be less than");
                                        break;
                                    case ValidationCompareOperator.LowerThanOrEqual:
                                        comparisonEnumTranslation = translator.Translate("MustBeLessThanOrEqualTo", "Must be less than or equal to");
                                        break;
                                    // An operator outside the listed cases leaves the phrase
                                    // empty, so the message still forms but has no comparison
                                    // wording.
                                    default:
                                        break;
                                }
                                string descriptionTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : propInfo.Name;
                                string fallbackTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : propInfo.Name;
                                // By default the comparison target is the attribute's fixed Value
                                // in single quotes. For example, a Value of 0 gives "'0'".
                                string compareWith = string.Format("'{0}'", compareListValidation.Value);
                                // When the rule compares against another property, that property's
                                // translated label replaces the quoted constant. For example, the
                                // message then reads "Field End Must be greater than Start."
                                // without quotes.
                                if (compareListValidation.OtherProperty != null)
                                {
                                    PropertyInfo otherPropInfo = obj.GetType().GetProperty(compareListValidation.OtherProperty);
                                    string otherDescritionTranslaionValue = otherPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? otherPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : otherPropInfo.Name;
                                    string otherFallbackTranslaionValue = otherPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? otherPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : otherPropInfo.Name;
                                    compareWith = translator.Translate(otherDescritionTranslaionValue, otherFallbackTranslaionValue);
                                }
                                string translatedValue = translator.Translate(descriptionTranslationValue, fallbackTranslationValue);
                                // The message has the form "{Field} {label} {operator phrase}
                                // {target}."
                                string message = string.Format("{0} {1} {2} {3}.", fieldTranslation, translatedValue, comparisonEnumTranslation, compareWith);
                                obj.ValidationResults.AddRange(results.Select(r => new CustomValidationResult { Field = validationContext.MemberName, ErrorMessage = message }).ToList());
                            }
                        }
                    }

                    // Date comparisons follow the same steps as the integer comparisons above.
                    // Only the attribute type differs, so the same operator wording and the same
                    // choice between quoted Value and another property's label apply.
                    if (Attribute.IsDefined(propInfo, typeof(CustomCompareDatetimeAttribute)))
                    {
                        foreach (CustomCompareDatetimeAttribute compareListValidation in propInfo.GetCustomAttributes<CustomCompareDatetimeAttribute>().ToList())
                        {
                            if (compareListValidation.ValidationType == ValidationType.None || compareListValidation.ValidationType == ValidationType.Always || compareListValidation.ValidationType == type)
                            {
                                List<ValidationResult> results = new List<ValidationResult>();
                                validationContext.MemberName = propInfo.Name;

                                validProperty = Validator.TryValidateValue(propInfo.GetValue(obj, null), validationContext, results, new List<System.ComponentModel.DataAnnotations.ValidationAttribute> { compareListValidation }) & validProperty;

                                string comparisonEnumTranslation = string.Empty;
                                string fieldTranslation = translator.Translate("Field", "Field");

                                switch (compareListValidation.Operator)
                                {
                                    case ValidationCompareOperator.Equal:
                                        comparisonEnumTranslation = translator.Translate("MustBeEqualTo", "Must be equal to");
                                        break;
                                    case ValidationCompareOperator.NotEqual:
                                        comparisonEnumTranslation = translator.Translate("MustBeNotEqualTo", "Must be not equal to");
                                        break;
                                    case ValidationCompareOperator.GreaterThan:
                                        comparisonEnumTranslation = translator.Translate("MustBeGreaterThan", "Must be greater than");
                                        break;
                                    case ValidationCompareOperator.GreaterThanOrEqual:
                                        comparisonEnumTranslation = translator.Translate("MustBeGreaterThanOrEqualTo", "Must be greater than or equal to");
                                        break;
                                    case ValidationCompareOperator.LowerThan:
                                        comparisonEnumTranslation = translator.Translate("MustBeLessThan", "Must be less than");
                                        break;
                                    case ValidationCompareOperator.LowerThanOrEqual:
                                        comparisonEnumTranslation = translator.Translate("MustBeLessThanOrEqualTo", "Must be less than or equal to");
                                        break;
                                    default:
                                        break;
                                }
                                string descriptionTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : propInfo.Name;
                                string fallbackTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : propInfo.Name;
                                string compareWith = string.Format("'{0}'", compareListValidation.Value);
                                if (compareListValidation.OtherProperty != null)
                                {
                                    PropertyInfo otherPropInfo = obj.GetType().GetProperty(compareListValidation.OtherProperty);
                                    string otherDescritionTranslaionValue = otherPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? otherPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : otherPropInfo.Name;
                                    string otherFallbackTranslaionValue = otherPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? otherPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : otherPropInfo.Name;
                                    compareWith = translator.Translate(otherDescritionTranslaionValue, otherFallbackTranslaionValue);
                                }
                                string translatedValue = translator.Translate(descriptionTranslationValue, fallbackTranslationValue);
                                string message = string.Format("{0} {1} {2} {3}.", fieldTranslation, translatedValue, comparisonEnumTranslation, compareWith);
                                obj.ValidationResults.AddRange(results.Select(r => new CustomValidationResult { Field = validationContext.MemberName, ErrorMessage = message }).ToList());
                            }
                        }
                    }

                    // Range-step rules differ from the others. The attribute reports a code in the
                    // ErrorMessage of its first result, and that code decides both which field is
                    // named in the message and what is said about it.
                    if (Attribute.IsDefined(propInfo, typeof(CustomRangeStepAttribute)))
                    {
                        foreach (CustomRangeStepAttribute rangedIntValidation in propInfo.GetCustomAttributes<CustomRangeStepAttribute>().ToList())
                        {
                            if (rangedIntValidation.ValidationType == ValidationType.None || rangedIntValidation.ValidationType == ValidationType.Always || rangedIntValidation.ValidationType == type)
                            {
                                List<ValidationResult> results = new List<ValidationResult>();
                                validationContext.MemberName = propInfo.Name;

                                validProperty = Validator.TryValidateValue(propInfo.GetValue(obj, null), validationContext, results, new List<System.ComponentModel.DataAnnotations.ValidationAttribute> { rangedIntValidation }) & validProperty;

                                // Unlike the other rules, the message is built only when there is
                                // a failure, because building it reads results[0].
                                if (results.Count > 0)
                                {
                                    string message;
                                    string messageVar = string.Empty;
                                    string fieldTranslation = translator.Translate("Field", "Field");
                                    string isIncorrect = translator.Translate("IsInvalid", "is invalid");
                                    string descriptionTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : propInfo.Name;
                                    string fallbackTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : propInfo.Name;

                                    // Each code below is compared exactly. A code that matches
                                    // none of these cases keeps the default "is invalid" wording
                                    // and the rule's own property label.
                                    if (results[0].ErrorMessage == "Required")
                                    {
                                        isIncorrect = translator.Translate("IsRequired", "is required");
                                    }
                                    else if (results[0].ErrorMessage == "NotEqualToZero")
                                    {
                                        isIncorrect = translator.Translate("CannotBeZero", "cannot be zero (0)");
                                    }
                                    else if (results[0].ErrorMessage == "RangeStepNotInteger")
                                    {
                                        isIncorrect = translator.Translate("MustBeInteger", "must be an integer");
                                    }
                                    else if (results[0].ErrorMessage == "RangeFromNotInteger")
                                    {
                                        // For From/To codes, the label switches to the property
                                        // named first in the result's MemberNames. That name is
                                        // looked up on the context's ObjectType, which is obj's
                                        // type, so the message names the offending bound rather
                                        // than the property carrying the attribute.
                                        PropertyInfo rangeFromPropInfo = validationContext.ObjectType.GetProperty(results[0].MemberNames.FirstOrDefault());
                                        descriptionTranslationValue = rangeFromPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? rangeFromPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : rangeFromPropInfo.Name;
                                        fallbackTranslationValue = rangeFromPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? rangeFromPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : rangeFromPropInfo.Name;
                                        isIncorrect = translator.Translate("MustBeInteger", "must be an integer");
                                    }
                                    else if (results[0].ErrorMessage == "RangeToNotInteger")
                                    {
                                        PropertyInfo rangeToPropInfo = validationContext.ObjectType.GetProperty(results[0].MemberNames.FirstOrDefault());
                                        descriptionTranslationValue = rangeToPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? rangeToPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : rangeToPropInfo.Name;
                                        fallbackTranslationValue = rangeToPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? rangeToPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : rangeToPropInfo.Name;
                                        isIncorrect = translator.Translate("MustBeInteger", "must be an integer");
                                    }
                                    else if (results[0].ErrorMessage == "RangeFromMustBeLessThanRangeTo")
                                    {
                                        PropertyInfo rangeFromPropInfo = validationContext.ObjectType.GetProperty(results[0].MemberNames.FirstOrDefault());
                                        descriptionTranslationValue = rangeFromPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? rangeFromPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : rangeFromPropInfo.Name;
                                        fallbackTranslationValue = rangeFromPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? rangeFromPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : rangeFromPropInfo.Name;

                                        isIncorrect = translator.Translate("MustBeLessThan", "must be less than");

                                        // The ordering codes name two members. The second member
                                        // name is the bound being compared against, and its label
                                        // is appended after the condition phrase.
                                        PropertyInfo rangeToPropInfo = validationContext.ObjectType.GetProperty(results[0].MemberNames.ToList()[1]);
                                        string desKey = rangeToPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? rangeToPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : rangeToPropInfo.Name;
                                        string fallKey = rangeToPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? rangeToPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : rangeToPropInfo.Name;
                                        // The leading space lets the template below attach this
                                        // suffix directly. For example, "Field From must be less
                                        // than To." is built with messageVar set to " To", and
                                        // with an empty messageVar it ends cleanly as "Field Step
                                        // is required."
                                        messageVar = string.Format(" {0}", translator.Translate(desKey, fallKey));
                                    }
                                    else if (results[0].ErrorMessage == "RangeFromMustBeGreaterThanRangeTo")
                                    {
                                        PropertyInfo rangeFromPropInfo = validationContext.ObjectType.GetProperty(results[0].MemberNames.FirstOrDefault());
                                        descriptionTranslationValue = rangeFromPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? rangeFromPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : rangeFromPropInfo.Name;
                                        fallbackTranslationValue = rangeFromPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? rangeFromPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : rangeFromPropInfo.Name;
                                        isIncorrect = translator.Translate("MustBeGreaterThan", "must be greater than");

                                        PropertyInfo rangeToPropInfo = validationContext.ObjectType.GetProperty(results[0].MemberNames.ToList()[1]);
                                        string desKey = rangeToPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? rangeToPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : rangeToPropInfo.Name;
                                        string fallKey = rangeToPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? rangeToPropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : rangeToPropInfo.Name;
                                        messageVar = string.Format(" {0}", translator.Translate(desKey, fallKey));
                                    }

                                    string translatedValue = translator.Translate(descriptionTranslationValue, fallbackTranslationValue);
                                    // The {2}{3} pair has no space between it because messageVar
                                    // carries its own leading space when it is used.
                                    message = string.Format("{0} {1} {2}{3}.", fieldTranslation, translatedValue, isIncorrect, messageVar);
                                    // Every result gets the message chosen from the first result's
                                    // code, even when the attribute reported more than one result.
                                    obj.ValidationResults.AddRange(results.Select(r => new CustomValidationResult { Field = validationContext.MemberName, ErrorMessage = message }).ToList());
                                }
                            }
                        }
                    }

                    // Uniqueness rules are also honoured on non-entity collections. The item
                    // property is still looked up on the attribute's ListType.
                    if (Attribute.IsDefined(propInfo, typeof(CustomListUniquePropertyAttribute)))
                    {
                        foreach (CustomListUniquePropertyAttribute uqList in propInfo.GetCustomAttributes<CustomListUniquePropertyAttribute>().ToList())
                        {
                            if (uqList.ValidationType == ValidationType.None || uqList.ValidationType == ValidationType.Always || uqList.ValidationType == type)
                            {
                                List<ValidationResult> results = new List<ValidationResult>();
                                validationContext.MemberName = propInfo.Name;

                                validProperty = Validator.TryValidateValue(propInfo.GetValue(obj, null), validationContext, results, new List<System.ComponentModel.DataAnnotations.ValidationAttribute> { uqList }) & validProperty;

                                // The fallback here is "must be unique in", which differs from the
                                // entity-list branch's "cannot be the same in more than one" under
                                // the same translation key.
                                string mustBeUniqueIn = translator.Translate("MustBeUniqueIn", "must be unique in");
                                string fieldTranslation = translator.Translate("Field", "Field");
                                string descriptionTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : propInfo.Name;
                                string fallbackTranslationValue = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : propInfo.Name;
                                string uniqueTranslatedValue = string.Empty;

                                // With no UniqueProperty, the message has an empty item label,
                                // which leaves a double space after "Field".
                                if (uqList.UniqueProperty != null)
                                {
                                    PropertyInfo uniquePropInfo = uqList.ListType.GetProperty(uqList.UniqueProperty);
                                    string uniqueDescriptionTranslationValue = uniquePropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? uniquePropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Description : uniquePropInfo.Name;
                                    string uniqueFallbackTranslationValue = uniquePropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>() != null ? uniquePropInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>().Fallback : uniquePropInfo.Name;
                                    uniqueTranslatedValue = translator.Translate(uniqueDescriptionTranslationValue, uniqueFallbackTranslationValue);
                                }

                                string translatedValue = translator.Translate(descriptionTranslationValue, fallbackTranslationValue);
                                // For example, item property "Code" on a list labelled "Tags"
                                // gives "Field Code must be unique in Tags."
                                string message = string.Format("{0} {1} {2} {3}.", fieldTranslation, uniqueTranslatedValue, mustBeUniqueIn, translatedValue);
                                obj.ValidationResults.AddRange(results.Select(r => new CustomValidationResult { Field = validationContext.MemberName, ErrorMessage = message }).ToList());
                            }
                        }
                    }
                }
            }

            //Check if any property are members of the ValidationMainItem - if so then add ValidationResult to main item
            foreach (PropertyInfo propInfo in obj.GetType().GetProperties())
            {
                // Pushes this entity's results down into a marked child entity, so the child's
                // list also shows its parent's errors. The copy holds whatever
                // obj.ValidationResults contains at this point in the loop, so child results
                // appended by an earlier property in this same loop are copied too.
                if (propInfo.GetCustomAttribute<ValidationMainItemAttribute>() != null && typeof(SelmelinBaseEntity).IsAssignableFrom(propInfo.PropertyType) && propInfo.GetValue(obj) != null)
                {
                    (propInfo.GetValue(obj) as SelmelinBaseEntity).ValidationResults.AddRange(obj.ValidationResults);
                }
                // The second pass runs only after all rules on obj and all recursive calls have
                // finished, so each child's ValidationResults is complete when it is read here.
                ValidationIncludeItemValidationsAttribute incItemVal = propInfo.GetCustomAttribute<ValidationIncludeItemValidationsAttribute>();
                if (incItemVal != null && typeof(SelmelinBaseEntity).IsAssignableFrom(propInfo.PropertyType) && propInfo.GetValue(obj) != null)
                {
                    Helpers.TranslationKeyAttribute translationKey = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>();

                    // The label is read straight from the TranslationKeyAttribute on the same
                    // property, so a property marked to include item validations is expected to
                    // carry that attribute as well. When its Description is empty, child messages
                    // are copied without a prefix.
                    if (!string.IsNullOrEmpty(translationKey.Description))
                    {
                        foreach (CustomValidationResult objVal in (propInfo.GetValue(obj) as SelmelinBaseEntity).ValidationResults)
                        {
                            // The prefix is written into the child's own result objects, not into
                            // copies. For example, a child message "Field Qty is required." under
                            // a label "Line" becomes "Line - Field Qty is required." in both the
                            // child's and the parent's lists. Labels chain across levels, such as
                            // "Order - Line - Field Qty is required."
                            objVal.ErrorMessage = string.Format("{0} - {1}", translator.Translate(translationKey.Description, translationKey.Fallback), objVal.ErrorMessage);
                        }
                    }

                    // The child's result objects are appended to the parent's list after
                    // prefixing, so the two lists share the same instances from here on.
                    obj.ValidationResults.AddRange((propInfo.GetValue(obj) as SelmelinBaseEntity).ValidationResults);
                }
                else if (incItemVal != null && typeof(IEnumerable<SelmelinBaseEntity>).IsAssignableFrom(propInfo.PropertyType))
                {
                    // For lists the translation key is read once, and its Description is checked
                    // for each message inside the loop below, so this attribute is likewise
                    // expected whenever the marker is present.
                    Helpers.TranslationKeyAttribute translationKey = propInfo.GetCustomAttribute<Helpers.TranslationKeyAttribute>();

                    // A null list contributes nothing to the parent's results, even though its
                    // list-level rules above may already have recorded a failure for it.
                    if (propInfo.GetValue(obj) != null)
                    {
                        foreach (SelmelinBaseEntity item in propInfo.GetValue(obj) as IEnumerable<SelmelinBaseEntity>)
                        {
                            foreach (CustomValidationResult objVal in item.ValidationResults)
                            {
                                if (!string.IsNullOrEmpty(translationKey.Description))
                                {
                                    // Each item's messages get the list's label as a prefix. For
                                    // example, "Field Price must be greater than or equal to 0."
                                    // in a list labelled "Items" becomes "Items - Field Price must
                                    // be greater than or equal to 0."
                                    objVal.ErrorMessage = string.Format("{0} - {1}", translator.Translate(translationKey.Description, translationKey.Fallback), objVal.ErrorMessage);
                                }
                            }
                            // Each item's results, now prefixed, are appended in item order. An
                            // item with no failures adds nothing.
                            obj.ValidationResults.AddRange(item.ValidationResults);
                        }
                    }
                }
            }

            // IsValid is set only at the end, after every rule and every recursive call has run,
            // so any reader of the flag sees the complete result of this run.
            obj.IsValid = validProperty;

            // The return value equals the stored IsValid. The recursive calls above ignore it and
            // read the child's IsValid instead, which holds the same value.
            return validProperty;
        }
    }
}

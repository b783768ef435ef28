/*
 * Holds one property's display and validation settings for the Knockout metadata. It is built from
 * a PropertyInfo, or from a column name and type, and Name and PropertyName start out equal. Each
 * fluent method sets one setting and returns the same instance so calls chain, as in Map(x =>
 * x.Title).MaxLength(50).Required().
 */
using System;

namespace SELMELIN.POCOs.Knockout
{
    public class KoPropertyMap : IKoPropertyMap
    {
        // Fluent Setting
        public string Name { get; set; }
        /// <summary>
        /// Property() changes only PropertyName; Name keeps its initial value and stays the key
        /// that the duplicate checks in KoObject compare.
        /// </summary>
        public string PropertyName { get; set; }
        public bool isIgnored { get; set; }
        public bool isObservable { get; set; }
        public bool isMaxed { get; set; }
        public bool isRequired { get; set; }
        public bool isFormated { get; set; }
        public bool isValidated { get; set; }

        public bool isNotZeroReferenceID { get; set; }
        public int? minimumValue { get; set; }
        public int? maximumValue { get; set; }

        public int MaxSize { get; set; }
        public string FormatString { get; set; }
        public string ValidationString { get; set; }
        public Type PropertyType { get; private set; }

        /// <summary>
        /// Only these flags are set here: observable on, the rest off; MaxSize stays 0, the strings
        /// and both integer bounds stay null, and isNotZeroReferenceID stays false until their
        /// setters run.
        /// </summary>
        private void Defaults()
        {
            this.isObservable = true;
            this.isIgnored = false;
            this.isMaxed = false;
            this.isRequired = false;
            this.isFormated = false;
            this.isValidated = false;
        }

        /// <summary>
        /// A null propertyInfo throws NullReferenceException on the first line, which is what Map
        /// receives when a lambda does not resolve to a property.
        /// </summary>
        public KoPropertyMap(System.Reflection.PropertyInfo propertyInfo)
        {
            this.PropertyType = propertyInfo.PropertyType;

            this.PropertyName = propertyInfo.Name;
            this.Name = propertyInfo.Name;

            this.Defaults();
        }

        /// <summary>
        /// For query columns with no backing property; the type is stored exactly as given.
        /// </summary>
        public KoPropertyMap(string Property, Type type)
        {
            this.PropertyType = type;

            this.PropertyName = Property;
            this.Name = this.PropertyName;

            this.Defaults();
        }

        public KoPropertyMap Property(string Name)
        {
            this.PropertyName = Name;
            return this;
        }

        /// <summary>
        /// Size and the isMaxed flag are set together, so MaxLength(0) still marks the property as
        /// maxed.
        /// </summary>
        public KoPropertyMap MaxLength(int Size)
        {
            this.MaxSize = Size;
            this.isMaxed = true;
            return this;
        }

        public KoPropertyMap Required()
        {
            this.isRequired = true;
            return this;
        }

        public KoPropertyMap Ignore()
        {
            this.isIgnored = true;
            return this;
        }

        /// <summary>
        /// Read-only here only clears isObservable; the property stays mapped and not ignored.
        /// </summary>
        public KoPropertyMap ReadOnly()
        {
            this.isObservable = false;
            return this;
        }

        public KoPropertyMap Format(string FormatText)
        {
            this.isFormated = true;
            this.FormatString = FormatText;
            return this;
        }

        public KoPropertyMap Validate(string Validator)
        {
            this.isValidated = true;
            this.ValidationString = Validator;
            return this;
        }

        /// <summary>
        /// Each bound is set on its own; leaving one unset keeps it null.
        /// </summary>
        public KoPropertyMap MinIntegerValue(int value)
        {
            this.minimumValue = value;
            return this;
        }

        public KoPropertyMap MaxIntegerValue(int value)
        {
            this.maximumValue = value;
            return this;
        }

        /// <summary>
        /// Sets a flag that Defaults never touches, so it stays false unless this is called.
        /// </summary>
        public KoPropertyMap IsNotZeroReferenceID()
        {
            this.isNotZeroReferenceID = true;
            return this;
        }
    }
}

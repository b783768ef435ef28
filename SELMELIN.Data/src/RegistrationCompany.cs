/*
 * Holds company registration details as strings and, in a second class, an address with
 * coordinates. RegistrationCompany's constructor sets each of its twelve properties to an empty
 * string, so a new instance never hands out null until a setter assigns one.
 * RegistrationCompanyHPON has no constructor, so its three values stay null until set.
 */
using System.ComponentModel;
namespace SELMELIN.Data
{
    public class RegistrationCompany
    {
        /// <summary>
        /// DefaultValue is only metadata for designers and serializers; it never assigns the field,
        /// so the constructor's empty strings are what a new instance actually holds.
        /// </summary>
        [DefaultValue("")]
        private string _uid;
        [DefaultValue("")]
        private string _country_id;
        [DefaultValue("")]
        private string _comptitle;
        [DefaultValue("")]
        private string _description;
        [DefaultValue("")]
        private string _address;
        [DefaultValue("")]
        private string _postcode;
        [DefaultValue("")]
        private string _city;
        /// <summary>
        /// Although marked with "0", this field and _last_name are set to "" by the constructor,
        /// like all the others.
        /// </summary>
        [DefaultValue("0")]
        private string _Comments;
        [DefaultValue("0")]
        private string _last_name;
        [DefaultValue("")]
        private string _first_name;
        [DefaultValue("")]
        private string _state;
        [DefaultValue("")]
        private string _phone;


        /// <summary>
        /// The properties simply pass through to their fields; a caller can still set null, which
        /// replaces the constructor's empty default.
        /// </summary>
        public string uid
        {
            get
            {
                return this._uid;
            }
            set
            {
                this._uid = value;
            }
        }
        public string country_id
        {
            get
            {
                return this._country_id;
            }
            set
            {
                this._country_id = value;
            }
        }
        public string comptitle
        {
            get
            {
                return this._comptitle;
            }
            set
            {
                this._comptitle = value;
            }
        }
        public string description
        {
            get
            {
                return this._description;
            }
            set
            {
                this._description = value;
            }
        }
        public string address
        {
            get
            {
                return this._address;
            }
            set
            {
                this._address = value;
            }
        }
        public string postcode
        {
            get
            {
                return this._postcode;
            }
            set
            {
                this._postcode = value;
            }
        }
        public string city
        {
            get
            {
                return this._city;
            }
            set
            {
                this._city = value;
            }
        }
        public string Comments
        {
            get
            {
                return this._Comments;
            }
            set
            {
                this._Comments = value;
            }
        }
        public string last_name
        {
            get
            {
                return this._last_name;
            }
            set
            {
                this._last_name = value;
            }
        }
        public string first_name
        {
            get
            {
                return this._first_name;
            }
            set
            {
                this._first_name = value;
            }
        }
        public string state
        {
            get
            {
                return this._state;
            }
            set
            {
                this._state = value;
            }
        }
        public string phone
        {
            get
            {
                return this._phone;
            }
            set
            {
                this._phone = value;
            }
        }

        /// <summary>
        /// Setting each property to "" lets callers concatenate or compare fields without null
        /// checks; the order of these assignments does not matter, since none of them reads
        /// another.
        /// </summary>
        public RegistrationCompany()
        {
            this.uid = "";
            this.country_id = "";
            this.comptitle = "";
            this.description = "";
            this.address = "";
            this.postcode = "";
            this.first_name = "";
            this.last_name = "";
            this.state = "";
            this.city = "";
            this.Comments = "";
            this.phone = "";
        }
    }
    /// <summary>
    /// Each public property is backed by a private auto-property instead of a field, which adds a
    /// second accessor layer but no logic.
    /// </summary>
    public class RegistrationCompanyHPON
    {
        string _address { get; set; }
        public string address
        {
            get
            {
                return this._address;
            }
            set
            {
                this._address = value;
            }
        }

        /// <summary>
        /// Latitude and longitude are kept as text, so nothing here checks that they parse as
        /// numbers or fall within ranges such as -90 to 90.
        /// </summary>
        string _latitude { get; set; }
        public string latitude
        {
            get
            {
                return this._latitude;
            }
            set
            {
                this._latitude = value;
            }
        }

        /// <summary>
        /// Like latitude, the value is returned exactly as set, with no trimming or number
        /// formatting.
        /// </summary>
        string _longitude { get; set; }
        public string longitude
        {
            get
            {
                return this._longitude;
            }
            set
            {
                this._longitude = value;
            }
        }
    }
}

/*
 * Holds plain data objects that the web layer binds to, with no persistence of their own.
 * personProfile is filled from a person entity by SetPerson and writes its edits back through
 * GetPerson. The write-back happens only when the person_id and username text still match the
 * entity, so SetPerson, or hand-set keys in the same format, must come first. RegistrationProfile
 * and RegistrationProfileHPON carry sign-up form values and start every string as "" rather than
 * null. RequestSearchFilter carries search bounds and paging as text and ints without checking
 * them, and ResponseTokenRequest pairs one message with its recipient list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SELMELIN.Data.EntityModels;

namespace SELMELIN.Data
{
    /// <summary>
    /// Editable profile of a person, with every value kept as a string for the web layer.
    /// </summary>
    public class personProfile
    {
        /// <summary>
        /// SetPerson fills this value and GetPerson compares it with the entity, so changing it
        /// between those calls makes GetPerson skip the whole write.
        /// </summary>
        private string _username;
        /// <summary>
        /// No check happens when this is assigned, so a non-numeric title is only found when
        /// GetPerson writes it back.
        /// </summary>
        private string _title;
        /// <summary>
        /// Holds the entity id as produced by ToString, for example "42". A caller who sets it by
        /// hand must use the same text, or the equality check in GetPerson fails.
        /// </summary>
        private string _person_id;
        private string _first_name;
        private string _last_name;
        private string _phone;
        private string _mobile;
        /// <summary>
        /// Kept as text and copied in both directions without parsing, so its format is whatever
        /// the entity stores.
        /// </summary>
        private string _birthdate;
        private string _personal_description;


        /// <summary>
        /// Every property in this class stores or returns its backing field without validation,
        /// trimming or change tracking.
        /// </summary>
        public string username
        {
            get
            {
                return this._username;
            }
            set
            {
                this._username = value;
            }
        }
        public string title
        {
            get
            {
                return this._title;
            }
            set
            {
                this._title = value;
            }
        }
        public string person_id
        {
            get
            {
                return this._person_id;
            }
            set
            {
                this._person_id = value;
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
        public string mobile
        {
            get
            {
                return this._mobile;
            }
            set
            {
                this._mobile = value;
            }
        }
        public string birthdate
        {
            get
            {
                return this._birthdate;
            }
            set
            {
                 this._birthdate = value;
            }
        }
        public string personal_description
        {
            get
            {
                return this._personal_description;
            }
            set
            {
                this._personal_description = value;
            }
        }

        /// <summary>
        /// Fills this profile from the entity. person_id and title are turned into text here, and
        /// GetPerson parses title back.
        /// </summary>
        public void SetPerson(ref person person)
        {
            // The method only reads from the entity and never replaces the reference passed by
            // ref. This ToString result is the exact text GetPerson later compares against.
            this.person_id = person.person_id.ToString();
            // Copied so that GetPerson's key check sees the same value the entity had when the
            // profile was filled.
            this.username = person.username;
            // These strings are assigned as they are, so a null on the entity stays null in the
            // profile.
            this.first_name = person.first_name;
            this.last_name = person.last_name;
            this.phone = person.phone;
            this.mobile = person.mobile;
            // Birthdate is taken as the entity's text with no date conversion.
            this.birthdate = person.birthdate;
            // title is formatted with ToString, which GetPerson reverses with Convert.ToInt32.
            this.title = person.title.ToString();
            // Copied as it is, including null. The null-to-empty rule applies only on the way back
            // in GetPerson.
            this.personal_description = person.personal_description;
        }

        /// <summary>
        /// Writes the editable fields back onto the entity. Nothing is written unless both
        /// person_id and username match, so a profile loaded for one person cannot overwrite
        /// another.
        /// </summary>
        public void GetPerson(ref person person)
        {
            // If either value differs, the method returns without changing anything and without
            // reporting it. The caller cannot tell from the result that the update was skipped.
            if (person.person_id.ToString() == this.person_id && person.username == this.username)
            {
                // person_id and username act only as the match key and are never copied back.
                person.first_name               = this.first_name;
                // Null values are written straight through here. Clearing a field in the profile
                // therefore clears it on the entity.
                person.last_name                = this.last_name;
                person.phone                    = this.phone;
                person.mobile                   = this.mobile;
                // The birthdate text goes back unchanged. Nothing here checks that it is a valid
                // date.
                person.birthdate                = this.birthdate;
                // A null title becomes 0. An empty or non-numeric title throws FormatException
                // after the fields above it have already been assigned, so the entity is left
                // partly updated.
                person.title                    = Convert.ToInt32(this.title);

                // A null description is stored as an empty string, so the entity never receives
                // null for this field.
                if (this.personal_description != null)
                {
                    person.personal_description = this.personal_description;
                }
                else
                {
                    person.personal_description = "";
                }

            }
        }
    }
    /// <summary>
    /// Data for a new user registration. The DefaultValue attributes assign nothing, and the
    /// constructor sets the starting values.
    /// </summary>
    public class RegistrationProfile
    {
        /// <summary>
        /// The constructor, not these attributes, gives each string its starting value of "".
        /// </summary>
        [DefaultValue("")]
        private string _username;
        [DefaultValue("")]
        private string _email;
        /// <summary>
        /// Kept apart from _title, and nothing in this class keeps the two in step.
        /// </summary>
        [DefaultValue("")]
        private string _titledescr;
        /// <summary>
        /// Text here, while the entity's title is numeric. Nothing in this class parses it.
        /// </summary>
        [DefaultValue("")]
        private string _title;
        [DefaultValue("")]
        private string _first_name;
        [DefaultValue("")]

        private string _last_name;
        [DefaultValue("")]

        private string _phone;
        [DefaultValue("")]

        private string _mobile;
        [DefaultValue("")]

        private string _birthdate;
        /// <summary>
        /// The booleans start as false, both through the field default and again in the
        /// constructor, so both must be set explicitly.
        /// </summary>
        [DefaultValue(false)]
        private bool _termsaccept;
        [DefaultValue(false)]
        private bool _cookiesaccept;
        [DefaultValue(false)]
        private string _keyword;


        /// <summary>
        /// The properties are plain pass-throughs. Assigning null after construction is allowed and
        /// replaces the empty-string start.
        /// </summary>
        public string username
        {
            get
            {
                return this._username;
            }
            set
            {
                this._username = value;
            }
        }
        public string email
        {
            get
            {
                return this._email;
            }
            set
            {
                this._email = value;
            }
        }

        public string titledescr
        {
            get
            {
                return this._titledescr;
            }
            set
            {
                this._titledescr = value;
            }
        }

        public string title
        {
            get
            {
                return this._title;
            }
            set
            {
                this._title = value;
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
        public string mobile
        {
            get
            {
                return this._mobile;
            }
            set
            {
                this._mobile = value;
            }
        }
        public string birthdate
        {
            get
            {
                return this._birthdate;
            }
            set
            {
                this._birthdate = value;
            }
        }
        public bool termsaccept
        {
            get
            {
                return this._termsaccept;
            }
            set
            {
                this._termsaccept = value;
            }
        }
        public bool cookiesaccept
        {
            get
            {
                return this._cookiesaccept;
            }
            set
            {
                this._cookiesaccept = value;
            }
        }
        public string keyword
        {
            get
            {
                return this._keyword;
            }
            set
            {
                this._keyword = value;
            }
        }

        /// <summary>
        /// Every string starts as "" and both consents start as false, so a partially bound form
        /// never leaves a null string.
        /// </summary>
        public RegistrationProfile()
        {
            // The order of these assignments has no effect, because each setter only stores its
            // value.
            this.username = "";
            this.email = "";
            this.titledescr = "";
            this.first_name = "";
            this.last_name = "";
            this.phone = "";
            this.mobile = "";
            this.birthdate = "";
            this.termsaccept = false;
            this.cookiesaccept = false;
            // title is set here like the other strings, so it reads "" even when the form never
            // binds it.
            this.title = "";
            this.keyword = "";
        }
    }

    /// <summary>
    /// Shorter registration form carrying only email, consents, keyword and store name.
    /// </summary>
    public class RegistrationProfileHPON
    {
        [DefaultValue("")]
        private string _email;
        [DefaultValue(false)]
        private bool _termsaccept;
        [DefaultValue(false)]
        private bool _cookiesaccept;
        [DefaultValue("")]
        private string _keyword;
        /// <summary>
        /// storeName is the only field this form has that RegistrationProfile lacks.
        /// </summary>
        [DefaultValue("")]
        private string _storeName;

        /// <summary>
        /// This class does not inherit from RegistrationProfile, so code that handles both must
        /// treat them as separate types.
        /// </summary>
        public string email
        {
            get
            {
                return this._email;
            }
            set
            {
                this._email = value;
            }
        }
        public bool termsaccept
        {
            get
            {
                return this._termsaccept;
            }
            set
            {
                this._termsaccept = value;
            }
        }
        public bool cookiesaccept
        {
            get
            {
                return this._cookiesaccept;
            }
            set
            {
                this._cookiesaccept = value;
            }
        }
        public string keyword
        {
            get
            {
                return this._keyword;
            }
            set
            {
                this._keyword = value;
            }
        }
        public string storeName
        {
            get
            {
                return this._storeName;
            }
            set
            {
                this._storeName = value;
            }
        }

        /// <summary>
        /// Same initialisation rule as RegistrationProfile: empty strings and both consents false.
        /// </summary>
        public RegistrationProfileHPON()
        {
            // After construction email and storeName are "" rather than null, so an emptiness test
            // must check for "" once the form has bound.
            this.email = "";
            this.termsaccept = false;
            this.cookiesaccept = false;
            this.keyword = "";
            this.storeName = "";
        }
    }

    /// <summary>
    /// Search criteria for requests. Each _Start/_End pair is a range kept as text. A null member
    /// is simply left unset here, and no bounds are checked against each other.
    /// </summary>
    public class RequestSearchFilter
    {
        /// <summary>
        /// Each range bound is held as text, and this class never parses it into a number or date.
        /// An empty or missing bound is just a null or "" string here.
        /// </summary>
        private string _quote_id_Start;
        private string _quote_id_End;
        private string _description;
        /// <summary>
        /// Date bounds stay raw text in whatever format the form sends.
        /// </summary>
        private string _start_date_Start;
        private string _start_date_End;
        private string _end_date_Start;
        private string _end_date_End;
        private string _delivery_date_Start;
        private string _delivery_date_End;
        /// <summary>
        /// Cost bounds are text too, so no decimal separator or currency is interpreted here.
        /// </summary>
        private string _total_request_cost_Start;
        private string _total_request_cost_End;
        private string _total_offers_count_Start;
        private string _total_offers_count_End;
        /// <summary>
        /// A single value rather than a _Start/_End pair, unlike the fields around it.
        /// </summary>
        private string _request_item_title;
        private string _request_item_quantity_Start;
        private string _request_item_quantity_End;
        private string _request_item_max_cost_per_uom_Start;
        private string _request_item_max_cost_per_uom_End;
        /// <summary>
        /// The int members default to 0 when they are not bound.
        /// </summary>
        private int _request_item_uom_type;
        /// <summary>
        /// An unbound int reads as 0, so for these settings a value of 0 cannot be told apart from
        /// "not given".
        /// </summary>
        private int _request_settings_context;
        private int _request_settings_max_cost_public;
        private int _request_settings_allow_var_qty;
        private int _request_settings_group;
        private int _request_settings_best_offer_public;
        private int _request_settings_allow_messaging;
        /// <summary>
        /// Free text with no structure imposed by this class.
        /// </summary>
        private string _quick_filter;

        /// <summary>
        /// Paging and sorting values. Nothing here checks that pageSize is positive or that
        /// sortColumn names a real column.
        /// </summary>
        private int _pageIndex;
        private int _pageSize;
        private string _sortColumn;
        /// <summary>
        /// An int rather than a bool, and this class gives no meaning to its values.
        /// </summary>
        private int _sortDirectionAsc;

        /// <summary>
        /// The paging properties store values as given, with no clamping of index or size.
        /// </summary>
        public int pageIndex
        {
            get { return this._pageIndex; }
            set { this._pageIndex = value; }
        }
        public int pageSize
        {
            get { return this._pageSize; }
            set { this._pageSize = value; }
        }
        public string sortColumn
        {
            get { return this._sortColumn; }
            set { this._sortColumn = value; }
        }
        public int sortDirectionAsc
        {
            get { return this._sortDirectionAsc; }
            set { this._sortDirectionAsc = value; }
        }



        /// <summary>
        /// Each filter property below maps to one backing field with no conversion.
        /// </summary>
        public string quote_id_Start
        {
            get { return this._quote_id_Start; }
            set { this._quote_id_Start = value; }
        }
        public string quote_id_End
        {
            get { return this._quote_id_End; }
            set { this._quote_id_End = value; }
        }
        public string description
        {
            get { return this._description; }
            set { this._description = value; }
        }
        public string start_date_Start
        {
            get { return this._start_date_Start; }
            set { this._start_date_Start = value; }
        }
        public string start_date_End
        {
            get { return this._start_date_End; }
            set { this._start_date_End = value; }
        }
        public string end_date_Start
        {
            get { return this._end_date_Start; }
            set { this._end_date_Start = value; }
        }
        public string end_date_End
        {
            get { return this._end_date_End; }
            set { this._end_date_End = value; }
        }
        public string delivery_date_Start
        {
            get { return this._delivery_date_Start; }
            set { this._delivery_date_Start = value; }
        }
        public string delivery_date_End
        {
            get { return this._delivery_date_End; }
            set { this._delivery_date_End = value; }
        }
        public string total_request_cost_Start
        {
            get { return this._total_request_cost_Start; }
            set { this._total_request_cost_Start = value; }
        }
        public string total_request_cost_End
        {
            get { return this._total_request_cost_End; }
            set { this._total_request_cost_End = value; }
        }
        public string total_offers_count_Start
        {
            get { return this._total_offers_count_Start; }
            set { this._total_offers_count_Start = value; }
        }
        public string total_offers_count_End
        {
            get { return this._total_offers_count_End; }
            set { this._total_offers_count_End = value; }
        }
        public string request_item_title
        {
            get { return this._request_item_title; }
            set { this._request_item_title = value; }
        }
        public string request_item_quantity_Start
        {
            get { return this._request_item_quantity_Start; }
            set { this._request_item_quantity_Start = value; }
        }
        public string request_item_quantity_End
        {
            get { return this._request_item_quantity_End; }
            set { this._request_item_quantity_End = value; }
        }
        public string request_item_max_cost_per_uom_Start
        {
            get { return this._request_item_max_cost_per_uom_Start; }
            set { this._request_item_max_cost_per_uom_Start = value; }
        }
        public string request_item_max_cost_per_uom_End
        {
            get { return this._request_item_max_cost_per_uom_End; }
            set { this._request_item_max_cost_per_uom_End = value; }
        }
        public int request_item_uom_type
        {
            get { return this._request_item_uom_type; }
            set { this._request_item_uom_type = value; }
        }
        public int request_settings_context
        {
            get { return this._request_settings_context; }
            set { this._request_settings_context = value; }
        }
        public int request_settings_max_cost_public
        {
            get { return this._request_settings_max_cost_public; }
            set { this._request_settings_max_cost_public = value; }
        }
        public int request_settings_allow_var_qty
        {
            get { return this._request_settings_allow_var_qty; }
            set { this._request_settings_allow_var_qty = value; }
        }
        public int request_settings_group
        {
            get { return this._request_settings_group; }
            set { this._request_settings_group = value; }
        }
        public int request_settings_best_offer_public
        {
            get { return this._request_settings_best_offer_public; }
            set { this._request_settings_best_offer_public = value; }
        }
        public int request_settings_allow_messaging
        {
            get { return this._request_settings_allow_messaging; }
            set { this._request_settings_allow_messaging = value; }
        }
        public string quick_filter
        {
            get { return this._quick_filter; }
            set { this._quick_filter = value; }
        }
        }
    #region NotificationTokenRequest
    /// <summary>
    /// Pairs a message with the list of recipients it goes to.
    /// </summary>
    public class ResponseTokenRequest
    {
        /// <summary>
        /// Both properties are auto-properties with no initializer, so each reads null until
        /// assigned.
        /// </summary>
        public message emailMessage { get; set; }
        /// <summary>
        /// This class never creates the list, so a caller must assign one before adding recipients.
        /// </summary>
        public List<ProfileEmails> emailrecipients { get; set; }

    }
    #endregion
}

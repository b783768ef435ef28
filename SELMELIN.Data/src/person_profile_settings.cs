/*
 * Carries a person's profile between the person entity and other code. SetPerson copies the
 * entity's basic fields into this object, turning person_id and title into strings. GetPerson and
 * updatePropertiesOfPerson copy those fields back, with title parsed to an int. GetPerson writes
 * only when person_id and username match the entity, which holds after SetPerson on the same
 * entity, while updatePropertiesOfPerson writes unconditionally. The lists and extra ids, such as
 * contacts, assets, positions, shifts, skills and degrees, are not touched by any of the three
 * methods and must be filled or read by the caller.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data.Entity.Core.Objects;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs.Profile;
using System.Data.Entity;

namespace SELMELIN.Data
{
    /// <summary>
    /// One asset linked to a person; its start and end dates are plain strings with no parsing
    /// here.
    /// </summary>
    public class personAsset
    {
        public int asset_id { get; set; }
        public int asset_type { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }
    }
    public class personProfileSettings
    {
        #region "private properties"

        private string _username;
        private string _title;
        private string _person_id;
        private string _first_name;
        private string _last_name;
        private string _phone;
        private string _mobile;
        private string _birthdate;
        private string _personal_description;
        private List<SELMELIN.Data.EntityModels.person_contact> _contacts;
        private string _preferred_lang;
        private bool _is_public;
        private List<int> _positions;
        private List<int> _selectedShift;

        #endregion

        #region "public properties"
        public string username { get { return _username; } set { _username = value; } }
        public string title { get { return _title; } set { _title = value; } }
        public string person_id { get { return _person_id; } set { _person_id = value; } }
        public string first_name { get { return _first_name; } set { _first_name = value; } }
        public string last_name { get { return _last_name; } set { _last_name = value; } }
        public string phone { get { return _phone; } set { _phone = value; } }
        public string mobile { get { return _mobile; } set { _mobile = value; } }
        public string birthdate { get { return _birthdate; } set { _birthdate = value; } }
        public string personal_description { get { return _personal_description; } set { _personal_description = value; } }
        public List<SELMELIN.Data.EntityModels.person_contact> contacts { get { return _contacts; } set { _contacts = value; } }
        public List<personAsset> assets { get; set; }
        public List<POCOs.Generic_ListItem> internal_companies { get; set; }
        public List<POCOs.Generic_ListItem> locations { get; set; }
        public string preferred_lang { get { return _preferred_lang; } set { _preferred_lang = value; } }
        public bool is_public { get { return _is_public; } set { _is_public = value; } }
        public int vehicle{get; set; }
        public int location { get; set; }
        public int expense_start_end_init_interval { get; set; }
        public List<int> positions { get { return _positions; } set { _positions = value; } }
        public List<int> selectedShift { get { return _selectedShift; } set { _selectedShift = value; } }
        public List<SystemPersonSkills> system_skills { get; set; }
        public List<PersonDegrees> degrees { get; set;}

        #endregion

        #region "Parse Methods For Batches"

        /// <summary>
        /// Sets ref person object with properties
        /// </summary>
        /// <param name="person"></param>
        public void SetPerson(ref person person)
        {
            // Reads from the entity into this object; afterwards person_id holds the entity id as
            // text, so an id of 42 becomes "42", which GetPerson later compares against.
            person_id = person.person_id.ToString();
            username = person.username;
            first_name = person.first_name;
            last_name = person.last_name;
            phone = person.phone;
            mobile = person.mobile;
            birthdate = person.birthdate;
            title = person.title.ToString();
            personal_description =person.personal_description;
            preferred_lang = person.preferred_lang;
            is_public = person.is_public;
        }

        /// <summary>
        /// Get ref person object with properties
        /// </summary>
        /// <param name="person"></param>
        public void GetPerson(ref person person)
        {
            // Uses & rather than &&, so both comparisons always run; if either differs the entity
            // is left unchanged and no error is raised. person_id and username are only checked,
            // never written.
            if (person.person_id.ToString() == person_id & person.username == username)
            {
                person.first_name = first_name;
                person.last_name = last_name;
                person.phone = phone;
                person.mobile = mobile;
                person.birthdate = birthdate;
                // Convert.ToInt32 gives 0 for a null title and throws FormatException for text
                // that is not a whole number, such as "Mr".
                person.title = Convert.ToInt32(title);
                person.personal_description =personal_description;
                person.preferred_lang = preferred_lang;
                person.is_public = is_public;
            }
        }
        /// <summary>
        /// Update person object with properties
        /// </summary>
        /// <param name="person"></param>
        public void updatePropertiesOfPerson(ref person person)
        {
            // Same copy as GetPerson but without the identity check, so it overwrites whichever
            // person entity it is given; the entity's id and username stay as they were.
            person.first_name = first_name;
            person.last_name = last_name;
            person.phone = phone;
            person.mobile = mobile;
            person.birthdate = birthdate;
            person.title = Convert.ToInt32(title);
            person.personal_description =personal_description;
            person.preferred_lang = preferred_lang;
            person.is_public = is_public;

        }
        #endregion

    }

}

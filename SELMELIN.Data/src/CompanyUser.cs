/*
 * Defines the shared user profile shape and two specialisations of it. CompanyUser carries
 * identity, contact, locale, company, role, license and preference fields, most of them as
 * auto-properties; MagazineCompanyUser adds member group selections, custom attribute values and
 * member segments; POICompanyUser adds a separate person email, phone and name. Both derived
 * classes inherit every base member, so code that takes a CompanyUser can receive either one.
 */
using SELMELIN.POCOs.Magazine;
using System.Collections.Generic;

namespace SELMELIN.Data
{
    public class CompanyUser
    {

        private string _address;
        public string address
        {
            get { return _address; }
            set { _address = value; }
        }

        private string _city;
        public string city
        {
            get { return _city; }
            set { _city = value; }
        }

        private int _country;
        public int country
        {
            get { return _country; }
            set { _country = value; }
        }

        private int _age;
        public int age
        {
            get { return _age; }
            set { _age = value; }
        }

        public string store_code { get; set; }
        public string email { get; set; }
        public string username { get; set; }
        public string name { get; set; }
        public string surname { get; set; }
        public int title { get; set; }
        public string preferred_lang { get; set; }
        public int timezone_id { get; set; }
        public int default_pharmacy_id { get; set; }
        public int default_mobile_language_id { get; set; }
        public int min_favorite_pharmacy { get; set; }
        /// <summary>
        /// The birth date is kept as a string, so its format is whatever the producer wrote, and no
        /// date validation happens here.
        /// </summary>
        public string birthdate { get; set; }
        public string google_account { get; set; }
        public string msn_account { get; set; }
        public string facebook_account { get; set; }
        public int gender { get; set; }
        public string mobile { get; set; }
        public string phone { get; set; }
        public int person_id { get; set; }
        public string personal_description { get; set; }
        public int company_id { get; set; }
        public string employee_code { get; set; }
        public int user_type { get; set; }
        public int license_type { get; set; }
        public string user_type_description { get; set; }
        public string license_type_description { get; set; }
        public bool active { get; set; }
        /// <summary>
        /// Held as an int rather than a bool; this class places no range on it.
        /// </summary>
        public int user_lockedout { get; set; }
        public string role_description { get; set; }
        public int role_id { get; set; }
        public int favorite { get; set; } 
        public int skin_type { get; set; }
        public string preferences { get; set; }
        public string poi_member_access { get; set; }
        public int interestedin { get; set; }        
    }

    /// <summary>
    /// Its three lists start as null, not empty, so each must be assigned before items are added or
    /// enumerated.
    /// </summary>
    public class MagazineCompanyUser : CompanyUser
    {
        public int default_pharmacy_id { get; set; }

        private List<MemberGroupMemberDropdownSelected> _member_groups;
        public List<MemberGroupMemberDropdownSelected> member_groups
        {
            get { return _member_groups; }
            set { _member_groups = value; }
        }

        private List<MemberCustomFieldVM> _CustomAttributes;
        public List<MemberCustomFieldVM> CustomAttributes
        {
            get { return _CustomAttributes; }
            set { _CustomAttributes = value; }
        }

        private List<MyProductMemberSegmentDetail> _memberSegments;
        public List<MyProductMemberSegmentDetail> memberSegments
        {
            get { return _memberSegments; }
            // Stores only the reference, so the list is shared with the caller and later changes
            // to it show through this property.
            set {
                _memberSegments = value;    
            }
        }

    }

    /// <summary>
    /// The person_ fields are separate from the inherited email, phone and name, so setting one set
    /// leaves the other unchanged.
    /// </summary>
    public class POICompanyUser : CompanyUser
    {
        public string person_email { get; set; }
        public string person_phone { get; set; }
        public string person_name { get; set; }
    }


}

/*
 * Defines the profile shapes exchanged for a person. UserProfile nests lists of favourite
 * pharmacies, custom fields and preferences, and UserProfileProperties is a smaller set of the
 * same-named fields. Person_VM is a wider person record with split date and time values, and small
 * id-name DTOs feed option lists. The classes hold data only and none shares a base type with
 * another.
 */
using SELMELIN.POCOs.Magazine;
using System;
using System.Collections.Generic;

namespace SELMELIN.POCOs.Profile
{
    public class UserProfile
    {

        public string companyuid { get; set; }

        public int person_id { get; set; }

        public string username { get; set; }

        public string first_name { get; set; }

        public string last_name { get; set; }

        public string email { get; set; }

        public string mobile { get; set; }

        public string password { get; set; }

        public string profile_image { get; set; }

        public int timezone_id { get; set; }

        public string device_token { get; set; }

        public string device_type { get; set; }

        /// <summary>
        /// MemberCustomFieldVM comes from the Magazine namespace. This list, like the other list
        /// properties, stays null unless the filling code sets it.
        /// </summary>
        public List<MemberCustomFieldVM> memberCustomFields { get; set; }

        public int default_pharmacy_id { get; set; }

        public int default_mobile_language_id { get; set; }

        public bool resetCartItem { get; set; }

        public List<FavouritePharmacyVM> favouritePharmacy { get; set; }

        public int min_favorite_pharmacy { get; set; }

        /// <summary>
        /// Several values travel twice, once as a number and once as a name:
        /// skin_type/skin_type_name, favorite/favorite_name, interestedin/interestedin_name and
        /// default_pharmacy_id/default_pharmacy_name. Nothing here keeps each pair consistent.
        /// </summary>
        public int skin_type { get; set; }

        public int favorite { get; set; }

        public string image { get; set; }

        public int gender { get; set; }

        /// <summary>
        /// birthdate is a string, not a DateTime, so its format depends on whatever writes it.
        /// </summary>
        public string birthdate { get; set; }

        public string skin_type_name { get; set; }

        public string favorite_name { get; set; }

        public string default_pharmacy_name { get; set; }

        public int total_order { get; set; }

        public int total_reward { get; set; }

        /// <summary>
        /// preferences is a single string, while listofpreferences holds PreferencesDtO id-name
        /// entries; the class does not derive one from the other.
        /// </summary>
        public string preferences { get; set; }

        public int interestedin { get; set; }

        public string interestedin_name { get; set; }

        public List<PreferencesDtO> listofpreferences { get; set; }


        public string store
        {
            get; set;
        }
        public string rolename
        {
            get; set;
        }
        public string employee_code
        {
            get; set;
        }

    }

    /// <summary>
    /// Represents one pharmacy entry in a person's favourites. order_no, is_default and is_deleted
    /// are independent fields, so nothing here stops two entries from both being default or from
    /// sharing an order number.
    /// </summary>
    public class FavouritePharmacyVM
    {
        public int id { get; set; }

        public int order_no { get; set; }

        public bool is_default { get; set; }

        public string name { get; set; }

        public string location { get; set; }

        public bool is_deleted { get; set; }
    }


    /// <summary>
    /// A subset of UserProfile's fields with identical names and types, leaving out the profile
    /// image, device fields and the display-name companions.
    /// </summary>
    public class UserProfileProperties
    {

        public int person_id { get; set; }

        public int default_pharmacy_id { get; set; }

        public int default_mobile_language_id { get; set; }

        public List<FavouritePharmacyVM> favouritePharmacy { get; set; }

        public bool resetCartItem { get; set; }

        public string username { get; set; }

        public string first_name { get; set; }

        public string last_name { get; set; }

        public string email { get; set; }

        public string password { get; set; }

        public string birthdate { get; set; }

        public int skin_type { get; set; }

        public int interestedin { get; set; }

        public string preferences { get; set; }

        public int gender { get; set; }

        public string image { get; set; }
    }

    /// <summary>
    /// Bundles the option lists for skin type, gender and favourite, each entry being a separate
    /// id-name class. InterstedinDTO and PreferencesDtO share that shape but are not part of this
    /// bundle.
    /// </summary>
    public class DropdownvaluDtO
    {
        public List<SkinTypeDtO> Skindata { get; set; }

        public List<GenderDtO> Gendedata { get; set; }

        public List<FavDtO> Fav { get; set; }

    }

    public class SkinTypeDtO
    {
        public int id { get; set; }

        public string name { get; set; }

    }

    public class GenderDtO
    {
        public int id { get; set; }

        public string name { get; set; }

    }

    public class FavDtO
    {
        public int id { get; set; }

        public string name { get; set; }

    }

    public class PreferencesDtO
    {
        public int id { get; set; }

        public string name { get; set; }

    }

    public class InterstedinDTO
    {
        public int id { get; set; }

        public string name { get; set; }

    }

    /// <summary>
    /// Keeps dates and times apart as DateTime plus TimeSpan pairs
    /// (activation_date/activation_time, create_date/create_time, last_update/last_time), and
    /// combining them is left to the caller. last_user is a string here, unlike the int audit
    /// fields on the other records.
    /// </summary>
    public class Person_VM
    {
        public string username { get; set; }

        public string email { get; set; }

        public string first_name { get; set; }

        public string last_name { get; set; }

        public int title { get; set; }

        public DateTime activation_date { get; set; }

        public string activation_code { get; set; }

        public int activated { get; set; }

        public TimeSpan activation_time { get; set; }

        public DateTime create_date { get; set; }

        public TimeSpan create_time { get; set; }

        public DateTime last_update { get; set; }

        public TimeSpan last_time { get; set; }

        public string birthdate { get; set; }

        public string google_account { get; set; }

        public string msn_account { get; set; }

        public string facebook_account { get; set; }

        public int gender { get; set; }

        public string mobile { get; set; }

        public string phone { get; set; }

        public int person_id { get; set; }

        public string personal_description { get; set; }

        public string preferred_lang { get; set; }

        public int timezone_id { get; set; }

        public int min_favorite_pharmacy { get; set; }

        public bool is_public { get; set; }

        public string last_user { get; set; }

        public string employee_code { get; set; }

        public string pin_code { get; set; }

        public bool windows_authentication { get; set; }

        public bool user_islockedout { get; set; }

        /// <summary>
        /// This field is non-nullable, so an unset lockout date reads as DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime user_lastlockoutdate { get; set; }

        public string address { get; set; }

        public string city { get; set; }

        public int country { get; set; }

        public int age { get; set; }

        public int default_pharmacy_id { get; set; }

        public int default_mobile_language_id { get; set; }

        public int favorite { get; set; }

        public int skin_type { get; set; }
    }




}

using System.Collections.Generic;
using AutoMapper;

namespace SELMELIN.POCOs.Api.Authentication
{
    /// <summary>
    /// POCO for upsert user response.
    /// </summary>
    public class UpsertUserResponse
    {
        /// <summary>
        /// Each item pairs a store_id with the role_id the person holds there.
        /// </summary>
        public int person_id { get; set; }
        public int role_id { get; set; }
        /// <summary>
        /// May hold one entry per store linked to the person.
        /// </summary>
        public List<UpsertUserResponseItem> items { get; set; }
    }

    /// <summary>
    /// POCO for upsert user response item.
    /// </summary>
    public class UpsertUserResponseItem
    {
        public int store_id { get; set; }
        public int role_id { get; set; }
    }

    /// <summary>
    /// POCO for upsert user request.
    /// </summary>
    public class UpsertUserRequest
    {
        /// <summary>
        /// Role code.
        /// </summary>
        public string role_code { get; set; }

        /// <summary>
        /// Company code.
        /// </summary>
        public string company_code { get; set; }

        /// <summary>
        /// Username.
        /// </summary>
        public string username { get; set; }

        /// <summary>
        /// Email.
        /// </summary>
        public string email { get; set; }

        /// <summary>
        /// First name.
        /// </summary>
        public string first_name { get; set; }

        /// <summary>
        /// Last name.
        /// </summary>
        public string last_name { get; set; }

        /// <summary>
        /// Mobile phone.
        /// </summary>
        public string mobile { get; set; }

        /// <summary>
        /// Password.
        /// </summary>
        public string password { get; set; }

        /// <summary>
        /// Employee code.
        /// </summary>
        public string employee_code { get; set; }

        /// <summary>
        /// Activated flag.
        /// </summary>
        public int activated { get; set; }

        /// <summary>
        /// Items.
        /// </summary>
        public List<UpsertUserRequestItem> items { get; set; }
    }

    /// <summary>
    /// POCO for upsert user request item.
    /// </summary>
    public class UpsertUserRequestItem
    {
        /// <summary>
        /// Store code.
        /// </summary>
        public string store_code { get; set; }

        /// <summary>
        /// Role code.
        /// </summary>
        public string role_code { get; set; }
    }

    /// <summary>
    /// POCO for response item.
    /// </summary>
    public class UpsertUserDtoItem
    {
        /// <summary>
        /// Carries the same pair of fields as UpsertUserResponseItem.
        /// </summary>
        public int store_id { get; set; }
        public int role_id { get; set; }
    }

    /// <summary>
    /// POCO for register user response.
    /// </summary>
    public class RegisterUserNewResponse
    {
        /// <summary>
        /// Single-store form of UpsertUserResponse: one store_id and role_id per person.
        /// </summary>
        public int person_id { get; set; }
        public int role_id { get; set; }
        public int store_id { get; set; }
    }

    /// <summary>
    /// POCO for register user request
    /// </summary>
    public class RegisterUserNewRequest
    {
        /// <summary>
        /// Role code.
        /// </summary>
        public string role_code { get; set; }

        /// <summary>
        /// Company code.
        /// </summary>
        public string company_code { get; set; }

        /// <summary>
        /// Store code.
        /// </summary>
        public string store_code { get; set; }

        /// <summary>
        /// Username.
        /// </summary>
        public string username { get; set; }

        /// <summary>
        /// Email.
        /// </summary>
        public string email { get; set; }

        /// <summary>
        /// First name.
        /// </summary>
        public string first_name { get; set; }

        /// <summary>
        /// Last name.
        /// </summary>
        public string last_name { get; set; }

        /// <summary>
        /// Mobile phone.
        /// </summary>
        public string mobile { get; set; }

        /// <summary>
        /// Password.
        /// </summary>
        public string password { get; set; }

        /// <summary>
        /// Employee code.
        /// </summary>
        public string employee_code { get; set; }

        /// <summary>
        /// Activated flag.
        /// </summary>
        public int activated { get; set; }
    }

}

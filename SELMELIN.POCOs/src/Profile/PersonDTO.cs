/*
 * Extends Person with the role's id, code and description, a company_id and a profile picture
 * path, so one object carries a person with role and company data.
 */
using System.ComponentModel.DataAnnotations;
using BTInfra.Data;
using Newtonsoft.Json;

namespace SELMELIN.POCOs.Profile
{
    public class PersonDTO : Person
    {
        public string role_description { get; set; }

        public string role_code { get; set; }

        public int company_id { get; set; }

        public string profile_picture_path { get; set; }

        public int role_id { get; set; }
    }

}

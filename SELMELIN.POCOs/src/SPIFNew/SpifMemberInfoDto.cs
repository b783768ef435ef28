/*
 * Carries display data for one person: the id, name parts, description, a base64 thumbnail string,
 * the role id and the employee code.
 */
namespace SELMELIN.POCOs.SpifNew
{
    public class SpifMemberInfoDto
        {
            public int person_id { get; set; }
            public string person_name { get; set; }
            public string person_surname { get; set; }
            public string person_description { get; set; }
            public string image_thumbnail_b64 { get; set; }

        public int role_id { get; set; }
        public string employee_code { get; set; }

    }
}

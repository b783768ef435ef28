/*
 * Holds one row of a batch user creation: a person's names and login, the store and role each
 * given by both an id and a code, the company and employee code, and a result comment with an
 * integer success value.
 */
namespace SELMELIN.POCOs
{
    public class BatchUserCreation
    {
        public int batch_user_creation_id { get; set; }

        public string name { get; set; }

        public string lastname { get; set; }

        public string username { get; set; }

        public string password { get; set; }

        public string password_encrypted { get; set; }

        public int store_id { get; set; }

        public string store_code { get; set; }

        public int company_id { get; set; }

        public string employee_code { get; set; }

        public int role_id { get; set; }

        public string role_code { get; set; }

        public string result_comment { get; set; }

        public int success { get; set; }

        public bool normalized { get; set; }
    }
}

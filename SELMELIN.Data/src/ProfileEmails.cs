/*
 * Pairs a person's id, e-mail and name, all as strings.
 */
namespace SELMELIN.Data
{
    public class ProfileEmails
    {

        private string _username;
        private string _person_id;
        private string _first_name;


        /// <summary>
        /// email reads and writes the _username field; no property is named username.
        /// </summary>
        public string email
        {
            get { return _username; }
            set { _username = value; }
        }

        public string person_id
        {
            get { return _person_id; }
            set { _person_id = value; }
        }

        /// <summary>
        /// name is backed by _first_name.
        /// </summary>
        public string name
        {
            get { return _first_name; }
            set { _first_name = value; }
        }
    }
}

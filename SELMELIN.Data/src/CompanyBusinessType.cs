/*
 * Describes one company business type by integer id, code, description and active flag; the four
 * backing fields are declared together, and each property only reads or writes one of them.
 */
namespace SELMELIN.Data
{
    public class CompanyBusinessType
    {
        private int _business_type_id;
        private string _code;
        private string _description;
        private bool _active;

        public int business_type_id
        {
            get { return _business_type_id; }
            set { _business_type_id = value; }
        }

        public string code
        {
            get { return _code; }
            set { _code = value; }
        }

        public string description
        {
            get { return _description; }
            set { _description = value; }
        }


        public bool active
        {
            get { return _active; }
            set { _active = value; }
        }
    }
}

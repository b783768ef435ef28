/*
 * Describes a company position by integer id, code, description, free-text comments and active
 * flag. Each property passes straight through to its own field, so nothing is checked or trimmed,
 * and unset members keep the language defaults of null, zero and false.
 */
namespace SELMELIN.Data
{
    public class CompanyPosition
    {

        private int _position_id;
        public int position_id
        {
            get { return _position_id; }
            set { _position_id = value; }
        }

        private string _code;
        public string code
        {
            get { return _code; }
            set { _code = value; }
        }

        private string _description;
        public string description
        {
            get { return _description; }
            set { _description = value; }
        }

        private string _comments;
        public string comments
        {
            get { return _comments; }
            set { _comments = value; }
        }

        private bool _active;
        public bool active
        {
            get { return _active; }
            set { _active = value; }
        }



    }
}

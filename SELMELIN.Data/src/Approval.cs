/*
 * Holds one approval decision: an integer id, free-text comments and a boolean response. Each
 * property only reads and writes its own backing field.
 */
using BTInfra.Data;
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    public class Approval
    {
        private int _id;
        public int id
        {
            get { return _id; }
            set { _id = value; }
        }

        private string _comments;
        public string comments
        {
            get { return _comments; }
            set { _comments = value; }
        }

        private bool _response;
        public bool response
        {
            get { return _response; }
            set { _response = value; }
        }        
    }
}

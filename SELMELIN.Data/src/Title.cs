/*
 * Holds a title id and description as strings; Global_type in Goff_Item.cs has the same two
 * properties and backing fields.
 */
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    public class Title
    {
        private string _title_id;
        private string _title_description;
        public string title_id
        {
            get { return _title_id; }
            set { _title_id = value; }
        }

        public string title_description
        {
            get { return this._title_description; }
            set { _title_description = value; }
        }
    }
}

/*
 * Carries a country id and its description as two strings through field-backed properties that
 * store and return values unchanged, with no checks.
 */
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    public class Country
    {
        private string _country_id;
        private string _country_description;

        public string country_id
        {
            get { return _country_id; }
            set { _country_id = value; }
        }

        public string country_description
        {
            get { return this._country_description; }
            set { this._country_description = value; }
        }
    }
}

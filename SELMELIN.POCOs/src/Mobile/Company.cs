/*
 * Holds a company record sent to mobile clients: id, code, name, description, comments and an
 * active flag.
 */
namespace SELMELIN.POCOs.Mobile
{
    public class Company
    {
        public int data_id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public bool active { get; set; }
    }
}

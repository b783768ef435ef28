/*
 * Short approval summary with ids, description, creation date and folder; the constructor sets
 * empty strings, zero ids and DateTime.MinValue, so no member starts null.
 */
using System;

namespace SELMELIN.Data.Mobile.Objects
{
    [Serializable()]
    public class ApprovalInfo
    {
        public ApprovalInfo()
        {
            ID = 0;
            description = string.Empty;
            create_date = new DateTime();
            folder = string.Empty;

            quote_id = 0;
        }

        public int ID { get; set; }
        public int quote_id { get; set; }
        public string description { get; set; }
        public DateTime create_date { get; set; }
        public string folder { get; set; }
    }
}

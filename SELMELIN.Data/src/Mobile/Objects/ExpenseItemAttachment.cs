/*
 * File attached to an expense item, with its ids, a file reference, a version, the name and
 * extension, flags and the raw bytes.
 */
using System.Collections.Generic;

namespace SELMELIN.Data.Mobile.Objects
{
    public class ExpenseItemAttachment
    {
        public ExpenseItemAttachment()
        {
            ID = 0;
            attachment_id = 0;
            expense_item_id = 0;
            // expense_item_id and expense_item_mobile_id are held side by side, and both start at
            // 0.
            expense_item_mobile_id = 0;
            file_id = 0;
            urlcode = string.Empty;
            version = 0;
            filename = string.Empty;
            extension = string.Empty;
            active = false;
            // filedata starts as an empty array rather than null, so Length reads 0 until data is
            // assigned.
            filedata = new List<byte>().ToArray();
            deleted = false;
        }

        public int ID { get; set; }
        public int attachment_id { get; set; }
        public int expense_item_id { get; set; }
        public int expense_item_mobile_id { get; set; }
        public int file_id { get; set; }
        public string urlcode { get; set; }
        public int version { get; set; }
        public string filename { get; set; }
        public string extension { get; set; }
        public bool active { get; set; }
        public byte[] filedata { get; set; }
        public bool deleted { get; set; }
    }
}

/*
 * Links an expense item to a stored file through file_id and repeats the urlcode, version,
 * filename and extension found on expense_file, but without the byte data. Its create_user and
 * last_user are strings, while the same fields on expense_item are ints.
 */
using System;

namespace SELMELIN.Data.EntityModels
{
    public class expense_attachment
    {
        public int attachment_id { get; set; }
        public int company_id { get; set; }
        public int expense_item_id { get; set; }
        public int file_id { get; set; } /// link for the expense_file
        public string urlcode { get; set; }
        public int version { get; set; }
        public string filename { get; set; }
        public string extension { get; set; }
        public bool active { get; set; }
        public string create_user { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public string last_user { get; set; }
        public DateTime last_update { get; set; }
        public TimeSpan last_time { get; set; }
    }
}

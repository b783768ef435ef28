/*
 * Holds the content of an uploaded file as a byte array, with its urlcode, version number,
 * filename, extension, active flag and string audit users. expense_attachment points to it through
 * file_id.
 */
using System;

namespace SELMELIN.Data.EntityModels
{
    public class expense_file
    {
        public int file_id { get; set; }
        public string urlcode { get; set; }
        public int version { get; set; }
        public string filename { get; set; }
        public string extension { get; set; }
        public byte[] filedata { get; set; }
        public bool active { get; set; }
        public string create_user { get; set; }
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public string last_user { get; set; }
        public DateTime last_update { get; set; }
        public TimeSpan last_time { get; set; }
    }
}

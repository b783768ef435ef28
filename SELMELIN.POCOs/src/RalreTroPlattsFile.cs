/*
 * Holds one stored attachment, kept as raw bytes with its extension, and tied to a daily platts
 * row through platts_id.
 */
using System;
using SELMELIN.Utilities;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// This class does not extend SelmelinBaseEntity, so it declares its own audit and company
    /// fields.
    /// </summary>
    public class RalreTroPlattsFile
    {
        public int file_id { get; set; }
        public int platts_id { get; set; }
        public byte[] file { get; set; }
        public DateTime create_date { get; set; }
        public string create_user { get; set; }
        public DateTime last_update { get; set; }
        public string last_user { get; set; }
        public int company_id { get; set; }
        public string file_extension { get; set; }
    }
}

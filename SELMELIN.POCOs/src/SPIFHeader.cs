/*
 * Holds the header of a SPIF: title, scope, type, dates, targets, approval state, funding and
 * audit fields. Two validation members exist only in memory. SPIFund pairs the header with its
 * conditions and rewards and copies its spif_id into them.
 */
using System;
using System.Collections.Generic;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
    public class SPIFHeader
    {
        [PrimaryKey]
        public int spif_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string scope { get; set; }
        public int spif_type { get; set; }
        public int transaction_type { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        public DateTime release_date { get; set; }
        public DateTime finalize_date { get; set; }
        public string user_targets { get; set; }
        public string store_targets { get; set; }
        public int status { get; set; }
        public int approval_phase { get; set; }
        public string approvers { get; set; }
        public bool is_funded { get; set; }
        public int funded_by_vendor { get; set; }
        /// <summary>
        /// SPIFHeaderMap ignores funding_vendor_description, unlike funded_by_vendor, so this
        /// mapping neither reads nor writes it.
        /// </summary>
        public string funding_vendor_description { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public string reason_finished { get; set; }
        public bool is_approved { get; set; }
        public bool recalculate { get; set; }
        /// <summary>
        /// This is the only nullable date, so a header can exist with no rewards calculation
        /// recorded.
        /// </summary>
        public DateTime? last_rewards_calculation { get; set; }
        public bool is_deleted { get; set; }
        public int country { get; set; }


        /// <summary>
        /// IsValid and ValidationResults are ignored by SPIFHeaderMap, so they are never stored in
        /// spif_header.
        /// </summary>
        public bool IsValid { get; set; }
        public List<string> ValidationResults { get; set; }
    }
}

using System;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// One-time store code record with separate expiry for issuing and for use.
    /// </summary>
    public class SystemStoreInfo
    {
        /// <summary>
        /// Identifier.
        /// </summary>
        public int store_info_id { get; set; }
        /// <summary>
        /// Unique ID.
        /// </summary>
        public string unique_id { get; set; }
        /// <summary>
        /// Company's Identifier.
        /// </summary>
        public int company_id { get; set; }
        /// <summary>
        /// Store Identifier.
        /// </summary>
        public int store_id { get; set; }
        /// <summary>
        /// Create date.
        /// </summary>
        public DateTime create_date { get; set; }
        /// <summary>
        /// Creator Identifier.
        /// </summary>
        public int create_person_id { get; set; }
        /// <summary>
        /// Expiration date.
        /// </summary>
        public DateTime expire_date { get; set; }
        /// <summary>
        /// Usage expiration date.
        /// </summary>
        public DateTime expire_usage_date { get; set; }
        /// <summary>
        /// Used date.
        /// </summary>
        public DateTime used_date { get; set; }
        /// <summary>
        /// Used person Identifier.
        /// </summary>
        public int used_person_id { get; set; }
    }
}

/*
 * Has the same fields as the custom certification file, with version placed directly after
 * file_id.
 */
using System;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class company_custom_certification_file_history
    {
        public int file_id { get; set; }
        public int version { get; set; }
        public string urlcode { get; set; }
        public string filename { get; set; }
        public string extension { get; set; }
        /// <summary>
        /// Every history row keeps a full copy of the file bytes in filedata.
        /// </summary>
        public byte[] filedata { get; set; }
        public bool active { get; set; }
        public string create_user { get; set; }
        /// <summary>
        /// Audit stamps keep the date and time apart, and both users are strings.
        /// </summary>
        public DateTime create_date { get; set; }
        public TimeSpan create_time { get; set; }
        public string last_user { get; set; }
        public DateTime last_update { get; set; }
        public TimeSpan last_time { get; set; }
    }
}

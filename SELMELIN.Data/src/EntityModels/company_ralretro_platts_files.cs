/*
 * Stores one uploaded file for a company, linked to a platts_id, with its bytes in file and its
 * extension in file_extension.
 */
using System;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.Data.EntityModels
{
    public class company_ralretro_platts_files
    {
        public int file_id { get; set; }
        public int platts_id { get; set; }
        /// <summary>
        /// Creation and last update are full DateTime values, with string users.
        /// </summary>
        public DateTime create_date { get; set; }
        public string create_user { get; set; }
        public DateTime last_update { get; set; }
        public string last_user { get; set; }
        public int company_id { get; set; }
        public byte[] file { get; set; }
        public string file_extension { get; set; }
    }

}

/*
 * Holds a stored image record: the full image bytes and thumbnail bytes, file name and extension,
 * creating and last-updating users and dates, and the owning company id.
 */
using AutoMapper;
using BTInfra.Data;
using System;

namespace SELMELIN.POCOs.Tasks
{
    public class Images : IObjectWithState
    {

        public int id { get; set; }     
        public string file_extension { get; set; }
        public byte[] image { get; set; }
        public string file_name { get; set; }
        public byte[] image_thumbnail { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }

        /// <summary>
        /// [IgnoreMap] makes AutoMapper skip State, so it is not assigned when this type is the
        /// mapping target.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

    }
}

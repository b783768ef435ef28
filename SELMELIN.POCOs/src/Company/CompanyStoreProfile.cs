/*
 * Maps a store's profile onto company_store_profile. The profile holds the store's code, address,
 * email, coordinates, an image and an optional opening day. store_id is the key and is not flagged
 * read-only.
 */
using Binarytree.Data;
using Binarytree.Data.Mapping;
using System;

namespace SELMELIN.POCOs.Company
{
    public class CompanyStoreProfile
    {
        public int store_id { get; set; }
        public string description { get; set; }
        public string store_code { get; set; }
        public string address { get; set; }
        public byte[] image { get; set; }
        public float latitude { get; set; }
        public float longitude { get; set; }
        public byte[] image_thumbnail { get; set; }
        public string email { get; set; }
        /// <summary>
        /// Nullable, so a profile can have no opening day.
        /// </summary>
        public DateTime? opening_day { get; set; }               
    }

    public class CompanyStoreProfileMap : EntityMap<CompanyStoreProfile>
    {
        public CompanyStoreProfileMap()
        {
            EntityName = "company_store_profile";

            Map(f => f.store_id).Column("store_id").Key();
            Map(f => f.description).Column("description");
            Map(f => f.store_code).Column("store_code");
            Map(f => f.address).Column("address");
            Map(f => f.image).Column("image");            
            Map(f => f.latitude).Column("latitude");
            Map(f => f.longitude).Column("longitude");
            // The column name is set, but Ignore excludes image_thumbnail from the mapping. Only
            // the full image is mapped.
            Map(f => f.image_thumbnail).Column("image_thumbnail").Ignore();
            Map(f => f.email).Column("email");
            Map(f => f.opening_day).Column("opening_day");

            AutoMap();
        }
    }
}

/*
 * Page model for a store profile. It adds the profile fields to BasePageConfig and can build
 * itself from a CompanyStoreProfile.
 */
using SELMELIN.POCOs;
using System;

namespace SELMELIN.POCOs.Company
{
    public class CompanyStoreProfileVM : BasePageConfig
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
        public DateTime? opening_day { get; set; }

        /// <summary>
        /// Builds and returns a new object instead of filling this one. It copies the ten profile
        /// fields, and the BasePageConfig members of the result are left unset. The byte arrays are
        /// shared by reference with the source, not cloned. A null store throws when its first
        /// field is read.
        /// </summary>
        public CompanyStoreProfileVM fillCompanyStoreProfileVM(CompanyStoreProfile store)
        {

            return new CompanyStoreProfileVM
            {
                address = store.address,
                description = store.description,
                email = store.email,
                image = store.image,
                image_thumbnail = store.image_thumbnail,
                latitude = store.latitude,
                longitude = store.longitude,
                opening_day = store.opening_day,
                store_code = store.store_code,
                store_id = store.store_id
            };
        }
    }
}

/*
 * Persisted point of interest for the mobile app, holding address, contact person, linked users,
 * audit columns and coordinates, plus a tracking State that AutoMapper skips. It is built from
 * MobileAppPOIDetail by copying each shared field, and the detail class has the reverse
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace SELMELIN.POCOs.MobileApp
{
    public class MobileAppPOI : BTInfra.Data.IObjectWithState
    {
        [Key]
        public int id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string location { get; set; }
        public String postcode { get; set; }
        /// <summary>
        /// geolocation is an integer while latitude and longitude are kept as strings. They are
        /// separate fields, and none is derived from another here.
        /// </summary>
        public int geolocation { get; set; }
        public int vat_number { get; set; }
        public string contacts { get; set; }
        public string person_name { get; set; }
        public string person_phone { get; set; }
        public string person_email { get; set; }
        public int person_id { get; set; }
        public int role_id { get; set; }
        /// <summary>
        /// user_ids is a single string while userList is a list. Both are copied as given, with no
        /// conversion between them.
        /// </summary>
        public string user_ids { get; set; }
        public int pharmacist_id { get; set; }
        public string poi_email { get; set; }
        public string poi_website { get; set; }
        public string relation_with_transaction { get; set; }
        public string customers_responsible_contacts { get; set; }
        public List<string> userList { get; set; }
        public string user { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public Boolean is_deleted { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }

        /// <summary>
        /// AutoMapper skips State, so a mapping never copies the tracking state.
        /// </summary>
        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }

        public MobileAppPOI()
        {
        }
        /// <summary>
        /// Copies all shared fields; the detail's distance has no place on the entity and is
        /// dropped.
        /// </summary>
        public MobileAppPOI(MobileAppPOIDetail data)
        {
            this.id = data.id;
            this.name = data.name;
            this.description = data.description;
            this.location = data.location;
            this.geolocation = data.geolocation;
            this.postcode = data.postcode;
            this.vat_number = data.vat_number;
            this.contacts = data.contacts;
            this.person_name = data.person_name;
            this.person_phone = data.person_phone;
            this.person_email = data.person_email;
            this.person_id = data.person_id;
            this.role_id = data.role_id;
            this.pharmacist_id = data.pharmacist_id;
            this.user_ids = data.user_ids;
            this.poi_email = data.poi_email;
            this.poi_website = data.poi_website;
            this.relation_with_transaction = data.relation_with_transaction;
            this.customers_responsible_contacts = data.customers_responsible_contacts;
            // userList is a reference assignment, so both objects share one list and a change made
            // through either is seen by both.
            this.userList = data.userList;
            this.user = data.user;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.latitude = data.latitude;
            this.longitude = data.longitude;
        }
    }
}

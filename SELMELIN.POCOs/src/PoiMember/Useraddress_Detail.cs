/*
 * Mirrors Useraddress property for property but without the Key attribute and the State member, so
 * it carries the address data alone.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.PoiMember
{
    public class Useraddress_Detail
    {
        public int id { get; set; }

        public string address { get; set; }
        public string surname { get; set; }
        public string name { get; set; }
        public string mobile { get; set; }
        public string postcode { get; set; }

        public string description { get; set; }

        public string country { get; set; }

        public string state { get; set; }

        public string city { get; set; }

        public int person_id { get; set; }

        public DateTime create_date { get; set; }

        public int create_user { get; set; }

        public DateTime last_update { get; set; }

        public int last_user { get; set; }

        public int company_id { get; set; }

        public bool is_deleted { get; set; }

        public bool isactive { get; set; }

        public bool default_address { get; set; }

        public Useraddress_Detail()
        { }

        /// <summary>
        /// Copies all nineteen data properties from Useraddress; paired with
        /// Useraddress(Useraddress_Detail), converting either way and back leaves every value as it
        /// was, e.g. default_address true and isactive false come back unchanged.
        /// </summary>
        public Useraddress_Detail(Useraddress data)
        {
            this.id = data.id;
            this.address = data.address;
            this.name = data.name;
            this.surname = data.surname;
            this.mobile = data.mobile;
            this.postcode = data.postcode;
            this.description = data.description;
            this.country = data.country;
            this.state = data.state;
            this.city = data.city;
            this.person_id = data.person_id;
            this.isactive = data.isactive;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
            this.default_address = data.default_address;
        }
    }
}

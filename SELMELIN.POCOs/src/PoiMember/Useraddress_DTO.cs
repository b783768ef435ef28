/*
 * Exposes only id and the nine address and contact fields of Useraddress, with no person_id,
 * company, audit fields, flags or State, and no constructor to convert from the entity.
 */
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;

namespace SELMELIN.POCOs.PoiMember
{
    public class Useraddress_DTO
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

    }
}

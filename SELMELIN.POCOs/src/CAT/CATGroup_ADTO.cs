/*
 * Holds the same ten-field group record as CATGroup, split into a keyed shape with a state slot
 * that AutoMapper skips and a plain detail shape. Two constructors copy every shared field from
 * one shape to the other without checks or changes. State is set by neither, so it does not
 * survive a round trip.
 */
namespace SELMELIN.POCOs.CAT
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using AutoMapper;
    using DataAnnotationsExtensions;
    using BTInfra.Data;

    public class CATGroup_A : IObjectWithState
    {
        [Key]
        public Int32 id { get; set; }

        public String title { get; set; }

        public Int32 type { get; set; }

        public Int32 titleoption { get; set; }

        public DateTime create_date { get; set; }

        public Int32 create_user { get; set; }

        public DateTime last_update { get; set; }

        public Int32 last_user { get; set; }

        public Int32 company_id { get; set; }

        public Boolean is_deleted { get; set; }

        [IgnoreMap]
        public BTInfra.Data.State State { get; set; }


        public CATGroup_A() { }


        /// <summary>
        /// Copies each of the ten fields as given and leaves State at its default; a null argument
        /// throws NullReferenceException on the first read.
        /// </summary>
        public CATGroup_A(CATGroup_ADetail data)
        {
            id = data.id;
            title = data.title;
            type = data.type;
            titleoption = data.titleoption;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;

        }

      
    }


    public class CATGroup_ADetail
    {
        public Int32 id { get; set; }

        public String title { get; set; }

        public Int32 type { get; set; }

        public Int32 titleoption { get; set; }

        public DateTime create_date { get; set; }

        public Int32 create_user { get; set; }

        public DateTime last_update { get; set; }

        public Int32 last_user { get; set; }

        public Int32 company_id { get; set; }

        public Boolean is_deleted { get; set; }

        public CATGroup_ADetail() { }


        /// <summary>
        /// Inverse copy of the same ten fields. type and titleoption pass through unchanged, so a
        /// value of 0 stays 0 and is never replaced by a default.
        /// </summary>
        public CATGroup_ADetail(CATGroup_A data)
        {
            id = data.id;
            title = data.title;
            type = data.type;
            titleoption = data.titleoption;
            create_date = data.create_date;
            create_user = data.create_user;
            last_update = data.last_update;
            last_user = data.last_user;
            company_id = data.company_id;
            is_deleted = data.is_deleted;
        }
    }
}

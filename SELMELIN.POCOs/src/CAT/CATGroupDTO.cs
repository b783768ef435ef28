/*
 * A group record comes in two shapes: one with a key attribute and a state slot that AutoMapper
 * skips, the other plain. Each is built from the other by a constructor that copies the ten shared
 * fields one to one. No value is checked or changed on the way, and State is set by neither
 * constructor, so it is lost in a round trip.
 */
namespace SELMELIN.POCOs.CAT
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using AutoMapper;
    using DataAnnotationsExtensions;
    using BTInfra.Data;

    public class CATGroup : IObjectWithState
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


        public CATGroup() { }


        /// <summary>
        /// A null argument throws NullReferenceException on the first field read. Otherwise every
        /// field, title included, is copied as is, and State keeps its default.
        /// </summary>
        public CATGroup(CATGroupDetail data)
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


    public class CATGroupDetail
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

        public CATGroupDetail() { }


        /// <summary>
        /// Reverse of the constructor above: converting to the detail and back yields the same ten
        /// values, without State.
        /// </summary>
        public CATGroupDetail(CATGroup data)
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

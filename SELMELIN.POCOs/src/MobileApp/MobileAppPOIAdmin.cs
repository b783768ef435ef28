/*
 * Models the link between a person and a point of interest as a stored row, MobileAppPOIAdmin, and
 * a plain copy, MobileAppPOIAdminDetail. Each has a constructor copying all nine columns from the
 * other, so the two can be swapped field for field. Only the row has a key attribute and a State.
 */
using AutoMapper;
using BTInfra.Data;
using System;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs.MobileApp
{
    /// <summary>
    /// Row of mobile_app_poi_admin: links a person to the point of interest he administers.
    /// </summary>
    public class MobileAppPOIAdmin : IObjectWithState
    {
        [Key]
        public int id { get; set; }
        /// <summary>
        /// person_id and mobile_app_poi_id are plain ints. Nothing in this class checks that they
        /// point to existing rows or that a pair is stored only once.
        /// </summary>
        public int person_id { get; set; }
        public int mobile_app_poi_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        /// <summary>
        /// Ignored by AutoMapper and left at its default by the copy constructor.
        /// </summary>
        [IgnoreMap]
        public State State { get; set; }

        public MobileAppPOIAdmin()
        {
        }

        /// <summary>
        /// A null data throws NullReferenceException. A column added to either class must be added
        /// to both constructors.
        /// </summary>
        public MobileAppPOIAdmin(MobileAppPOIAdminDetail data)
        {
            this.id = data.id;
            this.person_id = data.person_id;
            this.mobile_app_poi_id = data.mobile_app_poi_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }

    public class MobileAppPOIAdminDetail
    {
        public int id { get; set; }
        public int person_id { get; set; }
        public int mobile_app_poi_id { get; set; }
        public DateTime create_date { get; set; }
        public int create_user { get; set; }
        public DateTime last_update { get; set; }
        public int last_user { get; set; }
        public int company_id { get; set; }
        public bool is_deleted { get; set; }

        public MobileAppPOIAdminDetail()
        {
        }

        public MobileAppPOIAdminDetail(MobileAppPOIAdmin data)
        {
            this.id = data.id;
            this.person_id = data.person_id;
            this.mobile_app_poi_id = data.mobile_app_poi_id;
            this.create_date = data.create_date;
            this.create_user = data.create_user;
            this.last_update = data.last_update;
            this.last_user = data.last_user;
            this.company_id = data.company_id;
            this.is_deleted = data.is_deleted;
        }
    }
}

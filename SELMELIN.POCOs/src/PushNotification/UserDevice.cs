/*
 * Stores a device token and device type per person and company, with audit fields, in two shapes.
 * UserDevice is keyed by id and carries a BTInfra State that AutoMapper ignores, and
 * UserDeviceDetail holds the same ten data fields. A constructor on each class copies all ten from
 * the other.
 */
using System;
using System.ComponentModel.DataAnnotations;
using BTInfra.Data;
using AutoMapper;


namespace SELMELIN.POCOs.PushNotification
{
    public class UserDevice : IObjectWithState
    { 	
		[Key] 
		public int id { get; set; }
		public int person_id { get; set; }
		public string device_token { get; set; }
		public string device_type { get; set; }
		public DateTime? create_date { get; set; }
		public int create_user { get; set; }
		public DateTime? last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }
		public bool is_deleted { get; set; }
		[IgnoreMap]public State State { get; set; }

        public UserDevice() { }
        /// <summary>
        /// State is not copied, so a device built from a detail keeps State at its default. A null
        /// argument throws on the first property read.
        /// </summary>
        public UserDevice(UserDeviceDetail data) 
        {
			this.id = data.id;
			this.person_id = data.person_id;
			this.device_token = data.device_token;
			this.device_type = data.device_type;
			this.create_date = data.create_date;
			this.create_user = data.create_user;
			this.last_update = data.last_update;
			this.last_user = data.last_user;
			this.company_id = data.company_id;
			this.is_deleted = data.is_deleted;

        }
    }

    /// <summary>
    /// Unlike PushQueueDetail, this detail adds no field, so a round trip through both constructors
    /// loses nothing but State.
    /// </summary>
    public  class UserDeviceDetail 
    {
		public int id { get; set; }
		public int person_id { get; set; }
		public string device_token { get; set; }
		public string device_type { get; set; }
		public DateTime? create_date { get; set; }
		public int create_user { get; set; }
		public DateTime? last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }
		public bool is_deleted { get; set; }
        public UserDeviceDetail() { }
        public UserDeviceDetail(UserDevice data)
        {
			this.id = data.id;
			this.person_id = data.person_id;
			this.device_token = data.device_token;
			this.device_type = data.device_type;
			this.create_date = data.create_date;
			this.create_user = data.create_user;
			this.last_update = data.last_update;
			this.last_user = data.last_user;
			this.company_id = data.company_id;
			this.is_deleted = data.is_deleted;
        }

    }
}

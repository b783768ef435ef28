/*
 * Mirrors CATResultSlab field for field, without State or IObjectWithState. The two constructors
 * copy values across in each direction.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs.CAT
{
	public class CATResultSlabDetail 
	{
		[Key]
		public int id { get; set; }
		public string title { get; set; }
		public string description { get; set; }
		public int less_than { get; set; }
		public int greater_than { get; set; }
		public string remark { get; set; }
		public DateTime create_date { get; set; }
		public int create_user { get; set; }
		public DateTime last_update { get; set; }
		public int last_user { get; set; }
		public int company_id { get; set; }
		public bool is_deleted { get; set; }

		/// <summary>
		/// Copies each field in turn. A null data argument throws NullReferenceException at the
		/// first read, before anything is assigned.
		/// </summary>
		public CATResultSlabDetail(CATResultSlab data)
		{
			id = data.id;
			title = data.title;
			description = data.description;
			less_than = data.less_than;
			greater_than = data.greater_than;
			remark = data.remark;
			create_date = data.create_date;
			create_user = data.create_user;
			last_update = data.last_update;
			last_user = data.last_user;
			company_id = data.company_id;
			is_deleted = data.is_deleted;
		}
		public CATResultSlabDetail()
		{
		}
	}
}

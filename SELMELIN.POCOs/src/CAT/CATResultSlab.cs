/*
 * Represents a result slab with a title, the integer bounds less_than and greater_than, a remark,
 * audit fields and a deletion flag, keyed by id. It converts to and from CATResultSlabDetail by
 * field-by-field copying, and State takes no part in conversion or AutoMapper mapping.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AutoMapper;
using BTInfra.Data;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs.CAT
{
    public class CATResultSlab : IObjectWithState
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
		[IgnoreMap]
		public State State { get; set; }

		/// <summary>
		/// Adding a field to both slab classes needs a matching line here and in
		/// CATResultSlabDetail's constructor, or the value is lost in conversion.
		/// </summary>
		public CATResultSlab(CATResultSlabDetail data)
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

        public CATResultSlab()
        {
        }
    }
}

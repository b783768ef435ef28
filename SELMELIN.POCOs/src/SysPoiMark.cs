/*
 * Describes a system POI marker image by path and description, bound to sys_poi_marker with id as
 * a read-only key sorted descending; PoiType carries a sys_poi_marker_id field named after this
 * table.
 */
using Binarytree.Data.Mapping;
using Newtonsoft.Json;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Knockout;
using System;
using System.Data;
using System.Data.Common;
using System.Linq.Expressions;

namespace SELMELIN.POCOs
{
	public class SysPoiMark
	{
		//PK
		[PrimaryKey]
		public Int32 id { get; set; }
		//props
		public String image_path { get; set; }
		public String image_descr { get; set; }
	}

	public class SysPoiMarkMap : EntityMap<SysPoiMark>
	{
		public SysPoiMarkMap()
		{
			EntityName = "sys_poi_marker";

			Map(f => f.id)
				.Column("id")
				.Key()
				.ReadOnly()
				.OrderBy(Binarytree.Data.Enums.dbSortDirection.Desc);

			//props
			Map(f => f.image_path).Column("image_path");
			Map(f => f.image_descr).Column("image_descr");

			AutoMap();
		}
	}
}

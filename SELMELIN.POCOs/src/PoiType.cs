/*
 * Defines a company POI type with its name, code, image path and marker id, and the map that binds
 * it to company_poi_type. The map makes id a read-only key sorted descending. A Knockout object
 * named PoiType is built entirely by AutoMap.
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
	public class PoiType
	{
		//PK
		[PrimaryKey]
		public Int32 id { get; set; }
		//props
		public String type_name { get; set; }
		public String type_code { get; set; }
		public Int32 company_id { get; set; }
		public Int32 create_user { get; set; }
		public DateTime create_date { get; set; }
		public Int32 last_user { get; set; }
		public DateTime last_date { get; set; }
		public String image_path { get; set; }
		/// <summary>
		/// sys_poi_marker_id shares its name with the sys_poi_marker table bound by SysPoiMarkMap;
		/// the map keeps it a plain int column with no link declared.
		/// </summary>
		public Int32 sys_poi_marker_id { get; set; }
	}

	public class PoiTypeMap : EntityMap<PoiType>
	{
		public PoiTypeMap()
		{
			EntityName = "company_poi_type";

			Map(f => f.id)
				.Column("id")
				.Key()
				.ReadOnly()
				.OrderBy(Binarytree.Data.Enums.dbSortDirection.Desc);

			//props
			Map(f => f.company_id).Column("company_id");
			Map(f => f.type_name).Column("type_name");
			Map(f => f.type_code).Column("type_code");
			Map(f => f.create_user).Column("create_user");
			Map(f => f.create_date).Column("create_date");
			Map(f => f.last_user).Column("last_user");
			Map(f => f.last_date).Column("last_date");
			Map(f => f.image_path).Column("image_path");
			Map(f => f.sys_poi_marker_id).Column("sys_poi_marker_id");


			AutoMap();
		}
	}

	public class PoiTypeKo : KoObject<PoiType>
	{
		public PoiTypeKo()
		{
			ObjectName = "PoiType";
			AutoMap();
		}
	}
}

/*
 * Models a field type with its label and audit stamps, and maps it to the datasource_fieldtype
 * table with fieldtype_id as a read-only key sorted in descending order. The date and the time of
 * day are kept in separate columns: a DateTime and a TimeSpan for creation, and another pair for
 * the last update.
 */
using System;
using System.Linq;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using Newtonsoft.Json;
using DataAnnotationsExtensions;
using System.ComponentModel.DataAnnotations;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
	public class DatasourceFieldType
	{
		/// <summary>
		/// These are named codes declared on the type, such as Varchar for 3, so callers can
		/// compare a fieldtype_id against a name rather than a bare number.
		/// </summary>
		public const int Integer = 1, Numeric = 2, Varchar = 3, Blob = 4, Boolean = 5, Date = 6;
		public int fieldtype_id { get; set; }
		public string fieldtype { get; set; }
		public int create_user { get; set; }
		public DateTime create_date { get; set; }
		public TimeSpan create_time { get; set; }
		public int last_user { get; set; }
		public DateTime last_update { get; set; }
		public TimeSpan last_time { get; set; }
	}

	public class DatasourceFieldTypeMap : EntityMap<DatasourceFieldType>
	{
		public DatasourceFieldTypeMap()
		{
			EntityName = "datasource_fieldtype";
			Map ( f => f.fieldtype_id ).Column("fieldtype_id").Key().ReadOnly().OrderBy(Binarytree.Data.Enums.dbSortDirection.DESC);
			Map ( f => f.fieldtype ).Column("fieldtype");
			Map ( f => f.create_user ).Column("create_user");
			Map ( f => f.create_date ).Column("create_date");
			Map ( f => f.create_time ).Column("create_time");
			Map ( f => f.last_user ).Column("last_user");
			Map ( f => f.last_update ).Column("last_update");
			Map ( f => f.last_time ).Column("last_time");
			AutoMap();
		}
	}
	
}

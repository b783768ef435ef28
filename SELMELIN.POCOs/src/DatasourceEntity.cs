/*
 * Models a datasource entity with its formula, recurrence value and SQL construct text, maps it to
 * datasource_entity, and builds a plain Knockout view model. The map names columns for every
 * property except create_user and create_date, leaving those two to AutoMap. The Ko class adds no
 * rules of its own.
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
	public class DatasourceEntity
	{
		public int entity_id { get; set; }
		public int company_id { get; set; }
		public int category_id { get; set; }
		public string formula { get; set; }
		public int recurrence { get; set; }
		public string sqlconstruct { get; set; }
		public string title { get; set; }
		public string comments { get; set; }
		public int create_user { get; set; }
		public DateTime create_date { get; set; }
	}

	public class DatasourceEntityMap : EntityMap<DatasourceEntity>
	{
		public DatasourceEntityMap()
		{
			EntityName = "datasource_entity";
			// entity_id is the read-only key, and listings default to descending id order.
			Map ( f => f.entity_id ).Column("entity_id").Key().ReadOnly().OrderBy(Binarytree.Data.Enums.dbSortDirection.DESC);
			Map ( f => f.company_id ).Column("company_id");
			Map ( f => f.category_id ).Column("category_id");
			Map ( f => f.formula ).Column("formula");
			Map ( f => f.recurrence ).Column("recurrence");
			Map ( f => f.title ).Column("title");
			Map ( f => f.comments ).Column("comments");
			Map ( f => f.sqlconstruct ).Column("sqlconstruct");
			AutoMap();
		}
	}
	
	public class DatasourceEntityKo : KoObject<DatasourceEntity>
	{
		public DatasourceEntityKo()
		{
			ObjectName = "DatasourceEntity";

			AutoMap();
		}
		
	}
}

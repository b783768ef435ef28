/*
 * Models a category of datasource entities scoped by company_id and maps it to
 * datasource_entity_category, with category_id as a read-only key sorted in descending order. It
 * also builds a Knockout view model with no extra rules.
 */
using System.Linq;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using Newtonsoft.Json;
using DataAnnotationsExtensions;
using System.ComponentModel.DataAnnotations;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
	public class DatasourceEntityCategory
	{
		public int category_id { get; set; }
		public int company_id { get; set; }
		public string title { get; set; }
	}

	public class DatasourceEntityCategoryMap : EntityMap<DatasourceEntityCategory>
	{
		public DatasourceEntityCategoryMap()
		{
			EntityName = "datasource_entity_category";
			Map ( f => f.category_id ).Column("category_id").Key().ReadOnly().OrderBy(Binarytree.Data.Enums.dbSortDirection.DESC);
			Map ( f => f.company_id ).Column("company_id");
			Map ( f => f.title ).Column("title");
			AutoMap();
		}
	}
	
	public class DatasourceEntityCategoryKo : KoObject<DatasourceEntityCategory>
	{
		public DatasourceEntityCategoryKo()
		{
			ObjectName = "DatasourceEntityCategory";

			// No field is mapped explicitly here, so AutoMap alone shapes the view model.
			AutoMap();
		}
		
	}
}

/*
 * Binds the component group header to the datasource_component_group table and builds its Knockout
 * view model. The map names each column and makes component_group_id a read-only key sorted in
 * descending order. The Ko class requires a title and shows both audit dates read-only as
 * day/month/year in UTC.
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
	public class DatasourceComponentGroupMap : EntityMap<DatasourceComponentGroup>
	{
		public DatasourceComponentGroupMap()
		{
			EntityName = "datasource_component_group";
			Map ( f => f.component_group_id ).Column("component_group_id").Key().ReadOnly().OrderBy(Binarytree.Data.Enums.dbSortDirection.DESC);
			Map ( f => f.company_id ).Column("company_id");
			Map ( f => f.title ).Column("title");
			Map ( f => f.comments ).Column("comments");
			Map ( f => f.create_user ).Column("create_user");
			Map ( f => f.create_date ).Column("create_date");
			Map ( f => f.last_user ).Column("last_user");
			Map ( f => f.last_update ).Column("last_update");
			AutoMap();
		}
	}
	
	public class DatasourceComponentGroupKo : KoObject<DatasourceComponentGroup>
	{
		public DatasourceComponentGroupKo()
		{
			ObjectName = "DatasourceComponentGroup";
			// Within this view model, title is the only field marked as required.
			Map( f => f.title ).Required();
			Map( f => f.create_date ).ReadOnly().Format( "moment.utc(#Data#).format('DD/MM/YYYY')");
			Map( f => f.last_update ).ReadOnly().Format( "moment.utc(#Data#).format('DD/MM/YYYY')");

			AutoMap();
		}
		
	}
}

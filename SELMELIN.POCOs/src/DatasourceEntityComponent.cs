/*
 * Models a named component attached to a datasource entity through entity_id, maps it to
 * datasource_entity_components, and builds its Knockout view model. The row's own key is
 * component_id, which is read-only and sorted in descending order. entity_id is an ordinary
 * column, so many component rows can share one entity.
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
    public class DatasourceEntityComponent
    {
        public int entity_id { get; set; }
        public int component_id { get; set; }
        public string component_key { get; set; }
        public string comment { get; set; }
    }

	public class DatasourceEntityComponentMap : EntityMap<DatasourceEntityComponent>
	{
		public DatasourceEntityComponentMap()
		{
			EntityName = "datasource_entity_components";
			Map ( f => f.component_id ).Column("component_id").Key().ReadOnly().OrderBy(Binarytree.Data.Enums.dbSortDirection.DESC);
			Map ( f => f.entity_id ).Column("entity_id");
			Map ( f => f.component_key ).Column("component_key");
			Map ( f => f.comment ).Column("comment");
			AutoMap();
		}
	}
	
	public class DatasourceEntityComponentKo : KoObject<DatasourceEntityComponent>
	{
		public DatasourceEntityComponentKo()
		{
			ObjectName = "DatasourceEntityComponent";
			// component_key is the only field the client requires.
			Map( f => f.component_key ).Required();
			AutoMap();
		}
		
	}
}

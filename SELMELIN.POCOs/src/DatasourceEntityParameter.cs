/*
 * Models a named parameter attached to a datasource entity through entity_id, maps it to
 * datasource_entity_parameters, and builds its Knockout view model. The row's own key is
 * parameter_id, which is read-only and sorted in descending order. entity_id is an ordinary
 * column, so many parameter rows can share one entity.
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
    public class DatasourceEntityParameter
    {
        public int entity_id { get; set; }
        public int parameter_id { get; set; }
        public string parameter_key { get; set; }
        public string comment { get; set; }
    }

	public class DatasourceEntityParameterMap : EntityMap<DatasourceEntityParameter>
	{
		public DatasourceEntityParameterMap()
		{
			EntityName = "datasource_entity_parameters";
			Map ( f => f.parameter_id ).Column("parameter_id").Key().ReadOnly().OrderBy(Binarytree.Data.Enums.dbSortDirection.DESC);
			Map ( f => f.entity_id ).Column("entity_id");
			Map ( f => f.parameter_key ).Column("parameter_key");
			Map ( f => f.comment ).Column("comment");
			AutoMap();
		}
	}
	
	public class DatasourceEntityParameterKo : KoObject<DatasourceEntityParameter>
	{
		public DatasourceEntityParameterKo()
		{
			ObjectName = "DatasourceEntityParameter";
			// parameter_key is the only field the client requires.
			Map( f => f.parameter_key ).Required();
			AutoMap();
		}
		
	}
}

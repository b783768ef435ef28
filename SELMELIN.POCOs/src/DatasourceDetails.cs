/*
 * Describes one field of a datasource, with its name, type id, length, nullability and default
 * value, and maps it to the datasource_details table. Only a storage map is declared here, with
 * detail_id as a read-only key sorted in descending order. No Knockout class is defined for this
 * type.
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
    public class DatasourceDetails
    {
        public int detail_id { get; set; }
        public int datasource_id { get; set; }
        public string field_name { get; set; }
        /// <summary>
        /// fieldtype_id holds a field type code; DatasourceFieldType declares named constants for
        /// such codes.
        /// </summary>
        public int fieldtype_id { get; set; }
        /// <summary>
        /// maxlength is held as text rather than as a number, so any length limit has to be parsed
        /// before it can be compared.
        /// </summary>
        public string maxlength { get; set; }
        public bool nullable { get; set; }
        public string default_value { get; set; }
        public string comments { get; set; }
        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
    }

	public class DatasourceDetailsMap : EntityMap<DatasourceDetails>
	{
        public DatasourceDetailsMap()
		{
			EntityName = "datasource_details";
			Map ( f => f.detail_id ).Column("detail_id").Key().ReadOnly().OrderBy(Binarytree.Data.Enums.dbSortDirection.DESC);
			Map ( f => f.datasource_id ).Column("datasource_id");
            Map(f => f.field_name).Column("field_name");
            Map(f => f.fieldtype_id).Column("fieldtype_id");
            Map(f => f.maxlength).Column("maxlength");
            Map(f => f.nullable).Column("nullable");
            Map(f => f.default_value).Column("default_value");
			Map ( f => f.comments ).Column("comments");
			Map ( f => f.create_user ).Column("create_user");
			Map ( f => f.create_date ).Column("create_date");
			Map ( f => f.last_user ).Column("last_user");
			Map ( f => f.last_update ).Column("last_update");
			AutoMap();
		}
	}
	
}

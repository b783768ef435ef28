/*
 * Maps two exclusion shapes to the database through Binarytree EntityMap classes.
 * PersonBridgeExclusionMap reads person_bridge_exclusion_view, which also exposes role_code,
 * username and name, while PersonBridgeExclusionTableMap targets person_bridge_exclusion with
 * employee_code in their place. Both use person_bridge_exclusion_id as a read-only key sorted
 * ascending and call AutoMap after the explicit column mappings.
 */
using System;
using System.Linq;

namespace SELMELIN.POCOs.Profile
{
    using System.ComponentModel.DataAnnotations;
    using Binarytree.Data.Mapping;
    using Newtonsoft.Json;

	public class PersonBridgeExclusionMap : EntityMap<PersonBridgeExclusion>
	{
		public PersonBridgeExclusionMap()
		{
            this.EntityName = "person_bridge_exclusion_view";

            // Each Column string names the database column apart from the property in the lambda,
            // so renaming a property does not change the column it maps to, and the string must
            // change on its own to target another column.
            this.Map(f => f.person_bridge_exclusion_id).Column("person_bridge_exclusion_id")
			    .Key()
			    .ReadOnly()
			    .OrderBy(Binarytree.Data.Enums.dbSortDirection.Asc);
            this.Map(f => f.object_id).Column("object_id");
            this.Map(f => f.role_code).Column("role_code");
            this.Map(f => f.username).Column("username");
            this.Map(f => f.name).Column("name");
            this.Map(f => f.company_id).Column("company_id");
            this.Map(f => f.create_date).Column("create_date");
            this.Map(f => f.create_user).Column("create_user");
            this.Map(f => f.last_update).Column("last_update");
            this.Map(f => f.last_user).Column("last_user");
			this.Map(f => f.exclucion_type).Column("exclucion_type");


			this.AutoMap();
		}
	}

	/// <summary>
	/// Row shape of person_bridge_exclusion: it has employee_code but not the role_code, username
	/// and name that the view map reads.
	/// </summary>
	public class PersonBridgeExclusionTable
	{
		public int person_bridge_exclusion_id { get; set; }
		public int object_id { get; set; }
		public string employee_code { get; set; }
		public int company_id { get; set; }
		public System.DateTime create_date { get; set; }
		public int create_user { get; set; }
		public System.DateTime last_update { get; set; }
		public int last_user { get; set; }
		public int exclucion_type { get; set; }
	}

	/// <summary>
	/// Column names here all equal the property names, including exclucion_type as spelled.
	/// </summary>
	public class PersonBridgeExclusionTableMap : EntityMap<PersonBridgeExclusionTable>
	{
		public PersonBridgeExclusionTableMap()
		{
			this.EntityName = "person_bridge_exclusion";

			this.Map(f => f.person_bridge_exclusion_id).Column("person_bridge_exclusion_id")
				.Key()
				.ReadOnly()
				.OrderBy(Binarytree.Data.Enums.dbSortDirection.Asc);
			this.Map(f => f.object_id).Column("object_id");
			this.Map(f => f.employee_code).Column("employee_code");
			this.Map(f => f.company_id).Column("company_id");
			this.Map(f => f.create_date).Column("create_date");
			this.Map(f => f.create_user).Column("create_user");
			this.Map(f => f.last_update).Column("last_update");
			this.Map(f => f.last_user).Column("last_user");
			this.Map(f => f.exclucion_type).Column("exclucion_type");

			this.AutoMap();
		}
	}
}

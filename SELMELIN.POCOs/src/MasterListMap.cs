/*
 * Maps the MasterList header to master_list_header, with id as the key flagged ReadOnly for batch
 * commands and company_id scoping each list. Items in master_list_item point back to a header
 * through master_list_id.
 */
using System.Collections.Generic;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
	/// <summary>
	/// Master List Data Map
	/// </summary>
	public class MasterListMap : EntityMap<MasterList> {
		public MasterListMap() {
			EntityName = "master_list_header";
			Map(f => f.@id).Key().ReadOnly(dbCommandType.Batch, null);
			Map(f => f.code);
			Map(f => f.title);
			Map(f => f.comments);
			Map(f => f.create_date);
			Map(f => f.create_user);
			Map(f => f.last_update);
			Map(f => f.last_user);
            Map(f => f.company_id);
			AutoMap();
		}
	}
}

/*
 * Maps MasterListItem to master_list_item, with id as the key. Unlike the event customer map,
 * properties are mapped by name without explicit Column calls.
 */
using System.Collections.Generic;
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
	/// <summary>
	/// Master List Item Data Map
	/// </summary>
	public class MasterListItemMap : EntityMap<MasterListItem> {
		public MasterListItemMap() {
			EntityName = "master_list_item";
			// The key carries the same ReadOnly(dbCommandType.Batch, null) flag as the master list
			// header and questionnaire keys, unlike event_id in the event customer map.
			Map(f => f.@id).Key().ReadOnly(dbCommandType.Batch, null);
			Map(f => f.code);
			Map(f => f.master_list_id);
			Map(f => f.title);
			Map(f => f.comments);
            Map(f => f.description);
            Map(f => f.create_date);
			Map(f => f.create_user);
			Map(f => f.last_update);
			Map(f => f.last_user);
            Map(f => f.company_id);
            Map(f => f.is_deleted);
            Map(f => f.is_used);
            Map(f => f.param1);
            Map(f => f.param2);
            Map(f => f.param3);
            Map(f => f.param4);
            Map(f => f.param5);
			// AutoMap follows the explicit calls, which list every property of MasterListItem.
			AutoMap();
		}
	}
}

/*
 * Maps EventCustomer to the company_store_event_customer table. Each column is named explicitly,
 * and event_id is marked as the key before AutoMap runs.
 */
using Binarytree.Data.Mapping;
using System.Linq.Expressions;
using Binarytree.Data.Enums;

namespace SELMELIN.POCOs
{
	/// <summary>
	/// Event Customer Data Map
	/// </summary>
	public class EventCustomerMap : EntityMap<EventCustomer> {
		public EventCustomerMap() {
			EntityName = "company_store_event_customer";
			Map(f => f.event_id).Column("event_id").Key();
			Map(f => f.employee_person_name).Column("employee_person_name");
			Map(f => f.customer_name).Column("customer_name");
			Map(f => f.customer_phone).Column("customer_phone");
			Map(f => f.customer_code).Column("customer_code");
			Map(f => f.create_datetime).Column("create_datetime");
			Map(f => f.last_update).Column("last_update");
			Map(f => f.create_user).Column("create_user");
			Map(f => f.last_user).Column("last_user");
			// AutoMap runs after the explicit mappings, which already cover every property of
			// EventCustomer.
			AutoMap();
		}
	}
}

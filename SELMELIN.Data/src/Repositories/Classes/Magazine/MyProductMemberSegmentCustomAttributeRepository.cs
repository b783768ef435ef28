/*
 * Stores which master list items a member segment selects its members by, one row per selected
 * item, soft-deleted when the item is unselected. The SQL properties feed the base
 * DapperRepository. UpsertMyProductMemberSegmentCustomAttribute turns the view model's
 * per-attribute item lists into calls to that base Insert and Update.
 */
using System.Collections.Generic;
using System.Linq;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    /// <summary>
    /// The custom attribute values (master list items) that a member segment selects its members by.
    /// </summary>
    public class MyProductMemberSegmentCustomAttributeRepository : DapperRepository<MyProductMemberSegmentCustomAttribute>
    {
        #region Constructor

        public MyProductMemberSegmentCustomAttributeRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }

        public MyProductMemberSegmentCustomAttributeRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        #endregion

        #region Queries

        public override string selectSql
        {
            get
            {
                return @"SELECT	id,member_segment_id,attribute_id,master_list_id,custom_field_setting_id,create_date,create_user,last_update,last_user,company_id,is_deleted
                        FROM mag_my_product_member_segment_custom_attribute {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mag_my_product_member_segment_custom_attribute {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now(); RETURNING * hands back the new id,
                // which the upsert copies onto the item.
                return @"INSERT INTO mag_my_product_member_segment_custom_attribute(member_segment_id,attribute_id,master_list_id,custom_field_setting_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:member_segment_id,:attribute_id,:master_list_id,:custom_field_setting_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING *;";
            }
        }

        public override string updateSql
        {
            get
            {
                // member_segment_id, create_user and company_id are not in SET, so an update never
                // moves a row to another segment or company.
                return @"UPDATE mag_my_product_member_segment_custom_attribute
                            SET attribute_id=:attribute_id,master_list_id=:master_list_id,custom_field_setting_id=:custom_field_setting_id,
                                last_update=now(),last_user=:last_user,is_deleted=:is_deleted
                         WHERE id=:id
                         RETURNING *;";
            }
        }

        public override string deleteSql
        {
            get
            {
                // Delete only flags the row, so selectSql still returns it unless the where clause
                // filters on is_deleted.
                return @"UPDATE mag_my_product_member_segment_custom_attribute SET is_deleted=true,last_update=now(),last_user=:last_user WHERE id=:id;";
            }
        }

        #endregion

        /// <summary>
        /// Saves the selection of each attribute's list items for the segment: an item without an id
        /// is inserted when it is selected (not deleted), an item with an id is updated, so that
        /// unselecting it marks it deleted. The ids of the rows written are set on the items.
        /// </summary>
        public List<MyProductMemberSegmentCustomAttributeVM> UpsertMyProductMemberSegmentCustomAttribute(List<MyProductMemberSegmentCustomAttributeVM> data, int memberSegmentId, int personID, int companyID)
        {
            foreach (var attribute in data)
            {
                // A null items list counts as empty, so that attribute writes nothing.
                foreach (var item in attribute.items ?? new List<MyProductMemberSegmentCustomAttributeListValue>())
                {
                    // An item never stored and already unselected has nothing to insert or to mark
                    // deleted, so it is skipped and keeps id 0.
                    if (item.id == 0 && item.is_deleted)
                        continue;

                    // master_list_id and custom_field_setting_id come from the attribute and
                    // attribute_id from the item; create_user only matters on insert, since
                    // updateSql leaves it alone.
                    var row = new MyProductMemberSegmentCustomAttribute
                    {
                        id = item.id,
                        member_segment_id = memberSegmentId,
                        attribute_id = item.attribute_id,
                        master_list_id = attribute.master_list_id,
                        custom_field_setting_id = attribute.param_id,
                        create_user = personID,
                        last_user = personID,
                        company_id = companyID,
                        is_deleted = item.is_deleted
                    };
                    // Example: a new selected item with id 0 is inserted and takes the returned
                    // id, say 41. Saving again with that item unselected updates row 41 with
                    // is_deleted true.
                    item.id = (item.id == 0 ? Insert(row) : Update(row)).id;
                }
            }
            return data;
        }
    }
}

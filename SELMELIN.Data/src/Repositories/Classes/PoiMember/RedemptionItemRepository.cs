/*
 * Stores redemption items in redemption_item_master, scoped to one company per call. The SQL
 * properties supply full-row select, insert, update, count and hard delete text, and insert and
 * update return the whole row. UpsertRedemptionItem stamps company and audit fields on the
 * incoming detail object. It inserts when the id is 0; otherwise it confirms through
 * GetRedemptionItemlistdata that the row belongs to the company before updating.
 * DeleteRedmptionItemByID marks a row deleted instead of using deleteSql.
 */
using System;
using System.Linq;
using SynoTo.Data.Dapper;
using log4net;
using SELMELIN.POCOs;
using SELMELIN.POCOs.PoiMember;
using SELMELIN.Utilities;


namespace SELMELIN.Data.Repositories.Classes.PoiMember
{
    public class RedemptionItemRepository : DapperRepository<RedemptionItem>
    {
        public RedemptionItemRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public RedemptionItemRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {

        }

        public override string selectSql
        {
            get { return @"SELECT	* FROM redemption_item_master {where} {orderby} {page_offset} {page_limit};"; }
        }
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO redemption_item_master(
                            title,
                            item_full_title,
                            description,
                            item_manufacturer,
                            is_active,
                            comment,
                            item_code,
                            alt_item_code,
                            create_date,
                            create_user,
                            last_update,
                            last_user,
                            company_id,
                            is_deleted,
                           barcode)
						VALUES (:title,
                            :item_full_title,
                            :description,
                            :item_manufacturer,
                            :is_active,
                            :comment,
                            :item_code,
                            :alt_item_code,
                            :create_date,
                            :create_user,
                            :last_update,
                            :last_user,
                            :company_id,
                            :is_deleted,
                            :barcode)
                        RETURNING *;";
            }
        }
        public override string updateSql
        {
            get
            {
                // last_update comes from now() rather than the parameter, and create_date and
                // create_user are not in the SET list, so they keep their inserted values.
                return @"UPDATE redemption_item_master
                            SET title=:title,
                            item_full_title=:item_full_title,
                            description=:description,
                            item_manufacturer=:item_manufacturer,
                            is_active=:is_active,
                            comment=:comment,
                            item_code=:item_code,
                            alt_item_code=:alt_item_code,
                            last_update=now(),
                            last_user=:last_user,
                            company_id=:company_id,
                            is_deleted=:is_deleted,
                            barcode =:barcode
                         WHERE id=:id
                            RETURNING *;";
            }
        }
        public override string deleteSql
        {
            get { return @"DELETE FROM redemption_item_master WHERE id=:id;"; }
        }
        public override string countSql
        {
            get { return @"SELECT count(id) FROM redemption_item_master {where};"; }
        }

        /// <summary>
        /// personID becomes create_user and last_user, and companyID replaces whatever company_id
        /// the caller sent. Because the update also passes the company check, an existing row stays
        /// in the same company.
        /// </summary>
        public RedemptionItemDetail UpsertRedemptionItem(RedemptionItemDetail data, int personID, int companyID, LoginInfo loginInfo)
        {
            RedemptionItem dt = new RedemptionItem();

            //if id == 0 then insert data else update data to table
            if (data.id == 0)
            {
                // The audit fields are set on data before it is passed to the RedemptionItem
                // constructor, so its input includes them; is_active and is_deleted are taken from
                // the caller.
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                dt = new RedemptionItem(data);
                dt = Insert(dt);
            }
            else
            {
                // The lookup returns null both when no row has this id and companyID and when its
                // query throws. Either case stops the update with UnauthorizedAccessException,
                // while a soft-deleted row still passes.
                if (GetRedemptionItemlistdata(data.id, companyID) == null)
                {
                    throw new UnauthorizedAccessException("Redemption item " + data.id + " was not found for this company.");
                }
                data.company_id = companyID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                dt = new RedemptionItem(data);
                dt = Update(dt);
            }
            // The detail is built from what Insert or Update returned, not from the input object.
            return new RedemptionItemDetail(dt);
        }

        public int DeleteRedmptionItemByID(int id)
        {
            string departmentUpdateString = string.Empty;
            string itemUpdateString = string.Empty;
            //if id != 0 thwn mark is_delete colomon true 
            if (id != 0)
            {
                // This soft delete sets is_deleted without a company check, and an id of 0 runs
                // nothing. The id is returned either way, so the result does not show whether a
                // row matched.
                departmentUpdateString = string.Format(@"UPDATE redemption_item_master SET is_deleted=true WHERE id = {0};", id);
                base.ExecuteQuery(departmentUpdateString);
            }
            return id;
        }

        /// <summary>
        /// Description: Get the redemption item with the given id
        /// Parameter: Id,CompanyId
        /// Return:it will return the item detail
        /// </summary>
        /// <param name="id"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public RedemptionItemDetail GetRedemptionItemlistdata(int id, int companyID)
        {
            try
            {
                // An id of 0 or below skips the query and returns this empty object rather than
                // null, while a missing row gives null from FirstOrDefault.
                RedemptionItemDetail redemptionItem = new RedemptionItemDetail();
                if (id > 0)
                {
                    // This lookup filters on companyID but not on is_deleted, so a row marked as
                    // deleted is still returned.
                    string queryString = @"SELECT c.* FROM redemption_item_master c WHERE id = " + id + " AND company_id = " + companyID + "";
                    redemptionItem = QueryContext<RedemptionItemDetail>(queryString).FirstOrDefault();
                }
                return redemptionItem;
            }

            catch (Exception ex)
            {
                // Any error is logged with the id and turned into null, the same result a missing
                // row gives.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:RedemptionItemRepository:GetRedemptionItemlistdata", "id: " + id);
                return null;
            }
        }
    }
}

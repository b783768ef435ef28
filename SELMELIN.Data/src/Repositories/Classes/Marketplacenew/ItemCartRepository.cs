/*
 * Reads and writes rows of the marketplace_item_cart table through a Dapper-based repository. It
 * supplies SQL templates for the base class's generic select, count, insert, update and delete,
 * and adds cart-specific methods. Upserts choose between insert and update by whether the detail's
 * id is zero, stamping audit fields before converting to an ItemCart row and back. Both
 * DeletItemcart methods set is_deleted instead of removing rows, and the lookup and listing
 * queries filter on is_deleted = false. GetItemCart runs one query for the cart rows and then one
 * price-list query per row to build the view list.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MarketplaceNew;
using System;
using System.Collections.Generic;
using System.Linq;
namespace SELMELIN.Data.Repositories.Classes.Marketplacenew
{
    /// <summary>
    /// Binds ItemCart to the base repository; callers pass in the key column name instead of it
    /// being fixed here.
    /// </summary>
    public class ItemCartRepository : DapperRepository<ItemCart>
    {
        #region Constructor
        public ItemCartRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public ItemCartRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }
        #endregion Constructor

        #region Inventory overrides

        public override string selectSql
        {
            get
            {
                // The braced tokens are placeholders for the base class to substitute; this
                // template does not itself exclude rows flagged is_deleted.
                return @"SELECT	* FROM marketplace_item_cart {where} {orderby} {page_offset} {page_limit};";
            }
        }
        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM marketplace_item_cart {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                // create_date and last_update come from the database's now(), not from the values
                // stamped in UpsertItemCart. RETURNING sends back the stored row, including the
                // generated id.
                return @"INSERT INTO marketplace_item_cart(item_id,person_id,quantity,rewardtype_id,rewardtype_name,create_date,create_user,last_update,last_user,company_id,is_deleted,total_quantity)
						VALUES (:item_id,:person_id,:quantity,:rewardtype_id,:rewardtype_name,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:total_quantity)
                        RETURNING id,item_id,person_id,quantity,rewardtype_id,rewardtype_name,create_date,create_user,last_update,last_user,company_id,is_deleted,total_quantity;";
            }
        }
        public override string updateSql
        {
            get
            {
                // Unlike insert, last_update is taken from the parameter, and create_date,
                // create_user, company_id and is_deleted are left unchanged by an update.
                return @"UPDATE marketplace_item_cart 
                            SET item_id=:item_id,person_id=:person_id,quantity=:quantity,rewardtype_id=:rewardtype_id,rewardtype_name=:rewardtype_name,last_update=:last_update,last_user=:last_user,total_quantity=:total_quantity
                         WHERE id=:id
                            RETURNING id,item_id,person_id,quantity,rewardtype_id,rewardtype_name,create_date,create_user,last_update,last_user,company_id,is_deleted,total_quantity;";
            }
        }
        public override string deleteSql
        {
            get
            {
                // Removes the row physically, whereas DeletItemcart and DeletItemcartByAPI only
                // set is_deleted.
                return @"DELETE FROM marketplace_item_cart WHERE id=:id;";
            }
        }

        #endregion Inventory overrides

        /// <summary>
        /// Update or Insert the record of ItemCart Detail
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public ItemCartDetail UpsertItemCart(ItemCartDetail data , int personID, int companyID)
        {
            ItemCart row = new ItemCart();

            // An id of 0 marks a new cart entry; any other id is treated as an existing row and
            // updated by key.
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                // The detail is converted to the repository's row type for Insert, and the
                // returned row is wrapped back into a detail at the end.
                row = new ItemCart(data);
                row = this.Insert(row);
            }
            else
            {
                // Only the last-change fields are restamped here; the companyID argument is not
                // applied on this path.
                data.last_update = DateTime.Now;
                data.last_user = personID;
                row = new ItemCart(data);
                row = this.Update(row);
            }
            return new ItemCartDetail(row);
        }

        /// <summary>
        /// To Delete the ItemCart Record
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int DeletItemcart(int id)
        {
            string sqlvariable = string.Empty;
            // An id of 0 skips the statement, and the id is returned either way, so the result
            // does not show whether a row changed.
            if (id != 0)
            {
                sqlvariable = string.Format(@"UPDATE marketplace_item_cart SET is_deleted = true WHERE id = {0};", id);
                this.ExecuteQuery(sqlvariable);
            }
            return id;
        }

        /// <summary>
        /// To delete the cart
        /// </summary>
        /// <param name="create_user"></param>
        /// <returns></returns>
        public int UpdateItemCart(int create_user)
        {
            string sqlvariable = string.Empty;
            // Sets the active column on every cart row created by this user and leaves is_deleted
            // untouched; a value of 0 skips the statement.
            if (create_user != 0)
            {
                sqlvariable = string.Format(@"UPDATE marketplace_item_cart SET active = false WHERE create_user = {0};", create_user);
                this.ExecuteQuery(sqlvariable);
            }
            return create_user;
        }

        /// <summary>
        /// To Check if Item already in the cart.
        /// </summary>
        /// <param name="item_id"></param>
        /// <param name="person_id"></param>
        /// <returns></returns>
        public bool CheckByItemid(int item_id , int person_id)
        {
            string sqlvariable = string.Empty;
            // When item_id is 0 the method returns true without querying, the same answer it gives
            // for an item already in the cart.
            if (item_id != 0)
            {
                sqlvariable = string.Format(@"SELECT id FROM marketplace_item_cart WHERE is_deleted = false and item_id = {0}  and person_id = {1};", item_id, person_id);
                ItemCartDetail itemCartDetail;
                // Only existence matters: any non-deleted row for this item and person yields
                // true.
                itemCartDetail = QueryContext<ItemCartDetail>(sqlvariable).FirstOrDefault();
                if (itemCartDetail == null)
                {
                    return false;                          
                }
                else
                {
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// To Update the quantity of the item in the cart
        /// </summary>
        /// <param name="item_id"></param>
        /// <param name="quantity"></param>
        /// <returns></returns>
        public int UpdateItemQuantity(int item_id, int quantity , int personID ,int companyID)
        {
            string sqlvariable = string.Empty;
            if (item_id != 0)
            {
                // quantity, last_user and company_id are concatenated into the text and item_id is
                // formatted in, while person_id is bound through the :person_id parameter. Every
                // row for this item and person is updated, including flagged ones, because
                // is_deleted is not filtered.
                sqlvariable = string.Format(@"UPDATE marketplace_item_cart SET quantity = "+quantity + ",last_user =" + personID + ",company_id =" + companyID + " WHERE item_id = {0} and person_id = :person_id;", item_id);
                Dapper.SqlMapper.Execute(this.context.conn, sqlvariable, new { person_id = personID });
            }
            return item_id;
        }

        /// <summary>
        /// TO Destroy a particular item from the cart
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool DeletItemcartByAPI(int id)
        {
            string sqlvariable = string.Empty;
            // Applies the same is_deleted update as DeletItemcart, but returns true in every case,
            // including when id is 0 and nothing runs.
            if (id != 0)
            {
                sqlvariable = string.Format(@"UPDATE marketplace_item_cart SET is_deleted = true WHERE id = {0};", id);
                this.ExecuteQuery(sqlvariable);
            }
            return true;
        }

        /// <summary>
        /// GET the cart items of a person
        /// </summary>
        /// <param name="Persion_Id"></param>
        /// <param name="company_id"></param>
        /// <returns></returns>
        public List<itemcartView> GetItemCart(int Persion_Id, int company_id)
        {
            DateTime todaydate = DateTime.Now;
            // Formats the day without zero padding, so the fifth of a month gives "5" in that
            // position. The resulting string is compared as a literal against date_from and
            // date_to.
            string TExt_todaydate = todaydate.ToString("yyyy/MM/d");

            List<itemcartView> itemcartViewsLst = new List<itemcartView>();
            // Joins each non-deleted cart row to its item master and to attachments whose flag is
            // 40. Because this is a LEFT JOIN, items without an attachment still appear with null
            // file_data, and several matching attachments give several rows. The subquery takes
            // one price-list value valid today, or null when none matches.
            var sql = string.Format(@"SELECT IC.id,IC.item_id,IC.quantity,mim.marketplace_price_value,mim.item_full_title, mim.title,im.file_data,(select price_list_value from mywallet_pricelists_detail where is_deleted = false and item_id= IC.item_id and date_from <= '" + TExt_todaydate + "' and date_to >= '" + TExt_todaydate + "' limit 1) as price_list_value FROM marketplace_item_cart IC INNER JOIN marketplace_item_master mim ON mim.id = IC.item_id LEFT JOIN marketplace_item_attachment im ON im.market_place_item_master_id = Ic.item_id and im.flag =40 and im.is_deleted = false WHERE IC.is_deleted=false AND IC.company_id = {0} AND IC.person_id ={1};", company_id, Persion_Id);

            List<ItemCartDetail> list = QueryContext<ItemCartDetail>(sql).ToList();
            foreach (ItemCartDetail item in list)
            {
                
                // Runs one extra query per cart row, taking the first active, date-valid
                // price-list entry for the company, joined to its reward type; only reward_value
                // is used below.
                sql = string.Format(@"select c.initial_price, c.price_list_value,c.reward_value,mrth.title from mywallet_pricelists_detail c INNER JOIN mywallet_reward_type_header mrth ON mrth.id = c.Reward_type_id where c.item_id = {0} and c.date_from <= '" + TExt_todaydate + "' and c.date_to >= '" + TExt_todaydate + "' and c.company_id = {1} and  c.is_deleted = false and c.isactive = true;", item.item_id, company_id);
                POCOs.MarketPlaceItem.MarketPlaceItem marketPlaceItem = QueryContext<POCOs.MarketPlaceItem.MarketPlaceItem>(sql).FirstOrDefault();
                // price_list_value falls back to marketplace_price_value when it is 0, so 0 with a
                // marketplace price of 150 gives 150. total_point is the per-item reward_value, or
                // 0 when no entry matched. The image becomes a PNG data URI from the attachment
                // bytes, or an empty string when there are none.
                itemcartViewsLst.Add(new itemcartView()
                {
                    id= item.id,
                    price_list_value = item.price_list_value == 0 ? item.marketplace_price_value : item.price_list_value,
                    item_full_title= item.item_full_title,
                    title= item.title,
                    quantity= item.quantity,
                    total_point= marketPlaceItem != null ? marketPlaceItem.reward_value : 0,
                    image = item.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(item.file_data) :""
                });

            }

            // The list keeps the order returned by the cart query, which has no ORDER BY.
            return itemcartViewsLst;
        }
    }
}

/*
 * Keeps a person's product cart in the mywallet_product_cart table and turns it into a reward
 * redemption order. The SQL properties serve the Dapper base repository's generic select, count,
 * insert, update and delete. The other methods use hand-built SQL to add or edit cart lines,
 * change quantities, list lines with name, price and image, total the cost per reward type, check
 * mywallet_account balances, and place the order. Several queries take the person from
 * CurrentProfile.LoginUser instead of a parameter, so they only see the logged-in user's cart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SynoTo.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MyWallet.Product;
using System.Data;
using SynoTo;
using Dapper;
using log4net;
using System.Transactions;
using SynoTo.Data;

namespace SELMELIN.Data.Repositories.Classes.MyWallet.Product {
    public class MyWalletProductCartRepository : DapperRepository<MyWalletProductCart> {

        public MyWalletProductCartRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) {
        }

        public MyWalletProductCartRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) {
        }

        /// <summary>
        /// The braced tokens are placeholders for the filter, sort and paging clauses, so a caller
        /// can narrow or page the cart rows without writing its own SQL.
        /// </summary>
        public override string selectSql { get { return "SELECT	* FROM mywallet_product_cart {where} {orderby} {page_offset} {page_limit};"; } }

        public override string countSql { get { return "SELECT count(id) FROM mywallet_product_cart {where};"; } }

        /// <summary>
        /// qty and total_qty are always written as 1, whatever the model holds, so every new cart
        /// line starts with one unit. RETURNING sends back the stored row, including the id the
        /// database assigned.
        /// </summary>
        public override string insertSql {
            get {
                return
                    @"INSERT INTO mywallet_product_cart(product_id, rewardtype_id, person_id, rewardtype_name, qty, total_qty, create_date, create_user, last_update, last_user, company_id, is_deleted)
						VALUES (:product_id, :rewardtype_id,  :person_id, :rewardtype_name, 1, 1, :create_date, :create_user, :last_update, :last_user, :company_id, :is_deleted)
                        RETURNING id,product_id, rewardtype_id, person_id, rewardtype_name, qty, total_qty, create_date, create_user, last_update, last_user, company_id, is_deleted;";
            }
        }

        /// <summary>
        /// Rows are matched by id. create_date, create_user and company_id are not in the SET list,
        /// so an update never changes who created the line or which company owns it.
        /// </summary>
        public override string updateSql {
            get {
                return @"UPDATE mywallet_product_cart 
                            SET 
                                product_id=:product_id, 
                                rewardtype_id=:rewardtype_id, 
                                person_id=:person_id,
                                rewardtype_name=:rewardtype_name, 
                                qty=:qty, 
                                total_qty=:total_qty,
                                last_update=:last_update, 
                                last_user=:last_user, 
                                is_deleted=:is_deleted
                         WHERE id=:id
                            RETURNING id,product_id, rewardtype_id, person_id, rewardtype_name, qty, total_qty, create_date, create_user, last_update, last_user, company_id, is_deleted;";
            }
        }

        /// <summary>
        /// Removes the row outright; it does not just set is_deleted.
        /// </summary>
        public override string deleteSql { get { return @"DELETE FROM mywallet_product_cart WHERE id=:id;"; } }


        /// <summary>
        /// An id of 0 marks a new cart line, which is inserted; any other id updates that row. The
        /// result is built from the row the database returns, so a new line comes back with its
        /// assigned id and qty 1.
        /// </summary>
        public MyWalletProductCartDetail UpsertProductInCart(MyWalletProductCartDetail data, int personID, int companyID)
        {
            MyWalletProductCart d = new MyWalletProductCart();

            if (data.id == 0)
            {
                // Every audit field is set here, so values sent in by the caller for these fields
                // are ignored on insert.
                data.person_id = personID;
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;

                d = new MyWalletProductCart(data);
                d = Insert(d);
            }
            else
            {
                // An update refreshes only the last-change stamp; the creation fields keep their
                // stored values because updateSql does not write them.
                data.last_update = DateTime.Now;
                data.last_user = personID;
                d = new MyWalletProductCart(data);
                d = Update(d);
            }
            return new MyWalletProductCartDetail(d);
        }

        /// <summary>
        /// Returns the id it was given, not the number of rows deleted. An id of 0 runs no SQL, and
        /// an id with no matching row still comes back unchanged.
        /// </summary>
        public int DeleteProductFromCart(int id)
        {
            string sql = string.Empty;

            if (id != 0)
            {
                sql = string.Format(@"Delete from mywallet_product_cart WHERE id = {0};", id);
                ExecuteQuery(sql);
            }
            return id;
        }

        /// <summary>
        /// Lists the logged-in person's active cart lines in the given company, ordered by id. The
        /// inner joins drop any line whose product is missing or that has no active redemption
        /// price for its reward type.
        /// </summary>
        public List<MyWalletProductCart> GetMarketplaceProductCartList(int CompanyID)
        {
            // Here total_qty holds the line cost, not a quantity. A price of 50 with qty 3 gives
            // 150. Format slot {0} is the company and {1} is the current person.
            string sql = string.Format(@"select mywallet_product_cart.id, mywallet_product_cart.product_id, mywallet_product.name, mywallet_product_cart.qty, 
                                           (mywallet_product_redemption_price.value * mywallet_product_cart.qty) as total_qty, mywallet_product_redemption_price.value as redemption_price_value,
                                           mywallet_product_cart.rewardtype_name
                                           from mywallet_product_cart
                                           inner join mywallet_product on mywallet_product.id = mywallet_product_cart.product_id
                                           inner join mywallet_product_redemption_price on mywallet_product_redemption_price.product_id = mywallet_product_cart.product_id
                                           and mywallet_product_redemption_price.rewardtype_id = mywallet_product_cart.rewardtype_id
                                           where mywallet_product_redemption_price.is_deleted = false and mywallet_product_cart.is_deleted = false and 
                                           mywallet_product_cart.person_id = {1} and mywallet_product_cart.company_id = {0}
                                           order by id asc;", CompanyID, CurrentProfile.LoginUser.person_id);
            List<MyWalletProductCart> listres = QueryContext<MyWalletProductCart>(sql).ToList();

            // Loads the company's flag-10 attachments in one query and matches them to products in
            // memory, instead of querying once per cart line.
            string sql2 = string.Format(@"select product_id, file_data from mywallet_product_attachment where company_id = {0} and flag = 10;", CompanyID);
            List<MyWalletProductAttachment> AttachmentList = QueryContext<MyWalletProductAttachment>(sql2).ToList();

            List<MyWalletProductCart> reslist = new List<MyWalletProductCart>();
            
            // ToList never returns null, so this check always passes; an empty cart gives an empty
            // list.
            if (listres != null)
            {
                foreach (var cat in listres)
                {
                    // Takes the first attachment found for the product. When a product has several
                    // flag-10 attachments, which one is used depends on the order the query
                    // returns.
                    MyWalletProductAttachment att = AttachmentList.Where(x => x.product_id == cat.product_id).Select(s => new MyWalletProductAttachment
                    {
                        file_data = s.file_data != null ? s.file_data : null
                    }).FirstOrDefault();

                    reslist.Add(new MyWalletProductCart
                    {
                        id = cat.id,
                        product_id = cat.product_id,
                        name = cat.name,
                        qty = cat.qty,
                        total_qty = cat.total_qty,
                        redemption_price_value = cat.redemption_price_value,
                        rewardtype_name = cat.rewardtype_name,
                        image = att != null && att.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(att.file_data) : ""
                    });
                }
            }
            return reslist;
        }

        /// <summary>
        /// Adds value to the stored qty. A negative value lowers it: qty 2 with value -1 gives 1.
        /// Nothing here stops qty from reaching zero or going below. Returns the id, and id 0 skips
        /// the update.
        /// </summary>
        public int UpdateProductQtyInCart(int id, int value)
        {
            string sql = string.Empty;

            if (id != 0)
            {
                sql = string.Format(@"Update mywallet_product_cart set qty = (qty+{1}) WHERE id = {0};", id, value);
                ExecuteQuery(sql);
            }
            return id;
        }
        /// <summary>
        /// Returns 1 if any cart row exists for this product, company and person, and 0 if none
        /// does. Rows marked is_deleted are counted too, because the query does not check that
        /// flag.
        /// </summary>
        public int GetCartProductByID(int productid, int companyid,int personID)
        {
            MyWalletProductCart result = new MyWalletProductCart();
            string sql = string.Format(@"select * from mywallet_product_cart 
                                           where product_id = {0} AND company_id = {1} and person_id = {2};", productid, companyid, personID);
            result = QueryContext<MyWalletProductCart>(sql).FirstOrDefault();
            if(result==null)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        /// <summary>
        /// Gives one row per reward type name with the summed cost in total_qty. Two lines of one
        /// type, 2 at 50 and 1 at 30, sum to 130. Only the price rows are filtered on is_deleted.
        /// </summary>
        public List<MyWalletProductCart> GetTotalCartPrice(int CompanyID)
        {
            string sql = string.Format(@"select mywallet_product_cart.rewardtype_name, sum((mywallet_product_redemption_price.value * mywallet_product_cart.qty)) as total_qty
                                           from mywallet_product_cart
                                           inner join mywallet_reward_type on mywallet_reward_type.id = mywallet_product_cart.rewardtype_id
                                           inner join mywallet_product_redemption_price on mywallet_product_redemption_price.product_id = mywallet_product_cart.product_id 
                                           and mywallet_product_redemption_price.rewardtype_id = mywallet_product_cart.rewardtype_id
                                           where mywallet_product_redemption_price.is_deleted = false and mywallet_product_cart.person_id = {1} and mywallet_product_cart.company_id = {0}
                                           group by mywallet_product_cart.rewardtype_name
                                           order by mywallet_product_cart.rewardtype_name ASC;", CompanyID,CurrentProfile.LoginUser.person_id);
            return QueryContext<MyWalletProductCart>(sql).ToList();
        }
        
        /// <summary>
        /// Returns true only when the current person has at least one active account row and each
        /// reward type in the cart has an account whose balance covers that type's total. With no
        /// account rows it returns false even if the cart is empty.
        /// </summary>
        public bool GetAccountDetailByID(int CompanyID)
        {
            // The aliases reuse cart fields: rewardtype_id holds the account's reward type and
            // redemption_price_value holds its balance.
            string sql = string.Format(@"select user_id as person_id, reward_type as rewardtype_id, total_reward_balance as redemption_price_value 
                                           from mywallet_account where user_id = {1} and company_id = {0} and is_deleted = false;",CompanyID,CurrentProfile.LoginUser.person_id);
            List<MyWalletProductCart> Listcart = QueryContext<MyWalletProductCart>(sql).ToList();

            string sql2 = string.Format(@"select mywallet_product_cart.rewardtype_id, sum((mywallet_product_redemption_price.value * mywallet_product_cart.qty)) as total_qty
                                           from mywallet_product_cart
                                           inner join mywallet_reward_type on mywallet_reward_type.id = mywallet_product_cart.rewardtype_id
                                           inner join mywallet_product_redemption_price on mywallet_product_redemption_price.product_id = mywallet_product_cart.product_id 
                                           and mywallet_product_redemption_price.rewardtype_id = mywallet_product_cart.rewardtype_id
                                           where mywallet_product_redemption_price.is_deleted = false and mywallet_product_cart.person_id = {1} and mywallet_product_cart.company_id = {0}
                                           group by mywallet_product_cart.rewardtype_id
                                           order by mywallet_product_cart.rewardtype_id ASC;", CompanyID, CurrentProfile.LoginUser.person_id);
            List<MyWalletProductCart> Listcardtoupdatetotalqty = QueryContext<MyWalletProductCart>(sql2).ToList();

            if (Listcart.Count > 0)
            {
                int count = 0;
                for (int i=0;i< Listcardtoupdatetotalqty.Count;i++)
                {
                    var resultset = Listcart.Where(x =>
                     x.rewardtype_id == Listcardtoupdatetotalqty[i].rewardtype_id
                     ).Select(s => new MyWalletProductCart()
                     {
                         redemption_price_value = s.redemption_price_value
                     }).FirstOrDefault();
                    // A reward type with a balance below its cart total counts as a shortfall. So
                    // does a reward type with no account row at all. Balance 100 against a total
                    // of 130 adds one.
                    if (resultset!=null)
                    {
                        if (resultset.redemption_price_value < Listcardtoupdatetotalqty[i].total_qty)
                        {
                            count++;
                        }
                    }
                    else
                    {
                        count++;
                    }
                }
                // Any single shortfall rejects the cart. An empty cart query runs the loop zero
                // times and returns true.
                if (count > 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Charges the cart per reward type, then empties the person's cart in that company. It
        /// returns true only after every balance update and the cart delete have changed rows. The
        /// person comes from the parameter here, not from CurrentProfile.
        /// </summary>
        public bool placeorder(int companyid, int personid)
        {
            string sql = string.Format(@"select mywallet_product_cart.rewardtype_id, sum((mywallet_product_redemption_price.value * mywallet_product_cart.qty)) as total_qty
                                           from mywallet_product_cart
                                           inner join mywallet_reward_type on mywallet_reward_type.id = mywallet_product_cart.rewardtype_id
                                           inner join mywallet_product_redemption_price on mywallet_product_redemption_price.product_id = mywallet_product_cart.product_id 
                                           and mywallet_product_redemption_price.rewardtype_id = mywallet_product_cart.rewardtype_id
                                           where mywallet_product_redemption_price.is_deleted = false and mywallet_product_cart.person_id = {1} and mywallet_product_cart.company_id = {0}
                                           group by mywallet_product_cart.rewardtype_id
                                           order by mywallet_product_cart.rewardtype_id ASC;", companyid, personid);
            List<MyWalletProductCart> Listcart = QueryContext<MyWalletProductCart>(sql).ToList();

            // An empty cart produces no totals and returns false without opening a transaction.
            if (Listcart.Count>0)
            {
                // BeginTransaction needs an open connection, so the connection is opened first.
                EnsureOpenConnection();
                using (var transaction = context.conn.BeginTransaction())
                {
                    // The balance >= total condition makes the update change no rows when the
                    // balance is too small. An account holding 100 against a total of 130 is left
                    // unchanged.
                    sql = @"Update mywallet_account set total_reward_balance = (total_reward_balance-:total) WHERE reward_type = :rewardtype AND user_id = :person AND total_reward_balance >= :total;";
                    for (int i=0;i<Listcart.Count;i++)
                    {
                        // A zero row count means a missing account or too little balance for this
                        // reward type. The method returns false before Commit, and the transaction
                        // is disposed uncommitted.
                        if (context.conn.Execute(sql, new { total = Listcart[i].total_qty, rewardtype = Listcart[i].rewardtype_id, person = personid }) == 0) return false;
                    }
                    string sql2 = string.Format(@"Delete from mywallet_product_cart where person_id = {0} AND company_id = {1};", personid, companyid);
                    // Deleting zero cart rows is also treated as failure, so Commit runs only
                    // after every deduction and the cart removal have taken effect.
                    if (ExecuteQuery(sql2) == 0) return false;
                    transaction.Commit();
                    return true;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the raw active cart rows for the given company and person. qty and total_qty are
        /// the stored values, not the price-based totals computed by the join queries above.
        /// </summary>
        public List<MyWalletProductCart> CartTotal(int CompanyID, int personID)
        {
            string sql = string.Format(@"select * from mywallet_product_cart where company_id ={0} and person_id = {1} and is_deleted = false;", CompanyID,personID);
            return QueryContext<MyWalletProductCart>(sql).ToList();
        }


    }
}

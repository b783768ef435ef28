/*
 * Saves, soft-deletes and reads gift order rows in market_place_gift_order. The SQL properties
 * supply the templates the base repository runs for its generic operations. UpsertGifts chooses
 * between them: a zero id sends a new row through Insert, and any other id goes through Update.
 * Both paths wrap the detail object in a Giftorders for the write and wrap the returned row back
 * into a GiftordersDetail. DeleteGifts and Getgiftsdata build their own SQL and bypass the
 * templates.
 */
using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.MarketplaceNew.Giftitem;
using System;
using System.Linq;
using System.Runtime;
using Newtonsoft.Json.Linq;

namespace SELMELIN.Data.Repositories.Classes.Marketplacenew.Giftrepo
{
    public class GiftOrderRepository : DapperRepository<Giftorders>
    {
        public GiftOrderRepository(string connstr, string providerName, string keyColumn) :
           base(connstr, providerName, keyColumn)
        { }

        public GiftOrderRepository(DapperContext ctx, string keyColumn) :
                base(ctx, keyColumn)
        { }

        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM market_place_gift_order {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get { return "SELECT count(id) FROM market_place_gift_order {where};"; }
        }

        public override string insertSql
        {
            get
            {
                // Item_ID, title and default_price are absent here, so on a new row they keep
                // whatever the table supplies until an update writes them.
                return @"INSERT INTO market_place_gift_order(points,gift_id,create_date,create_user,last_update,last_user,company_id,is_deleted,quantity,order_id,Isactive)
						VALUES (:points,:gift_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:quantity,:order_id,:Isactive)
                        RETURNING id,points,gift_id,create_date,create_user,last_update,last_user,company_id,is_deleted,quantity,order_id,Isactive;";
            }
        }

        public override string updateSql
        {
            get
            {
                // last_update is bound from the object here, unlike the insert, which takes now().
                return @"UPDATE market_place_gift_order 
                            SET points=:points, gift_id=:gift_id ,last_update =:last_update,last_user =:last_user,order_id=:order_id,quantity=:quantity,IsActive=:IsActive,Item_ID=:Item_ID,title=:title,default_price=:default_price
                         WHERE id=:id
                            RETURNING id,points,Item_ID,gift_id,create_date,create_user,last_update,last_user,company_id,is_deleted,quantity,order_id,IsActive,title,default_price;";
            }
        }

        public override string deleteSql
        {
            get { return "DELETE FROM market_place_gift_order WHERE id=:id;"; }
        }
        /// <summary>
        /// The audit fields are stamped on the caller's object itself, so it still holds them after
        /// the call. On insert, create_date and last_update are not read because the SQL uses
        /// now(); the DateTime.Now value matters only on the update path.
        /// </summary>
        public GiftordersDetail UpsertGifts(GiftordersDetail data, int personID, int companyID)
        {
            Giftorders giftsR = new Giftorders();

            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                giftsR = new Giftorders(data);
                giftsR = Insert(giftsR);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                giftsR = new Giftorders(data);
                giftsR = Update(giftsR);
            }



            return new GiftordersDetail(giftsR);
        }

        public int DeleteGifts(int id)
        {
            string query = string.Empty;
            if (id != 0)
            {
                // Sets is_deleted instead of removing the row, so the deleteSql template is not
                // used. The given id is returned whether or not any row matched, and an id of zero
                // does nothing.
                query = string.Format("UPDATE market_place_gift_order SET is_deleted = true WHERE id = {0};", id);

                ExecuteQuery(query);
            }

            return id;
        }

        public GiftordersDetail Getgiftsdata(int id, int companyID)
        {
            try
            {
                GiftordersDetail gifts = new GiftordersDetail();
                if (id > 0)
                {
                    // The row is chosen by id alone, so soft-deleted orders are returned too. An
                    // id of zero or less yields an empty GiftordersDetail, no match yields null,
                    // and any exception is logged and also yields null.
                    string sqlString = @"SELECT c.* FROM market_place_gift_order c WHERE id = " + id;
                    gifts = QueryContext<GiftordersDetail>(sqlString).FirstOrDefault();

                }
                return gifts;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:GiftOrderRepository:Getgiftsdata", "id: " + id);
                return null;
            }
        }
    }
}

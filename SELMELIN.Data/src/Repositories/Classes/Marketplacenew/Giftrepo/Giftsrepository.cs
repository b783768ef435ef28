/*
 * Manages gift catalogue entries and reads a person's reward points. Writes go to
 * market_place_gifts, while the select and count templates read marketplace_gift_view. UpsertGifts
 * inserts or updates a gift depending on whether its id is zero. It then ties an already stored
 * attachment to the gift by writing the saved gift id into marketplace_gift_attachment. The points
 * methods sum rows in mywallet_balance, and Getrewardbyuser also subtracts the points of the
 * person's live gift orders; each read method logs exceptions and returns null or 0.
 */
using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.MarketplaceNew.Giftitem;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using SELMELIN.POCOs.MarketplaceNew;

namespace SELMELIN.Data.Repositories.Classes.Marketplacenew.Giftrepo
{
    public class Giftsrepository : DapperRepository<Gifts>
    {
       public Giftsrepository(string connstr, string providerName, string keyColumn) :
           base(connstr, providerName, keyColumn)
       { }

       public Giftsrepository(DapperContext ctx, string keyColumn) :
               base(ctx, keyColumn)
       { }


       public override string selectSql
       {
           get
           {
               return @"SELECT	* FROM marketplace_gift_view {where} {orderby} {page_offset} {page_limit};";
           }
       }

       public override string countSql
       {
           get { return "SELECT count(id) FROM marketplace_gift_view {where};"; }
       }

       public override string insertSql
       {
           get
           {
               return @"INSERT INTO market_place_gifts(name,points,create_date,create_user,last_update,last_user,company_id,is_deleted,reward_type_id,isactive)
						VALUES (:name,:points,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:reward_type_id,:isactive)
                        RETURNING id,name,points,create_date,create_user,last_update,last_user,company_id,is_deleted,reward_type_id,isactive;";
           }
       }

       public override string updateSql
       {
           get
           {
               return @"UPDATE market_place_gifts 
                            SET name=:name,points=:points,last_update=:last_update,last_user=:last_user,reward_type_id=:reward_type_id,isactive=:isactive
                         WHERE id=:id
                            RETURNING id,name,points,create_date,create_user,last_update,last_user,company_id,is_deleted,reward_type_id,isactive;";
           }
       }

       public override string deleteSql
       {
           get { return "DELETE FROM market_place_gifts WHERE id=:id;"; }
       }
       /// <summary>
       /// The create fields are set only for a zero id. On update the statement leaves company_id,
       /// create_date, create_user and is_deleted as stored.
       /// </summary>
       public GiftsDetail UpsertGifts(GiftsDetail data, int personID, int companyID)
       {
           Gifts giftsR = new Gifts();

           if (data.id == 0)
           {
               data.company_id = companyID;
               data.create_date = DateTime.Now;
               data.create_user = personID;
               data.last_update = DateTime.Now;
               data.last_user = personID;
               data.is_deleted = false;
               giftsR = new Gifts(data);
               giftsR = Insert(giftsR);
           }
           else
           {
               data.last_update = DateTime.Now;
               data.last_user = personID;
               giftsR = new Gifts(data);
               giftsR = Update(giftsR);
           }

           // Runs after the save so that giftsR.id holds the new id on insert; an attachment_id of
           // zero skips the link, and the attachment's audit columns are left untouched.
           if (data.attachment_id != 0)
           {
               string sqlString = string.Format(@"UPDATE marketplace_gift_attachment SET gift_id = {0} WHERE id = {1};", giftsR.id, data.attachment_id);
               ExecuteQuery(sqlString);
           }

           return new GiftsDetail(giftsR);
       }

       public int DeleteGifts(int id)
       {
           string query = string.Empty;
           if (id != 0)
           {
               query = string.Format("UPDATE market_place_gifts SET is_deleted = true WHERE id = {0};", id);

               ExecuteQuery(query);
           }

           return id;
       }

       public GiftsDetail Getgiftsdata(int id, int companyID)
       {
           try
           {
               GiftsDetail gifts = new GiftsDetail();
               if (id > 0)
               {
                   // Reads the base table, not the view, and filters by id alone, so soft-deleted
                   // gifts are returned too. Ids of zero or less give an empty GiftsDetail, and no
                   // match gives null.
                   string sqlString = @"SELECT c.* FROM market_place_gifts c WHERE id = " + id;
                   gifts = QueryContext<GiftsDetail>(sqlString).FirstOrDefault();

               }
               return gifts;
           }
           catch (Exception ex)
           {
               ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:Giftsrepository:Getgiftsdata", "id: " + id);
               return null;
           }
       }


       public List<GiftlistDto> GetgiftsList(int companyID)
       {
           try
           {
               List<GiftlistDto> gifts = new List<GiftlistDto>();
               if (companyID > 0)
               {
                   // Lists every gift of the company, deleted and inactive ones included; a
                   // companyID of zero or less gives an empty list, while an exception gives null.
                   string sqlString = @"SELECT c.* FROM market_place_gifts c WHERE company_id = " + companyID;
                   gifts = QueryContext<GiftlistDto>(sqlString).ToList();

               }
               return gifts;
           }
           catch (Exception ex)
           {
               ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:Giftsrepository:GetgiftsList", "companyID: " + companyID);
               return null;
           }
       }

        /// <summary>
        /// The balance is total wallet credit minus the points spent on this person's gift orders
        /// that are not deleted. For example, 500 in the wallet and 120 spent on orders gives 380.
        /// </summary>
        public int Getrewardbyuser(int person_id)
        {
            try
            {
                int points = 0;
              
                if (person_id != 0)
                {

                    // Both sums are read as text and parsed with Convert.ToInt32, which gives 0
                    // for null and throws on text that is not a whole number; the catch block then
                    // returns 0.
                    string sqlString = @"Select sum(balance_value)  as id from mywallet_balance where  wallet_id = " + person_id;

                    string  currentbalance = QueryContext<string>(sqlString).FirstOrDefault();
                    // "is not true" keeps rows whose is_deleted is false or null, and orders are
                    // matched to the person through create_user.
                    string sqlString1 = @"Select sum(points)  as id from market_place_gift_order where is_deleted is not true and create_user = " + person_id;
                    string order = QueryContext<string>(sqlString1).FirstOrDefault();
                    // With wallet rows but no live orders, the order sum is null and the wallet
                    // total is returned as is, so 500 gives 500. A null wallet sum also lands in
                    // the else branch and yields 0 even when orders exist.
                    if(currentbalance!=null && order!=null)
                    {
                        points = Convert.ToInt32(currentbalance) - Convert.ToInt32(order);
                    }
                    else
                    {
                        points = Convert.ToInt32(currentbalance);
                    }

                }
                return points;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetPeopleByCompanyID", "Error");
                return 0;
            }
        }

        /// <summary>
        /// Gives the wallet total alone, with no gift orders subtracted; a null sum parses as 0,
        /// and a person_id of 0 returns 0 without a query.
        /// </summary>
        public int GetAllrewardbyuser(int person_id)
        {
            try
            {
                int points = 0;

                if (person_id != 0)
                {

                    string sqlString = @"Select sum(balance_value)  as id from mywallet_balance where  wallet_id = " + person_id;

                    points =Convert.ToInt32( QueryContext<string>(sqlString).FirstOrDefault());
                   



                }
                return points;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetPeopleByCompanyID", "Error");
                return 0;
            }
        }

        public string GetdefaltPerson(int person_id)
        {
            try
            {
                string pharmacy_name = "" ;

                if (person_id != 0)
                {

                    // Follows the person's default_pharmacy_id to the mobile_app_poi row and
                    // returns its name. A person_id of 0 gives an empty string, while no default
                    // or no matching row gives null.
                    string sqlString = @"Select m.name as first_name from person p join mobile_app_poi m on m.id = p.default_pharmacy_id where p.person_id = " + person_id;

                    pharmacy_name = QueryContext<string>(sqlString).FirstOrDefault();

                }
                return pharmacy_name;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:personManager:GetPeopleByCompanyID", "Error");
                return null;
            }
        }
    }
}

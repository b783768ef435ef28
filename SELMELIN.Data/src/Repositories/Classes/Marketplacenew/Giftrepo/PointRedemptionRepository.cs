/*
 * Records point redemptions in market_place_points_redemption: points spent, the remaining
 * balance, the chosen gift, and delivery details such as address, pharmacy and contact fields.
 * UpsertPointRedemption inserts when the id is zero and updates otherwise, stamping the audit
 * fields first, and returns the stored row as a PointRedemptionDetail. The other methods build
 * their own SQL, and the read methods log exceptions and return null or 0. Getgiftsdata and
 * GetgiftsList read redemption rows into gift types, so Dapper fills only the properties whose
 * names match the returned columns.
 */
using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.MarketplaceNew.Giftitem;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;

namespace SELMELIN.Data.Repositories.Classes.Marketplacenew.Giftrepo
{
    public class PointRedemptionRepository : DapperRepository<PointRedemption>
    {
        public PointRedemptionRepository(string connstr, string providerName, string keyColumn) :
           base(connstr, providerName, keyColumn)
        { }

        public PointRedemptionRepository(DapperContext ctx, string keyColumn) :
                base(ctx, keyColumn)
        { }

        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM market_place_points_redemption {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get { return "SELECT count(id) FROM market_place_points_redemption {where};"; }
        }

        public override string insertSql
        {
            get
            {
                // Every field, including is_deleted and isactive, is bound from the object, except
                // the two dates, which come from now().
                return @"INSERT INTO market_place_points_redemption(points,balance_points,create_date,create_user,last_update,last_user,company_id,is_deleted,reward_type_id,person_id,isactive,gift_id,address_id,delivery_type_id,default_pharmacy_id,address,name,post_code,mobile,surname)
						VALUES (:points,:balance_points,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:reward_type_id,:person_id,:isactive,:gift_id,:address_id,:delivery_type_id,:default_pharmacy_id,:address,:name,:post_code,:mobile,:surname)
                        RETURNING id,points,balance_points,create_date,create_user,gift_id,last_update,last_user,company_id,is_deleted,reward_type_id,person_id,isactive,address_id,delivery_type_id,default_pharmacy_id,address,name,post_code,mobile,surname;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Nearly every column is overwritten, so an update must carry the full record;
                // empty fields on the object are written as null. company_id, the create fields
                // and is_deleted are not changed.
                return @"UPDATE market_place_points_redemption 
                            SET points=:points, balance_points=:balance_points ,last_update =:last_update,last_user =:last_user,person_id=:person_id,reward_type_id=:reward_type_id,isactive=:isactive,gift_id=:gift_id,address_id=:address_id,delivery_type_id=:delivery_type_id,default_pharmacy_id=:default_pharmacy_id,address=:address,name=:name,post_code=:post_code,mobile=:mobile,surname=:surname
                         WHERE id=:id
                            RETURNING id,points,gift_id,balance_points,create_date,create_user,last_update,last_user,company_id,is_deleted,reward_type_id,person_id,isactive,address_id,delivery_type_id,default_pharmacy_id,address,name,post_code,mobile,surname;";
            }
        }

        public override string deleteSql
        {
            get { return "DELETE FROM market_place_points_redemption WHERE id=:id;"; }
        }
        /// <summary>
        /// The audit fields are written onto the caller's object. On update only last_update and
        /// last_user are set here, since the update statement does not write company_id, the create
        /// fields or is_deleted.
        /// </summary>
        public PointRedemptionDetail UpsertPointRedemption(PointRedemptionDetail data, int personID, int companyID)
        {
            PointRedemption pointRedemptionR = new PointRedemption();

            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                pointRedemptionR = new PointRedemption(data);
                pointRedemptionR = Insert(pointRedemptionR);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                pointRedemptionR = new PointRedemption(data);
                pointRedemptionR = Update(pointRedemptionR);
            }



            return new PointRedemptionDetail(pointRedemptionR);
        }

        public int DeleteGifts(int id)
        {
            string query = string.Empty;
            if (id != 0)
            {
                // Marks the redemption deleted instead of removing it, and returns the given id
                // whether or not a row matched.
                query = string.Format("UPDATE market_place_points_redemption SET is_deleted = true WHERE id = {0};", id);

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
                    // Matches by id alone, so deleted redemptions are returned too. Ids of zero or
                    // less give an empty GiftsDetail, and no match gives null.
                    string sqlString = @"SELECT c.* FROM market_place_points_redemption c WHERE id = " + id;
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
                    // Lists every redemption of the company, deleted ones included, as GiftlistDto
                    // items; a companyID of zero or less gives an empty list.
                    string sqlString = @"SELECT c.* FROM market_place_points_redemption c WHERE company_id = " + companyID;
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

        public int Getrewardbyuser(int person_id)
        {
            try
            {
                int points = 0;

                if (person_id != 0)
                {

                    // Returns only the wallet sum, read directly as an int; unlike
                    // Giftsrepository.Getrewardbyuser, no gift-order points are subtracted.
                    string sqlString = @"Select sum(balance_value)  as id from mywallet_balance where  wallet_id = " + person_id;

                    points = QueryContext<int>(sqlString).FirstOrDefault();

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
                string pharmacy_name = "";

                if (person_id != 0)
                {

                    // Same lookup as in Giftsrepository: the name of the POI set as the person's
                    // default pharmacy. It gives an empty string for a person_id of 0 and null
                    // when nothing matches.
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

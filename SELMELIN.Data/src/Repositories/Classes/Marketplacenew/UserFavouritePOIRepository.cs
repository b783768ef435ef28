/*
 * Keeps a person's favourite points of interest in user_favorite_poi and lists them with their
 * names and locations. UpsertUserFavouritePOI inserts a row when the id is zero, otherwise updates
 * it, and returns the stored row as a detail object. GetUserFavouritePOI joins the favourites to
 * mobile_app_poi and flags which one is the person's default pharmacy.
 */
using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.MarketplaceNew;
using SELMELIN.POCOs.Profile;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;

namespace SELMELIN.Data.Repositories.Classes.Marketplacenew
{
    public class UserFavouritePOIRepository : DapperRepository<UserFavouritePOI>
    {
        public UserFavouritePOIRepository(string connstr, string providerName, string keyColumn) :
           base(connstr, providerName, keyColumn)
        { }

        public UserFavouritePOIRepository(DapperContext ctx, string keyColumn) :
               base(ctx, keyColumn)
        { }

        public override string countSql
        {
            get { return "SELECT count(id) FROM user_favorite_poi {where};"; }           
        }

        public override string deleteSql
        {
            get { return "DELETE FROM user_favorite_poi WHERE id=:id;"; }          
        }

        public override string insertSql
        {
            get
            {
                return @"INSERT INTO user_favorite_poi(poi_id,person_id,order_no,create_date,create_user,last_update,last_user,company_id,is_deleted,active)
						VALUES (:poi_id,:person_id,:order_no,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:active)
                        RETURNING id,poi_id,person_id,order_no,create_date,create_user,last_update,last_user,company_id,is_deleted,active;";
            }
        }

        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM user_favorite_poi {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string updateSql
        {
            get
            {
                // is_deleted is written from the object, so this update path can both remove and
                // restore a favourite.
                return @"UPDATE user_favorite_poi 
                            SET 
                                poi_id=:poi_id,
                                person_id=:person_id,
                                order_no=:order_no,
                                last_update=:last_update, 
                                last_user=:last_user, 
                                is_deleted=:is_deleted,
                                active=:active
                         WHERE id=:id
                            RETURNING id, poi_id, person_id, order_no, create_date, create_user, last_update, last_user, company_id, is_deleted, active;";
            }
        }

        /// <summary>
        /// All assignments below act on the caller's object, which keeps the stamped values after
        /// the call.
        /// </summary>
        public UserFavouritePOIDetail UpsertUserFavouritePOI(UserFavouritePOIDetail data, int personID, int companyID)
        {
            UserFavouritePOI UserFavouriteRO = new UserFavouritePOI();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                UserFavouriteRO = new UserFavouritePOI(data);
                UserFavouriteRO = Insert(UserFavouriteRO);
            }
            else
            {
                // The update statement writes none of create_date, create_user or company_id, so
                // these values do not reach the row; from this block only last_update and
                // last_user are stored.
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.company_id = companyID;
                data.last_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                UserFavouriteRO = new UserFavouritePOI(data);
                UserFavouriteRO = Update(UserFavouriteRO);
            }

            return new UserFavouritePOIDetail(UserFavouriteRO);
        }

        public List<FavouritePharmacyVM> GetUserFavouritePOI(int personID, int companyID)
        {
            // The returned id is the POI id, not the favourite row id. Favourites whose POI row is
            // missing or deleted are dropped. is_default is true when the person's
            // default_pharmacy_id equals that POI. For example, favourites for POI 7 (order_no 1)
            // and POI 9 (order_no 2) with default 9 come back as 7 false, then 9 true.
            var sqlStrings = string.Format(@"SELECT 
	                                            UFP.poi_id AS id, UFP.order_no,
	                                            MAP.name, MAP.location,
	                                            (SELECT CASE WHEN COUNT(*) > 0 THEN TRUE ELSE FALSE END FROM person WHERE person_id = {0} AND default_pharmacy_id = UFP.poi_id) AS is_default
                                            FROM user_favorite_poi UFP
                                            INNER JOIN mobile_app_poi MAP
                                            ON MAP.id = UFP.poi_id
                                            WHERE UFP.person_id = {0} AND UFP.company_id = {1} AND UFP.is_deleted = false AND MAP.is_deleted = false
                                            ORDER BY UFP.order_no;", personID, companyID);
            return base.QueryContext<FavouritePharmacyVM>(sqlStrings).ToList();
        }
    }
}

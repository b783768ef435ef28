/*
 * Stores which person administers which point of interest, one mobile_app_POI_admin row per link.
 * The SQL properties feed the generic DapperRepository, UpsertMobileAppPOIAdmin stamps audit
 * fields and picks insert or update by id, and GetAdminPOIId finds a person's current link while
 * skipping soft-deleted rows.
 */
using System;
using System.Linq;
using SynoTo.Data.Dapper;
using Dapper;
using SELMELIN.POCOs.MobileApp;
using SELMELIN.Utilities;

namespace SELMELIN.Data.Repositories.Classes.MobileApp
{
    public class MobileAppPOIAdminRepository : DapperRepository<MobileAppPOIAdmin>
    {
        public MobileAppPOIAdminRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }
        public MobileAppPOIAdminRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { } 

       

        #region -- Dapper Queries --
            
        #region -- Select Clause --

        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM mobile_app_POI_admin {where} {orderby} {page_offset} {page_limit};";
            }
        }

        #endregion

        #region -- Count Clause --

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mobile_app_POI_admin {where};";
            }
        }

        #endregion
            

        #region -- Insert Clause --

        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mobile_app_POI_admin(person_id,mobile_app_POI_id,create_date,create_user,last_update,last_user,company_id,is_deleted)
                VALUES (:person_id,:mobile_app_POI_id,:create_date,:create_user,:last_update,:last_user,:company_id,:is_deleted)
                RETURNING *;";
            }
        }

        #endregion
      
        #region -- Delete Clause --

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mobile_app_POI_admin WHERE id=:id;";
            }
        }

        #endregion
            
        #region -- Update Clause --

        public override string updateSql
        {
            get
            {
                // This update also writes is_deleted, so passing true through the upsert
                // soft-deletes the link; company_id and creation fields stay as inserted.
                return @"UPDATE mobile_app_POI_admin 
                              SET person_id=:person_id, 
                                mobile_app_POI_id=:mobile_app_POI_id,
                                last_update=:last_update,
                                last_user=:last_user,
                                is_deleted=:is_deleted
                           WHERE id=:id
                              RETURNING *;";
            }
        }

        #endregion


        /// <summary>
        /// id 0 inserts with company, creator and both timestamps stamped onto data; any other id
        /// updates after refreshing last_update and last_user. The returned detail is built from
        /// the row RETURNING * sends back.
        /// </summary>
        public MobileAppPOIAdminDetail UpsertMobileAppPOIAdmin(MobileAppPOIAdminDetail data, int personID, int companyID)
        {
            MobileAppPOIAdmin _result = new MobileAppPOIAdmin();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = System.DateTime.Now;
                data.create_user = personID;
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                _result = new MobileAppPOIAdmin(data);
                _result = this.Insert(_result);
            }
            else
            {
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                _result = new MobileAppPOIAdmin(data);
                _result = this.Update(_result);
            }
            return new MobileAppPOIAdminDetail(_result);
        }

         /// <summary>
         /// Filters only on person_id and is_deleted, not company, and has no ORDER BY, so when a
         /// person has several live links the database decides which comes first; with none it
         /// returns the default (null for a class).
         /// </summary>
         public MobileAppPOIAdminDetail GetAdminPOIId(int person_id)
        {
            string sql = string.Format(@"SELECT * FROM mobile_app_POI_admin WHERE person_id = {0} AND is_deleted = false;", person_id);
            return QueryContext<MobileAppPOIAdminDetail>(sql).FirstOrDefault();
        }
        #endregion
    }
}

/*
 * Stores points of interest in mobile_app_POI per company and finds them by text, by coordinates
 * or by distance. The SQL properties drive the generic insert, update and delete of
 * DapperRepository. The list methods build SQL by hand and map rows through QueryContext or, for
 * the name search, through Dapper on context.conn with a bound company id. DeleteMobileAppPOI only
 * sets is_deleted, and every list query filters such rows out. Coordinates are kept as strings, so
 * searches compare them as text and the distance search parses them to doubles in memory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SynoTo.Data.Dapper;
using Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MobileApp;
using SELMELIN.Utilities;

namespace SELMELIN.Data.Repositories.Classes.MobileApp
{
    public class MobileAppPOIRepository : DapperRepository<MobileAppPOI>
    {
        public MobileAppPOIRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }
        public MobileAppPOIRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { } 

       

        #region -- Dapper Queries --
            
        #region -- Select Clause --

        public override string selectSql
        {
            get
            {
                return @"SELECT	* FROM mobile_app_POI {where} {orderby} {page_offset} {page_limit};";
            }
        }

        #endregion

        #region -- Count Clause --

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mobile_app_POI {where};";
            }
        }

        #endregion
            

        #region -- Insert Clause --

        public override string insertSql
        {
            get
            {
                // latitude and longitude are written as supplied; the location queries below treat
                // an empty string as having no coordinates.
                return @"INSERT INTO mobile_app_POI(name, description, location, geolocation, vat_number, contacts, poi_email, relation_with_transaction, customers_responsible_contacts, create_date, create_user, last_update, last_user, company_id, is_deleted, person_name, person_phone, person_email, poi_website, person_id, user_ids, role_id, pharmacist_id,postcode,latitude,longitude)
                VALUES (:name, :description, :location, :geolocation, :vat_number, :contacts, :poi_email, :relation_with_transaction, :customers_responsible_contacts, :create_date, :create_user, :last_update, :last_user, :company_id, :is_deleted, :person_name, :person_phone, :person_email, :poi_website, :person_id, :user_ids, :role_id, :pharmacist_id,:postcode,:latitude,:longitude)
                          RETURNING *;";
            }
        }

        #endregion
      
        #region -- Delete Clause --

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mobile_app_POI WHERE id=:id;";
            }
        }

        #endregion
            
        #region -- Update Clause --

        public override string updateSql
        {
            get
            {
                // Writes is_deleted from the object, so an update can also restore a soft-deleted
                // row; company_id and creation fields are not changed.
                return @"UPDATE mobile_app_POI 
                              SET name=:name, 
                                description=:description, 
                                location=:location, 
                                geolocation=:geolocation, 
                                vat_number=:vat_number, 
                                contacts=:contacts, 
                                poi_email=:poi_email, 
                                relation_with_transaction=:relation_with_transaction, 
                                customers_responsible_contacts=:customers_responsible_contacts, 
                                last_update=:last_update, 
                                last_user=:last_user, 
                                is_deleted=:is_deleted, 
                                person_name=:person_name, 
                                person_phone=:person_phone, 
                                person_email=:person_email, 
                                poi_website=:poi_website, 
                                person_id=:person_id, 
                                user_ids=:user_ids, 
                                role_id=:role_id, 
                                pharmacist_id=:pharmacist_id,
                                postcode =:postcode,
                                latitude=:latitude,
                                longitude=:longitude
                           WHERE id=:id
                              RETURNING *;";
            }
        }

        #endregion

        /// <summary>
        /// relation_with_transaction and customers_responsible_contacts are blanked on data before
        /// either branch, so both are always stored as empty strings. Then id 0 inserts with
        /// company, creator and timestamps stamped, and any other id updates with last_update and
        /// last_user refreshed; the result is rebuilt from the returned row.
        /// </summary>
        public MobileAppPOIDetail UpsertMobileAppPOI(MobileAppPOIDetail data, int personID, int companyID,string user_ids)
        {
            data.relation_with_transaction = "";
            data.customers_responsible_contacts = "";
            MobileAppPOI _result = new MobileAppPOI();
            if (data.id == 0)
            {
                data.company_id = companyID;
                data.create_date = System.DateTime.Now;
                data.create_user = personID;
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                _result = new MobileAppPOI(data);
                _result = this.Insert(_result);
            }
            else
            {
                data.last_update = System.DateTime.Now;
                data.last_user = personID;
                _result = new MobileAppPOI(data);
                _result = this.Update(_result);
            }
            return new MobileAppPOIDetail(_result);
        }

        /// <summary>
        /// The row stays in the table with is_deleted set, so the list queries stop returning it.
        /// An id of 0 runs nothing, and the id passed in is returned whether or not a row matched.
        /// </summary>
        public int DeleteMobileAppPOI(int id)
        {
            string sql = string.Empty;
            if (id != 0)
            {
                sql = string.Format(@"UPDATE mobile_app_POI SET is_deleted = true WHERE id = {0};", id);
                this.ExecuteQuery(sql);
            }
            return id;
        }

        /// <summary>
        /// Lists people linked to the company through company_people as dropdown entries, text
        /// prefixed 'User : '; the value and text aliases come from Functions.GetDoubleQuoteString
        /// so the rows map onto Generic_DropdownListString.
        /// </summary>
        public List<Generic_DropdownListString> Get_Users_List(int company_id)
        {
            string sql = string.Format(@"select  u.person_id {1}, 'User : '|| u.username {2} FROM person u INNER JOIN company_people r ON u.person_id = r.person_id WHERE company_id = {0}", company_id,Functions.GetDoubleQuoteString("value"),Functions.GetDoubleQuoteString("text"));
            return QueryContext<Generic_DropdownListString>(sql).ToList();
        }

        /// <summary>
        /// Same dropdown shape built from the company's roles, with role ids as values and
        /// descriptions prefixed 'Role : ' as text.
        /// </summary>
        public List<Generic_DropdownListString> Get_Role_List(int company_id)
        {
            string sql = string.Format(@"select role_id {1}, 'Role : '|| description as {2} from company_role where company_id = {0}", company_id,Functions.GetDoubleQuoteString("value"),Functions.GetDoubleQuoteString("text"));
            return QueryContext<Generic_DropdownListString>(sql).ToList();
        }

        /// <summary>
        /// Builds its list from company_role for the company, with role ids as values and 'Role : '
        /// descriptions as text.
        /// </summary>
        public List<Generic_DropdownListString> Get_Pharmacist_List(int company_id)
        {
            string sql = string.Format(@"select role_id {1}, 'Role : '|| description as {2} from company_role where company_id = {0}", company_id, Functions.GetDoubleQuoteString("value"), Functions.GetDoubleQuoteString("text"));
            return QueryContext<Generic_DropdownListString>(sql).ToList();
        }

        /// <summary>
        /// Every live POI of the company, in whatever order the database returns.
        /// </summary>
        public List<MobileAppPOIDetail> GetPOIList(int companyID)
        {
            string sql = string.Format(@"SELECT * from mobile_app_POI WHERE is_deleted = false and  company_id = {0};", companyID);
            return QueryContext<MobileAppPOIDetail>(sql).ToList();
        }

        /// <summary>
        /// Selects only id and name, so other MobileAppPOIDTO properties stay at their defaults.
        /// </summary>
        public List<MobileAppPOIDTO> GetPOIListByCompanyId(int companyID)
        {
            string sql = string.Format(@"SELECT id, name from mobile_app_POI WHERE is_deleted = false and  company_id = {0};", companyID);
            return QueryContext<MobileAppPOIDTO>(sql).ToList();
        }

        /// <summary>
        /// Always limited to live POIs whose latitude and longitude are non-empty. A postcode adds
        /// an exact postcode match; when both coordinates are given they must equal the stored
        /// strings exactly, otherwise location must contain Location case-insensitively. For
        /// example postcode 'AB1', no latitude and Location 'Main' give postcode = 'AB1' and
        /// LOWER(location) LIKE LOWER('%Main%'). If Location is null too, the pattern becomes '%%',
        /// which matches any non-null location.
        /// </summary>
        public List<MobileAppPOIDetail> GetPOIListByLocation(int companyID,string postcode,string Location,string latitude,string longitude)
        {
            string sql = string.Format(@"SELECT * from mobile_app_POI WHERE is_deleted = false and longitude !='' and latitude !='' and  company_id = {0} ",companyID);
            if (!string.IsNullOrEmpty(postcode))
            {
                // Text inputs pass through EscapeSqlLiteral because they are placed inside quoted
                // SQL literals.
                sql = sql + " and postcode = '"+EscapeSqlLiteral(postcode)+"'";
            }
            if (!string.IsNullOrEmpty(latitude) && !string.IsNullOrEmpty(longitude))
            {
                sql = sql + " and latitude = '" + EscapeSqlLiteral(latitude) + "' and longitude = '"+ EscapeSqlLiteral(longitude) +"'";
            }
            else
            {
                sql = sql + " and LOWER(location) Like LOWER('%" + EscapeSqlLiteral(Location) + "%')";
            }
              

            return QueryContext<MobileAppPOIDetail>(sql).ToList();
        }
        /// <summary>
        /// Live POIs of the company that have both coordinates, neither filtered further nor
        /// sorted.
        /// </summary>
        public List<MobileAppPOIDetail> GetAllPOIListBylatandlag(int companyID)
        {
            string sql = string.Format(@"SELECT * from mobile_app_POI WHERE is_deleted = false and longitude !='' and latitude !='' and  company_id = {0} ;", companyID);
            return QueryContext<MobileAppPOIDetail>(sql).ToList();
        }

        public List<MobileAppPOIDetail> GetAllPOIListBylatandlagWithoutLogin(int companyID,string longitude,string latitude)
        {
            string sql = string.Format(@"SELECT * from mobile_app_POI WHERE is_deleted = false and company_id = {0} ;", companyID);
            List<MobileAppPOIDetail> _allPOIs = QueryContext<MobileAppPOIDetail>(sql).ToList();
            List<MobileAppPOIDetail> _locatedPOIs = new List<MobileAppPOIDetail>();
            List<MobileAppPOIDetail> _result = new List<MobileAppPOIDetail>();
            if (longitude != null && latitude != "")
            {
                double Latitude = Convert.ToDouble(latitude);
                double Longitude = Convert.ToDouble(longitude);
                double _distancePOI = 0;
                for (int i = 0; i < _allPOIs.Count(); i++)
                {
                    if ( _allPOIs[i].longitude != "" && _allPOIs[i].latitude != "")
                    {
                        double dLat = deg2rad(Convert.ToDouble(_allPOIs[i].latitude) - Convert.ToDouble(Latitude));
                        double dLon = deg2rad(Convert.ToDouble(_allPOIs[i].longitude) - Convert.ToDouble(Longitude));
                        // Haversine term: sin²(dLat/2) + cos(lat1)·cos(lat2)·sin²(dLon/2), with
                        // both latitudes converted to radians.
                        var halfChord = (Math.Sin(dLat / 2) * Math.Sin(dLat / 2)) + (Math.Cos(deg2rad(Latitude)) * Math.Cos(deg2rad(Convert.ToDouble(_allPOIs[i].latitude))) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2));

                        // 6371 km is the mean Earth radius, so the central angle times it gives
                        // kilometres. Two points one degree of latitude apart on the same meridian
                        // give dLat ≈ 0.017453, halfChord ≈ 0.0000762, angle ≈ 0.017453 and
                        // distance ≈ 111.2, stored as 111 after Convert.ToInt32 rounds.
                        double angle = 2 * Convert.ToDouble(Math.Atan2(Math.Sqrt(halfChord), Math.Sqrt(1 - halfChord)));
                        _distancePOI = 6371 * angle;
                        // distance is written onto the loaded object, so the returned entries
                        // carry it.
                        _allPOIs[i].distance = Convert.ToInt32(_distancePOI);

                        _locatedPOIs.Add(_allPOIs[i]);
                    }
                    // Re-sorted on every pass, so after the last pass _result holds the 20
                    // smallest distances; ties keep their load order because OrderBy is stable.
                    _result = _locatedPOIs.OrderBy(p => p.distance).Take(20).ToList();
                }
            }

            return _result;
        }

        /// <summary>
        /// Tries up to three searches with the same text and stops at the first that finds
        /// anything: a case-sensitive substring of postcode, then a case-insensitive substring of
        /// name, then of location. Each search is capped at 20 rows and sorted by the column it
        /// matched. A null name returns an empty list without querying.
        /// </summary>
        public List<MobileAppPOIDetail> GetPOIListByLocationbyname(string name, string postcode, int companyID)
        {
            List<MobileAppPOIDetail> _result = new List<MobileAppPOIDetail>();
            if (name != null)
            {
                string sql = string.Empty;

                if (name != null)
                {
                    sql = string.Format(@"SELECT * from mobile_app_POI WHERE is_deleted = false and company_id = @companyID and postcode Like '%" + EscapeSqlLiteral(name) + "%' order by postcode limit 20 ");
                    // companyID is bound by Dapper to @companyID, while the search text sits in
                    // the SQL after its quotes are doubled.
                    _result = context.conn.Query<MobileAppPOIDetail>(sql, new { companyID }).ToList();
                    if (_result.Count == 0)
                    {
                        sql = string.Format(@"SELECT * from mobile_app_POI WHERE is_deleted = false and company_id = @companyID and LOWER(name) Like LOWER('%" + EscapeSqlLiteral(name) + "%') order by name limit 20 ");
                        _result = context.conn.Query<MobileAppPOIDetail>(sql, new { companyID }).ToList();
                        if (_result.Count == 0)
                        {
                            sql = string.Format(@"SELECT * from mobile_app_POI WHERE is_deleted = false and company_id = @companyID and LOWER(location) Like LOWER('%" + EscapeSqlLiteral(name) + "%') order by location limit 20 ");
                            _result = context.conn.Query<MobileAppPOIDetail>(sql, new { companyID }).ToList();
                        }
                    }
                }
                
            }
            return _result;
        }
        /// <summary>
        /// Degrees to radians: 180 gives π, 90 gives π/2.
        /// </summary>
        public double deg2rad(double deg)
        {
            return deg * (Math.PI / 180);
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a '...' SQL literal: O'Neil
        /// becomes O''Neil, which SQL reads back as O'Neil. Null is returned as null.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }
        #endregion
    }
}

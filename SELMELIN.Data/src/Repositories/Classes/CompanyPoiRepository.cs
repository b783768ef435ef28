/*
 * Manages a company's points of interest in company_poi, their types in company_poi_type and the
 * per-company field list in poi_settings, and reads from company_poi_detail_view. The overridden
 * SQL properties handle the POI rows through named parameters. The type, settings and detail
 * methods instead format values straight into SQL text, passing each string through EscapeSql and
 * wrapping it in quotes, and run it with QueryContext. Removing a POI only flags it as deleted,
 * while DeletePoiTypeByID removes the type row outright.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using SynoTo.Data.Dapper;

using SELMELIN.POCOs;
using SELMELIN.POCOs.Notifications;

namespace SELMELIN.Data.Repositories.Classes
{
    public class CompanyPoiRepository : DapperRepository<POCOs.Poi>
    {
        public CompanyPoiRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
          
        }

        public CompanyPoiRepository(DapperContext ctx, string keyColumn)
          : base(ctx, keyColumn)
        {
        } 

        public override string selectSql
        {
            get {
                // Because of the inner join on company_poi_type, a POI whose type id has no
                // matching type row is not returned; the type's own name is selected last under
                // the alias type_name.
                return @"SELECT	company_poi.id,company_poi.company_id,company_poi.latitude,company_poi.longitude,company_poi.type,company_poi.deleted,company_poi.address,company_poi.description,company_poi.name,company_poi.phone,company_poi.afm,company_poi.doy,company_poi.aware,company_poi.type_name,company_poi.last_date,company_poi.last_user,company_poi.create_date,company_poi.create_user,
	                            company_poi.parametre_1,company_poi.parametre_2,company_poi.parametre_3,company_poi.parametre_4,company_poi.parametre_5,company_poi.parametre_6,company_poi.parametre_7,company_poi.parametre_8,company_poi.parametre_9,company_poi.parametre_10,company_poi.parametre_11,company_poi.parametre_12,
                                company_poi.parametre_13,company_poi.parametre_14,company_poi.parametre_15,company_poi.parametre_16,company_poi.parametre_17,company_poi.parametre_18,company_poi.parametre_19,company_poi.parametre_20,
                                company_poi.mobile_id,company_poi.postal_code, company_poi.code, company_poi.comments, company_poi.municipality, company_poi.area, company_poi.district, company_poi.brand, company_poi.sys_origin, company_poi_type.type_name type_name
                        FROM company_poi
                                JOIN company_poi_type ON company_poi.type = company_poi_type.id
	                             {where} {orderby}";
            }
        }

        public override string countSql
        {
            get {
                // Counts company_poi alone, without the type join, so {where} here can name only
                // company_poi columns.
                return @"SELECT count(id) FROM company_poi {where} ";
            }
        }

        public override string insertSql
        {
            get {
                // deleted is forced to false, and last_date and create_date both come from now().
                // The 20 parametre columns and the other fields are bound from like-named
                // properties, and the whole row comes back through RETURNING.
                return @"INSERT INTO company_poi( company_id,latitude,longitude,type,deleted,address,description,name,phone,afm,doy,aware,type_name,last_date,last_user,create_date,create_user,
	                           parametre_1,parametre_2,parametre_3,parametre_4,parametre_5,parametre_6,parametre_7,parametre_8,parametre_9,parametre_10,parametre_11,parametre_12,
                               parametre_13,parametre_14,parametre_15,parametre_16,parametre_17,parametre_18,parametre_19,parametre_20,
                               mobile_id,postal_code, code, comments, municipality, area, district, brand, sys_origin)
						VALUES ( :company_id, :latitude, :longitude, :type, false, :address, :description, :name,:phone,:afm,:doy,:aware, :type_name, now(), :last_user, now(), :create_user,
                               :parametre_1, :parametre_2,:parametre_3,:parametre_4,:parametre_5,:parametre_6, :parametre_7,:parametre_8,:parametre_9,:parametre_10,:parametre_11, :parametre_12,
                               :parametre_13,:parametre_14,:parametre_15,:parametre_16, :parametre_17,:parametre_18,:parametre_19,:parametre_20,
                               :mobile_id, :postal_code,:code,:comments,:municipality,:area, :district,:brand,:sys_origin)
                        RETURNING id,company_id,latitude,longitude,type,deleted,address,description,name,phone,afm,doy,aware,type_name,last_date,last_user,create_date,create_user,
	                           parametre_1,parametre_2,parametre_3,parametre_4,parametre_5,parametre_6,parametre_7,parametre_8,parametre_9,parametre_10,parametre_11,parametre_12,
                               parametre_13,parametre_14,parametre_15,parametre_16,parametre_17,parametre_18,parametre_19,parametre_20,
                               mobile_id,postal_code, code, comments, municipality, area, district, brand, sys_origin";
            }
        }

        public override string updateSql
        {
            get {
                // company_id, deleted, sys_origin and the create fields are not in the SET list,
                // so an update never changes them; last_date is reset with now().
                return @"UPDATE company_poi SET latitude=:latitude,longitude=:longitude,type=:type,address=:address,description=:description,name=:name,phone=:phone,afm=:afm,doy=:doy,aware=:aware,type_name=:type_name,last_date=now(),last_user=:last_user,
	                            parametre_1=:parametre_1,parametre_2=:parametre_2,parametre_3=:parametre_3,parametre_4=:parametre_4,parametre_5=:parametre_5,parametre_6=:parametre_6,parametre_7=:parametre_7,parametre_8=:parametre_8,parametre_9=:parametre_9,parametre_10=:parametre_10,parametre_11=:parametre_11,parametre_12=:parametre_12,
                                parametre_13=:parametre_13,parametre_14=:parametre_14,parametre_15=:parametre_15,parametre_16=:parametre_16,parametre_17=:parametre_17,parametre_18=:parametre_18,parametre_19=:parametre_19,parametre_20=:parametre_20,
                                mobile_id=:mobile_id,postal_code=:postal_code, code=:code, comments=:comments, municipality=:municipality, area=:area, district=:district, brand=:brand
							WHERE id=:id;";
            }
        }

        public override string deleteSql
        {
            get {
                // Soft delete that keeps the row and takes last_date from the caller.
                return @"
                    UPDATE company_poi SET deleted=true,last_date=:last_date,last_user=:last_user where id=:id
                ";
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal; for example
        /// O'Neil becomes O''Neil. A null value stays null, and string.Format renders a null
        /// argument as empty text, which gives ''.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public PoiType InsertPoiType(PoiType type)
        {
            // String values go in quoted after escaping, numeric ids are written bare, and
            // RETURNING * hands back the new row with its id.
            string sql = string.Format(@"INSERT INTO company_poi_type( type_name,type_code,company_id,create_user,create_date,last_user,last_date,sys_poi_marker_id,image_path)
						VALUES ( '{0}', '{1}', {2}, {3}, now(), {4}, now(), {5}, '{6}') RETURNING * ;", EscapeSql(type.type_name), EscapeSql(type.type_code), type.company_id, type.create_user, type.last_user, type.sys_poi_marker_id, EscapeSql(type.image_path));
            return this.QueryContext<PoiType>(sql).FirstOrDefault();
        }

        public PoiType UpdatePoiType(PoiType type)
        {
            // Returns the argument unchanged after the update, so its last_date is not refreshed
            // from the database.
            string sql = string.Format(@"UPDATE company_poi_type SET type_name= '{0}',type_code= '{1}',last_user= {2},last_date= now(),sys_poi_marker_id= {3},image_path= '{4}'
							WHERE id= {5};", EscapeSql(type.type_name), EscapeSql(type.type_code), type.last_user, type.sys_poi_marker_id, EscapeSql(type.image_path), type.id);
            this.QueryContext<PoiType>(sql);
            return type;
        }

        public void UpdateImageInPoiType(string image_path,int poi_type_id,int markerid, int person_id) {
            // Sets only the type's marker, image and audit fields. The parameter order differs
            // from the order in the SQL: markerid fills {0} and poi_type_id fills the WHERE
            // clause.
            string sql = string.Format(@"UPDATE company_poi_type SET sys_poi_marker_id= {0},image_path = '{1}',last_date= now(),last_user= {2} where id= {3}; ", markerid, EscapeSql(image_path), person_id, poi_type_id);
            this.QueryContext(sql);
        }

        public bool DeletePoiTypeByID(int id)
        {
            // Hard delete, unlike the soft delete of POIs; the method returns true whenever the
            // call does not throw, even if no row had that id.
            string sql = string.Format(@"DELETE FROM company_poi_type WHERE id = {0};", id);
            this.QueryContext(sql);

            return true;
        }

        public List<PoiType> GePoiTypes(int companyID)
        {
            // Lists every type of the company with no further filter; an unknown company gives an
            // empty list.
            string sql = string.Format(@"SELECT * FROM company_poi_type WHERE company_id = {0};", companyID);
            return this.QueryContext<PoiType>(sql).ToList();
        }

        public PoiType GePoiTypeByID(int id)
        {
            string sql = string.Format(@"SELECT * FROM company_poi_type WHERE id = {0};", id);
            return this.QueryContext<PoiType>(sql).FirstOrDefault();
        }


        public PoiSettings InsertPoiSetting(PoiSettings settings)
        {
            // active is written as True or False, which PostgreSQL reads as a boolean; the two
            // string fields are escaped and quoted.
            string sql = string.Format(@"INSERT INTO poi_settings( field_name,company_id,active,parametre_field)
						VALUES ( '{0}', {1}, {2}, '{3}') RETURNING * ;", EscapeSql(settings.field_name), settings.company_id, settings.active, EscapeSql(settings.parametre_field));
            return this.QueryContext<PoiSettings>(sql).FirstOrDefault();
        }

        public PoiSettings UpdatePoiSetting(PoiSettings setting)
        {
            // company_id is not updated, so a setting always stays with its company.
            string sql = string.Format(@"UPDATE poi_settings SET field_name= '{0}',active= {1},parametre_field= '{2}'
							WHERE id= {3};", EscapeSql(setting.field_name), setting.active, EscapeSql(setting.parametre_field), setting.id);
            this.QueryContext<PoiSettings>(sql);
            return setting;
        }

        public List<PoiSettings> GePoiSettings(int companyID)
        {
            // Returns active and inactive settings alike; GetActivePoiSettings narrows this to the
            // active ones.
            string sql = string.Format(@"SELECT * FROM poi_settings WHERE company_id = {0};", companyID);
            return this.QueryContext<PoiSettings>(sql).ToList();
        }

        public List<PoiSettings> GetActivePoiSettings(int companyID)
        {
            string sql = string.Format(@"SELECT * FROM poi_settings WHERE company_id = {0} and active=true;", companyID);
            return this.QueryContext<PoiSettings>(sql).ToList();
        }

        public PoiDetail GetPoiDetailByID(int id)
        {
            // Reads from the view rather than from company_poi; gives null when no row has the id.
            string sql = string.Format(@"SELECT * FROM company_poi_detail_view WHERE id = {0};", id);
            return this.QueryContext<PoiDetail>(sql).FirstOrDefault();
        }
    }
}

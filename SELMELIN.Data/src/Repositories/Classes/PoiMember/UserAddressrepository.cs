/*
 * Keeps the addresses of each person in user_addresses, scoped by company. UpsertAddress calls the
 * inherited Insert when the id is 0 and Update otherwise. UpdateAddress, both delete methods and
 * SetdefaultAddress write their own SQL and run it with ExecuteQuery, and the deletes only set
 * is_deleted. The read methods skip soft-deleted rows. SetdefaultAddress clears every default of
 * the person before setting the chosen one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SynoTo.Data.Dapper;
using log4net;
using SELMELIN.POCOs;
using SELMELIN.POCOs.PoiMember;
using SELMELIN.Utilities;

namespace SELMELIN.Data.Repositories.Classes.PoiMember
{
    public class UserAddressrepository : DapperRepository<Useraddress>
    {
        public UserAddressrepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public UserAddressrepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {

        }

        //Fetch the data
        public override string selectSql
        {
            get { return @"SELECT * from user_addresses {where} {orderby} {page_offset} {page_limit};"; }
        }

        public override string countSql
        {
            get { return @"SELECT count(id) FROM user_addresses {where};"; }
        }

        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now(), so the times set in UpsertAddress
                // are not what is stored. The RETURNING list leaves out city, state, description,
                // default_address and the audit columns, so the returned row does not carry them.
                return @"INSERT INTO user_addresses(address,surname,name,mobile,postcode,description,country,city,person_id,isactive,create_date,create_user,last_update,last_user,company_id,is_deleted,state,default_address)
						VALUES (:address,:surname,:name,:mobile,:postcode,:description,:country,:city,:person_id,:isactive,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:state,:default_address)
                        RETURNING id,address,surname,isactive,person_id,is_deleted,name,mobile,postcode,country;";

            }
        }
        public override string updateSql
        {
            get
            {
                // The columns named in this statement are the address columns used in the insert;
                // last_update comes from the database clock.
                return @"UPDATE user_addresses 
                            SET address=:address, surname=:surname, name=:name, mobile=:mobile, postcode=:postcode, description=:description, country=:country, city=:city, isactive=:isactive, state=:state, last_update=now(), last_user=:last_user
                         WHERE id=:id
                            RETURNING id,address,surname,isactive,person_id,is_deleted,name,mobile,postcode,country;";
            }
        }

        public override string deleteSql
        {
            get { return @"DELETE FROM user_addresses WHERE id=:id;"; }
        }

        //Insert and Update method by passing the parameter
        public Useraddress_Detail UpsertAddress(Useraddress_Detail data, int personID, int companyID)
        {
            Useraddress dt = new Useraddress();
            // New rows are forced to not deleted and not default, and default_address is set only
            // through SetdefaultAddress. On update, company_id is not set here, and updateSql
            // writes neither it nor person_id, is_deleted or default_address, so those keep their
            // stored values.
            if (data.id == 0)
            {

                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                data.default_address = false;
                dt = new Useraddress(data);
                dt = Insert(dt);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                dt = new Useraddress(data);
                dt = Update(dt);
            }

            return new Useraddress_Detail(dt);
        }

        // mark the data as deleted in db

        public bool DeleteAddress(int id)
        {
            try
            {

                string Delete = string.Empty;
                if (id != 0)
                {
                    // The is_deleted = false condition makes a repeat call match nothing, yet true
                    // is still returned for any nonzero id, so true does not prove a row changed.
                    // Errors are logged and give false.
                    Delete = string.Format(@"UPDATE user_addresses SET is_deleted = true WHERE id = {0} and is_deleted = false;", id);
                    base.ExecuteQuery(Delete);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:UserAddressrepository:DeleteAddress", "ID : " + id );
                return false;
            }
        }

        public bool UpdateAddress(Useraddress_DTO data)
        {
            try
            {
            
                string update = string.Empty;
                if (data.id != 0)
                {


                    // Each text value goes through EscapeSql, which passes null through, and
                    // string.Format writes null as an empty string, so a null city sets the column
                    // to ''. Only rows that are not soft-deleted change, and true is returned even
                    // when none matched.
                    update = string.Format(@"UPDATE user_addresses SET address = '{1}' ,postcode = '{2}',city = '{3}',state = '{4}',mobile = '{5}',name = '{6}',surname = '{7}' WHERE id = {0} and is_deleted = false;", data.id, EscapeSql(data.address), EscapeSql(Convert.ToString(data.postcode)), EscapeSql(data.city), EscapeSql(data.state), EscapeSql(Convert.ToString(data.mobile)), EscapeSql(data.name), EscapeSql(data.surname));
                    base.ExecuteQuery(update);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:UserAddressrepository:DeleteAddress", "ID : " + data.id);
                return false;
            }
        }

        /// <summary>
        /// Doubles each single quote so a value such as it's becomes it''s and stays inside the
        /// quoted literal; null is returned as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public int DeleteAllAddress(int id)
        {
            string departmentUpdateString = string.Empty;
            string itemUpdateString = string.Empty;
            if (id != 0)
            {
                // Runs the same statement as DeleteAddress for one id, but lets exceptions reach
                // the caller and returns the id instead of a flag.
                departmentUpdateString = string.Format(@"UPDATE user_addresses SET is_deleted = true WHERE id = {0} and is_deleted = false;", id);
                base.ExecuteQuery(departmentUpdateString);

            }
            return id;
        }

        /// <summary>
        /// List out the addresses of a person
        /// </summary>
        /// <param name="company"></param>
        /// <param name="id"></param>
        /// <returns>
        /// Return list models as per companyId and person id
        /// </returns>
        public List<Useraddress_Detail> GetTaskTemplate(int company, int id)
        {
            List<Useraddress_Detail> deparmentList = new List<Useraddress_Detail>();
            // Inactive addresses are included here, unlike GetUserAddressdetils, which also
            // requires isactive = true.
            var query = string.Format(@"SELECT * FROM user_addresses WHERE company_id = {0} and person_id = {1} and is_deleted = false ;", company, id);
            return QueryContext<Useraddress_Detail>(query).ToList();
        }

        public Useraddress_Detail GetUserAddressdetils(int company, int id)
        {
            var query = string.Format(@"SELECT * FROM user_addresses WHERE company_id = {0} and id= {1} and isactive = true and is_deleted = false ;", company, id);
            // Returns null when the id is not in this company, is inactive or is soft-deleted.
            return QueryContext<Useraddress_Detail>(query).FirstOrDefault();
        }

        public bool SetdefaultAddress(int id,int Person_id)
        {
            try
            {

                string Delete = string.Empty;
                if (id != 0)
                {
                    // Clearing runs first so that only the chosen row ends up as default; in the
                    // other order the new default would be cleared too. The clear covers all of
                    // the person's rows, soft-deleted ones and those of any company included.
                    Delete = string.Format(@"UPDATE user_addresses SET default_address = false WHERE  person_id ={0};",Person_id);
                    base.ExecuteQuery(Delete);
                    // If id does not belong to Person_id, nothing matches, so the person is left
                    // with no default while true is still returned.
                    Delete = string.Format(@"UPDATE user_addresses SET default_address = true WHERE id = {0} and person_id ={1};", id, Person_id);
                    base.ExecuteQuery(Delete);
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:UserAddressrepository:DeleteAddress", "ID : " + id);
                return false;
            }
        }
    }
}

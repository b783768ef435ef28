/*
 * Maps rows of loyalty_user_entry_form to LoyaltyUserEntryForm through the Dapper repository base,
 * supplying SQL templates for the generic select, count, insert and update paths plus three
 * hand-built queries. The templates leave {where} and {orderby} as placeholders and bind
 * colon-prefixed names from the object's properties. The custom register and update methods inline
 * the name, company and contact fields as quoted literals, and still pass the whole object so the
 * remaining colon-prefixed fields are bound. Timestamps come from the database clock through
 * now(), not from the caller.
 */
using System;
using System.Linq;
using BTInfra.Data.Dapper;
using Dapper;
using System.Data.SqlClient;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Loyalty;
using SELMELIN.Utilities;

namespace SELMELIN.Data.Repositories.Classes
{
    public class LoyaltyUserEntryFormRepository:DapperRepository<SELMELIN.POCOs.Loyalty.LoyaltyUserEntryForm>
    {
        public LoyaltyUserEntryFormRepository(string connstr, string providerName, string keyColumn)
            :base(connstr, providerName, keyColumn) { }

		public override string selectSql { get { return @"SELECT form_id, first_name, last_name, company_title, contact_number, loyalty_id, create_user, create_date, last_user, last_update, company_id,
						tin, tax_auth, profession, addr_city, addr_postal_code, addr_road_name, addr_road_number, contact_manager, contact_email
						FROM loyalty_user_entry_form {where} {orderby};"; } }
		/// <summary>
		/// create_user is bound twice, so a new row starts with last_user equal to its creator and
		/// create_date equal to last_update; form_id is generated by the database and read back
		/// through RETURNING.
		/// </summary>
		public override string insertSql { get {return @"INSERT INTO loyalty_user_entry_form( first_name, last_name, company_title, contact_number, loyalty_id, create_user, create_date, last_user, last_update, company_id, tin, tax_auth, profession, addr_city, addr_postal_code, addr_road_name, addr_road_number, contact_manager, contact_email)
						VALUES ( :first_name, :last_name, :company_title, :contact_number, :loyalty_id, :create_user, now(), :create_user, now(), :company_id, :tin, :tax_auth, :profession, :addr_city, :addr_postal_code, :addr_road_name, :addr_road_number, :contact_manager, :contact_email)
						RETURNING form_id, first_name, last_name, company_title, contact_number, loyalty_id, create_user, create_date, last_user, last_update, company_id, tin, tax_auth, profession, addr_city, addr_postal_code, addr_road_name, addr_road_number, contact_manager, contact_email;";} }
		/// <summary>
		/// loyalty_id and the create_* columns are not changed here, and the RETURNING list stops
		/// at company_id, so tin, the address fields, contact manager and email are not read back
		/// by this statement.
		/// </summary>
		public override string updateSql { get {return @"UPDATE loyalty_user_entry_form
							SET	first_name=:first_name,
								last_name=:last_name,
								company_title=:company_title,
								contact_number=:contact_number,
								last_user=:last_user,
								last_update=now(),
								company_id=:company_id,
								tin = :tin,
								tax_auth=:tax_auth,
								profession=:profession,
								addr_city=:addr_city,								
								addr_postal_code=:addr_postal_code,								
								addr_road_name=:addr_road_name,								
								addr_road_number=:addr_road_number,								
								contact_manager=:contact_manager,								
								contact_email=:contact_email
						 WHERE form_id=:form_id
						 RETURNING form_id, first_name, last_name, company_title, contact_number, loyalty_id, create_user, create_date, last_user, last_update, company_id;";} }
		/// <summary>
		/// Reading this property throws NotSupportedException, so a delete routed through the base
		/// class fails instead of removing a form.
		/// </summary>
		public override string deleteSql { get {throw new NotSupportedException();} }
        public override string countSql
        {
            get { return "SELECT count(form_id) FROM loyalty_user_entry_form {where} {orderby};"; }
        }

        /// <summary>
        /// Counts forms whose create_user is personID and reports whether there is at least one;
        /// FirstOrDefault yields 0 when no row comes back, which gives false.
        /// </summary>
        public bool EntryFormDataExistForPersonID(int personID, int companyID)
        {
            string sql = string.Format(@"SELECT COUNT(form_id)
											FROM loyalty_user_entry_form
											WHERE create_user = {0};", personID);

            return QueryContext<int>(sql).FirstOrDefault() > 0;
        }

        public LoyaltyUserEntryForm RegisterUserEntryForm(LoyaltyUserEntryForm data)
        {
            // Single quotes are doubled before being placed inside the quoted literals, so O'Brien
            // is written as 'O''Brien'; a null in any of these five strings makes Replace throw
            // NullReferenceException before the query runs.
            string sql = string.Format(@"INSERT INTO loyalty_user_entry_form( first_name, last_name, company_title, contact_number, loyalty_id, create_user, create_date, last_user, last_update, company_id, tin, tax_auth, profession, addr_city, addr_postal_code, addr_road_name, addr_road_number, contact_manager, contact_email)
						VALUES ( '{0}', '{1}', '{2}', '{3}', '{4}', {5}, now(), {5}, now(), {6}, :tin, :tax_auth, :profession, :addr_city, :addr_postal_code, :addr_road_name, :addr_road_number, :contact_manager, :contact_email)
						RETURNING *;",
                data.first_name.Replace("'", "''"),
                data.last_name.Replace("'", "''"),
                data.company_title.Replace("'", "''"),
                data.contact_number.Replace("'", "''"),
                data.loyalty_id.Replace("'", "''"),
                data.create_user,
                data.company_id);
            // data is the parameter object, so the colon-prefixed tin, tax and address fields bind
            // from it; RETURNING * gives back the stored row with its new form_id and database
            // timestamps.
            return context.conn.Query<LoyaltyUserEntryForm>(sql, data).FirstOrDefault();
        }

        public LoyaltyUserEntryForm UpdateUserEntryForm(LoyaltyUserEntryForm data)
        {
            // Rewrites the editable fields of the form chosen by form_id, with the same quote
            // doubling and non-null requirement as RegisterUserEntryForm; company_id, loyalty_id
            // and the create_* columns keep their stored values.
            string sql = string.Format(@"
				UPDATE loyalty_user_entry_form
				SET first_name = '{0}',
					last_name = '{1}',
					company_title = '{2}',
					contact_number = '{3}',
					last_update = now(),
					last_user = {4},
					tin = :tin,
					tax_auth = :tax_auth,
					profession = :profession,
					addr_city = :addr_city,
					addr_postal_code = :addr_postal_code,
					addr_road_name = :addr_road_name,
					addr_road_number = :addr_road_number,
					contact_manager = :contact_manager,
					contact_email = :contact_email
				WHERE form_id={5}
				RETURNING *;",
                data.first_name.Replace("'", "''"),
                data.last_name.Replace("'", "''"),
                data.company_title.Replace("'", "''"),
                data.contact_number.Replace("'", "''"),
                data.last_user,
                data.form_id);
            // When no form has this form_id no row is returned and the method gives null.
            return context.conn.Query<LoyaltyUserEntryForm>(sql, data).FirstOrDefault();
        }

    }
}

/*
 * Reads and maintains loyalty member data: profiles, the mapping between loyalty codes and person
 * ids, transaction history and balance, terms agreement and profile images. The generic paged
 * select runs over loyalty_user_profile, and the generic insert, update and delete templates
 * throw. All other work goes through purpose-built methods that run SQL directly on the shared
 * context connection. Several methods take a company id to scope results. The string-keyed
 * GetUserAccountInfo first resolves a person id through GetPersonIDByLoyaltyID and then reuses the
 * id-based overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using SynoTo.Data.Dapper;
using SELMELIN.POCOs.Loyalty;
using SELMELIN.Utilities;
using Dapper;
using Npgsql;

namespace SELMELIN.Data.Repositories.Classes
{    
    public class LoyaltyUserAccountRepository : DapperRepository<LoyaltyUserAccountInfo> 
    {
        public LoyaltyUserAccountRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }
        
        public override string selectSql
        {
            get
            {
                // Inclusive page bounds on bt_rownum; the outer {orderby} restores the order lost
                // when leaving the subquery.
                return @"
				SELECT loyalty_id, username, first_name, last_name, person_id, company_title,
						contact_number, balance, company_id, tin, tax_auth, profession, addr_city, addr_postal_code, addr_road_name, addr_road_number, contact_manager, contact_email
						  FROM (
							SELECT row_number() over ({orderby}) bt_rownum, * FROM loyalty_user_profile {where}
						) bttmp WHERE bt_rownum >= {page_start} AND bt_rownum <= {page_end} {orderby}";
            }
        }
        public override string insertSql
        {
            get
            {
                // Profiles cannot be written through the generic templates; UpdateUserInfo and
                // UpdateUserImage are the write paths.
                throw new NotSupportedException();
            }
        }
        public override string updateSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }
        public override string deleteSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }
        public override string countSql
        {
            get
            {
                // Shares the select's {where}, so the count matches the paged rows.
                return @"SELECT count(loyalty_id) from loyalty_user_profile {where}";
            }
        }


        public int GetPersonIDByLoyaltyID(string loyaltyID,int companyID)
        {
            string sql = "";
            // A positive company id adds a join to company_people, so only codes of people in that
            // company match; zero or negative searches every company.
            if (companyID > 0)
            {
                sql = string.Format(@"SELECT lp.person_id
											FROM loyalty_person lp
											JOIN company_people cp ON cp.person_id = lp.person_id
											WHERE cp.company_id={0} AND lp.loyalty_code = :loyalty_code",
                                                                   companyID);
            }
            else
            {
                sql = @"SELECT person_id
											FROM loyalty_person lp
											WHERE lp.loyalty_code = :loyalty_code";
            }
            // Dapper returns 0 when no row matches, because 0 is the default int; callers treat a
            // result below 1 as not found.
            return this.context.conn.Query<int>(sql, new { loyalty_code = loyaltyID }).FirstOrDefault();
        }
        public string GetLoyaltyIDByPersonID(int personID, int companyID)
        {
            string sql = "";
            // Same company scoping as GetPersonIDByLoyaltyID, with personID in {0} and companyID
            // in {1}.
            if (companyID > 0)
            {
                sql = string.Format(@"SELECT lp.loyalty_code
											FROM loyalty_person lp
											JOIN company_people cp ON cp.person_id = lp.person_id
											WHERE cp.company_id={1} AND lp.person_id = {0};",
                                                                   personID,companyID);
            }
            else
            {
                sql = string.Format(@"SELECT loyalty_code
											FROM loyalty_person lp
											WHERE lp.person_id = {0};",
                                                                   personID);
            }
            // Yields null when the person has no loyalty code.
            return QueryContext<string>(sql).FirstOrDefault();
        }
        public List<LoyaltyTransaction> GetUserTransactionHistory(int personID, int companyID,int limit = 0)
        {
            string sql = string.Format(@"SELECT *
											FROM loyalty_transaction_view
											WHERE person_id = {0} AND company_id = {1}
											ORDER BY issued_on DESC", personID, companyID);
            // A positive limit wraps the newest-first query, so limit 5 returns the five most
            // recent transactions; zero or less returns the whole history.
            if (limit > 0)
                sql = string.Format(@"SELECT * FROM ({0}) X limit {1};", sql, limit);
            return QueryContext<LoyaltyTransaction>(sql).ToList();
        }
        public List<LoyaltyTransaction> GetUserTransactionHistory(int personID, int companyID,int offset, int limit = 0)
        {
            string sql = string.Format(@"SELECT *
											FROM loyalty_transaction_view
											WHERE person_id = {0} AND company_id = {1}
											ORDER BY issued_on DESC", personID, companyID);
            // The offset is used only when limit is positive: offset 10 with limit 10 returns the
            // 11th to 20th newest, while limit 0 ignores the offset and returns everything.
            if (limit > 0)
                sql = string.Format(@"SELECT * FROM ({0}) X OFFSET {1} LIMIT {2};", sql,offset, limit);
            return QueryContext<LoyaltyTransaction>(sql).ToList();
        }

        public decimal GetLoyaltyBalanceByPersonID(int personID, int companyID) {
            // Sums every transaction of the person in the company, rounded to three decimals;
            // amounts 10.5 and -3.25 give 7.250, and COALESCE turns no transactions into 0.0.
            string sql = string.Format(@"SELECT COALESCE(ROUND(SUM(amount),3),0.0) as balance
											FROM loyalty_transaction
											WHERE person_id = {0} AND company_id={1};",
																   personID, companyID);
            return QueryContext<decimal>(sql).FirstOrDefault();
        }
        public LoyaltyUserAccountInfo GetUserAccountInfo(int personID, int companyID)
        {
            string sql = string.Format(@"SELECT *
											FROM loyalty_user_profile
											where person_id={0} AND company_id={1};", personID, companyID);
           // Null when the person has no profile row for that company.
           return QueryContext<LoyaltyUserAccountInfo>(sql).FirstOrDefault();
        }
        /// <summary>
        /// Helper method to return LoyaltyUserAccountInfo by using the loyaltyID string
        /// </summary>
        public LoyaltyUserAccountInfo GetUserAccountInfo(string loyaltyID, int companyID)
        {
            // When the code is unknown the lookup returns 0, which fails the check below and
            // raises ArgumentException instead of returning null.
            int personID = GetPersonIDByLoyaltyID(loyaltyID, companyID);
            if (personID < 1)
                throw new ArgumentException("Parameter PersonID should be a positive integer!");
            return GetUserAccountInfo(personID, companyID);
        }
        public bool UserHasAgreedToTerms(int personID)
        {
            // Counts agreements for the person across all companies; the loyalty code is not
            // checked.
            string sql = string.Format(@"SELECT count(record_id)
										FROM loyalty_person_terms_aggreement
										WHERE person_id = {0};",
                                                                   personID);
            // count always yields one row, so First has a value to take.
            return QueryContext<int>(sql).First() > 0;
        }
        public bool AcceptTerms(string loyaltyID, int personID)
        {
            // Adds a new agreement row on each call; this method does not check for an earlier
            // agreement, and UserHasAgreedToTerms is the check the class offers.
            string sql = string.Format(@"INSERT INTO loyalty_person_terms_aggreement(loyalty_code,person_id)
											VALUES (:loyalty_code,{0})",
                                                                   personID);
            // True when the insert affected at least one row.
            return this.context.conn.Execute(sql, new { loyalty_code = loyaltyID }) > 0;
        }
        public bool UpdateUserInfo(POCOs.Loyalty.LoyaltyUserInfoUpdateDTO data, int requestingPerson, int companyID )
        {
            // Writes to loyalty_user_entry_form, matched by company and loyalty code, and records
            // the requesting person as last_user with the current time.
            string sql = string.Format(@"
				UPDATE loyalty_user_entry_form
				SET first_name=:first_name,
					last_name=:last_name,
					company_title=:company_title,
					contact_number=:contact_number,
					tin =:tin,
					tax_auth=:tax_auth,
					profession=:profession,
					addr_city=:addr_city,
					addr_postal_code=:addr_postal_code,
					addr_road_name=:addr_road_name,
					addr_road_number=:addr_road_number,
					contact_manager=:contact_manager,
					contact_email=:contact_email,
					last_user={1},
					last_update=now()
				WHERE company_id={0} AND loyalty_id=:loyalty_id;",
                                companyID, requestingPerson);
            this.context.conn.Execute(sql, new
            {
                loyalty_id = data.loyalty_id,
                first_name = data.first_name,
                last_name = data.last_name,
                company_title = data.company_title,
                contact_number = data.contact_number,
                tin = data.tin,
                tax_auth = data.tax_auth,
                profession = data.profession,
                addr_city = data.addr_city,
                addr_postal_code = data.addr_postal_code,
                addr_road_name = data.addr_road_name,
                addr_road_number = data.addr_road_number,
                contact_manager = data.contact_manager,
                contact_email = data.contact_email
            });
            // Returns true whenever Execute completes, including when no row matched the company
            // and loyalty code.
            return true;
        }

        public bool UpdateUserImage(POCOs.Loyalty.LoyaltyUserProfileImage imgData)
        {
            string sql = string.Empty;

            // Chooses an update when the person already has an image row and an insert otherwise;
            // the named parameters are taken from the image object's properties by name.
            if(this.QueryContext<int>(string.Format("select count(person_id) from loyalty_person_profile_image where person_id={0};",imgData.person_id)).First() > 0)
                sql = string.Format(@"UPDATE loyalty_person_profile_image
										SET image_name=:image_name,
											image_extension=:image_extension,	
											image_data=:image_data
										WHERE person_id=:person_id
										RETURNING person_id;");
            else
                sql = string.Format(@"INSERT INTO loyalty_person_profile_image( person_id, loyalty_id, image_name, image_extension, image_data)
										VALUES (:person_id, :loyalty_id, :image_name, :image_extension, :image_data)
										RETURNING person_id;");
            // Both statements return person_id, so a written row gives a positive id and true; an
            // update that matched no row returns nothing, SingleOrDefault gives 0, and the result
            // is false.
            return this.context.conn.Query<int>(sql, imgData).SingleOrDefault() > 0;
        }

        public POCOs.Loyalty.LoyaltyUserProfileImage GetUserProfileImage(int personID)
        {
            string sql = string.Format(@"SELECT * FROM loyalty_person_profile_image
										WHERE person_id={0};", personID);
            // Null when the person has no stored image.
            return this.QueryContext<POCOs.Loyalty.LoyaltyUserProfileImage>(sql).FirstOrDefault();
        }
    }
}

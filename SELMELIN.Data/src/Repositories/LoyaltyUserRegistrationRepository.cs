/*
 * Turns pending loyalty sign-ups from loyalty_person_registration into members. Every base CRUD
 * template throws NotSupportedException, so the class works only through its own queries. Pending
 * rows are read by status 0. Each one is processed by inserting the person, the company link, the
 * loyalty code and the login row in one transaction, and the registration row is then marked with
 * the outcome. A username that already matches existing logins gets a numeric suffix.
 */
using BTInfra.Data.Dapper;
using Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.Loyalty;
using SELMELIN.POCOs.Profile;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SELMELIN.Data.Repositories
{
    public class LoyaltyUserRegistrationRepository : DapperRepository<LoyaltyPersonRegistration>
    {
        public LoyaltyUserRegistrationRepository(string connstr, string providerName, string keyColumn)
           : base(connstr, providerName, keyColumn) { }

        public LoyaltyUserRegistrationRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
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
                throw new NotSupportedException();
            }
        }

        public override string insertSql
        {
            get
            {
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

        /// <summary>
        /// Counts login names that contain the given name anywhere, ignoring case, and the caller
        /// appends that count as the suffix. If jdoe and jdoe1 exist, the result is 2, which gives
        /// jdoe2.
        /// </summary>
        public int GetNextAvailableLoyaltyUsernameSuffix(string defaultUserName)
        {
            var query = $@"SELECT count(*)
							FROM aspnet_users
							WHERE lower(username) LIKE '%{defaultUserName.ToLower().Replace("'", "''")}%';";
            return QueryContext<int>(query).FirstOrDefault();
        }

        /// <summary>
        /// With limit 0 or less every pending row is returned; otherwise at most limit rows, in no
        /// set order.
        /// </summary>
        public List<LoyaltyPersonRegistration> GetPendingRegistrationRecords(int limit=0)
        {
            string query = $"select * from loyalty_person_registration where status=0";
            if (limit > 0)
            {
                query = $"{query} limit {limit};";
            }

            return QueryContext<LoyaltyPersonRegistration>(query)
                .ToList();

        }

        public LoyaltyPersonRegistration GetPendingRegistrationByLoyaltyId(string loyalty_id)
        {
            // Single quotes in the id are doubled before it is placed in the N'...' literal.
            string query = $"select * from loyalty_person_registration where status=0 and loyalty_id = N'" + loyalty_id?.Replace("'", "''") + "';";

            // SingleOrDefault throws if more than one pending row shares the loyalty id and
            // returns null when none does.
            return QueryContext<LoyaltyPersonRegistration>(query)
                .ToList().SingleOrDefault();

        }


        /// <summary>
        /// Makes the pending registration a member of its company: a person under the registration's
        /// username (numbered when accounts of that name exist), its login name and its loyalty code,
        /// then marks the registration Ok, or Error with the reason.
        /// </summary>
        public Tuple<LoyaltyPersonRegistrationStatus, List<string>> ProccessLoyaltyUserRegistration(LoyaltyPersonRegistration data)
        {
            try
            {
                string username = data.username;
                // The suffix is computed before the transaction starts, from the logins that exist
                // at that moment.
                int suffix = GetNextAvailableLoyaltyUsernameSuffix(username);
                if (suffix > 0)
                    username = username + suffix;

                // BeginTransaction needs an open connection on the shared context, which this call
                // provides.
                this.EnsureOpenConnection();
                using (IDbTransaction tr = this.context.conn.BeginTransaction())
                {
                    // The generated person_id ties together the three inserts that follow, and the
                    // possibly suffixed username is used for both person and aspnet_users.
                    int personID = this.context.conn.Query<int>(@"INSERT INTO person(username, first_name, last_name, activated, create_date, last_update)
                                    VALUES (:username, :first_name, :last_name, 1, now(), now()) RETURNING person_id;",
                                    new { username, data.first_name, data.last_name }, tr).First();
                    this.context.conn.Execute(@"INSERT INTO company_people(company_id, person_id, create_user, create_date, employee_category)
                                    VALUES (:company_id, :person_id, :username, now(), 0);",
                                    new { data.company_id, person_id = personID, username }, tr);
                    this.context.conn.Execute("INSERT INTO loyalty_person(person_id, loyalty_code) VALUES (:person_id, :loyalty_id);",
                                    new { person_id = personID, data.loyalty_id }, tr);
                    this.context.conn.Execute("INSERT INTO aspnet_users(username) VALUES (:username);", new { username }, tr);
                    // Until Commit, leaving the using block after a failed insert disposes the
                    // transaction, and none of the four rows are kept.
                    tr.Commit();
                }

                // Runs after the commit as its own statement, outside the transaction.
                UpdateLoyaltyRegistrationStatus(data.record_id, LoyaltyPersonRegistrationStatus.Ok, username);
                // On success the list holds the final username; on failure it holds the exception
                // message.
                return new Tuple<LoyaltyPersonRegistrationStatus, List<string>>(LoyaltyPersonRegistrationStatus.Ok, new List<string> { username });
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repositories:LoyaltyUserRegistrationRepository:ProccessLoyaltyUserRegistration", "Record ID: " + data.record_id);
                // The failure is written to the registration row with the exception text, besides
                // being logged.
                UpdateLoyaltyRegistrationStatus(data.record_id, LoyaltyPersonRegistrationStatus.Error, ex.Message);
                return new Tuple<LoyaltyPersonRegistrationStatus, List<string>>(LoyaltyPersonRegistrationStatus.Error, new List<string> { ex.Message });
            }
        }

        /// <summary>
        /// Writes the enum's numeric value and its name along with the message, with single quotes
        /// in the message doubled. Returns true only when ExecuteQuery reports more than zero, so
        /// an unknown record id gives false.
        /// </summary>
        public bool UpdateLoyaltyRegistrationStatus(int recordID, LoyaltyPersonRegistrationStatus status, string msg)
        {
            var query = $@"UPDATE loyalty_person_registration
										SET status = {(int)status},
										    status_descr = '{status.ToString()}',
										    proccess_result= '{msg.Replace("'","''")}'
										WHERE record_id =  {recordID};";

            var result = ExecuteQuery(query);


            return result > 0;

        }
    }
}

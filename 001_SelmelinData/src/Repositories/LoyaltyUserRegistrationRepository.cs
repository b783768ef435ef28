using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.Loyalty;
using SELMELIN.POCOs.Profile;
using System;
using System.Collections.Generic;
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

        public int GetNextAvailableLoyaltyUsernameSuffix(string defaultUserName)
        {
            var query = $@"SELECT count(*)
							FROM aspnet_users
							WHERE lower(username) LIKE '%{defaultUserName.ToLower().Replace("'", "''")}%';";
            var result= QueryContext<int>(query).FirstOrDefault();
            return result;
        }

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
            string query = $"select * from loyalty_person_registration where status=0 and loyalty_id = N'" + loyalty_id?.Replace("'", "''") + "';";

            return QueryContext<LoyaltyPersonRegistration>(query)
                .ToList().SingleOrDefault();

        }


        public Tuple<LoyaltyPersonRegistrationStatus, List<string>> ProccessLoyaltyUserRegistration(LoyaltyPersonRegistration data)
        {
            throw new InvalidOperationException();
        }

        public bool UpdateLoyaltyRegistrationStatus(int recordID, LoyaltyPersonRegistrationStatus status, string msg)
        {
            var query = $@"UPDATE loyalty_person_registration
										SET status = {(int)status},
										    status_descr = '{status.ToString()}',
										    proccess_result= '{msg.Replace("'","''")}'
										WHERE record_id =  {recordID};";

            var result = QueryContext<int>(query)
                .FirstOrDefault();


            return result > 0;

        }
    }
}

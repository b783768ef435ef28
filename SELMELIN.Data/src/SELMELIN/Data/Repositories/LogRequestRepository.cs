/*
 * Dapper repository for LogRequest rows in the log_request_api_bucket table that can read, count
 * and add entries but not change or remove them. The select and count texts carry {where} and
 * {orderby} tokens in place of fixed clauses. The insert binds named parameters from a
 * LogRequest's properties.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Log;
using System;

namespace SELMELIN.Data.Repositories
{
  public  class LogRequestRepository : DapperRepository<LogRequest>
    {
        public LogRequestRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public LogRequestRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }


        public override string selectSql
        {
            get
            {
                return @"SELECT Id,
								Type,
								Title,
								RequestMethod,
                                JsonObject,
                                Extras,
								CreatedOn
						FROM log_request_api_bucket {where} {orderby}";
            }

        }
        public override string countSql
        {
            get
            {
                return @"SELECT count(Id) FROM log_request_api_bucket {where}";
            }
        }
        public override string insertSql
        {
            get
            {
                // Id is left out of the column list so the database assigns it, and RETURNING
                // hands back the stored row with its new Id in the same round trip.
                return @"   INSERT INTO log_request_api_bucket( 
                                Type,
								Title,
								RequestMethod,
                                JsonObject,
                                Extras,
								CreatedOn								
)
							VALUES ( 
								 :Type,
								:Title,
								:RequestMethod,
                                :JsonObject,
                                :Extras,
								:CreatedOn	)
                            RETURNING Id,
                                Type,
								Title,
								RequestMethod,
                                JsonObject,
                                Extras,
								CreatedOn	;";
            }
        }

        /// <summary>
        /// Log rows are append-only here: asking for update or delete SQL throws
        /// NotSupportedException instead of yielding a statement.
        /// </summary>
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
    }


    
}

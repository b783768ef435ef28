/*
 * A read-only lookup over spf_sys_status that lists each status with its code, description and
 * order value. The select and count are the only texts that carry SQL.
 */
using System;
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs.SpifNew;

namespace SELMELIN.Data.Repositories.SPIFNew
{
    public class SPIFStatusRepository : DapperRepository<SPIFStatus>, ISPIFStatusRepository
    {
        public SPIFStatusRepository(string connstr, string providerName, string keyColumn) :base(connstr, providerName, keyColumn) {}
        public SPIFStatusRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) {}

        public override string selectSql {
            get {
                // order is an SQL reserved word, so the column name is double-quoted, written as
                // doubled quotes inside the verbatim string. The select has no is_deleted or
                // company_id condition, so rows are filtered only by what {where} supplies.
                return @"SELECT 
                        status_id,
	                    status_code,
	                    description,
	                    ""order""
                        FROM spf_sys_status {where} {orderby}";
            }
        }

        public override string countSql {
            get {
                return @"SELECT count(status_id) FROM spf_sys_status {where} ";
            }
        }

        public override string insertSql {
            get {
                throw new NotImplementedException();
            }
        }

        public override string updateSql {
            get {
                throw new NotImplementedException();
            }
        }

        public override string deleteSql {
            get {
                throw new NotImplementedException();
            }
        }
    }
}

/*
 * Read-only repository over mag_member_view. It lists members with their username, names,
 * registration date, segment, reviews and comments columns, and counts them. Any use of the
 * insert, update or delete templates throws NotSupportedException, so writes through the base
 * class fail.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine;
using System;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class MemberRepository : DapperRepository<MemberDTO>
    {
        #region override SQL
        public MemberRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public MemberRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                // Rows are keyed and counted by person_id rather than an id column.
                return @"SELECT	person_id, username, first_name, last_name, registered_date, segment, reviews, comments, company_id FROM mag_member_view {where} {orderby};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(person_id) FROM mag_member_view{where};";
            }
        }

        /// <summary>
        /// Reading any of the three write templates throws, so only the select and count templates
        /// can be used.
        /// </summary>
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
        #endregion
    }
}

/*
 * Supplies read SQL for the SCORE_Scorecards_Locks_BE_View view. It builds a row_number page
 * between page_start and page_end inclusive, and a count under the same {where}.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Scorecards;

namespace SELMELIN.Data
{
    public class ScorecardGVLocksDapperRepo : DapperRepository<ScorecardGVLocks>
    {
        /// <summary>
        /// Takes either a connection string with a provider name or a shared DapperContext, passing
        /// keyColumn to the base.
        /// </summary>
        public ScorecardGVLocksDapperRepo(string connstr, string providerName, string keyColumn)
                : base(connstr, providerName, keyColumn)
        {

        }
        public ScorecardGVLocksDapperRepo(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }
        public override string selectSql
        {
            get
            {
                return @" SELECT * FROM (
                                SELECT row_number() over ({orderby}) bt_rownum, * FROM [SCORE_Scorecards_Locks_BE_View] {where}
                            ) bttmp WHERE bt_rownum >= {page_start} AND bt_rownum <= {page_end} {orderby} ";
            }
        }
        public override string countSql
        {
            get
            {
                return @" select count(*) from [SCORE_Scorecards_Locks_BE_View] {where} ";
            }
        }
        /// <summary>
        /// Insert, update and delete return only ";", a terminator with no statement, so the class
        /// holds no write SQL.
        /// </summary>
        public override string insertSql { get { return ";"; } }
        public override string updateSql { get { return ";"; } }
        public override string deleteSql { get { return ";"; } }
    }
}

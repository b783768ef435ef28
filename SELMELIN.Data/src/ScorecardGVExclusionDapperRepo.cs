/*
 * Gives paged and counted read SQL over the SCORE_Scorecards_Exclusion_BE_View view for the
 * DapperRepository base. Paging uses row_number with an inclusive page_start to page_end range.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Scorecards;

namespace SELMELIN.Data
{
    public class ScorecardGVExclusionDapperRepo : DapperRepository<ScorecardGVExclusion>
    {
        public ScorecardGVExclusionDapperRepo(string connstr, string providerName, string keyColumn)
                : base(connstr, providerName, keyColumn)
        {

        }
        /// <summary>
        /// Reuses an existing DapperContext instead of a connection string and provider name.
        /// </summary>
        public ScorecardGVExclusionDapperRepo(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }
        public override string selectSql
        {
            get
            {
                return @" SELECT * FROM (
                                SELECT row_number() over ({orderby}) bt_rownum, * FROM [SCORE_Scorecards_Exclusion_BE_View] {where}
                            ) bttmp WHERE bt_rownum >= {page_start} AND bt_rownum <= {page_end} {orderby} ";
            }
        }
        public override string countSql
        {
            get
            {
                return @"select count(*) from [SCORE_Scorecards_Exclusion_BE_View] {where} ";
            }
        }
        /// <summary>
        /// The write templates hold only a statement terminator and no statement, so this class
        /// provides SQL just for reads and counts.
        /// </summary>
        public override string insertSql { get { return ";"; } }
        public override string updateSql { get { return ";"; } }
        public override string deleteSql { get { return ";"; } }
    }
}

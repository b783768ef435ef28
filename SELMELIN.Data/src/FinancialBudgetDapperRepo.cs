/*
 * Supplies paged and counted read SQL over FinancialBudgetOverview for the DapperRepository base.
 * It uses row_number paging, where page_start and page_end bound an inclusive row range.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.RalreTroManagement.DapperRepoModels;

namespace SELMELIN.Data
{
    public class FinancialBudgetDapperRepo : DapperRepository<RalreTroFinancialBudget>
    {
        /// <summary>
        /// Either builds on a connection string and provider name or reuses an existing
        /// DapperContext; both forms pass keyColumn to the base.
        /// </summary>
        public FinancialBudgetDapperRepo(string connstr, string providerName, string keyColumn)
                : base(connstr, providerName, keyColumn)
        {

        }

        public FinancialBudgetDapperRepo(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }
        public override string selectSql
        {
            get
            {
                return @" SELECT * FROM (
                                SELECT row_number() over ({orderby}) bt_rownum, * FROM FinancialBudgetOverview {where}
                            ) bttmp WHERE bt_rownum >= {page_start} AND bt_rownum <= {page_end} {orderby} ";
            }
        }

        public override string countSql
        {
            get
            {
                return @" SELECT count(*) FROM FinancialBudgetOverview {where} ";
            }
        }
        /// <summary>
        /// The three write templates are blank, so this class gives SQL only for reads and counts.
        /// </summary>
        public override string insertSql { get { return ""; } }
        public override string updateSql { get { return ""; } }
        public override string deleteSql { get { return ""; } }
    }
}

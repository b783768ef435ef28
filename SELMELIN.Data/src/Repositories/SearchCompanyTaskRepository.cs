/*
 * Supplies the SQL a Dapper-based base repository runs to read company tasks. A paged select and a
 * count share the same {where} filter, and every write statement throws NotSupportedException, so
 * this repository only reads.
 */
using System;
using System.Data.SqlClient;
using SynoTo.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Tasks;

namespace SELMELIN.Data.Repositories
{
    public class SearchCompanyTaskRepository : DapperRepository<SearchCompanyTask>
    {
        public SearchCompanyTaskRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }
        public SearchCompanyTaskRepository(DapperContext ctx, string keyColumn):base(ctx, keyColumn)
        {
        }

        /// <summary>
        /// Numbers the filtered rows by the {orderby} clause, then keeps rows numbered from
        /// {page_start} to {page_end} inclusive, so 11 and 20 return ten rows. The outer {orderby}
        /// sorts the returned page.
        /// </summary>
        public override string selectSql => @"SELECT task_id,title,priority,status,company_id FROM (
                                SELECT row_number() over ({orderby}) bt_rownum, * FROM company_task {where}
                            ) bttmp WHERE bt_rownum >= {page_start} AND bt_rownum <= {page_end} {orderby}";

        public override string countSql => @" SELECT count(task_id) FROM company_task {where}";

        public override string insertSql => throw new NotSupportedException();

        public override string updateSql => throw new NotSupportedException();

        public override string deleteSql => throw new NotSupportedException();
    }
}

/*
 * Reads CAT answer details from cat_answer_details_view and from cat_answer_repoer_basic_detail.
 * It never writes: reading the insert, update or delete SQL property throws NotSupportedException.
 */
using Dapper;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;
using System.Linq;


namespace SELMELIN.Data.Repositories.Classes.CAT
{
    public class CATAnswerDetailsRepository : DapperRepository<CATAnswerDetails>
    {
        public CATAnswerDetailsRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { }
        public CATAnswerDetailsRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }

        public override string selectSql { get { return "SELECT	* FROM cat_answer_details_view {where} {orderby} {page_offset} {page_limit};"; } }
        public override string countSql { get { return "SELECT count(*) FROM cat_answer_details_view {where};"; } }
        public override string insertSql { get { throw new NotSupportedException(); } }
        public override string updateSql { get { throw new NotSupportedException(); } }
        public override string deleteSql { get { throw new NotSupportedException(); } }
        public List<CATAnswerDetails> GetAnswerReportBasicInformation(int id)
        {
            // The integer id is formatted straight into the query text. The method returns every
            // row with that id, or an empty list when none match.
            string sql = string.Format("select * from cat_answer_repoer_basic_detail where id = {0}", id);
            return QueryContext<CATAnswerDetails>(sql).ToList();
        }


    }


}

/*
 * Serves the loyalty attribution history as a read-only, paged query over
 * loyalty_attributions_history. The select template numbers the filtered rows with row_number()
 * over the requested ordering and keeps only the rows inside the page bounds. The count template
 * gives the filtered total used for paging. The insert, update and delete templates throw
 * NotSupportedException, so any write through this repository fails.
 */
using System;
using SELMELIN.POCOs;
using SynoTo.Data.Dapper;
using SELMELIN.POCOs.Loyalty;

namespace SELMELIN.Data.Repositories.Classes
{
    public class LoyaltyAttributionHistoryRepository : DapperRepository<LoyaltyAttributionHistory>
    {
        public LoyaltyAttributionHistoryRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }
        public override string selectSql
        {
            get
            {
                // Both page bounds are inclusive, so page_start 11 and page_end 20 return ten
                // rows; the outer {orderby} is applied again because the ordering inside the
                // subquery does not carry over to the outer result.
                return @"SELECT attribution_id, loyalty_id, tin, invoice_serial, points, issued_by, issued_on, attribution_resolved, attribution_status, company_id
						  FROM (
							SELECT row_number() over ({orderby}) bt_rownum, * FROM loyalty_attributions_history {where}
						) bttmp WHERE bt_rownum >= {page_start} AND bt_rownum <= {page_end} {orderby}";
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
        public override string countSql
        {
            get
            {
                // Uses the same {where} as the select, so the total matches the rows the pages are
                // cut from.
                return @"SELECT count(attribution_id) FROM loyalty_attributions_history {where};";
            }
        }
    }
}

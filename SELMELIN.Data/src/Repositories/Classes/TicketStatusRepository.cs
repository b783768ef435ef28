/*
 * Manages a company's custom ticket statuses in company_ticket_status through the repository's SQL
 * templates, each status carrying a code, description, linked system status and display order. Two
 * extra queries use company_ticket_status_role_visible to find which statuses a set of roles may
 * see, and which of those roles see one status. Both pass the caller's comma-separated role list
 * through SafeIdList before splicing it into an IN list.
 */
using BTInfra.Data.Dapper;
using System;
using System.Collections.Generic;
using System.Linq;

using SELMELIN.POCOs;

namespace SELMELIN.Data.Repositories.Classes
{
    public class TicketStatusRepository : DapperRepository<CompanyTicketStatus>
    {
        public TicketStatusRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public TicketStatusRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

		public override string selectSql
		{
			get
			{
				// Only the select template carries page_limit and page_offset placeholders;
				// countSql filters with {where} alone.
				return @"SELECT	custom_status_id,status_code,description,sys_ticket_status_id,create_date,create_user,last_update,last_user,company_id,status_order
                        FROM company_ticket_status {where} {orderby} {page_limit} {page_offset};";
			}
		}

		public override string countSql { get { return "SELECT count(custom_status_id) FROM company_ticket_status {where};"; } }
        
		public override string insertSql
		{
			get
			{
				// company_id is set only on insert; the update template never changes it or the
				// create_* columns.
				return @"INSERT INTO company_ticket_status(status_code,description,sys_ticket_status_id,create_date,create_user,last_update,last_user,company_id,status_order)
						VALUES ( :status_code, :description, :sys_ticket_status_id, now(), :create_user, now(), :last_user, :company_id, :status_order)
                        RETURNING custom_status_id,status_code,description,sys_ticket_status_id,create_date,create_user,last_update,last_user,company_id,status_order;";
			}
		}

		public override string updateSql
		{
			get
			{
				return @"UPDATE company_ticket_status 
                            SET status_code=:status_code,
                            description=:description,
                            sys_ticket_status_id=:sys_ticket_status_id,
                            last_user=:last_user,
                            last_update=now(),
                            status_order=:status_order
                         WHERE custom_status_id=:custom_status_id
                          RETURNING custom_status_id,status_code,description,sys_ticket_status_id,create_date,create_user,last_update,last_user,company_id,status_order;";
			}
		}

		public override string deleteSql
        {
            get
            {
				return @"DELETE FROM company_ticket_status WHERE custom_status_id=:custom_status_id;";
            }
        }

        
        // If getting only status that should appear in select box should be passed true , otherwise status that shouldn't appear should also be retrived
        // Since, for for example watchers should see statuses that doesn't appear in select box ant they need to see current ticket status
        public List<CompanyTicketStatus> GetVisibleByRoleStatus(string roleIDs, int companyID, bool getOnlyAllowedForSelection = false)
        {
            string whereAdditionalForSelectionAllowed = string.Empty;
            // The flag only adds a filter on allow_selection and never widens the result.
            if (getOnlyAllowedForSelection)
            {
                whereAdditionalForSelectionAllowed = " AND allow_selection = TRUE ";
            }

            // The WHERE test on ctsrv.role_id drops statuses without a role link, so the LEFT JOIN
            // acts like an inner join; DISTINCT removes the repeat rows a status gets when several
            // of the given roles can see it. Results follow status_order ascending.
            string sql = string.Format(
                                        @"SELECT
	                                        DISTINCT(cts.custom_status_id),cts.status_code,cts.description,cts.sys_ticket_status_id,
	                                        cts.create_date,cts.create_user,cts.last_update,cts.last_user,cts.company_id,cts.status_order
                                           FROM
	                                        company_ticket_status cts
	                                        LEFT JOIN company_ticket_status_role_visible ctsrv ON ctsrv.custom_status_id = cts.custom_status_id
                                           WHERE ctsrv.role_id IN ({0}) AND cts.company_id = {1} {2} ORDER BY cts.status_order ASC;", SafeIdList(roleIDs), companyID, whereAdditionalForSelectionAllowed);

            return QueryContext<CompanyTicketStatus>(sql).ToList();
        }

        /// <summary>
        /// Returns those of the given roles linked to one status in the company, one entry per link
        /// row, or an empty list when none are.
        /// </summary>
        public List<int> GetVisibleRoleIDsByCustomStatus(string roleIDs,int custom_status_id, int companyID)
        {
            string sql = string.Format(
                                        @"SELECT
                                            ctsrv.role_id
                                           FROM
                                            company_ticket_status cts
                                           LEFT JOIN company_ticket_status_role_visible ctsrv ON ctsrv.custom_status_id = cts.custom_status_id
                                           WHERE ctsrv.role_id IN ({0}) AND cts.custom_status_id = {1} AND cts.company_id = {2};", SafeIdList(roleIDs), custom_status_id, companyID);

            return QueryContext<int>(sql).ToList();
        }

        /// <summary>
        /// Keeps only the comma-separated parts that parse as int, trimmed and rejoined, so " 3, x
        /// ,7" becomes "3,7". Null, empty or whitespace input is returned unchanged, and if no part
        /// parses the result is empty, so callers need to pass at least one numeric ID for the IN
        /// list to hold a value.
        /// </summary>
        private static string SafeIdList(string ids)
        {
            if (string.IsNullOrWhiteSpace(ids))
            {
                return ids;
            }
            int id;
            return string.Join(",", ids.Split(',').Select(s => s.Trim()).Where(s => int.TryParse(s, out id)));
        }

    }
}

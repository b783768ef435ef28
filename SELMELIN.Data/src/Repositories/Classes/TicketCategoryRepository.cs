/*
 * Holds the SQL for ticket categories stored in company_ticket_category. Deletion is soft:
 * is_deleted is set and the audit columns are updated. Listings accept paging tokens after {where}
 * and {orderby}, while the count takes only the filter.
 */
using System.Web;
using Dapper;
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using log4net;
using SELMELIN.POCOs.Tickets;

namespace SELMELIN.Data.Repositories.Classes
{
    public class TicketCategoryRepository : DapperRepository<TicketCategory>
    {
        public TicketCategoryRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
        }

        public TicketCategoryRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                // Reads the table directly, so soft-deleted categories are returned unless the
                // {where} text excludes is_deleted.
                return @"SELECT	category_id,code,description,comment,create_date,create_user,last_update,last_user,is_deleted,company_id
                        FROM company_ticket_category {where} {orderby} {page_limit} {page_offset};";
            }

        }
        public override string countSql
        {
            get
            {
                return @"SELECT count(category_id) FROM company_ticket_category {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                // New rows start with is_deleted false and both dates from now(). Unlike the
                // insert, last_user is bound from its own parameter rather than copied from
                // create_user.
                return @"INSERT INTO company_ticket_category(code,description,comment,create_date,create_user,last_update,last_user,is_deleted,company_id)
						VALUES ( :code, :description, :comment, now(), :create_user, now(), :last_user, false, :company_id)
                        RETURNING category_id,code,description,comment,create_date,create_user,last_update,last_user,is_deleted,company_id;";
            }
        }

        public override string updateSql
        {
            get
            {
                // company_id and is_deleted are left unchanged. With no RETURNING clause, the
                // statement gives back no row.
                return @"UPDATE company_ticket_category 
                            SET code=:code,
                            description=:description,
                            comment=:comment,
                            last_user=:last_user,
                            last_update=now()
                         WHERE category_id=:category_id;";
            }
        }

        /// <summary>
        /// Marks the category deleted in place; the row is kept.
        /// </summary>
        public override string deleteSql
        {
            get
            {
                return @"UPDATE company_ticket_category 
                            SET is_deleted=true,
                            last_user=:last_user,
                            last_update=now()
                         WHERE category_id=:category_id;";
            }
        }
    }
}

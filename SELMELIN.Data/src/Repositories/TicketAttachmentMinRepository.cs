/*
 * Reads ticket attachments the same way as TicketAttachmentRepository, except that the select
 * returns null in place of file_data, so listed records carry names and flags without the file
 * contents. Count, insert, update and the soft delete are inherited unchanged.
 */
using BTInfra.Data;
using BTInfra.Data.Dapper;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Repositories
{
    public class TicketAttachmentMinRepository : TicketAttachmentRepository
    {
        public TicketAttachmentMinRepository(string connstr, string providerName, string keyColumn)
           : base(connstr, providerName, keyColumn) { }

        public TicketAttachmentMinRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // The doubled braces in this interpolated string produce the literal {where} and
                // {orderby} placeholders the base expects.
                return $@"SELECT record_id, ticket_id, file_extension, null file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, is_private
						 FROM company_ticket_attachment {{where}} {{orderby}}
                        "
                    ;
            }
        }
    }
}

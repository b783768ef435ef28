/*
 * Holds two repositories over ticket attachment tables. TicketPendingAttachmentRepository stages
 * uploads in company_pending_ticket_attachment under ticket_id 0, supports only select and insert
 * through the base, and adds a bulk delete by id list and an is_private setter.
 * TicketAttachmentRepository manages company_ticket_attachment, where delete only flags
 * is_deleted. Insert and update return every column except file_data, so the file contents are not
 * sent back.
 */
using System.Linq;
using SELMELIN.POCOs;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Profile;
using SELMELIN.Data.Repositories.Interfaces;
using System;
using SELMELIN.POCOs.Tickets;

namespace SELMELIN.Data.Repositories
{
    public class TicketPendingAttachmentRepository : DapperRepository<TicketAttachment>
    {
        public TicketPendingAttachmentRepository(string connstr, string providerName, string keyColumn)
          : base(connstr, providerName, keyColumn) { }

        public TicketPendingAttachmentRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // The doubled braces in these interpolated strings produce the literal {where} and
                // {orderby} placeholders.
                return $@"SELECT record_id, ticket_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, is_private
						 FROM company_pending_ticket_attachment {{where}} {{orderby}}
                        "
                    ;
            }
        }

        public override string countSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string insertSql
        {
            get
            {
                // ticket_id is fixed at 0 and is_deleted at false, whatever the object holds.
                return $@"INSERT INTO company_pending_ticket_attachment (ticket_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, is_private)
						VALUES ( 0, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id, false, :is_private)
						RETURNING record_id, ticket_id, file_extension, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, is_private;
                    ";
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

        /// <summary>
        /// Takes a comma-separated id list and keeps only the pieces that parse as long after
        /// trimming, so " 12, ab,7 " becomes "12,7". A null or wholly unparseable list joins to
        /// nothing, and no query runs.
        /// </summary>
        public void deletePendingTicketAttachments(string attachmentIDs)
        {
            var safeIDs = string.Join(",", (attachmentIDs ?? string.Empty).Split(',')
                .Select(id => id.Trim())
                .Where(id => { long parsed; return long.TryParse(id, out parsed); }));
            if (safeIDs.Length == 0)
                return;
            ExecuteQuery($@"DELETE 
                                FROM 
                                company_pending_ticket_attachment 
                                WHERE record_id IN ({safeIDs})");
        }

        /// <summary>
        /// Sets is_private to the attachment's current value rather than flipping it. The bool is
        /// written through C# formatting as True or False, which the database must accept as a
        /// boolean literal.
        /// </summary>
        public void switchPendingTicketAttachment(TicketAttachment ticketAttachment)
        {
            ExecuteQuery($@"UPDATE 
                                company_pending_ticket_attachment 
                                SET is_private = {ticketAttachment.is_private}
                                WHERE record_id = {ticketAttachment.record_id};");
        }
    }

    public class TicketAttachmentRepository : DapperRepository<TicketAttachment>
    {
        public TicketAttachmentRepository(string connstr, string providerName, string keyColumn)
           : base(connstr, providerName, keyColumn) { }

        public TicketAttachmentRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                // Selects do not exclude flagged rows themselves; is_deleted comes back as a
                // column for callers to filter on.
                return $@"SELECT record_id, ticket_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, is_private
						 FROM company_ticket_attachment {{where}} {{orderby}}
                        "
                    ;
            }
        }

        public override string countSql
        {
            get
            {
                return $" SELECT count(record_id) FROM company_ticket_attachment {{where}} {{orderby}};";
            }
        }

        public override string insertSql
        {
            get
            {
                return $@"INSERT INTO company_ticket_attachment (ticket_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, is_private)
						VALUES ( :ticket_id, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id, false, :is_private)
						RETURNING record_id, ticket_id, file_extension, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, is_private;
                    ";
            }
        }

        public override string updateSql
        {
            get
            {
                // Only ticket_id, last_user, last_update and is_private change; the file data,
                // name and extension stay as inserted.
                return $@"
                        UPDATE company_ticket_attachment
                        SET
                        ticket_id  = :ticket_id,
                        last_update = now(),
                        last_user  = :last_user,
                        is_private = :is_private
                        WHERE record_id = :record_id
						RETURNING record_id, ticket_id, file_extension, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, is_private;
                    ";
            }
        }

        public override string deleteSql
        {
            get
            {
                // A soft delete: the row stays, with is_deleted set along with last_user and
                // last_update, so the object passed to delete needs last_user as well as
                // record_id.
                return $@"
                    UPDATE company_ticket_attachment
                        SET
                        is_deleted  = true,
                        last_update = now(),
                        last_user  = :last_user
                        WHERE record_id = :record_id;
                    ";
            }
        }
    }
}

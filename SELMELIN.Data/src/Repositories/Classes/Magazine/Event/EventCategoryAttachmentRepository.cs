/*
 * Stores file attachments for event categories in mag_event_category_attachment, keeping file
 * bytes, name and extension with audit columns. The base Dapper repository runs the select, insert
 * and update statements with bound parameters. The count and delete statements throw when read.
 * Bulk removal goes through deleteEventCategoryAttachments, which builds its own DELETE from a
 * comma-separated id list.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine.Events;
using System.Linq;
using System;

namespace SELMELIN.Data.Repositories.Classes.Magazine.Event
{
    /// <summary>
    /// Auto generated with Chinchilla that regenerates against database at will. Feel free to add to the file
    /// but do not over-write with a generated file or it will wipe out your changes
    /// Class: EventCategoryAttachmentRepository
    /// </summary>
    public class EventCategoryAttachmentRepository : DapperRepository<EventCategoryAttachment>
    {

        public EventCategoryAttachmentRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public EventCategoryAttachmentRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                return @"SELECT id, event_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted
						 FROM mag_event_category_attachment {where} {orderby}
                        ";
            }
        }

        public override string countSql
        {
            get { throw new NotImplementedException(); }
        }

        public override string insertSql
        {
            get
            {
                // event_category_id is always written as 0 and both timestamps come from now(),
                // whatever the entity holds. Linking an attachment to a category takes a later
                // update. RETURNING hands back the new row with its generated id. is_deleted is
                // not listed, so it takes the column default.
                return @"INSERT INTO mag_event_category_attachment (event_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id)
						VALUES ( 0, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id)
						RETURNING id, event_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id;
                    ";
            }
        }

        public override string updateSql
        {
            get
            {
                // Every column, create_date and create_user included, is set from the entity. An
                // entity built from scratch rather than read back would overwrite the original
                // creation values. is_deleted is not touched here.
                return @"UPDATE mag_event_category_attachment 
                            SET event_category_id=:event_category_id, 
                                file_extension=:file_extension, 
                                file_data=:file_data, 
                                file_name=:file_name, 
                                create_date=:create_date, 
                                create_user=:create_user, 
                                last_update=:last_update, 
                                last_user=:last_user, 
                                company_id=:company_id
                         WHERE id=:id
                            RETURNING id, event_category_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id;";
            }
        }

        public override string deleteSql
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Remove Event Attachments, based on AttachmetnIDs
        /// </summary>

        public void deleteEventCategoryAttachments(string attachmentIDs)
        {
            // Splits the list on commas, trims each part and keeps only parts that int.TryParse
            // accepts, then rejoins them. For example, "3, x ,7" becomes "3,7". A null list is
            // treated as empty.
            string safeIDs = string.Join(",", (attachmentIDs ?? string.Empty).Split(',')
                .Select(x => x.Trim())
                .Where(x => { int n; return int.TryParse(x, out n); }));
            // When nothing numeric is left, for example with null, "" or "a,b", no DELETE is sent
            // at all.
            if (safeIDs.Length == 0)
                return;
            ExecuteQuery(@"DELETE 
                                FROM 
                                mag_event_category_attachment 
                                WHERE id IN (" + safeIDs + ")");
        }
    }
}

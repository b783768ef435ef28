/*
 * Stores file attachments of magazine events in mag_event_attachment, keeping the file bytes, name
 * and extension in the row. Reads and the parameterized insert and update go through the base
 * repository. countSql and deleteSql throw NotSupportedException, so counting and single-row
 * deletes through the base class are unavailable. Removal goes through deleteMagEventAttachments
 * instead, which takes a comma-separated list of ids and deletes all matching rows in one
 * statement.
 */
namespace SELMELIN.Data.Repositories.Classes.Magazine.Event
{
    using BTInfra.Data.Dapper;
    using SELMELIN.POCOs.Magazine.Events;
    using System.Collections.Generic;
    using System;
    using System.Linq;

    public class MagEventAttachmentRepository : DapperRepository<MagEventAttachment>
    {
        public MagEventAttachmentRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        { }

        public MagEventAttachmentRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        { }

        public override string selectSql
        {
			get
			{
				return @"SELECT id, mag_event_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted, flag
						 FROM mag_event_attachment {where} {orderby}
                        ";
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
				// mag_event_id is written as the literal 0 whatever the object holds, so a new
				// attachment starts unlinked. updateSql is the statement here that writes a real
				// event id.
				return @"INSERT INTO mag_event_attachment (mag_event_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, flag)
						VALUES ( 0, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id, :flag)
						RETURNING id, mag_event_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, flag;
                    ";
			}
		}

		public override string updateSql
		{
			get
			{
				// Every listed column is overwritten, create_date and create_user included, so
				// after an update the creation data reflect that update.
				return @"UPDATE mag_event_attachment 
                            SET mag_event_id=:mag_event_id, 
                                file_extension=:file_extension, 
                                file_data=:file_data, 
                                file_name=:file_name, 
                                create_date=now(), 
                                create_user=:create_user, 
                                last_update=now(), 
                                last_user=:last_user, 
                                company_id=:company_id,
                                flag=:flag
                         WHERE id=:id
                            RETURNING id, mag_event_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, flag;";
			}
		}
		
		public override string deleteSql
        {
            get
            {
				throw new NotSupportedException();
			}
        }

		public void deleteMagEventAttachments(string attachmentIDs)
		{
			List<string> ids = new List<string>();
			// A null argument is treated as empty. Each comma-separated part is trimmed and kept
			// only if it parses as an int, so "3, x,7" yields 3 and 7. Only these re-formatted
			// numbers reach the SQL text.
			foreach (string part in (attachmentIDs ?? string.Empty).Split(','))
			{
				int value;
				if (int.TryParse(part.Trim(), out value))
				{
					ids.Add(value.ToString());
				}
			}
			// With no valid ids the method returns before querying, which also avoids an empty IN
			// () list.
			if (ids.Count == 0)
			{
				return;
			}

			this.ExecuteQuery
			(
				string.Format
				(
					@"DELETE 
                                FROM 
                                mag_event_attachment 
                                WHERE id IN ({0})", string.Join(",", ids)
				)
			);
		}
	}
}

/*
 * Stores which person is assigned to a ticket in company_ticket_assignee through the repository's
 * SQL templates. It also reads the assignee's details from company_ticket_assignee_view with the
 * picture turned into a displayable URL, and records assignment changes in
 * company_ticket_history_assignee.
 */
using BTInfra.Data.Dapper;
using System;
using System.Linq;

using SELMELIN.POCOs.Tickets;

namespace SELMELIN.Data.Repositories.Classes
{
    public class TicketAssigneeRepository : DapperRepository<TicketAssignee>
    {
        public TicketAssigneeRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) { }

        public TicketAssigneeRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

		public override string selectSql
		{
			get
			{
				return @"SELECT	record_id,ticket_id,person_id,create_date,last_update,create_user,last_user,company_id
                        FROM company_ticket_assignee {where} {orderby};";
			}
		}

        public override string countSql { get { return "SELECT count(record_id) FROM company_ticket_assignee {where};"; } }
		public override string insertSql
		{
			get
			{
				// Both timestamps come from now(); record_id is generated and read back through
				// RETURNING.
				return @"INSERT INTO company_ticket_assignee(ticket_id,person_id,create_date,last_update,create_user,last_user,company_id)
						VALUES ( :ticket_id, :person_id, now(), now(), :create_user, :last_user, :company_id)
                        RETURNING record_id,ticket_id,person_id,create_date,last_update,create_user,last_user,company_id;";
			}
		}

		public override string updateSql
        {
			get
			{
				// company_id and the create_* columns keep their first stored values, and the
				// statement returns no row.
				return @"UPDATE company_ticket_assignee 
                            SET ticket_id=:ticket_id,
                            person_id=:person_id,
                            last_update=now(),
                            last_user=:last_user
                         WHERE record_id=:record_id;";
			}
		}

        public override string deleteSql
        {
            get
            {
				return @"DELETE FROM company_ticket_assignee WHERE record_id=:record_id;";
            }
        }

        /// <summary>
        /// Takes the first view row for the ticket within the company, or null when there is none,
        /// and only for a found row fills profile_picture_path from image_thumbnail.
        /// </summary>
        public TicketAssigneeDTO
            GeTicketAssigneeDetail(int ticket_id, int companyID)
        {   
            string sql = string.Format(@"SELECT * FROM company_ticket_assignee_view WHERE ticket_id = {0} AND company_id = {1};", ticket_id, companyID);
            var q = QueryContext<TicketAssigneeDTO>(sql).FirstOrDefault();

            if(q != null)
            {
                q.profile_picture_path = AssigneeThumbnailURL(q.image_thumbnail);
            }

            return q;
        }

        /// <summary>
        /// Writes one history row with empty comments and person_id as both creator and last user,
        /// and returns the new record_id, or 0 if no id comes back.
        /// </summary>
        public int InsertHistoryAssignee(int previus_assignee,int current_assignee, int person_id, int ticketID, int companyID)
        {
                string sql = 
                    string.Format(
                       @"INSERT INTO company_ticket_history_assignee(previus_person_id,current_person_id,comments,create_date,create_user,last_update,last_user,ticket_id,company_id)
						                    VALUES ({0}, {1}, '', now(), {2}, now(), {2},{3},{4}) RETURNING record_id ;",
                                       previus_assignee,current_assignee,person_id,ticketID,companyID);

            return QueryContext<int>(sql).FirstOrDefault();
        }

        /// <summary>
        /// A null image gives the default avatar path; otherwise the bytes become a data URI
        /// labelled PNG whatever their format, so bytes 1, 2, 3 give data:image/png;base64,AQID.
        /// </summary>
        private string AssigneeThumbnailURL(byte[] imageBytes)
        {
            return imageBytes == null ? "/Images/empty_avatar_icon.jpg" : "data:image/png;base64," + Convert.ToBase64String(imageBytes);
        }
    }
}

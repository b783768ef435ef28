/*
 * Stores support tickets in company_ticket and records their history. The base repository
 * templates insert and update a ticket and return the saved row. Delete only flags the ticket with
 * is_deleted. Each change can be logged twice: InsertHistory adds a timeline entry, and
 * InsertHistoryRecord saves a snapshot of the ticket. The timeline methods read entries through
 * search_ticket_history and their changed columns through ticket_history_record_detail, matching
 * entry target_id to detail change_id, then translate column names for some action types when the
 * language is not English. Both constructors also create a TicketParamsRepository keyed on
 * ticket_id; the context constructor passes its context to it as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.Tickets;
using SynoTo.Data.Dapper;
using System.Data;
using Npgsql;
using Dapper;
using System.Web;
using SELMELIN.Utilities;
using SELMELIN.Utilities.Translation;
using Selmelin.Data.Services;

namespace SELMELIN.Data.Repositories.Classes
{
    public class TicketRepository : DapperRepository<Ticket>
    {
        public TicketParamsRepository ticketParamsRepo;
        public TicketRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn) 
        {
            ticketParamsRepo = new TicketParamsRepository(connstr, providerName, "ticket_id");
        }
        public TicketRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
            ticketParamsRepo = new TicketParamsRepository(ctx, "ticket_id");
        }
        public override string selectSql
        {
            get
            {
                // No paging here, and deleted tickets are not filtered out unless the caller's
                // {where} does it.
                return @"SELECT	ticket_id,subject,description,category,status,priority,create_date,create_user,last_update,last_user,company_id,cancelled_by,store_id,start_date,due_date,estimated_time,
                                response_date,completion_date,is_deleted
                        FROM company_ticket {where} {orderby};";
            }
        }
        public override string countSql
        {
            get
            {
                return @"SELECT count(ticket_id) FROM company_ticket {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now(), not from the supplied ticket, and
                // RETURNING hands back the generated ticket_id with the stored row.
                return @"INSERT INTO company_ticket(subject,description,category,status,priority,create_date,create_user,last_update,last_user,company_id,cancelled_by,store_id,start_date,due_date,estimated_time,
                                                    response_date,completion_date,is_deleted)
						VALUES ( :subject, :description, :category, :status, :priority, now(), :create_user, now(), :last_user, :company_id, :cancelled_by, :store_id, :start_date, :due_date, :estimated_time,
                                 :response_date, :completion_date, :is_deleted)
                        RETURNING ticket_id,subject,description,category,status,priority,create_date,create_user,last_update,last_user,company_id,cancelled_by,store_id,start_date,due_date,estimated_time,
                                  response_date,completion_date,is_deleted;";
            }
        }
        public override string updateSql
        {
            get
            {
                // create_date, create_user, company_id and store_id are not written, so an update
                // cannot move a ticket to another company or store.
                return @"UPDATE company_ticket 
                            SET subject=:subject,
                            description=:description,
                            category=:category,
                            status=:status,
                            priority=:priority,
                            start_date=:start_date,
                            due_date=:due_date,
                            last_update=now(),
                            last_user=:last_user,
                            cancelled_by=:cancelled_by,
                            estimated_time=:estimated_time,
                            response_date=:response_date,
                            completion_date=:completion_date,
                            is_deleted=:is_deleted
                         WHERE ticket_id=:ticket_id
                            RETURNING ticket_id,subject,description,category,status,priority,create_date,create_user,last_update,last_user,company_id,cancelled_by,store_id,start_date,due_date,estimated_time, 
                                      response_date,completion_date,is_deleted;";
            }
        }
        public override string deleteSql
        {
            get
            {
                // Deletion is soft: the row stays and is flagged, so it needs last_user and
                // ticket_id as parameters.
                return @"
                    UPDATE company_ticket SET is_deleted=true,last_update=now(),last_user=:last_user  WHERE ticket_id=:ticket_id;
                ";
            }
        }

        public TicketDetail GetTicketDetail(int ticket_id, int companyID)
        {
            // Deleted tickets and tickets of other companies do not match.
            string sql = string.Format(@"SELECT * FROM company_ticket_detail_view WHERE ticket_id = {0} AND company_id = {1} AND is_deleted = false;",
                ticket_id, companyID);
            TicketDetail item = QueryContext<TicketDetail>(sql).FirstOrDefault();
            // The ticket must exist, be undeleted and belong to the company; otherwise item is
            // null and this line throws. The creator's thumbnail becomes a data URL or the default
            // avatar path.
            item.create_user_profile_picture_path = AssigneeThumbnailURL(item.create_user_image_thumbnail);
            return item;
        }

        public bool InsertHistory(TicketHistory history)
        {
            // Only extras is bound as a parameter; the other values are formatted into the SQL
            // text.
            string sql = string.Format(@"INSERT INTO company_ticket_history(person_id,ticket_id,action_date,action_type,is_private,extras,company_id,target_id)
                                           VALUES ({0},{1},now(),{2}, {3},:extras,{4},{5});",
                                           history.person_id, history.ticket_id, history.action_type, history.is_private, history.company_id, history.target_id);
            this.context.conn.Execute(sql, new { extras = history.extras });
            // Returns true whenever Execute completes, whatever the row count.
            return true;
        }
        public TicketHistoryRecord InsertHistoryRecord(Ticket ticket)
        {
            // Saves a snapshot of the ticket's current fields, with create_date and last_update
            // set to now(). Subject and description are bound as parameters, and the four dates go
            // through NullableQueryField, so a null date becomes SQL NULL.
            string sql = string.Format(@"INSERT INTO company_ticket_history_record(ticket_id,subject,description,category,status,priority,create_date,create_user,last_update,last_user,company_id,cancelled_by,store_id,start_date,due_date,estimated_time,
                                                    response_date,completion_date)
						                    VALUES ({0}, :subject, :description, {1}, {2}, {3}, now(), {4}, now(), {5}, {6}, {7}, {8}, {9}, {10}, {11},
                                                {12}, {13}) RETURNING * ;",
                                        ticket.ticket_id, ticket.category , ticket.status
                                        , ticket.priority , ticket.create_user , ticket.last_user , ticket.company_id , ticket.cancelled_by , ticket.store_id
                                        , NullableQueryField<DateTime>(ticket.start_date), NullableQueryField<DateTime>(ticket.due_date), ticket.estimated_time
                                        , NullableQueryField<DateTime>(ticket.response_date) , NullableQueryField<DateTime>(ticket.completion_date));
            return this.context.conn.Query<TicketHistoryRecord>(sql, new { subject = ticket.subject, description = ticket.description }).FirstOrDefault(); 
        }

        public List<TicketHistoryDTO> GetHistoryTimeline(int ticket_id, int companyID, string language, bool privateAccess)
        {
            
            // When privateAccess is false the {1} slot adds a filter that hides private entries;
            // deleted comments and attachments are always left out, and the newest record comes
            // first.
            string sql = string.Format(@"SELECT 
                                                * 
                                           FROM search_ticket_history(:language)
                                           WHERE is_deleted_comment =false AND is_deleted_attachment=false
                                           AND ticket_id = {0} {1} AND company_id = {2} ORDER BY record_id DESC;", ticket_id, privateAccess ? "" : "AND is_private = FALSE", companyID); 
            List<TicketHistoryDTO> dto = this.context.conn.Query<TicketHistoryDTO>(sql, new { language = language }).ToList();

            ITranslator Translator = TranslatorFactory.GetTranslator(companyID, Modules.TICKETS.GetDescription(), "View Issue Detail", language, "viidet", TranslatorType.DB);
            // Only entries with these action types get their column names translated.
            int[] translateColumnsPerHistoryAction = new []{5, 50,150,160,155 };
            // Passing 0 for target and action type loads detail rows for the whole ticket in one
            // query, so each entry does not need its own query.
            List<TicketHistoryRecordDTO> RecordListDetails = this.QueryContext<TicketHistoryRecordDTO>(string.Format("SELECT * FROM ticket_history_record_detail({0},0,0,{1})",ticket_id,companyID)).ToList();
            dto.ForEach(x =>
            {
                // A detail row belongs to the entry whose target_id equals its change_id; entries
                // without changes get an empty list.
                x.ListDetail = RecordListDetails.Where(y => y.change_id == x.target_id).ToList();
                // Translation runs only for listed action types and languages other than "en". The
                // key is the column name without spaces, so "Due Date" is looked up as "DueDate",
                // and the name with a trailing underscore is passed as the second argument.
                if(x.ListDetail.Count > 0 && translateColumnsPerHistoryAction.Any(y => y == x.action_type) && language != "en")
                    x.ListDetail.ForEach(y => y.column_name = Translator.Translate(y.column_name.Replace(" ", ""), y.column_name + "_"));
            });

            return dto;
        }

        public TicketHistoryDTO GetHistoryTimelineRecord(int ticket_id, int target_id, int action_type, int companyID, string language)
        {
            string sql = string.Empty;
            sql = string.Format(@"SELECT 
                                         * 
                                    FROM search_ticket_history(:language)
                                    WHERE is_deleted_comment =false AND is_deleted_attachment=false
                                    AND ticket_id = {0} AND target_id={1} AND action_type={2} AND company_id = {3};", ticket_id, target_id, action_type, companyID);
            
            // Null when no entry matches, and the next line then throws.
            TicketHistoryDTO timeline = this.context.conn.Query<TicketHistoryDTO>(sql, new { language = language }).FirstOrDefault();


            // Unlike the full timeline, details are fetched for this one target and action type.
            timeline.ListDetail = this.QueryContext<TicketHistoryRecordDTO>(string.Format("SELECT * FROM ticket_history_record_detail({0},{1},{2},{3})", ticket_id, target_id, action_type, companyID)).ToList();

            int[] translateColumnsPerHistoryAction = new[] { 5, 50, 150, 160, 155 };
            if (timeline.ListDetail.Count > 0 && translateColumnsPerHistoryAction.Any(y => y == timeline.action_type) && language != "en")
            {
                // The translator is built only when a translation will run.
                ITranslator Translator = TranslatorFactory.GetTranslator(companyID, Modules.TICKETS.GetDescription(), "View Issue Detail", language, "viidet", TranslatorType.DB);
                timeline.ListDetail
                .ForEach(x => x.column_name = Translator.Translate(x.column_name.Replace(" ", ""), x.column_name + "_"));
            }

            return timeline;
        }

        #region Aux Methods
        /// <summary>
        /// Null gives the default avatar path; otherwise the bytes are embedded as a base64 PNG
        /// data URL.
        /// </summary>
        private string AssigneeThumbnailURL(byte[] imageBytes)
        {
            if (imageBytes == null)
                return "/Images/empty_avatar_icon.jpg";
            return "data:image/png;base64," + Convert.ToBase64String(imageBytes);
        }

        /// <summary>
        /// Given an input value, returns 'NULL' for null nullable objects or the value representation for using in a non parameterizable query
        /// </summary>
        /// <typeparam name="T">Specifies that the generic type value must be a struct. i.e.: value types, from which nullables can be made</typeparam>
        /// <param name="obj">The Nullable object</param>
        /// <returns>A string describing the object, when non null or 'NULL' for null objects  </returns>
        private string NullableQueryField<T>(Nullable<T> obj) where T : struct
        {
            // A missing value becomes the unquoted literal NULL.
            if (!obj.HasValue)
                return "NULL";

            // Boxing a nullable that has a value boxes the inner value, so this matches when T is
            // DateTime; it is written in round-trip "o" format inside single quotes.
            if (obj is DateTime)
                return string.Format("'{0}'", Convert.ToDateTime(obj.Value).ToString("o"));

            // Other value types use their ToString inside single quotes, so 5 becomes '5'.
            return string.Format("'{0}'", obj.Value.ToString());
        }

        private string EscapeQuotes(string value)
        {
            // Null stays null; otherwise each single quote is doubled, so O'Neil becomes O''Neil.
            if (value == null)
                return null;
            return value.Replace("'", "''");
        }

#endregion
    }
}

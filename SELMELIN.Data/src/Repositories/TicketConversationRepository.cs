/*
 * Stores ticket conversation messages in company_ticket_conversation through the Dapper base,
 * where delete sets the is_deleted flag rather than removing the row. Detail reads go to
 * company_ticket_conversation_view and return TicketConversationDTO rows. The stored thumbnail
 * bytes of each row become a profile_picture_path: an inline base64 data URL, or a fixed
 * placeholder path when there is no image.
 */
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs;
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Profile;
using SELMELIN.Data.Repositories.Interfaces;
using System;
using SELMELIN.POCOs.Tickets;

namespace SELMELIN.Data.Repositories
{
    public class TicketConversationRepository : DapperRepository<TicketConversation>
    {
        public TicketConversationRepository(string connstr, string providerName, string keyColumn)
           : base(connstr, providerName, keyColumn) { }

        public TicketConversationRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        public override string selectSql
        {
            get
            {
                return @" SELECT record_id,ticket_id,person_id,message,create_date,create_user,last_update,last_user,company_id,is_private,is_deleted
                        FROM company_ticket_conversation {where} {orderby} "
                    ;
            }
        }

        public override string countSql
        {
            get
            {
                return @" SELECT count(*) FROM company_ticket_conversation {where} {orderby} "
                    ;
            }
        }

        public override string insertSql
        {
            get
            {
                return $@"   INSERT INTO company_ticket_conversation(ticket_id,person_id,message,create_date,create_user,last_update,last_user,company_id,is_private,is_deleted)
                            VALUES (:ticket_id,:person_id,:message,now(),:create_user,now(),:last_user,:company_id,:is_private,:is_deleted)
                            RETURNING record_id,ticket_id,person_id,message,create_date,create_user,last_update,last_user,company_id,is_private,is_deleted
                             "
                    ;
            }
        }

        public override string updateSql
        {
            get
            {
                // is_deleted is not in the SET list, so editing a message never restores a deleted
                // one. Unlike the insert, nothing is returned.
                return $@"
                        UPDATE company_ticket_conversation
                        SET
                        ticket_id=:ticket_id,
                        person_id=:person_id,
                        message=:message,
                        last_update=now(),
                        last_user=:last_user,
                        is_private=:is_private
                        WHERE record_id = :record_id
                        "
                        ;
            }
        }

        public override string deleteSql
        {
            get
            {
                // Soft delete: the object needs last_user as well as record_id.
                return $@"
                        UPDATE company_ticket_conversation
                        SET
                        is_deleted  = true,
                        last_update = now(),
                        last_user  = :last_user
                        WHERE record_id = :record_id;
                ";
            }
        }


        /// <summary>
        /// Returns the live messages of one ticket that have the given privacy flag, oldest first
        /// by record_id, so public and private threads are fetched separately.
        /// </summary>
        public List<TicketConversationDTO> GeTicketConversationDetail(int ticketID,int companyID, bool isPrivate)
        {


            string query = $"SELECT * FROM company_ticket_conversation_view WHERE is_deleted = false AND ticket_id = { ticketID } AND is_private = { isPrivate } AND company_id = { companyID } ORDER BY record_id ASC;";

            var queryResult = QueryContext<TicketConversationDTO>(query).ToList();

            if (queryResult != null)
            {
                queryResult.ForEach(x => {

                    // Each DTO's path is derived from its own thumbnail; an empty result leaves
                    // nothing to convert.
                    x.profile_picture_path = AssigneeThumbnailURL(x.image_thumbnail);

                });

            }

            return queryResult;

        }


        /// <summary>
        /// Reads one message by record_id within the company without filtering out deleted ones,
        /// and returns null when no row matches.
        /// </summary>
        public TicketConversationDTO GeTicketConversationMessage(int record_id,int companyID)
        {

            string query = $"SELECT * FROM company_ticket_conversation_view WHERE record_id = { record_id } AND company_id = { companyID };";

            var queryResult = QueryContext<TicketConversationDTO>(query).FirstOrDefault();

            if (queryResult != null)
            {
                queryResult.profile_picture_path = AssigneeThumbnailURL(queryResult.image_thumbnail);
            }

            return queryResult;
        }

        /// <summary>
        /// A null thumbnail gives the placeholder path. Otherwise the bytes become a data URL
        /// labelled image/png whatever their real format, so bytes {1,2,3} give
        /// "data:image/png;base64,AQID".
        /// </summary>
        private string AssigneeThumbnailURL(byte[] imageBytes)
        {
            if (imageBytes == null)
            {
                return "/Images/empty_avatar_icon.jpg";
            }

            return "data:image/png;base64," + Convert.ToBase64String(imageBytes);
        }



    }
}

/*
 * Supplies the Dapper repository base class with the SQL text for article send invitations. Reads
 * and counts go through the mag_send_invitation_view, while inserts, updates and deletes act on
 * the mag_article_send_invitation table. The brace tokens stay in the text to be filled in before
 * the query runs, and colon-prefixed names are bound from the entity's properties.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.Magazine;
using RestSharp;
using Dapper;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class InvitationViewRepository : DapperRepository<ArticleSendInvitation>
    {
        /// <summary>
        /// Set only by the connection-string constructor, so it stays null when the repository is
        /// built from a DapperContext.
        /// </summary>
        ArticleRepository articleRepo { get; set; }

        public InvitationViewRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn)
        {
            articleRepo = new ArticleRepository(connstr, providerName, "id");
        }
        public InvitationViewRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn)
        {
        }

        public override string selectSql
        {
            get
            {
                // Selects every column of the view, so the entity's property names must match the
                // view's columns; this is the only select in these repositories with paging
                // tokens.
                return @"SELECT	* FROM mag_send_invitation_view {where} {orderby} {page_offset} {page_limit};";
            }
        }

        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mag_send_invitation_view {where};";
            }
        }

        public override string insertSql
        {
            get
            {
                // Both timestamps come from now() on the database, and RETURNING * hands back the
                // stored row including its generated id.
                return @"INSERT INTO mag_article_send_invitation(description,person_id,create_date,create_user,last_update,last_user,company_id,is_deleted,status)
						VALUES (:description,:person_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:status)
                        RETURNING *;";
            }
        }

        public override string updateSql
        {
            get
            {
                // Unlike the insert, last_update is taken from the caller's parameter rather than
                // now(); create fields and company_id are left unchanged.
                return @"UPDATE mag_article_send_invitation
                            SET description=:description,
                                person_id=:person_id,
                                last_update=:last_update,
                                last_user=:last_user,
                                is_deleted=:is_deleted,
                                status=:status
                         WHERE id=:id
                            RETURNING *;";
            }
        }

        public override string deleteSql
        {
            get
            {
                return @"DELETE FROM mag_article_send_invitation WHERE id=:id;";
            }
        }
    }
}

/*
 * Stores article send invitations in mag_article_send_invitation through the base class SQL, and
 * adds helpers that read and change related person, role and permission data. UpsertInvitation
 * picks insert or update by whether the id is 0. An insert always starts with status 0. After the
 * insert it adds the invited person's username and role_id, read over separate SQLExecute
 * connections. UpdateInvitationStatus later sets status to 1, and Is_Exist looks only for status 0
 * rows. GetUsers fills a dropdown from the logged-in user's company. Givepermission and
 * Removepermission add and delete rows in company_role_module_permissions.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Magazine;
using SELMELIN.POCOs.Profile;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Repositories.Classes.Magazine
{
    public class ArticleSendInvitationRepository : DapperRepository<ArticleSendInvitation>
    {
        private ArticleRepository articleRepo { get; set; }
        /// <summary>
        /// Only this constructor creates the ArticleRepository; with the context constructor
        /// articleRepo stays null.
        /// </summary>
        public ArticleSendInvitationRepository(string connstr, string providerName, string keyColumn) : base(connstr, providerName, keyColumn) { articleRepo = new ArticleRepository(connstr, providerName, "id");
        }
        public ArticleSendInvitationRepository(DapperContext ctx, string keyColumn) : base(ctx, keyColumn) { }
        public override string selectSql
        {
            get 
            { 
                // SELECT * relies on column names matching ArticleSendInvitation's properties for
                // mapping.
                return "SELECT	* FROM mag_article_send_invitation {where} {orderby};"; 
            }
        }

        public override string countSql
        {
            get { return "SELECT count(id) FROM mag_article_send_invitation {where};"; }
        }

        public override string insertSql
        {
            // create_date and last_update are set by now() in the database, and company_id and
            // create_user are written only here.
            get { return "INSERT INTO mag_article_send_invitation(description,person_id,create_date,create_user,last_update,last_user,company_id,is_deleted,status)" +
                                        "VALUES (:description,:person_id,now(),:create_user,now(),:last_user,:company_id,:is_deleted,:status)" +
                        "RETURNING *;"; }
        }

        public override string updateSql
        {
            // create_date, create_user and company_id are left out, so they keep their inserted
            // values. last_update comes from the object rather than now(), which is why
            // UpsertInvitation stamps it first.
            get { return "UPDATE mag_article_send_invitation " +
                            "SET description=:description,"+
                                "person_id=:person_id,"+
                                "last_update=:last_update,"+
                                "last_user=:last_user,"+
                                "is_deleted=:is_deleted,"+
                                "status=:status "+
                         "WHERE id=:id "+
                            "RETURNING *;"; }
        }

        public override string deleteSql
        {
            get { return "DELETE FROM mag_article_send_invitation WHERE id=:id;"; }
        }
        public ArticleSendInvitationDetail UpsertInvitation(ArticleSendInvitationDetail data, int personID, int companyID)
        {
            ArticleSendInvitation article_invitation = new ArticleSendInvitation();
            if (data.id == 0)
            {
               // New invitations are forced to status 0 whatever the caller sent. The create_date
               // and last_update set here are replaced by now() in insertSql.
               data.status = 0;
                data.company_id = companyID;
                data.create_date=DateTime.Now;
                data.create_user=personID;
                data.last_update=DateTime.Now;
                data.last_user=personID;
                article_invitation = new ArticleSendInvitation(data);
               // The row returned by the insert becomes the result, so its id and database
               // timestamps reach the caller.
               article_invitation = base.Insert(article_invitation);
                string s = string.Format("SELECT * from person p WHERE person_id={0}",data.person_id);
                dynamic u = null;
                // These lookups open their own connections from ConnectionHelpers instead of using
                // this repository's context.
                using (var connection = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                { 
                    u = connection.Query<Person>(s);
                }

                if (u != null)
                {
                    // uname and role_id are not columns in insertSql; they are filled only on the
                    // returned object.
                    article_invitation.uname = u[0].username;
                }

                 // Without an ORDER BY, a person with several person_company_role rows gets the
                 // role_id of whichever row the database returns first.
                 s = string.Format("SELECT * from person_company_role p WHERE person_id={0}",data.person_id);
                dynamic obj = null;
                using (var connection = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo())){ 
                obj = connection.Query<CompanyRoleRelatedRole>(s);
                    }
                if (obj != null)
                {
                    article_invitation.role_id = obj[0].role_id;
                }
            }
            else
            {
                // On update only the audit fields are stamped; status, description and person_id
                // are taken from the caller's data as sent.
                data.last_update = DateTime.Now;
                data.last_user = personID;
                article_invitation = new ArticleSendInvitation(data);
                article_invitation = base.Update(article_invitation);
            }
            return new ArticleSendInvitationDetail(article_invitation);


        }
        /// <summary>
        /// Lists each activated person holding a role above 0 in the logged-in user's company once,
        /// ordered by person_id. Person_id and username are aliased to id and description so the
        /// rows map onto ArticleSendInvitationDetail. They are then copied into value and text. No
        /// matches give an empty list.
        /// </summary>
        public List<Generic_DropdownList> GetUsers()
        {
            List<Generic_DropdownList> response = new List<Generic_DropdownList>(); 
           string sql = string.Format(@"select distinct person.person_id as id, username as description from person
                                           inner join person_company_role on person_company_role.person_id = person.person_id where activated = 1 
                                           and person_company_role.role_id > 0 and person_company_role.company_id = " + CurrentProfile.LoginUser.company + " order by person.person_id asc;");
            var result = QueryContext<ArticleSendInvitationDetail>(sql).ToList();
            foreach (ArticleSendInvitationDetail style in result)
            {
                Generic_DropdownList ddl = new Generic_DropdownList();
                    ddl.value = style.id;
                    ddl.text = style.description;
                    response.Add(ddl);
            }
            return response;
        }
        public void Givepermission(int person_id,int no,int companyID)
        {
            string sql = string.Empty;
            // The person_id argument is written into role_id and no into pcode;
            // permission_value_pcode is always 2000 and comments is empty.
            sql =string.Format( "INSERT INTO company_role_module_permissions (role_id, company_id, comments, pcode, permission_value_pcode) values("+person_id+","+companyID+",'',"+no+",2000)");
                                          
                                          base.ExecuteQuery(sql);

        }
        public void Removepermission(int person_id, int no, int companyID)
        {
            string sql = string.Empty;
            // Deletes every row matching that role_id, company and pcode, so repeated
            // Givepermission rows for the same triple all go.
            sql = string.Format("DELETE from company_role_module_permissions where role_id = "+person_id+" AND company_id = "+companyID+" AND pcode = "+no+" ");
            base.ExecuteQuery(sql);
        }
        public ArticleSendInvitationDetail Is_Exist(int person_id,int companyID)
        {
            string sql = string.Empty;
            // Returns the first status 0 invitation for the person, or null when there is none.
            // With no ORDER BY, which row comes first among several is up to the database.
            sql = "SELECT * FROM mag_article_send_invitation WHERE person_id = " + person_id + " AND status = 0";
                                       return QueryContext<ArticleSendInvitationDetail>(sql).FirstOrDefault();
        }
        public void UpdateInvitationStatus(int person_id, int companyID)
        {
            string sql = string.Empty;
            // Sets status 1 on all of the person's invitations in that company, whatever their
            // current status.
            sql = string.Format("UPDATE mag_article_send_invitation set status = 1 where person_id = "+person_id+" AND company_id = "+companyID+"");
            base.ExecuteQuery(sql);
        }
    }
}

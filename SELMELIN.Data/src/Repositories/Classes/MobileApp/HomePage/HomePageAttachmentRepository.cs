/*
 * Stores the image files attached to mobile app home page entries and reads a home page together
 * with its image. The overridden SQL properties serve the base repository's insert, update and
 * select. UpdateAttachments sets an existing attachment row's foreign key to a home page master
 * row. getDataById joins the master row to its attachment and turns the stored bytes into an
 * inline data URI on the returned object.
 */
using BTInfra.Data.Dapper;
using SELMELIN.POCOs.MobileApp.HomePage;
using System;
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Repositories.Classes.MobileApp.HomePage
{
    public class HomePageAttachmentRepository : DapperRepository<HomePageAttachment>
    {
        #region constructor
        public HomePageAttachmentRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public HomePageAttachmentRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }
        #endregion constructor

        #region Base overrides
        public override string selectSql
        {
            get
            {
                // The table name is spelled mobile_app_home_page_attachement and must be kept that
                // way in every statement in this file.
                return @"SELECT id, mobile_app_home_page_master_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id, is_deleted
						 FROM mobile_app_home_page_attachement {where} {orderby}";
            }
        }
        public override string countSql
        {
            get
            {
                throw new NotImplementedException();
            }
        }
        public override string insertSql
        {
            get
            {
                // create_date and last_update come from now(); the caller supplies the remaining
                // columns, including the master id, which may be set later through
                // UpdateAttachments.
                return @"INSERT INTO mobile_app_home_page_attachement (mobile_app_home_page_master_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id)
						VALUES (:mobile_app_home_page_master_id, :file_extension, :file_data, :file_name, now(), :create_user, now(), :last_user, :company_id)
						RETURNING id, mobile_app_home_page_master_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id;
                    ";
            }
        }
        public override string updateSql
        {
            get
            {
                // All columns, including create_date and create_user, are overwritten from the
                // object, so it must be loaded with the stored values first.
                return @"UPDATE mobile_app_home_page_attachement 
                            SET mobile_app_home_page_master_id=:mobile_app_home_page_master_id, 
                                file_extension=:file_extension, 
                                file_data=:file_data, 
                                file_name=:file_name, 
                                create_date=:create_date, 
                                create_user=:create_user, 
                                last_update=:last_update, 
                                last_user=:last_user, 
                                company_id=:company_id
                         WHERE id=:id
                            RETURNING id, mobile_app_home_page_master_id, file_extension, file_data, file_name, create_date, create_user, last_update, last_user, company_id;";
            }
        }
        public override string deleteSql
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        #endregion Base overrides


        /// <summary>
        /// Links an attachment to the given home page.
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="rewardID"></param>
        /// <returns></returns>
        public void UpdateAttachments(int ID, int rewardID)
        {
            // The arguments are swapped in the format call: rewardID becomes the master id and ID
            // selects the attachment row. For example, (5, 12) sets mobile_app_home_page_master_id
            // = 12 on attachment 5.
            string sqlQuery = string.Format(@"Update mobile_app_home_page_attachement set mobile_app_home_page_master_id = {0} WHERE id = {1}", rewardID, ID);
            this.ExecuteQuery(sqlQuery);     
        }


        /// <summary>
        /// Retrieve a single Home page from the database.
        /// </summary>
        /// <param name="id">A unique id value.</param>
        /// <returns></returns>
        public POCOs.MobileApp.HomePage.HomePage getDataById(int id)
        {
            POCOs.MobileApp.HomePage.HomePage homepage = new POCOs.MobileApp.HomePage.HomePage();
            // Because this is an inner join, a home page with no attachment returns no row, and
            // the method then returns null. If several attachments point at the page,
            // FirstOrDefault keeps only the first row returned.
            var sql = string.Format(@"select mobile_app_home_page_master.*, mobile_app_home_page_attachement.file_data from mobile_app_home_page_master
                                            inner join mobile_app_home_page_attachement on mobile_app_home_page_attachement.mobile_app_home_page_master_id = mobile_app_home_page_master.id
                                            where mobile_app_home_page_master.id = {0};", id);

            homepage = QueryContext<POCOs.MobileApp.HomePage.HomePage>(sql).FirstOrDefault();

            if(homepage != null)
            {
                // The prefix always says PNG, whatever file_extension holds. A null file_data
                // gives an empty string rather than a bare prefix.
                homepage.image = homepage.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(homepage.file_data) : "";
            }

            return homepage;

        }

    }
}

/*
 * Manages the mobile app's home page entries: it inserts and updates them with ordering,
 * soft-deletes them, reorders them and lists them. Rows are read from mobile_app_home_page_master,
 * and UpsertHomePageDetail also points an uploaded attachment at the saved row. Listing methods
 * sort by a caller-chosen column, passed through QuoteColumn and SortDirection. GetItemByCategory
 * adds category names looked up in one of two category sources, chosen by redirect_to_module, and
 * can optionally attach each entry's image through getImage, which runs one extra query per entry.
 */
using BTInfra.Data.Dapper;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.MobileApp.HomePage;
using System;
using System.Collections.Generic;
using System.Linq;
namespace SELMELIN.Data.Repositories.Classes.MobileApp.HomePage
{
    public class HomePageRepository : DapperRepository<POCOs.MobileApp.HomePage.HomePage>
    {
        #region Constructor
        public HomePageRepository(string connstr, string providerName, string keyColumn)
            : base(connstr, providerName, keyColumn)
        {
        }

        public HomePageRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
        }
        #endregion Constructor

        #region Inventory overrides

        public override string selectSql
        {
            get
            {
                // Select reads from mobile_app_home_page_view, while countSql counts master rows
                // under the same {where} token.
                return @"SELECT	* FROM mobile_app_home_page_view {where} {orderby} {page_offset} {page_limit};";
            }
        }
        public override string countSql
        {
            get
            {
                return @"SELECT count(id) FROM mobile_app_home_page_master {where};";
            }
        }
        public override string insertSql
        {
            get
            {
                return @"INSERT INTO mobile_app_home_page_master(title,sub_title,title_height,image_height,redirect_to_module,entity_category_id,entity_id,serial_no,create_date,create_user,last_update,last_user,company_id,is_deleted)
						VALUES (:title,:sub_title,:title_height,:image_height,:redirect_to_module,:entity_category_id,:entity_id,:serial_no,now(),:create_user,now(),:last_user,:company_id,:is_deleted)
                        RETURNING id,title,sub_title,title_height,image_height,redirect_to_module,entity_category_id,entity_id,serial_no,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string updateSql
        {
            get
            {
                // Only seven descriptive columns are written. serial_no, the audit columns,
                // company_id and is_deleted keep their stored values; ordering changes go through
                // UpdateOrder.
                return @"UPDATE mobile_app_home_page_master 
                            SET title=:title,
                                sub_title=:sub_title,
                                title_height=:title_height,
                                image_height=:image_height,
                                redirect_to_module=:redirect_to_module,
                                entity_category_id=:entity_category_id,
                                entity_id=:entity_id
                         WHERE id=:id
                            RETURNING id,title,sub_title,title_height,image_height,redirect_to_module,entity_category_id,entity_id,serial_no,create_date,create_user,last_update,last_user,company_id,is_deleted;";
            }
        }
        public override string deleteSql
        {
            get
            {
                // This removes the row physically, unlike DeleteHomePageDetail, which only sets
                // is_deleted.
                return @"DELETE FROM mobile_app_home_page_master WHERE id=:id;";
            }
        }

        #endregion Inventory overrides

        /// <summary>
        /// Update or Insert the record of Home Page Master
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public HomePageDetail UpsertHomePageDetail(HomePageDetail data, int personID, int companyID)
        {
            POCOs.MobileApp.HomePage.HomePage row = new POCOs.MobileApp.HomePage.HomePage();


            #region CODE USED TO Update or Create home page detail 

            // An id of 0 means a new entry. It is stamped with company, user and time, and placed
            // after the current highest serial_no.
            if (data.id == 0)
            {
                var sql = string.Format(@"select max(serial_no) as serial_no from mobile_app_home_page_master;");                
                // The maximum is taken over all companies and includes deleted rows. For example,
                // a highest serial_no of 4 gives the new entry 5; a null result gives 1.
                var itemcount = QueryContext<HomePageDetail>(sql).FirstOrDefault();
                data.company_id = companyID;
                data.create_date = DateTime.Now;
                data.create_user = personID;
                data.last_update = DateTime.Now;
                data.last_user = personID;
                data.is_deleted = false;
                data.serial_no = itemcount == null ? 1 : itemcount.serial_no + 1;
                row = new POCOs.MobileApp.HomePage.HomePage(data);
                // Insert returns the stored row, so row.id holds the generated id needed for the
                // attachment link below.
                row = this.Insert(row);
            }
            else
            {
                data.last_update = DateTime.Now;
                data.last_user = personID;
                row = new POCOs.MobileApp.HomePage.HomePage(data);
                row = this.Update(row);
            }

            /* updated mobile_app_home_page_attachement for updating foreign key.*/
            
            if (data.attachmentId != 0)
            { 
                // This runs after the insert or update so that row.id is known. An attachmentId of
                // 0 leaves attachments untouched.
                string strQuery = string.Format(@"UPDATE mobile_app_home_page_attachement SET mobile_app_home_page_master_id = {0} WHERE id = {1};", row.id, data.attachmentId);
                this.ExecuteQuery(strQuery);
            }

            #endregion CODE USED TO UPDATE or CREATE HOME PAGE Detail



            // The caller gets the row as the database returned it, not the input object.
            return new HomePageDetail(row);
        }


        /// <summary>
        /// To Delete the Home Page.
        /// </summary>
        /// <param name="id">A unique ID value.</param>
        /// <returns></returns>
        public int DeleteHomePageDetail(int id)
        {
            string sqlvariable = string.Empty;
            // This is a soft delete: the row stays and is hidden by the is_deleted=false filters
            // in the listing methods. An id of 0 does nothing and is still returned.
            if (id != 0)
            { 
                sqlvariable = string.Format(@"UPDATE mobile_app_home_page_master SET is_deleted = true WHERE id = {0};", id);
                this.ExecuteQuery(sqlvariable);           
            }
            return id;
        }

        /// <summary>
        /// To Update the serial_no.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="order"></param>
        public void UpdateOrder(int id, int order)
        {
            string sqlvariable = string.Empty;
            if (id != 0)
            {
                // Only the given row changes, so the caller must renumber any other entries if
                // serial numbers have to stay unique.
                sqlvariable = string.Format(@"UPDATE mobile_app_home_page_master SET serial_no = {0} WHERE id = {1};", order, id);
                this.ExecuteQuery(sqlvariable);
            }

        }

        /// <summary>
        /// For GetAll record.
        /// </summary>
        /// <param name="sortby">What need to get sorted.</param>
        /// <param name="order">Ascending or descending.</param>
        /// <returns></returns>
        public List<HomePageDetail> GetAll(string sortby, string order)
        {
            // The sort column is placed inside double quotes after QuoteColumn doubles any
            // embedded quote, so it must match the column name exactly. The direction can only be
            // ASC or DESC. Results are not limited to one company.
            string sql = string.Format("select * from mobile_app_home_page_master WHERE is_deleted=false ORDER BY \"{0}\" {1};", QuoteColumn(sortby), SortDirection(order));

            return QueryContext<HomePageDetail>(sql).ToList();
        }

        /// <summary>
        /// For GetAll record.
        /// </summary>
        /// <param name="sortby">What need to get sorted.</param>
        /// <param name="order">Ascending or descending.</param>
        /// <returns></returns>
        public List<HomePageDetail> GetAllHomepagedata(string sortby, string order)
        {
            // This runs the same query as GetAll.
            string sql = string.Format("select * from mobile_app_home_page_master WHERE is_deleted=false ORDER BY \"{0}\" {1};", QuoteColumn(sortby), SortDirection(order));

            return QueryContext<HomePageDetail>(sql).ToList();
        }


        /// <summary>
        /// Get the home page items of a company with their category names.
        /// </summary>
        /// <param name="sortby">What need to get sorted.</param>
        /// <param name="order">Ascending or descending.</param>
        /// <returns></returns>
        public List<HomePageDetailDTO> GetItemByCategory(int company_id, string sortby, string order, bool loadImage)
        {
            string modulename = "";
            // Unlike GetAll, rows are limited to one company. The {2} slot takes company_id, while
            // {0} and {1} carry the sort column and direction.
            string sql = string.Format("select * from mobile_app_home_page_master WHERE is_deleted=false and company_id={2} ORDER BY \"{0}\" {1};", QuoteColumn(sortby), SortDirection(order), company_id);
            List<HomePageDetailView> list = QueryContext<HomePageDetailView>(sql).ToList();            
            List<HomePageDetailDTO> dLst = new List<HomePageDetailDTO>();
            CatnameDTO catnameDTO = new CatnameDTO();
            foreach (var item in list)
            {
                // Casting to the ModuleToRedirect enum gives the member name; a value with no
                // matching member turns into its number as text.
                modulename = ((ModuleToRedirect)item.redirect_to_module).ToString();
                // A fresh DTO is made for each item so that category names from the previous entry
                // do not carry over.
                catnameDTO = new CatnameDTO();
                // Category names are looked up only for entries that point at a whole category
                // (entity_id 0, entity_category_id above 0); other entries get null names.
                if (item.entity_id == 0 && item.entity_category_id > 0)
                {
                    if (item.redirect_to_module == 1)
                    {
                        // Module 1 reads marketplace_category. The left self-join gives a null
                        // parent name for top-level categories, and a missing category falls back
                        // to an empty DTO.
                        var _sql = string.Format(@"Select mpc.description as entity_category_name ,mpcn.description as entity_category_parent_name from marketplace_category mpc left outer JOIN marketplace_category mpcn ON mpcn.id = mpc.parent_id  where mpc.id={0};", item.entity_category_id);
                        catnameDTO = QueryContext<CatnameDTO>(_sql).FirstOrDefault() ?? new CatnameDTO();
                    }
                    else if(item.redirect_to_module == 2)
                    {
                        // Module 2 runs the same lookup against mag_category_view. Any other
                        // module value skips the lookup.
                        var _sql = string.Format(@"Select mpc.description as entity_category_name ,mpcn.description as entity_category_parent_name from mag_category_view mpc left outer JOIN mag_category_view mpcn ON mpcn.id = mpc.parent_id  where mpc.id={0};", item.entity_category_id);
                        catnameDTO = QueryContext<CatnameDTO>(_sql).FirstOrDefault() ?? new CatnameDTO();
                    }
                }
                dLst.Add(new HomePageDetailDTO {
                    id = item.id,
                    title_height = item.title_height,
                    image_height = item.image_height,
                    sub_title = item.sub_title,
                    redirect_to_module = item.redirect_to_module,
                    redirect_to_module_name = modulename,
                    entity_category_id = item.entity_category_id,
                    entity_id = item.entity_id,
                    entity_category_parent_name = catnameDTO.entity_category_parent_name,
                    entity_category_name = catnameDTO.entity_category_name,
                    title = item.title,
                    serial_no = item.serial_no,
                    image = loadImage ? getImage(item.id) : ""
                });
            }
            return dLst;
        }


        /// <summary>
        /// Returns the first attachment of the given master id as a PNG data URI, or an empty
        /// string when there is no attachment or its data is null.
        /// </summary>
        public string getImage(int id)
        {
            string imageData = "";
            HomePageAttachment homePageAttachment = new HomePageAttachment();
            var sql = string.Format(@"SELECT file_data FROM mobile_app_home_page_attachement WHERE mobile_app_home_page_master_id = {0};", id);
            homePageAttachment = QueryContext<HomePageAttachment>(sql).FirstOrDefault();
            if (homePageAttachment != null)
            {
                imageData = homePageAttachment.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(homePageAttachment.file_data) : "";
            }
            return imageData;
        }

        /// <summary>
        /// Escapes a column name for use inside double quotes.
        /// </summary>
        private static string QuoteColumn(string name)
        {
            // Null becomes an empty string, which produces the quoted empty identifier "". For
            // example, a"b becomes a""b.
            return (name ?? string.Empty).Replace("\"", "\"\"");
        }

        /// <summary>
        /// Maps a sort order to ASC or DESC.
        /// </summary>
        private static string SortDirection(string order)
        {
            // Only "desc", in any letter case and ignoring surrounding spaces, gives DESC. For
            // example, " Desc " gives DESC, while null or "descending" gives ASC.
            return string.Equals((order ?? string.Empty).Trim(), "desc", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
        }

    }
}

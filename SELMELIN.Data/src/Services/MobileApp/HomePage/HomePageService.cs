/*
 * Serves mobile app home page entries and their image attachments through two repositories: one
 * for entry details and one for attachments. Most methods wrap a single repository call, log any
 * exception through ErrorHandler.ErrorLog and return a fallback value. The fallback is null, 0,
 * false or an empty string, so callers cannot tell a failure from an empty result. Search always
 * scopes results to one company and to rows not marked deleted, maps the requested sort field to a
 * real property name, and works out the page count. Reordering swaps serial_no values between an
 * entry and its neighbour within the same company.
 */
using BTInfra.Data;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using SELMELIN.Data.Services;
using SELMELIN.Data.Services.CAT;
using SELMELIN.Data.Repositories.Classes.MobileApp.HomePage;
using SELMELIN.POCOs.MobileApp.HomePage;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MobileApp.HomePage
{
    public class HomePageService
    {
        #region Properties
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Only the four-argument constructor sets this; the other two constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private SELMELIN.Data.Repositories.Classes.MobileApp.HomePage.HomePageRepository homepageRepo { get; set; }
        private SELMELIN.Data.Repositories.Classes.MobileApp.HomePage.HomePageAttachmentRepository attachmentRepo { get; set; }
     
        #endregion

        public HomePageService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            homepageRepo = new SELMELIN.Data.Repositories.Classes.MobileApp.HomePage.HomePageRepository(dbconnstr, dbprovider, "id");
            attachmentRepo = new SELMELIN.Data.Repositories.Classes.MobileApp.HomePage.HomePageAttachmentRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public HomePageService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            homepageRepo = new SELMELIN.Data.Repositories.Classes.MobileApp.HomePage.HomePageRepository(dbconnstr, dbprovider, "id");
            attachmentRepo = new SELMELIN.Data.Repositories.Classes.MobileApp.HomePage.HomePageAttachmentRepository(dbconnstr, dbprovider, "id");
        }
        /// <summary>
        /// Leaves the connection string and provider null, so the supplied repositories carry all
        /// database settings.
        /// </summary>
        public HomePageService(HomePageRepository questionGroupRepo, HomePageAttachmentRepository attachmentRepo)
        {
            this.homepageRepo = questionGroupRepo;
            this.attachmentRepo = attachmentRepo;
        }

        #region Upsert

        public HomePageDetail UpsertHomePageDetail(HomePageDetail data, int personID, int companyID)
        {
            try
            {
                return homepageRepo.UpsertHomePageDetail(data, personID, companyID);

            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:HomePageService:UpsertHomePageDetail", "Company ID |" + companyID);
                return null;
            }
        }

        public SELMELIN.POCOs.MobileApp.HomePage.HomePageAttachment GetRewardTypeAttachmentByRewardTypeID(int mobile_app_home_page_master_id, int companyID)
        {
            // Skips deleted attachments and limits the match to the company; returns null when
            // nothing matches and lets query exceptions propagate.
            return attachmentRepo.GetData("is_deleted = false and mobile_app_home_page_master_id=" + mobile_app_home_page_master_id + " and company_id=" + companyID).FirstOrDefault();
        }

        public SELMELIN.POCOs.MobileApp.HomePage.HomePageAttachment UpsertRewardTypeAttachment(SELMELIN.POCOs.MobileApp.HomePage.HomePageAttachment attachment, int personID, int companyID)
        {
            // A zero id means a new row. The same object comes back whichever branch runs, and
            // personID and companyID are ignored.
            if (attachment.id == 0)
            {
                attachmentRepo.Insert(attachment);
            }
            else
            {
                attachmentRepo.Update(attachment);
            }
            return attachment;
        }
        #endregion Upsert
        #region Insert reward image
        public SELMELIN.POCOs.MobileApp.HomePage.HomePageAttachment InsertPendingAttachment(SELMELIN.POCOs.MobileApp.HomePage.HomePageAttachment attachment, int personID, int companyID)
        {
            try
            {
                // personID and companyID appear only in the error log entry.
                return attachmentRepo.Insert(attachment);
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "SELMELIN:Data:ArticleCommentService:InsertPendingArticleCommentAttachment", string.Format("Company ID: {0} | Person ID: {1}", companyID, personID));
                return null;
            }

        }

        #endregion

        #region GetImage
        public Stream GetImage(int mobile_app_home_page_master_id)
        {
            try
            {
                // Unlike the lookup above, this has no company filter, so the first non-deleted
                // attachment for the master id is used whatever its company.
                SELMELIN.POCOs.MobileApp.HomePage.HomePageAttachment objAttachment = attachmentRepo.GetData("is_deleted = false and mobile_app_home_page_master_id=" + mobile_app_home_page_master_id).FirstOrDefault();
                // A master id of zero or less gets the placeholder image even when an attachment
                // matches.
                if (objAttachment != null && mobile_app_home_page_master_id > 0)
                {
                    MemoryStream file = new MemoryStream();
                    file.Write(objAttachment.file_data, 0, objAttachment.file_data.Length);
                    // Rewinds so the caller reads from the first byte; the caller owns the
                    // returned stream and must dispose it.
                    file.Position = 0;
                    return file;
                }
                else
                {
                    // Opens the placeholder read-only; a missing file throws, and the catch
                    // returns null.
                    return new FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/empty_article_image.jpg", FileMode.Open, FileAccess.Read);
                }
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:HomePageService:GetImage", "mobile_app_home_page_master_id : " + mobile_app_home_page_master_id);
                return null;
            }
        }

        #endregion

        #region GetById
        public SELMELIN.POCOs.MobileApp.HomePage.HomePage getDataById(int id)
        {
            // The attachment repository's getDataById returns a HomePage here, not an attachment.
            return attachmentRepo.getDataById(id);
        }
        #endregion
        #region Delete
        public int DeleteHomePageDetail(int id)
        {
            try
            {
                // A failure also yields 0, so callers cannot tell it apart from a zero result
                // returned by the repository.
                return homepageRepo.DeleteHomePageDetail(id);

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:HomePageService:DeleteHomePageDetail", "ID : " + id);
                return 0;
            }
        }
        #endregion

        #region isExist
        public SELMELIN.POCOs.MobileApp.HomePage.HomePage IsExist_List(string title)
        {
            try
            {
                // Compares titles case-insensitively by lowering both sides. Single quotes are
                // doubled so the title stays one SQL string literal: O'Hara becomes o''hara. A
                // null title throws inside the try and returns null, the same as no match.
                return homepageRepo.GetData("lower(title) = '" + title.ToLower().Replace("'", "''") + "' and is_deleted = false").FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:HomePageService:IsExist_List", "");
                return null;
            }
        }
        #endregion isExist



        #region Search HomePage
        public object SearcHomePageDetail(PagingQuery Paging, int companyID)
        {
            string wheres = string.Empty;
            Object data = 0;
            dynamic objFilter = new ExpandoObject();

            int totalCount = 0;

            // These two filters are added to the caller's Paging object itself, so reusing that
            // object for another call adds them again.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));

            PagingParams<string> pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { ResolveSortColumn(Paging.sortField) },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) == true ? true : (Paging.sortOrder == "DESC" ? true : false),
            };

            if (Paging.filter.Count > 0)
            {
                // Fills objFilter and wheres through ref from the filters in Paging, and both are
                // then passed to the data query and to the count query.
                CAT.CATFilterAndWhere.FiltersAndWhere(ref objFilter, ref wheres, Paging);
                data = homepageRepo.GetData(objFilter, wheres, pagingParams: pagingParams);
                totalCount = homepageRepo.GetTotalCount(objFilter, wheres, pagingParams: pagingParams);
            }
            else
            {
                totalCount = homepageRepo.GetTotalCount(where: null, pagingParams: pagingParams);
                data = homepageRepo.GetData(where: null, pagingParams: pagingParams).ToList();
            }
            // Ceiling division: 23 rows with pageSize 10 gives (23 + 9) / 10 = 3 pages. A pageSize
            // of 0 throws DivideByZeroException, and a non-numeric pageIndex or pageSize throws in
            // int.Parse; this method catches neither.
            int totalPages = (totalCount + int.Parse(Paging.pageSize) - 1) / int.Parse(Paging.pageSize);
            return new { totalPages, totalCount, data };
        }

        /// <summary>
        /// Turns a client-supplied sort field into the exact name of a public property, ignoring
        /// case. It checks HomePage first and then HomePageDetail. Unmatched or empty input falls
        /// back to "id", so only known property names reach the ORDER BY.
        /// </summary>
        private static string ResolveSortColumn(string sortField)
        {
            if (string.IsNullOrEmpty(sortField))
            {
                return "id";
            }
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            PropertyInfo property = typeof(SELMELIN.POCOs.MobileApp.HomePage.HomePage).GetProperty(sortField, flags)
                ?? typeof(HomePageDetail).GetProperty(sortField, flags);
            // Returns the property's own spelling, so a field that matches only in case is
            // normalised to the declared name.
            return property != null ? property.Name : "id";
        }
        #endregion
        #region
        /// <summary>
        /// Swaps an entry with its neighbour in serial_no order: each of the two takes the other's
        /// serial_no.
        /// </summary>
        public bool UpdateOrder(int id, string movement)
        {
            try
            {
                HomePageDetail detail1 = new HomePageDetail();
                HomePageDetail detail2 = new HomePageDetail();
                // Positions are those of the entry's company.
                List<HomePageDetail> list = homepageRepo.GetAll("serial_no", "ASC");
                detail1 = list.Where(x => x.id == id).FirstOrDefault();
                list = list.Where(x => x.company_id == detail1.company_id).ToList();
                int currentPos = list.IndexOf(detail1);
                // Moving the first entry UP or the last entry DOWN indexes out of range, and an
                // unknown id has no entry. That is caught, logged and returned as false. Any movement other
                // than UP or DOWN leaves detail2 empty.
                if (movement == "UP")
                {
                    detail2 = list[currentPos - 1];
                }
                else if (movement == "DOWN")
                {
                    detail2 = list[currentPos + 1];
                }
                // Example: entries A, B and C have serial_no 1, 2 and 3. Moving B UP picks A as
                // detail2, so B takes 1 and A takes 2.
                homepageRepo.UpdateOrder(detail1.id, detail2.serial_no);
                homepageRepo.UpdateOrder(detail2.id, detail1.serial_no);
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:HomePageService:UpdateOrder", "ID |" + id);
                return false;
            }
        }
        #endregion
        #region mobile application
        /// <summary>
        /// Items come back ordered by serial_no ascending, and loadImage is passed through to the
        /// repository. A failure returns null, while a company with no items presumably gets
        /// whatever the repository returns for no rows.
        /// </summary>
        public List<HomePageDetailDTO> GetAllHomepagedataList(int companyId, bool loadImage)
        {
            List<HomePageDetailDTO> items = new List<HomePageDetailDTO>();
            try
            {
                items = homepageRepo.GetItemByCategory(companyId, "serial_no", "ASC", loadImage);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:HomePageService:GetAllHomepagedataList", "");
                return null;
            }
            return items;
        }


        /// <summary>
        /// Returns the repository's image string, or an empty string if the call throws.
        /// </summary>
        public string GetHomepageItemImageById(int item_id)
        {
            try
            {
                return homepageRepo.getImage(item_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:HomePageService:GetHomepageItemImageById", "Item ID : " + item_id);
                return "";
            }
        }

        #endregion





    }
}

/*
 * Reads and writes category attachment rows through a CategoryAttachmentRepository that every
 * constructor builds or receives. Reads build where-clause text from the id arguments and use the
 * first matching row. They either stream its file_data or fall back to a placeholder image on
 * disk. Writes insert when id is zero and update otherwise, and an existing attachment can be
 * moved to another cat_id. Most methods catch exceptions, log them and return null, but the lookup
 * by category and the upsert let exceptions reach the caller.
 */
using SELMELIN.POCOs.MarketplaceNew;
using BTInfra.Data;
using System;
using System.IO;
using System.Linq;
using System.Web;
using SELMELIN.Data.Services;
using SELMELIN.Data.Repositories.Classes.Marketplacenew;

namespace SELMELIN.Data.Services.Marketplacenew
{
    public class CategoryAttachmentServices
    {
        #region Properties
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Only the four-argument constructor sets this; the other two constructors leave it null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private CategoryAttachmentRepository marketplaceCategoryAtchRepo { get; set; }
        #endregion

        #region Constructor
        public CategoryAttachmentServices(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            marketplaceCategoryAtchRepo = new CategoryAttachmentRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public CategoryAttachmentServices(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            marketplaceCategoryAtchRepo = new CategoryAttachmentRepository(dbconnstr, dbprovider, "id");
        }
        public CategoryAttachmentServices(CategoryAttachmentRepository marketplaceCategoryAtchRepo)
        {
            this.marketplaceCategoryAtchRepo = marketplaceCategoryAtchRepo;
        }
        #endregion

        #region Get
        public Stream GetArticleImage(int appconfig_id,int flag)
        {
            try
            {
                // Only the first row matching both appconfig_id and flag is used; any other rows
                // with the same pair are ignored.
                CategoryAttachment objAttachment = marketplaceCategoryAtchRepo.GetData("appconfig_id=" + appconfig_id + " and flag="+ flag).FirstOrDefault();
                // An appconfig_id of zero or less gets the placeholder even when a row matches,
                // e.g. appconfig_id 0 with a stored row.
                if (objAttachment != null && appconfig_id > 0)
                {
                    MemoryStream file = new MemoryStream();
                    file.Write(objAttachment.file_data, 0, objAttachment.file_data.Length);
                    // Rewinds so the caller reads the bytes just written rather than starting at
                    // their end.
                    file.Position = 0;
                    return file;
                }
                else
                {
                    // The caller gets an open read-only file handle to dispose; if the placeholder
                    // file is missing, the open throws and the catch returns null.
                    return new FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/empty_article_image.jpg", FileMode.Open, FileAccess.Read);
                }
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:GetArticleImage", "Article ID : " + appconfig_id);
                return null;
            }
        }
        #endregion

        #region Insert
        public CategoryAttachment InsertPendingArticleCommentAttachment(CategoryAttachment attachment, int personID, int companyID)
        {
            try
            {
                return marketplaceCategoryAtchRepo.Insert(attachment);
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "SELMELIN:Data:ArticleCommentService:InsertPendingArticleCommentAttachment", string.Format("Company ID: {0} | Person ID: {1}", companyID, personID));
                return null;
            }

        }
        #endregion

        #region Update
        /// <summary>
        /// Matches cat_id against the appconfig_id argument and returns null when no row matches.
        /// </summary>
        public CategoryAttachment GetArticleCommentAttachmentByArticleCommentID(int appconfig_id, int companyID)
        {
            return marketplaceCategoryAtchRepo.GetData("is_deleted = false and cat_id=" + appconfig_id + " and company_id=" + companyID).FirstOrDefault();
        }

        public CategoryAttachment UpsertArticleCommentAttachment(CategoryAttachment attachment, int personID, int companyID)
        {
            // Returns the object passed in, not the repository's insert result; personID and
            // companyID are not used.
            if (attachment.id == 0)
            {
                marketplaceCategoryAtchRepo.Insert(attachment);
            }
            else
            {
                marketplaceCategoryAtchRepo.Update(attachment);
            }
            return attachment;
        }

        /// <summary>
        /// Returns boxed true after an update, false when no row has that id, and null when the
        /// lookup or update threw, so callers must handle all three.
        /// </summary>
        public object UpdateArticleCommentIdInArticleCommentAttachment(int articleCommentId, int attachmentId)
        {
            try
            {
                CategoryAttachment objAttachment = marketplaceCategoryAtchRepo.GetData("id=" + attachmentId).FirstOrDefault();
                if (objAttachment != null)
                {
                    objAttachment.cat_id = articleCommentId;
                    marketplaceCategoryAtchRepo.Update(objAttachment);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:GetArticleCommentImage", "Article ID : " + articleCommentId);
                return null;
            }
        }
        #endregion
    }

}

/*
 * Serves the magazine module's article operations through six repositories, which are either built
 * from a connection string and provider or passed in ready-made. GetArticle, GetTempArticle and
 * GetArticleById load an article record and then look up its Detail and List image attachments by
 * flag. GetArticle also converts stored UTC dates into the user's time zone and adds tag,
 * related-title and keyword texts. Most methods catch exceptions, log them through
 * ErrorHandler.ErrorLog and return null, false or 0 instead of throwing. Two scheduled jobs move
 * due articles to Published or Archived and mail each affected company's administrative people.
 */
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.Data.Services;
using SELMELIN.POCOs;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.Helpers;
using SELMELIN.POCOs.Magazine;
using SELMELIN.POCOs.Profile;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Data;
using System.Web;
using System.IO;
using System.Data.SqlClient;

namespace SELMELIN.Data.Services.Magazine
{
    public class ArticleService
    {
        #region Attributes

        /// <summary>
        /// Connection string kept by the two string-based constructors and handed to each
        /// repository; the repository-injecting constructor leaves it null.
        /// </summary>
        private string dbconnstr { get; set; }

        private string dbprovider { get; set; }

        /// <summary>
        /// Set only by the four-argument constructor, from the separate files connection string and
        /// provider.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        ArticleRepository articleRepo { get; set; }

        ArticleCategoryRepository articleCategoryRepo { get; set; }

        ArticleTagRepository articleTagRepo { get; set; }

        ArticleSuggestedRepository articleSuggestedRepo { get; set; }

        ArticleAttachmentRepository articleAttachmentRepo { get; set; }

        ArticleSearchKeywordRepository articleSearchKeywordRepo { get; set; }


        #endregion

        #region Constructor

        /// <summary>
        /// Builds every repository on the main connection, passing each the same "id" argument. It
        /// also creates the notification service on the separate files connection, which the
        /// two-argument form skips.
        /// </summary>
        public ArticleService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            dbprovider = DbProvider;
            articleRepo = new ArticleRepository(this.dbconnstr, dbprovider, "id");
            articleTagRepo = new ArticleTagRepository(this.dbconnstr, dbprovider, "id");
            articleAttachmentRepo = new ArticleAttachmentRepository(this.dbconnstr, dbprovider, "id");
            articleSuggestedRepo = new ArticleSuggestedRepository(this.dbconnstr, dbprovider, "id");
            articleCategoryRepo = new ArticleCategoryRepository(this.dbconnstr, dbprovider, "id");
            articleSearchKeywordRepo = new ArticleSearchKeywordRepository(this.dbconnstr, dbprovider, "id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        /// <summary>
        /// Same repository setup as the four-argument constructor, but the notification service
        /// stays null.
        /// </summary>
        public ArticleService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            dbprovider = dbProvider;
            articleRepo = new ArticleRepository(this.dbconnstr, dbprovider, "id");
            articleTagRepo = new ArticleTagRepository(this.dbconnstr, dbprovider, "id");
            articleAttachmentRepo = new ArticleAttachmentRepository(this.dbconnstr, dbprovider, "id");
            articleSuggestedRepo = new ArticleSuggestedRepository(this.dbconnstr, dbprovider, "id");
            articleCategoryRepo = new ArticleCategoryRepository(this.dbconnstr, dbprovider, "id");
            articleSearchKeywordRepo = new ArticleSearchKeywordRepository(this.dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes ready-made repositories, so the connection string, provider and notification
        /// service stay null. Every method in this class reaches the database only through the
        /// repositories, so none of them needs those values.
        /// </summary>
        public ArticleService(ArticleRepository articleRepo, ArticleTagRepository articleTagRepo, ArticleAttachmentRepository articleAttachmentRepo
            , ArticleSuggestedRepository articleSuggestedRepo, ArticleCategoryRepository articleCategoryRepo, ArticleSearchKeywordRepository articleSearchKeywordRepo)
        {
            this.articleRepo = articleRepo;
            this.articleTagRepo = articleTagRepo;
            this.articleAttachmentRepo = articleAttachmentRepo;
            this.articleSuggestedRepo = articleSuggestedRepo;
            this.articleCategoryRepo = articleCategoryRepo;
            this.articleSearchKeywordRepo = articleSearchKeywordRepo;
        }


        #endregion

        #region Service Call

        /// <summary>
        /// Get Article Detail
        /// </summary>
        /// <param name="articleID"></param>
        /// <param name="companyID"></param>
        /// <param name="loginInfo"></param>
        /// <returns></returns>
        public ArticleDetail GetArticle(int articleID,int companyID, LoginInfo loginInfo)
        {
            try
            {
                // Starts with a blank detail, so a call with an article id of 0 or less returns an
                // empty form with only active set, instead of querying.
                ArticleDetail articleDetail = new ArticleDetail();

                if (articleID > 0)
                {
                    // If the repository returns null, the flag checks below throw and the catch
                    // returns null.
                    articleDetail = articleRepo.GetArticleDetail(articleID, companyID);
                    // Scheduled dates are converted only when their auto flag is set, so a date
                    // stored on a disabled schedule stays in UTC.
                    if (articleDetail.is_auto_publish)
                    {
                        if (articleDetail.auto_publish_date.HasValue)
                        {
                            articleDetail.auto_publish_date = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, articleDetail.auto_publish_date);
                        }
                    }
                    if (articleDetail.is_auto_archive)
                    {
                        if (articleDetail.auto_archive_date.HasValue)
                        {
                            articleDetail.auto_archive_date = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, articleDetail.auto_archive_date);
                        }
                    }
                    // The published date is converted whenever it is present, whatever the flags.
                    if (articleDetail.published_date.HasValue)
                    {
                        articleDetail.published_date = new TimeZoneConverter().ConvertTimeFromUtc(loginInfo.timezonecode, articleDetail.published_date);
                    }
                    // Attachments is used as a scratch slot. The Detail image is fetched first and
                    // only its id is kept, then the List image, and the slot is cleared at the end
                    // so no file bytes go back to the caller.
                    articleDetail.Attachments = GetArticleAttachmentByArticleID(articleID, companyID, Convert.ToInt32(ArticleImageType.Detail));
                    // The id falls back to 0 when the article has no non-deleted Detail image row.
                    articleDetail.attachmentId = articleDetail != null && articleDetail.Attachments != null ? articleDetail.Attachments.id : 0;

                    articleDetail.Attachments = GetArticleAttachmentByArticleID(articleID, companyID, Convert.ToInt32(ArticleImageType.List));
                    articleDetail.attachmentId2 = articleDetail != null && articleDetail.Attachments != null ? articleDetail.Attachments.id : 0;
                    articleDetail.Attachments = null;

                    // Tag, related-title and keyword texts each come from their own repository,
                    // using the same company and article ids.
                    articleDetail.tag_texts = articleTagRepo.GetExistingTagTexts(companyID, articleID);
                    articleDetail.related_article_titles = articleSuggestedRepo.GetExistingArticleSuggestedTitle(companyID, articleID);
                    articleDetail.SearchKeywords = articleSearchKeywordRepo.GetExistingSearchKeywordTexts(companyID, articleID);
                }
                else
                {
                    articleDetail.active = true;
                }

                

                return articleDetail;
            }
            catch (Exception ex)
            {
                // Covers failures in every lookup above, including the attachment lookups, which
                // do not catch on their own; the article id is logged and null returned.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ArticleService:GetArticle", "articleID: "+articleID);
                return null;
            }
        }

        /// <summary>
        /// Upsert Article Detail
        /// </summary>
        /// <param name="data"></param>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        /// <param name="loginInfo"></param>
        /// <returns></returns>
        public ArticleDetail UpsertArticle(ArticleDetail data,int personID, int companyID, LoginInfo loginInfo)
        {
            try
            {
                // The repository does the insert-or-update and receives the login info along with
                // the ids; this layer only logs failures with the company id and returns null.
                return articleRepo.UpsertArticle(data,personID, companyID, loginInfo);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:UpsertArticle", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Delete Article
        /// </summary>
        /// <param name="artId"></param>
        /// <returns></returns>
        public int DeleteArticle(int artId)
        {
            try
            {
                // Returns the repository's result unchanged; 0 is also what a logged failure
                // returns.
                return articleRepo.DeleteArticle(artId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ArticleService:DeleteArticle", "Article ID : "+artId);
                return 0;
            }
        }

        /// <summary>
        /// Upsert Article Attachment
        /// </summary>
        /// <param name="attachment"></param>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public ArticleAttachment UpsertArticleAttachment(ArticleAttachment attachment, int personID, int companyID)
        {
            // An id of 0 marks a new row, and any other id updates the existing row. The passed
            // object is returned rather than a repository result, and nothing here catches
            // exceptions, so repository errors reach the caller.
            if (attachment.id == 0) //insert
            {
                articleAttachmentRepo.Insert(attachment);
            }
            else //update
            {
                articleAttachmentRepo.Update(attachment);
            }
            return attachment;
        }

        /// <summary>
        /// Insert Article Attachment
        /// </summary>
        /// <param name="attachment"></param>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public ArticleAttachment InsertPendingArticleAttachment(ArticleAttachment attachment, int personID, int companyID)
        {
            try
            {
                // Always inserts, whatever the id, and returns the repository's result; failures
                // are logged with company and person ids and give null.
                return articleAttachmentRepo.Insert(attachment);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN:Data:ArticleService:InsertPendingArticleAttachment", String.Format("Company ID: {0} | Person ID: {1}", companyID, personID));
                return null;
            }
        }

        /// <summary>
        /// Delete pending attachment
        /// </summary>
        /// <param name="id"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public bool DeletePendingArticleAttachment(int id, int companyID)
        {
            try
            {
                // The row must match both id and company before anything is deleted, so an id from
                // another company returns false. SingleOrDefault throws if more than one row
                // matches, and the catch turns that into false. This check does not filter on
                // is_deleted, unlike DeleteArticleAttachment.
                if ((articleAttachmentRepo.GetData(string.Format("id = {0} AND company_id = {1}", id, companyID)).SingleOrDefault()) != null)
                {
                    // The delete goes by the id alone, passed as a string, once the company check
                    // above has passed.
                    articleAttachmentRepo.deleteArticleAttachments(id.ToString());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:DeletePendingArticleAttachment", "companyID |" + companyID);
                return false;
            }

        }

        /// <summary>
        /// Delete Article Attachment
        /// </summary>
        /// <param name="id"></param>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public bool DeleteArticleAttachment(int id, int personID, int companyID)
        {
            try
            {
                // The lookup skips rows already marked deleted and rows of other companies, so
                // both cases return false.
                ArticleAttachment attach = GetArticleAttachmentByID(id, companyID);
                if (attach != null)
                {
                    // last_user is set before Delete so the repository receives the person
                    // removing the row.
                    attach.last_user = personID;
                    articleAttachmentRepo.Delete(attach);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:DeleteArticleAttachment", "companyID |" + companyID);
                return false;
            }

        }

        /// <summary>
        /// Get Article Attachment By ID
        /// </summary>
        /// <param name="id"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public ArticleAttachment GetArticleAttachmentByID(int id, int companyID)
        {
            try
            {
                // Returns the first non-deleted row with this id and company, or null when none
                // matches.
                return articleAttachmentRepo.GetData("is_deleted = false and id=" + id + " and company_id=" + companyID).FirstOrDefault(); ;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:GetArticleAttachmentByID", "companyID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Get Article Attachment By Article Id
        /// </summary>
        /// <param name="article_id"></param>
        /// <returns></returns>
        public ArticleAttachment GetArticleAttachmentByArticleID(int article_id, int companyID,int flag)
        {
            // flag selects the image kind; callers pass the int value of ArticleImageType.Detail
            // or List. There is no catch here, so failures surface in the calling method's own
            // catch.
            return articleAttachmentRepo.GetData("is_deleted = false and article_id=" + article_id + " and company_id=" + companyID + " and flag="+flag).FirstOrDefault(); ;
        }

        /// <summary>
        /// Get Article Attachment By Article Id With All Columns
        /// </summary>
        /// <param name="article_id"></param>
        /// <returns></returns>
        public ArticleAttachment GetArticleAttachmentByArticleID_Detail(int article_id, int companyID)
        {
            // Same filter without the flag, so the first non-deleted attachment of either kind is
            // returned, in whatever order the repository yields them.
            return articleAttachmentRepo.GetData("is_deleted = false and article_id=" + article_id + " and company_id=" + companyID).FirstOrDefault();
        }

        /// <summary>
        /// Get Article Image
        /// </summary>
        /// <param name="article_id"></param>
        /// <returns></returns>
        public Stream GetArticleImage(int article_id, int flag)
        {
            try
            {
                // Matches on article id and flag only.
                ArticleAttachment attach = articleAttachmentRepo.GetData("article_id=" + article_id+ " and flag="+flag).FirstOrDefault(); ;
                // Article ids of 0 or less get the placeholder image even if a row was found.
                if (attach != null && article_id > 0)
                {
                    // The bytes are copied into a new memory stream and rewound to position 0 so
                    // the caller reads from the start; the caller owns the returned stream.
                    MemoryStream ms = new MemoryStream();
                    // Write it to your stream
                    ms.Write(attach.file_data, 0, attach.file_data.Length);

                    // Set the position back to zero
                    ms.Position = 0;
                    return ms;
                }
                else
                {
                    // The placeholder file is opened read-only under the application base
                    // directory; if it cannot be opened, the exception is logged and null
                    // returned.
                    return new FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/empty_article_image.jpg", FileMode.Open, FileAccess.Read);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:GetArticleImage", "Article ID : "+article_id);
                return null;
            }
        }
        /// <summary>
        /// Update Article Id In Article Attachment
        /// </summary>
        /// <param name="articleId"></param>
        /// <param name="attachmentId"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public object UpdateArticleIdInArticleAttachment(int articleId,int attachmentId, int flag)
        {
            try
            {
                // Looked up by attachment id alone, with no company or is_deleted filter.
                ArticleAttachment attach = articleAttachmentRepo.GetData("id=" +attachmentId).FirstOrDefault(); ;
                if (attach != null)
                {
                    attach.article_id = articleId;
                    // The repository's update by article id and flag runs before this attachment's
                    // own Update, so this row's write comes last.
                    articleAttachmentRepo.UpdateArticleAttachmentsId(articleId, flag);
                    articleAttachmentRepo.Update(attach);
                    // The return type is object: true on success, false when no row was found, and
                    // null after a logged failure, so callers must check for null as well as for
                    // the boolean.
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:GetArticleImage", "Article ID : " + articleId);
                return null;
            }
        }

        /// <summary>
        /// Load Category List which has no children
        /// </summary>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public List<Generic_DropdownList> GetArticleCategoriesLastChild(int companyID)
        {
            // Direct pass-through with no exception handling.
            return articleCategoryRepo.GetArticleCategoriesLastChild(companyID);
        }

        /// <summary>
        /// Load Article List by Category Id
        /// </summary>
        /// <param name="categoryId"></param>
        /// <param name="companyID"></param>
        /// <param name="isPublishedOnly"></param>
        /// <returns></returns>
        public List<Generic_DropdownList> GetArticlesByCategoryId(int categoryId, int companyID, bool isPublishedOnly = false)
        {
            // The argument order differs: the repository takes the company id before the category
            // id.
            return articleRepo.GetArticlesByCategoryId(companyID, categoryId, isPublishedOnly);
        }

        /// <summary>
        /// Get Article Favorite data
        /// </summary>
        /// <param name="PersonID"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public List<ArticleDetail> GetFavouriteArticle(int PersonID,int companyID)
        {
            // Direct pass-through; repository errors reach the caller.
            return articleRepo.GetFavouriteArticle(PersonID, companyID);
        }

        /// <summary>
        /// Get temp article of user
        /// </summary>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public ArticleDetail GetTempArticle(int personID, int companyID)
        {
            try
            {
                ArticleDetail articleDetail = new ArticleDetail();

                // Only positive person ids query the repository; otherwise the blank detail goes
                // on to the attachment lookups with its default id.
                if (personID > 0)
                {
                    articleDetail = articleRepo.GetTempArticleDetail(personID, companyID);
                }
                // A null from the repository yields a fresh blank detail rather than null, so null
                // is returned only after a logged failure.
                if(articleDetail != null)
                {
                    // Same Detail-then-List id collection as GetArticle, with Attachments cleared
                    // afterward.
                    articleDetail.Attachments = GetArticleAttachmentByArticleID(articleDetail.id, companyID, Convert.ToInt32(ArticleImageType.Detail));
                    articleDetail.attachmentId = articleDetail != null && articleDetail.Attachments != null ? articleDetail.Attachments.id : 0;

                    articleDetail.Attachments = GetArticleAttachmentByArticleID(articleDetail.id, companyID, Convert.ToInt32(ArticleImageType.List));
                    articleDetail.attachmentId2 = articleDetail != null && articleDetail.Attachments != null ? articleDetail.Attachments.id : 0;
                    articleDetail.Attachments = null;
                    return articleDetail;
                }
                else
                {
                    return new ArticleDetail();
                }
                
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ArticleService:GetTempArticle", "articleID: " + personID);
                return null;
            }
        }

        /// <summary>
        /// Get Article If Category is exist or not
        /// </summary>
        /// <param name="category_id"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public bool GetArticlecategory(int category_id,int companyID)
        {
            // Pass-through to the repository with no exception handling.
            return articleRepo.GetArticlecategory(category_id, companyID);
        }

        /// <summary>
        /// Get all published articles
        /// </summary>
        /// <param name="company_id"></param>
        /// <returns></returns>
        public List<ArticleDTO> GetArticles(int company_id)
        {
            // The empty list is replaced by the repository result on success. A failure returns
            // null, not an empty list, so callers can tell an error from no articles.
            List<ArticleDTO> articleDetail = new List<ArticleDTO>();

            try
            {           
                articleDetail = articleRepo.GetArticles(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:GetArticles","Company ID : "+company_id);
                return null;
            }

            return articleDetail;
        }

        /// <summary>
        /// Get all published articles by category
        /// </summary>
        /// <param name="company_id"></param>
        /// <param name="category_id"></param>
        /// <returns></returns>
        public List<ArticleDTO> GetArticlesByCategory(int company_id, int category_id, bool loadImage)
        {
            List<ArticleDTO> articleDetail = new List<ArticleDTO>();

            try
            {
                // loadImage is passed through to the repository unchanged.
                articleDetail = articleRepo.GetArticlesByCategory(company_id, category_id, loadImage);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:GetArticlesByCategory:GetArticles", "Category ID : " + category_id);
                return null;
            }

            return articleDetail;
        }

        /// <summary>
        /// Get Article based on article id 
        /// </summary>
        /// <param name="company_id"></param>
        /// <param name="article_id"></param>
        /// <returns></returns>
        public List<ArticleDTO> GetArticles(int company_id, int article_id)
        {
            List<ArticleDTO> articleDetail = new List<ArticleDTO>();
            try
            {
                // Same pattern as the company-only overload, narrowed by article id.
                articleDetail = articleRepo.GetArticles(company_id, article_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:GetArticles", "Company ID : " + company_id);
                return null;
            }
            return articleDetail;
        }

        /// <summary>
        /// Get Article Detail By Id
        /// </summary>
        /// <param name="articleID"></param>
        /// <param name="companyID"></param>
        /// <param name="person_id"></param>
        /// <returns></returns>
        public ArticleDetail GetArticleById(int articleID, int companyID, int person_id)
        {
            try
            {
                ArticleDetail articleDetail = new ArticleDetail();

                if (articleID > 0)
                {
                    // Unlike GetArticle, this also passes the person id, converts no dates and
                    // adds no tag or keyword texts.
                    articleDetail = articleRepo.GetArticleDetailById(articleID, companyID, person_id);

                    // The List image is preferred; the Detail image is used only when no List
                    // image exists.
                    articleDetail.Attachments = GetArticleAttachmentByArticleID(articleID, companyID, Convert.ToInt32(ArticleImageType.List));
                    if (articleDetail.Attachments == null)
                    {
                        articleDetail.Attachments = GetArticleAttachmentByArticleID(articleID, companyID, Convert.ToInt32(ArticleImageType.Detail));
                    }
                    if (articleDetail.Attachments != null)
                    {
                        // The bytes become a data URI with a fixed PNG media type. With no bytes,
                        // image is an empty string; with no attachment at all, image keeps
                        // whatever the repository set.
                        articleDetail.image = articleDetail.Attachments.file_data != null ? "data:image/png;base64," + Convert.ToBase64String(articleDetail.Attachments.file_data) : "";
                    }
                    // Cleared so the raw bytes are not returned alongside the encoded image.
                    articleDetail.Attachments = null;
                }

                return articleDetail;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ArticleService:GetArticle", "articleID: " + articleID);
                return null;
            }
        }

        /// <summary>
        /// Update Article Favourite COunt
        /// </summary>
        /// <param name="articleID"></param>
        /// <param name="companyID"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public bool UpdateArticleFavoriteCount(int articleID, int companyID, int count)
        {
            try
            {
                // Article ids of 0 or less return false without touching the repository.
                if (articleID > 0)
                {
                   return articleRepo.UpdateArticleFavoriteCount(articleID, companyID, count);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ArticleService:UpdateArticleFavoriteCount", "articleID: " + articleID);
                return false;
            }
        }

        /// <summary>
        /// Get Unread Article Count
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="persionid"></param>
        /// <returns></returns>
        public int GetUnreadArticleCount(string ids, int persionid)
        {
            try
            {
                // ids is passed to the repository as a single string. A person id of 0 or less
                // gives 0, the same value a logged failure returns.
                if (persionid > 0)
                {
                   return articleRepo.GetCount(ids, persionid);
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:ArticleService:GetUnreadArticleCount", "persionid: " + persionid);
                return 0;
            }
        }

        /*************** Automate Publishing & Archiving Articles *********************/
        /// <summary>
        /// Update Article Status To Publish
        /// </summary>
        public void Update_Scheduled_Article_Status_To_Published()
        {
            try
            {
                // Fetches the articles the repository reports as due for publishing.
                var articleList = articleRepo.Get_Article_To_Publish();
                // The number of due articles is written through ErrorHandler.ErrorLog on every
                // run, as a progress record.
                ErrorHandler.ErrorLog(articleList.Count().ToString(), "Data:ArticleService:listCount", "");

                if (articleList != null && articleList.Count() > 0)
                {
                    int status = (int)ArticleStatus.Published;

                    // Each article has its own try block, so a failing update or mail is logged
                    // with that article's id and the loop moves on to the next.
                    foreach (var item in articleList)
                    {
                        try
                        {
                            articleRepo.Update_Scheduled_Article_Status(item, status);

                            // Mail goes out only if item.status reads Published after the
                            // repository call above, so it relies on that call updating the item
                            // it was given.
                            if (item.status == (int)ArticleStatus.Published)
                            {
                                string strDomain = string.Empty;
                                strDomain = "admin.example";

                                Company company = new Company();
                                // Company data, logo and recipients are loaded again for every
                                // article, even when several belong to the same company.
                                company = articleRepo.GetCompanyData(item.company_id);

                                PersonImage image = new PersonImage();
                                image = articleRepo.GetCompanyImage(item.company_id);
                                // The logo stays null when the company has no image; otherwise the
                                // thumbnail bytes are copied into a rewound memory stream.
                                Stream org_logo = null;
                                if (image != null)
                                {
                                    MemoryStream ms = new MemoryStream();
                                    ms.Write(image.image_thumbnail, 0, image.image_thumbnail.Length);
                                    ms.Position = 0;
                                    org_logo = ms;
                                }
                                List<Person> personList = new List<Person>();
                                // Recipients are the people the repository returns as holding
                                // administrative roles in the company.
                                personList = articleRepo.GetAllAdministrativeRoles(item.company_id);
                                // company is read here without a null check, so a missing company
                                // throws and is logged for this article only.
                                SELMELIN.Data.Messaging.OldMessenger.ArticleAutoPublishMails(item.title, company.name, company.description, strDomain, org_logo, personList);
                            }
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:Update_Scheduled_Article_Status_To_Published", "Article Id : " + item.id);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when fetching or counting the due list fails; nothing is rethrown, so
                // the caller sees no error.
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:Update_Scheduled_Article_Status_To_Published", "");
            }

        }

        /// <summary>
        /// Update Article Status To Archived
        /// </summary>
        public void Update_Scheduled_Article_Status_To_Archived()
        {
            try
            {
                // Mirrors the publishing job with the Archive status and the archive mail, but
                // does not log the due count.
                var articleList = articleRepo.Get_Article_To_Archive();

                if (articleList != null && articleList.Count() > 0)
                {
                    int status = (int)ArticleStatus.Archive;

                    foreach (var item in articleList)
                    {
                        try
                        {
                            // As in the publishing job, the mail depends on item.status reading
                            // Archive after this call.
                            articleRepo.Update_Scheduled_Article_Status(item, status);

                            if (item.status == (int)ArticleStatus.Archive)
                            {
                                string strDomain = string.Empty;
                                strDomain = "admin.example";
                            
                                Company company = new Company();
                                company = articleRepo.GetCompanyData(item.company_id);

                                PersonImage image = new PersonImage();
                                image = articleRepo.GetCompanyImage(item.company_id);
                                Stream org_logo = null;
                                if (image != null)
                                {
                                    MemoryStream ms = new MemoryStream();
                                    ms.Write(image.image_thumbnail, 0, image.image_thumbnail.Length);
                                    ms.Position = 0;
                                    org_logo = ms;
                                }
                                List<Person> personList = new List<Person>();
                                personList = articleRepo.GetAllAdministrativeRoles(item.company_id);
                                SELMELIN.Data.Messaging.OldMessenger.ArticleAutoArchiveMails(item.title, company.name, company.description, strDomain, org_logo, personList);
                            }                            
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:Update_Scheduled_Article_Status_To_Archived", "Article Id : " + item.id);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs a failure to fetch the due list; the caller sees no error.
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:Update_Scheduled_Article_Status_To_Archived", "");
            }
        }

        /*************** Automate Publishing & Archiving Articles *********************/
        #endregion
    }
}

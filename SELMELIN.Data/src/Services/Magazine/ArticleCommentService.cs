/*
 * Exposes article comments and their attachments through two repositories, one for comments and
 * one for attachment rows. Most methods wrap a single repository call and turn an exception into a
 * logged error plus a null or false result, so callers check the return value instead of catching.
 * Attachment queries are built as filter strings on id and company_id, and most reads also require
 * is_deleted = false. An attachment row can be written first and linked to a comment later by
 * setting its article_comment_id.
 */
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Services.Magazine
{
    public class ArticleCommentService
    {
        ///PROPERTIES
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }

        private ArticleCommentRepository articleCommentRepo { get; set; }
        private ArticleCommentAttachmentRepository articleCommentAttachmentRepo { get; set; }

        /// CONSTRUCTORS
        public ArticleCommentService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            articleCommentRepo = new ArticleCommentRepository(dbconnstr, dbprovider, "id");
            articleCommentAttachmentRepo = new ArticleCommentAttachmentRepository(dbconnstr, dbprovider, "id");
            // Only this constructor creates notificationsSrv, on the separate files connection;
            // with the other constructors it stays null.
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        /// <summary>
        /// Both repositories share one connection and provider and use "id" as their key column.
        /// </summary>
        public ArticleCommentService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            articleCommentRepo = new ArticleCommentRepository(dbconnstr, dbprovider, "id");
            articleCommentAttachmentRepo = new ArticleCommentAttachmentRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes ready-built repositories; dbconnstr and dbprovider stay null on this path.
        /// </summary>
        public ArticleCommentService(ArticleCommentRepository articleCommentRepo, ArticleCommentAttachmentRepository articleCommentAttachmentRepo)
        {
            this.articleCommentRepo = articleCommentRepo;
            this.articleCommentAttachmentRepo = articleCommentAttachmentRepo;
        }

        /// <summary>
        /// Returns the comment tree built by the repository for the search and company, or null
        /// after logging if the repository throws.
        /// </summary>
        public ArticleCommentTree GetAll(ArticleCommentSearch search, int companyID)
        {
            try
            {
                return articleCommentRepo.GetArticleCommentTree(search, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleCommentService:GetAll", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// The repository decides between insert and update and returns the saved detail; the
        /// result is null when it throws.
        /// </summary>
        public ArticleCommentDetail UpsertArticleComment(ArticleCommentDetail data, int personID, int companyID)
        {
            try
            {
                return articleCommentRepo.UpsertArticleComment(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleCommentService:UpsertArticleComment", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// Passes the whole list to the repository in one call and returns its result; a failure
        /// yields null for the entire batch.
        /// </summary>
        public List<ArticleCommentDetail> UpdateCommentStatus(List<ArticleCommentDetail> data, int personID, int companyID)
        {
            try
            {
                return articleCommentRepo.UpdateCommentStatus(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleCommentService:UpsertArticleComment", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// An id of 0 marks a new row, so it is inserted; any other id updates that row. There is
        /// no try/catch here, so repository exceptions reach the caller, and the returned value is
        /// the same object that was passed in.
        /// </summary>
        public ArticleCommentAttachment UpsertArticleCommentAttachment(ArticleCommentAttachment attachment, int personID, int companyID)
        {
            if (attachment.id == 0)
            {
                articleCommentAttachmentRepo.Insert(attachment);
            }
            else
            {
                articleCommentAttachmentRepo.Update(attachment);
            }
            return attachment;
        }

        /// <summary>
        /// Returns whatever the repository's Insert returns, or null after logging company and
        /// person on failure.
        /// </summary>
        public ArticleCommentAttachment InsertPendingArticleCommentAttachment(ArticleCommentAttachment attachment, int personID, int companyID)
        {
            try
            {
                return articleCommentAttachmentRepo.Insert(attachment);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN:Data:ArticleCommentService:InsertPendingArticleCommentAttachment", $"Company ID: {companyID} | Person ID: {personID}");
                return null;
            }

        }

        /// <summary>
        /// Checks that the id belongs to the company before deleting. The lookup does not filter on
        /// is_deleted, and SingleOrDefault throws when more than one row matches, which is caught
        /// and returns false. Returns false when no row matches.
        /// </summary>
        public bool DeletePendingArticleCommentAttachment(int id, int companyID)
        {
            try
            {
                var attachment = articleCommentAttachmentRepo.GetData($"id = {id} AND company_id = {companyID}").SingleOrDefault();
                if (attachment != null)
                {
                    articleCommentAttachmentRepo.deleteArticleCommentAttachments(id.ToString());
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleCommentService:DeletePendingArticleCommentAttachment", "companyID |" + companyID);
                return false;
            }
        }
        /// <summary>
        /// The lookup goes through GetArticleCommentAttachmentByID, so rows already marked
        /// is_deleted, rows of another company and lookup errors all give false. last_user is set
        /// to personID before the entity is handed to Delete.
        /// </summary>
        public bool DeleteArticleCommentAttachment(int id, int personID, int companyID)
        {
            try
            {
                var articleCommentAttachment = this.GetArticleCommentAttachmentByID(id, companyID);
                if (articleCommentAttachment != null)
                {
                    articleCommentAttachment.last_user = personID;
                    articleCommentAttachmentRepo.Delete(articleCommentAttachment);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleCommentService:DeleteArticleCommentAttachment", "companyID |" + companyID);
                return false;
            }
        }
        /// <summary>
        /// FirstOrDefault yields the first non-deleted match or null; errors are logged and also
        /// give null.
        /// </summary>
        public ArticleCommentAttachment GetArticleCommentAttachmentByID(int id, int companyID)
        {
            try
            {
                return articleCommentAttachmentRepo.GetData($"is_deleted = false and id={id} and company_id={companyID}").FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleCommentService:GetArticleCommentAttachmentByID", "companyID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// Unlike its neighbours this has no try/catch, so exceptions propagate; if a comment has
        /// several attachments only the first returned is given back.
        /// </summary>
        public ArticleCommentAttachment GetArticleCommentAttachmentByArticleCommentID(int article_comment_id, int companyID)
        {
            return articleCommentAttachmentRepo.GetData($"is_deleted = false and article_comment_id={article_comment_id} and company_id={companyID}").FirstOrDefault();
        }
        /// <summary>
        /// The object result has three outcomes: true when the row was found and updated, false
        /// when no row has that id, and null when an exception was logged. The row is matched on id
        /// alone.
        /// </summary>
        public object UpdateArticleCommentIdInArticleCommentAttachment(int articleCommentId, int attachmentId)
        {
            try
            {
                var articleCommentAttachment = articleCommentAttachmentRepo.GetData("id=" + attachmentId).FirstOrDefault();
                if (articleCommentAttachment != null)
                {
                    articleCommentAttachment.article_comment_id = articleCommentId;
                    articleCommentAttachmentRepo.Update(articleCommentAttachment);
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

        /// <summary>
        /// Delegates to the repository with the article, person and company, returning null after
        /// logging on failure.
        /// </summary>
        public ArticleCommentDTO GetArticleComments(int article_id, int person_id, int companyID)
        {
            try
            {
                return articleCommentRepo.GetArticleComments(article_id, person_id, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleCommentService:GetArticleComments", "Company ID |" + companyID);
                return null;
            }
        }
    }
}

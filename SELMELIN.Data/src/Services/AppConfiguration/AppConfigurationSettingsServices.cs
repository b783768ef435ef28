/*
 * Exposes app configuration settings and three kinds of per-configuration binary records
 * (attachments, icons and bottom icons), each with its own repository, as one service. Most
 * methods pass straight through to a repository, and most catch exceptions, log them through
 * ErrorHandler.ErrorLog and return null, 0 or false. The image getters return the stored bytes as
 * a stream, or a placeholder image file when no record is found. The search method scopes the
 * caller's paging request to a company and to rows not marked deleted, and returns one page of
 * rows together with total and page counts.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs.AppConfiguration;
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.AppConfiguration
{
    public class AppConfigurationSettingsServices
    {
        #region Declarations
        /// <summary>
        /// Set only by the two connection-string constructors; the repository-based constructor
        /// leaves both null.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Created only by the four-argument constructor, so it stays null when either of the other
        /// constructors is used.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private Repositories.Classes.AppConfiguration.AppConfigurationRepository appconfigRepo { get; set; }
        private Repositories.Classes.AppConfiguration.AppConfigAttachmentRepository appconfigAttachmentRepo { get; set; }

        private Repositories.Classes.AppConfiguration.AppConfigIconRepository appconfigIconRepo { get; set; }
        private Repositories.Classes.AppConfiguration.AppConfigBottomIconRepository appconfigBottomIconRepo { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Builds all four repositories on the main connection, while the separate files connection
        /// and provider are handed only to NotificationService.
        /// </summary>
        public AppConfigurationSettingsServices(string dbConnString, string DbProvider,
            string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            appconfigRepo = new Repositories.Classes.AppConfiguration.AppConfigurationRepository(dbconnstr, dbprovider, "id");
            appconfigAttachmentRepo = new Repositories.Classes.AppConfiguration.AppConfigAttachmentRepository(dbconnstr, dbprovider, "id");

            appconfigIconRepo = new Repositories.Classes.AppConfiguration.AppConfigIconRepository(dbconnstr, dbprovider, "id");
            appconfigBottomIconRepo = new Repositories.Classes.AppConfiguration.AppConfigBottomIconRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        /// <summary>
        /// Builds the same four repositories as the four-argument constructor but creates no
        /// notification service.
        /// </summary>
        public AppConfigurationSettingsServices(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            appconfigRepo = new Repositories.Classes.AppConfiguration.AppConfigurationRepository(dbconnstr, dbprovider, "id");
            appconfigAttachmentRepo = new Repositories.Classes.AppConfiguration.AppConfigAttachmentRepository(dbconnstr, dbprovider, "id");
            appconfigIconRepo = new Repositories.Classes.AppConfiguration.AppConfigIconRepository(dbconnstr, dbprovider, "id");
            appconfigBottomIconRepo = new Repositories.Classes.AppConfiguration.AppConfigBottomIconRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Builds the other three repositories on the given repository's context, so all four work
        /// through that one shared context.
        /// </summary>
        public AppConfigurationSettingsServices(Repositories.Classes.AppConfiguration.AppConfigurationRepository questionGroupRepo)
        {
            this.appconfigRepo = questionGroupRepo;
            this.appconfigAttachmentRepo = new Repositories.Classes.AppConfiguration.AppConfigAttachmentRepository(questionGroupRepo.context, "id");
            this.appconfigIconRepo = new Repositories.Classes.AppConfiguration.AppConfigIconRepository(questionGroupRepo.context, "id");
            this.appconfigBottomIconRepo = new Repositories.Classes.AppConfiguration.AppConfigBottomIconRepository(questionGroupRepo.context, "id");
        }

        #endregion

        /// <summary>
        /// Returns the repository's result, or null after logging if it throws, so callers must
        /// null-check the returned detail.
        /// </summary>
        public AppConfigurationSettingsDetail UpsertAppconfiguration(AppConfigurationSettingsDetail data, int personID, int companyID)
        {
            try
            {
                return appconfigRepo.UpsertAppConfigurationSettings(data, personID, companyID);
           
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyWalletService:UpsertRewardType", "Company ID |" + companyID);
                return null;
            }

        }

        /// <summary>
        /// Returns the repository's result, or 0 after logging on failure, so a caller cannot tell
        /// a failure apart from a result of 0.
        /// </summary>
        public int DeleteAppconfiguration(int id)
        {
            try
            {
                return appconfigRepo.DeleteappConfigurationSettings(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletService:DeleteRewardType", "question Group ID : " + id);
                return 0;
            }
        }

        /// <summary>
        /// Returns the non-deleted rows whose colour matches, an empty list when none match, or
        /// null on failure.
        /// </summary>
        public List<AppConfigurationSettings> IsExist_List(string colour)
        {
            try
            {
                // A null colour is treated as empty, and single quotes are doubled so the value
                // stays inside the SQL string literal, for example O'Neil becomes 'O''Neil'.
                return appconfigRepo.GetData("colour = '" + (colour ?? string.Empty).Replace("'", "''") + "' and is_deleted = false ", null).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletService:IsExist_List", "");
                return null;
            }
        }

        /// <summary>
        /// pageIndex and pageSize are parsed with int.Parse outside any try block, so text that is
        /// not numeric throws FormatException to the caller.
        /// </summary>
        public object SearchAppConfiguration
         (PagingQuery Paging, int companyID)
        {
            string searchquery = string.Empty;
            object ConfigurationDetails = 0;
            dynamic searchparameters = new System.Dynamic.ExpandoObject();
            int totalsearchcount = 0;
            // These two filters are appended to the caller's own list, so passing the same
            // PagingQuery again adds them a second time.
            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // Only the first column, the sort field checked by SortColumnOrDefault, is used for
            // ordering.
            var pagingParams = new PagingParams<string>
            {
                pageIndex = int.Parse(Paging.pageIndex),
                pageSize = int.Parse(Paging.pageSize),
                orderByColumns = new List<string> { SortColumnOrDefault(Paging.sortField) },
                orderByDesc = (string.IsNullOrEmpty(Paging.sortOrder) ? 1 : Paging.sortOrder == "DESC" ? 1 : 0) > 0 ? true : false
            };

            if (Paging.filter.Count > 0)
            {
                // Fills searchparameters and searchquery by reference from the paging filters, and
                // the same pair feeds both the page query and the count so both use one where
                // clause.
                CATFilterAndWhere.FiltersAndWhere(ref searchparameters, ref searchquery, Paging);
                ConfigurationDetails = appconfigRepo.GetData(searchparameters, searchquery, pagingParams: pagingParams);
                totalsearchcount = appconfigRepo.GetTotalCount(searchparameters, searchquery, pagingParams: pagingParams);

            }
            else
            {
                totalsearchcount = appconfigRepo.GetTotalCount(null, pagingParams);
                ConfigurationDetails = appconfigRepo.GetData(null, pagingParams).ToList();
            }
            // totalpages is a ceiling division, so 45 rows at a page size of 20 gives (45 + 19) /
            // 20 = 3, 40 rows gives 59 / 20 = 2 and 0 rows gives 0; a pageSize of 0 throws
            // DivideByZeroException.
            return new { totalpages = (totalsearchcount + int.Parse(Paging.pageSize) - 1) / (int.Parse(Paging.pageSize)), totalcounts = totalsearchcount, data = ConfigurationDetails };

        }

        /// <summary>
        /// Returns sortField unchanged only if it matches a public property name of
        /// AppConfigurationSettings, ignoring case, so only a known property name reaches the
        /// ordering; for example "foo" or an empty value becomes "id".
        /// </summary>
        private static string SortColumnOrDefault(string sortField)
        {
            if (string.IsNullOrEmpty(sortField))
            {
                return "id";
            }
            bool known = typeof(AppConfigurationSettings).GetProperties()
                .Any(p => string.Equals(p.Name, sortField, StringComparison.OrdinalIgnoreCase));
            return known ? sortField : "id";
        }

        /// <summary>
        /// Returns the repository's result, or 0 after logging on failure.
        /// </summary>
        public int UpdateAppconfiguration(int id)
        {
            try
            {
                return appconfigRepo.UpdateappConfiguration(id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MyWalletService:DeleteRewardType", "question Group ID : " + id);
                return 0;
            }
        }

        /// <summary>
        /// Returns the company's default configuration, or null after logging on failure.
        /// </summary>
        public AppConfigurationSettingsDetail GetDefaultConfiguration(int company_id)
        {
            try
            {
                return appconfigRepo.GetDefaultConfiguration(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:AppConfigurationSettingsServices:GetDefaultConfiguration", "Company ID : " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Takes the first attachment matching appconfig_id and flag, with no company or is_deleted
        /// condition. The caller owns the returned stream and must dispose it.
        /// </summary>
        public Stream GetArticleImage(int appconfig_id, int flag)
        {

            try
            {
                var attachment = appconfigAttachmentRepo.GetData("appconfig_id=" + appconfig_id + " and flag=" + flag, null).FirstOrDefault();

                // When no record is found or appconfig_id is 0 or less, the placeholder image is
                // returned instead.
                if (attachment != null && appconfig_id > 0)
                {
                    MemoryStream ms = new MemoryStream();
                    ms.Write(attachment.file_data, 0, attachment.file_data.Length);
                    // Write leaves the position at the end of the data, so without this rewind a
                    // reader would get zero bytes.
                    ms.Position = 0;
                    return ms;
                }
                else
                {
                    // If the placeholder file is missing, the exception is caught below and null
                    // is returned. A record whose file_data is null also ends there.
                    return new FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/empty_article_image.jpg", FileMode.Open, FileAccess.Read);
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:GetArticleImage", "Article ID : " + appconfig_id);
                return null;
            }

        }

        #region CRUD for Article Comment Attachment

        /// <summary>
        /// personID and companyID are used only in the log message; on failure the method returns
        /// null.
        /// </summary>
        public AppConfigAttachment InsertPendingArticleCommentAttachment(AppConfigAttachment attachment, int personID, int companyID)
        {
            try
            {
                return appconfigAttachmentRepo.Insert(attachment);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN:Data:ArticleCommentService:InsertPendingArticleCommentAttachment", string.Format("Company ID: {0} | Person ID: {1}", companyID, personID));
                return null;
            }
        }

        /// <summary>
        /// Has no try/catch, so repository exceptions reach the caller. Returns null when no
        /// non-deleted attachment exists for this configuration and company.
        /// </summary>
        public AppConfigAttachment GetArticleCommentAttachmentByArticleCommentID(int appconfig_id, int companyID)
        {
            return appconfigAttachmentRepo.GetData("is_deleted = false and appconfig_id=" + appconfig_id + " and company_id=" + companyID, null).FirstOrDefault();
        }

        /// <summary>
        /// An id of 0 selects Insert and any other id selects Update. The argument object itself is
        /// returned rather than Insert's result, and exceptions are not caught.
        /// </summary>
        public AppConfigAttachment UpsertArticleCommentAttachment(AppConfigAttachment attachment, int personID, int companyID)
        {
            if (attachment.id == 0)
            {
                appconfigAttachmentRepo.Insert(attachment);
            }
            else
            {
                appconfigAttachmentRepo.Update(attachment);
            }

            return attachment;
        }

        /// <summary>
        /// Points an existing attachment at another configuration by rewriting its appconfig_id.
        /// Returns boxed true when updated, false when the attachment id is not found, and null on
        /// failure.
        /// </summary>
        public object UpdateArticleCommentIdInArticleCommentAttachment(int articleCommentId, int attachmentId)
        {
            try
            {
                var attachment = appconfigAttachmentRepo.GetData("id=" + attachmentId, null).FirstOrDefault();
                if (attachment != null)
                {
                    attachment.appconfig_id = articleCommentId;
                    appconfigAttachmentRepo.Update(attachment);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:GetArticleCommentImage", "Article ID : " + articleCommentId);
                return null;
            }
        }

        #endregion


        #region ICON

        /// <summary>
        /// Same lookup and placeholder fallback as GetArticleImage, but it reads from the icon
        /// repository; the caller owns and must dispose the returned stream.
        /// </summary>
        public Stream GetIconImage(int appconfig_id, int flag)
        {

            try
            {
                var attachment = appconfigIconRepo.GetData("appconfig_id=" + appconfig_id + " and flag=" + flag, null).FirstOrDefault();

                if (attachment != null && appconfig_id > 0)
                {
                    MemoryStream ms = new MemoryStream();
                    ms.Write(attachment.file_data, 0, attachment.file_data.Length);
                    // Rewinds the stream so the icon bytes are read from the start.
                    ms.Position = 0;
                    return ms;
                }
                else
                {
                    return new FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/empty_article_image.jpg", FileMode.Open, FileAccess.Read);
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:GetArticleImage", "Article ID : " + appconfig_id);
                return null;
            }

        }

        /// <summary>
        /// Inserts through the icon repository and returns its result, or null on failure.
        /// </summary>
        public AppConfigIcon InsertIcon(AppConfigIcon attachment, int personID, int companyID)
        {
            try
            {
                return appconfigIconRepo.Insert(attachment);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN:Data:ArticleCommentService:InsertPendingArticleCommentAttachment", string.Format("Company ID: {0} | Person ID: {1}", companyID, personID));
                return null;
            }
        }

        /// <summary>
        /// Has no try/catch; it returns the first non-deleted icon for the configuration and
        /// company, or null if there is none.
        /// </summary>
        public AppConfigIcon GetIconbyId(int appconfig_id, int companyID)
        {
            return appconfigIconRepo.GetData("is_deleted = false and appconfig_id=" + appconfig_id + " and company_id=" + companyID, null).FirstOrDefault();
        }

        /// <summary>
        /// An id of 0 inserts and any other id updates. The argument is returned as given, and
        /// exceptions propagate.
        /// </summary>
        public AppConfigIcon UpsertIcon(AppConfigIcon attachment, int personID, int companyID)
        {
            if (attachment.id == 0)
            {
                appconfigIconRepo.Insert(attachment);
            }
            else
            {
                appconfigIconRepo.Update(attachment);
            }

            return attachment;
        }

        /// <summary>
        /// Reassigns an icon to another configuration. Returns boxed true, false when the icon id
        /// is not found, or null on failure.
        /// </summary>
        public object UpdateIcon(int articleCommentId, int attachmentId)
        {
            try
            {
                var attachment = appconfigIconRepo.GetData("id=" + attachmentId, null).FirstOrDefault();
                if (attachment != null)
                {
                    attachment.appconfig_id = articleCommentId;
                    appconfigIconRepo.Update(attachment);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:GetArticleCommentImage", "Article ID : " + articleCommentId);
                return null;
            }
        }
        #endregion

        #region Bottom Icon

        /// <summary>
        /// Same lookup and placeholder fallback as GetArticleImage, but it reads from the bottom
        /// icon repository; the caller owns and must dispose the returned stream.
        /// </summary>
        public Stream GetBottomIconImage(int appconfig_id, int flag)
        {

            try
            {
                var attachment = appconfigBottomIconRepo.GetData("appconfig_id=" + appconfig_id + " and flag=" + flag, null).FirstOrDefault();

                if (attachment != null && appconfig_id > 0)
                {
                    MemoryStream ms = new MemoryStream();
                    ms.Write(attachment.file_data, 0, attachment.file_data.Length);
                    // Rewinds the stream so the bottom icon bytes are read from the start.
                    ms.Position = 0;
                    return ms;
                }
                else
                {
                    return new FileStream(AppDomain.CurrentDomain.BaseDirectory.ToString() + "/Images/content/empty_article_image.jpg", FileMode.Open, FileAccess.Read);
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:GetArticleImage", "Article ID : " + appconfig_id);
                return null;
            }

        }

        /// <summary>
        /// Inserts through the bottom icon repository and returns its result, or null on failure.
        /// </summary>
        public AppConfigBottomIcon InsertBottomIcon(AppConfigBottomIcon attachment, int personID, int companyID)
        {
            try
            {
                return appconfigBottomIconRepo.Insert(attachment);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN:Data:ArticleCommentService:InsertPendingArticleCommentAttachment", string.Format("Company ID: {0} | Person ID: {1}", companyID, personID));
                return null;
            }
        }

        /// <summary>
        /// Has no try/catch; it returns the first non-deleted bottom icon for the configuration and
        /// company, or null if there is none.
        /// </summary>
        public AppConfigBottomIcon GetbottomIconbyId(int appconfig_id, int companyID)
        {
            return appconfigBottomIconRepo.GetData("is_deleted = false and appconfig_id=" + appconfig_id + " and company_id=" + companyID, null).FirstOrDefault();
        }

        /// <summary>
        /// An id of 0 inserts and any other id updates. The argument is returned as given, and
        /// exceptions propagate.
        /// </summary>
        public AppConfigBottomIcon UpsertBottomIcon(AppConfigBottomIcon attachment, int personID, int companyID)
        {
            if (attachment.id == 0)
            {
                appconfigBottomIconRepo.Insert(attachment);
            }
            else
            {
                appconfigBottomIconRepo.Update(attachment);
            }

            return attachment;
        }

        /// <summary>
        /// Reassigns a bottom icon to another configuration. Returns boxed true, false when the
        /// record is not found, or null on failure.
        /// </summary>
        public object UpdateBottomIcon(int articleCommentId, int attachmentId)
        {
            try
            {
                var attachment = appconfigBottomIconRepo.GetData("id=" + attachmentId, null).FirstOrDefault();
                if (attachment != null)
                {
                    attachment.appconfig_id = articleCommentId;
                    appconfigBottomIconRepo.Update(attachment);
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleService:GetArticleCommentImage", "Article ID : " + articleCommentId);
                return null;
            }
        }
        #endregion


        /// <summary>
        /// An id of 0 or less returns null without querying, so null can mean a non-positive id, an
        /// entry that was not found, or a logged failure.
        /// </summary>
        public AppConfigurationSettingsDetail GetRule(int id, int companyID)
        {
            try
            {
                if (id > 0)
                {
                    return appconfigRepo.GetEntries(id, companyID);
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.SmartControlRuleService:QuestionService:GetRule", "queid: " + id);
                return null;
            }

        }


    }
}

/*
 * Keeps an article's tag links in step with a comma-separated list of tag ids. SaveArticleTags
 * reads the stored links through ArticleTagRepository and compares them with the parsed ids. It
 * then updates the links that stay, inserts the new ones and deletes the dropped ones. Finally it
 * returns the repository's tag texts for the article. Any exception along the way is logged
 * through ErrorHandler and the result becomes null.
 */
using System;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.POCOs;
using System.Collections.Generic;
using SELMELIN.POCOs.Magazine;
using System.Linq;

namespace SELMELIN.Data.Services.Magazine
{
    public class ArticleTagService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        private NotificationService notificationsSrv { get; set; }

        private Repositories.Classes.Magazine.ArticleTagRepository articleTagRepo { get; set; }

        /// <summary>
        /// Only this constructor creates the NotificationService. The two-argument constructor
        /// leaves notificationsSrv null, and the repository-taking one also leaves both connection
        /// fields null.
        /// </summary>
        public ArticleTagService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            articleTagRepo = new Repositories.Classes.Magazine.ArticleTagRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public ArticleTagService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            articleTagRepo = new Repositories.Classes.Magazine.ArticleTagRepository(dbconnstr, dbprovider, "id");
        }

        public ArticleTagService(Repositories.Classes.Magazine.ArticleTagRepository articleTagRepo)
        {
            this.articleTagRepo = articleTagRepo;
        }

        /// <summary>
        /// Example: tags "3,5,8" with stored tag ids {5,9} updates 5, inserts 3 and 8, and deletes
        /// 9. An empty string parses to no ids, so every stored link is deleted. A null string or a
        /// non-numeric entry throws, and the catch then returns null.
        /// </summary>
        public List<string> SaveArticleTags(string tags,int articleID, int personID, int companyID)
        {
            try
            {
                List<SELMELIN.POCOs.Magazine.ArticleTag> existingTags = new List<SELMELIN.POCOs.Magazine.ArticleTag>();

                existingTags = this.articleTagRepo.GetExistingTags(companyID, articleID);

                if(existingTags != null)
                {
                    // RemoveEmptyEntries drops blanks such as the one in "3,,5". int.Parse accepts
                    // surrounding spaces but throws on any other text.
                    var tagsIntView = tags.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList();
                    var newTags = new  List<ArticleTag>();
                    foreach (var tag in tagsIntView)
                    {                     
                        newTags.Add(new ArticleTag() { tag_id =tag});
                    }

                    //Add existing tags to be updated
                    var tagsToBeUpdate = existingTags.Where(ea => (newTags.Any(na => na.tag_id == ea.tag_id))).ToList();

                    //Add new tags to be Inserted
                    var tagsToBeInsert = newTags.Where(na => (!existingTags.Any(ea => ea.tag_id == na.tag_id))).ToList();

                    //Add existing tags to be deleted
                    var tagToBeDelete = existingTags.Where(ea => (!newTags.Any(na => na.tag_id == ea.tag_id))).ToList();


                    //Update existing tags
                    foreach (var tag in tagsToBeUpdate)
                    {
                        // Links that stay only get a new last_update and last_user. last_user
                        // comes from CurrentProfile.LoginUser, while personID is only passed to
                        // the repository call.
                        tag.last_update = DateTime.Now;
                        tag.last_user = CurrentProfile.LoginUser.person_id;                    
                        articleTagRepo.UpsertArticleTag(tag, personID, companyID);
                    }

                    //insert new tags
                    foreach (var tag in tagsToBeInsert)
                    {
                        // New links start with only tag_id set, so the article, company, user and
                        // creation fields are filled here before the upsert.
                        tag.article_id = articleID;
                        tag.company_id = companyID;                    
                        tag.last_update = DateTime.Now;
                        tag.last_user = CurrentProfile.LoginUser.person_id;
                        tag.create_user = CurrentProfile.LoginUser.person_id;
                        tag.create_date = DateTime.Now;
                        articleTagRepo.UpsertArticleTag(tag, personID, companyID);
                    }

                    //delete tags
                    foreach (var tag in tagToBeDelete)
                    {                    
                        this.articleTagRepo.Delete(tag);
                    }


                }
                else
                {
                    foreach (var tag in existingTags)
                    { this.articleTagRepo.Delete(tag); }
                    
                }


                // The texts are read back after all writes, so they reflect this call's inserts
                // and deletes.
                return this.articleTagRepo.GetExistingTagTexts(companyID, articleID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ArticleTagService", "Company ID: " + companyID + " Article ID: " + articleID +"" );
                return null;
            }

        }
    }
}

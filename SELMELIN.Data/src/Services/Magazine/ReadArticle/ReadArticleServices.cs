/*
 * Records that a person has read an article and reports how many reads an article has, delegating
 * storage to a read repository. An upsert builds a read record from the incoming DTO, sends it to
 * the repository and copies the stored id back into the same DTO.
 */
using SELMELIN.POCOs.Magazine.ArticleReadmodel;
using SELMELIN.Data.Repositories.Classes.Magazine.ArticleReadRepo;
using System;

namespace SELMELIN.Data.Services.Magazine.ReadArticle
{
    public class ReadArticleServices
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private ArticleReadRepository articleReadRepo { get; set; }


        /// <summary>
        /// Only this constructor creates the notification service; the repository-injecting
        /// constructor also leaves the connection fields unset.
        /// </summary>
        public ReadArticleServices(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            articleReadRepo = new ArticleReadRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        //constructor
        public ReadArticleServices(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            articleReadRepo = new ArticleReadRepository(dbconnstr, dbprovider, "id");
        }

        //constructor
        public ReadArticleServices(ArticleReadRepository questionGroupRepo)
        {
            articleReadRepo = questionGroupRepo;
        }

        /// <summary>
        /// The DTO's id is passed through unchanged, so the repository's upsert decides between
        /// insert and update. The record is always flagged read and not deleted, with personID as
        /// owner and audit user.
        /// </summary>
        public ReadArticleDto UpsertArticleread(ReadArticleDto artCmt, int personID, int companyID)
        {
            try
            {
                var insertarticlecomment = new ArticleReadDetail();
                insertarticlecomment.id = artCmt.id;
                insertarticlecomment.is_deleted = false;
                insertarticlecomment.is_read = true;
                insertarticlecomment.last_update = DateTime.Now;
                insertarticlecomment.last_user = personID;
                insertarticlecomment.person_id = personID;
                insertarticlecomment.article_id = artCmt.article_id;
                insertarticlecomment.company_id = companyID;
                insertarticlecomment.create_date = DateTime.Now;
                insertarticlecomment.create_user = personID;
                insertarticlecomment.create_date = DateTime.Now;
                insertarticlecomment = articleReadRepo.UpsertArticleRead(insertarticlecomment, personID, companyID);
                // The caller's DTO is modified and returned with the stored id; if the repository
                // returns null, this line throws and the catch returns null.
                artCmt.id = insertarticlecomment.id;

                return artCmt;
            }
            catch (Exception exc)
            {
                ErrorHandler.ErrorLog(exc.Message, "Data:ReadArticleServices:UpsertArticleread", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// There is no try/catch here, so repository exceptions reach the caller; id is passed as
        /// given to GetTotalRead.
        /// </summary>
        public int Readcount(int id)
        {
            return articleReadRepo.GetTotalRead(id);
        }
    }
}

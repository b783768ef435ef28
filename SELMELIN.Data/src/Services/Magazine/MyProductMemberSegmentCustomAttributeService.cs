/*
 * Passes a member segment's custom attribute list, with the segment, person and company ids, to
 * one repository and returns its result. The three constructors differ in whether they build that
 * repository from a connection string and provider or take a ready one, and whether they also
 * build a notification service.
 */
using Binarytree.Data;
using SynoTo.Data;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Magazine;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SELMELIN.Data.Services.Magazine
{
    /// <summary>
    /// Service for the custom attributes of a member segment, delegating to its repository.
    /// </summary>
    public class MyProductMemberSegmentCustomAttributeService
    {
        /// <summary>
        /// Only the two string constructors set these connection details; the constructor that
        /// takes repositories leaves both null.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }

        private NotificationService notificationsSrv { get; set; }

        /// <summary>
        /// This is the only dependency the upsert uses. With the constructor that takes
        /// repositories it is whatever the caller passed, and a null here makes the upsert throw,
        /// log and return null.
        /// </summary>
        private MyProductMemberSegmentCustomAttributeRepository myProductMemberSegmentCustomAttributeRepo { get; set; }

        /// <summary>
        /// Only this constructor sets notificationsSrv.
        /// </summary>
        public MyProductMemberSegmentCustomAttributeService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.myProductMemberSegmentCustomAttributeRepo = new MyProductMemberSegmentCustomAttributeRepository(this.dbconnstr, this.dbprovider, "id");
            // The files connection is used only for the notification service, never for the
            // attribute repository.
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MyProductMemberSegmentCustomAttributeService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            // The repository uses the same connection string and provider stored just above.
            this.myProductMemberSegmentCustomAttributeRepo = new MyProductMemberSegmentCustomAttributeRepository(this.dbconnstr, this.dbprovider, "id");
        }

        /// <summary>
        /// Only the attribute repository is kept; the article repositories are accepted but not
        /// stored.
        /// </summary>
        public MyProductMemberSegmentCustomAttributeService(MyProductMemberSegmentCustomAttributeRepository myProductMemberSegmentCustomAttributeRepo,
                                                            ArticleTagRepository articleTagRepo,
                                                            ArticleAttachmentRepository articleAttachmentRepo,
                                                            ArticleSuggestedRepository articleSuggestedRepo,
                                                            ArticleCategoryRepository articleCategoryRepo,
															ArticleSearchKeywordRepository articleSearchKeywordRepo                                                            
                                                            )
        {
            this.myProductMemberSegmentCustomAttributeRepo = myProductMemberSegmentCustomAttributeRepo;
        }

        /// <summary>
        /// Returns the repository result for the segment's attributes, or null after logging if it
        /// throws.
        /// </summary>
        public List<MyProductMemberSegmentCustomAttributeVM> UpsertMyProductMemberSegmentCustomAttribute(List<MyProductMemberSegmentCustomAttributeVM> data, int memberSegmentId, int personID, int companyID)
        {
            try
            {
                // The list and the three ids go to the repository unchanged, since this method
                // does no checks of its own.
                return myProductMemberSegmentCustomAttributeRepo.UpsertMyProductMemberSegmentCustomAttribute(data,memberSegmentId, personID, companyID);
            }
            catch (Exception ex)
            {
                // The log entry has the message and company id but not the segment id, so it
                // cannot show which segment failed.
                ErrorHandler.ErrorLog(ex.Message, "Data:MyProductMemberSegmentCustomAttributeService:UpsertMyProductMemberSegmentCustomAttribute", "Company ID |" + companyID);
                // A repository that returns null gives the same result, so a null return alone
                // does not prove that an error was logged.
                return null;
            }
        }
    }
}

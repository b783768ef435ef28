/*
 * Handles magazine article invitations through an invitation repository: saving an invitation,
 * listing users, granting and removing a numbered permission for a person in a company, checking
 * whether an invitation exists, and updating invitation status. UpsertInvitation and GetUsers log
 * failures and return null; the other methods pass repository exceptions to the caller.
 */
using System;
using System.Collections.Generic;
using SELMELIN.Data.Repositories.Classes.Magazine;
using SELMELIN.Data.Messaging;
using SELMELIN.Data.Repositories.Classes.MarketPlaceItem;
using SELMELIN.Data;
using BTInfra.Data;
using SELMELIN.POCOs.Magazine;
using Npgsql;
using Microsoft.AspNet.Identity.EntityFramework;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Services.Magazine
{
    public class ArticleSendInvitationService
    {
        #region Objects, Local Variables, Other Initializations
        string dbconnstr { get; set; }
        string dbprovider { get; set; }
        NotificationService notificationsSrv { get; set; }
        ArticleSendInvitationRepository sendinvitationRepo { get; set; }

        /// <summary>
        /// Besides the repository on the main connection, this constructor builds a notification
        /// service on the separate files connection and provider.
        /// </summary>
        public ArticleSendInvitationService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            sendinvitationRepo = new ArticleSendInvitationRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        /// <summary>
        /// Builds only the repository; notificationsSrv stays null.
        /// </summary>
        public ArticleSendInvitationService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            sendinvitationRepo = new ArticleSendInvitationRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes a ready-made repository; the connection fields and notificationsSrv stay null.
        /// </summary>
        public ArticleSendInvitationService(ArticleSendInvitationRepository sendinvitationRepo)
        {
            this.sendinvitationRepo = sendinvitationRepo;
        }


        #endregion

        /// <summary>
        /// Returns the repository's saved detail, or null after logging the company id if it
        /// throws.
        /// </summary>
        public ArticleSendInvitationDetail UpsertInvitation(ArticleSendInvitationDetail data, int personID, int companyID)
        {
            try
            {
                return sendinvitationRepo.UpsertInvitation(data, personID, companyID);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ArticleSendInvitationService:UpsertInvitation", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when the repository throws.
        /// </summary>
        public List<Generic_DropdownList> GetUsers()
        {
            try
            {
                return sendinvitationRepo.GetUsers();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "SELMELIN.Data.Services:ArticleSendInvitationService:GetRewardTypeGroupList", "");
                return null;
            }

        }
        /// <summary>
        /// Delegates to the repository's Givepermission with the person, the permission number and
        /// the company; there is no try/catch here.
        /// </summary>
        public void GivePermission(int person_id , int no, int companyID)
        {
            sendinvitationRepo.Givepermission(person_id, no, companyID);
        }

        public void Removepermission(int person_id , int no, int companyID)
        {
            sendinvitationRepo.Removepermission(person_id,no,companyID);
        }
        /// <summary>
        /// Returns the repository's detail for this person and company unchanged.
        /// </summary>
        public ArticleSendInvitationDetail Is_Exist(int Person_id , int CompanyID) 
        {
            return sendinvitationRepo.Is_Exist(Person_id, CompanyID);
        }

        /// <summary>
        /// Delegates straight to the repository; failures propagate.
        /// </summary>
        public void UpdateInvitationStatus(int personId,int companyID)
        {
            sendinvitationRepo.UpdateInvitationStatus(personId, companyID);
        }
    }
}

/*
 * Reads and saves a person's mobile-app notification preferences through
 * NotificationPreferencesRepository. The save method walks the submitted list, updating items that
 * already have an id and inserting those whose id is 0. It then returns each input item as a DTO.
 * Both public methods log any exception through ErrorHandler and return null.
 */
using BTInfra.Data;
using RestSharp;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.Data.Repositories.Classes.MobileApp;
using SELMELIN.POCOs;
using SELMELIN.POCOs.MobileApp;
using System;
using System.Collections.Generic;

namespace SELMELIN.Data.Services.MobileApp
{
    public class NotificationPreferencesService
    {
       
        /// <summary>
        /// Set only by the string-based constructors; the third constructor keeps just the
        /// repository.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }
        private NotificationPreferencesRepository notificationPrefRepo { get; set; }
       
        public NotificationPreferencesService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;          
            notificationPrefRepo = new NotificationPreferencesRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        public NotificationPreferencesService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;            
            notificationPrefRepo = new NotificationPreferencesRepository(dbconnstr, dbprovider, "id");
        }
        public NotificationPreferencesService(NotificationPreferencesRepository notificationPrefRepo)
        {
            this.notificationPrefRepo = notificationPrefRepo;
        }
        public List<NotificationPreferencesDTO> UpsertNoficationPreferencesByApi(NotificationPreferenceList data, int personID,  int companyID)
        {
            
            try
            {
                List<NotificationPreferencesDTO> getReturnObj = new List<NotificationPreferencesDTO>();
                NotificationPreferencesDetail notificationPref = new NotificationPreferencesDetail();
                // notificationPref is created once before the loop and refilled for each item, so
                // each insert receives the current item's id, value and is_active.
                foreach (var item in data.NotificationPreferencelist)
                {
                    NotificationPreferencesDTO obj = new NotificationPreferencesDTO();
                    NotificationPreferencesDetail getTempObj = new NotificationPreferencesDetail();

                    notificationPref.id = item.id;
                    notificationPref.value = item.value;                    
                    notificationPref.is_active = item.is_active;

                    int result;
                    // A non-zero id takes the update path, which passes only personID, the id and
                    // is_active, so a changed value is not sent there. An id of 0 goes through the
                    // insert, which also receives companyID.
                    if (item.id != 0)
                    {
                        result = notificationPrefRepo.UpdateNotication(personID, item.id, item.is_active);
                    }
                    else
                    {
                       
                        int getReturnID = notificationPrefRepo.UpsertNoficationPreferences(notificationPref, personID, companyID).id;
                        

                    }
                    // The DTO copies id, value and is_active from the input item, not from the
                    // repository, so an inserted item comes back with id 0.
                    obj.id = item.id;
                    obj.value = item.value;                    
                    obj.is_active = item.is_active;
                    getReturnObj.Add(obj);
                }
                return getReturnObj;
            }
            catch (Exception ex)
            {
                // A failure on any item returns null for the whole call, even though the
                // repository calls for earlier items were already made. A null
                // NotificationPreferencelist also ends here.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:NotificationPreferencesService:UpsertNoficationPreferences", "Company ID |" + companyID.ToString());
                return null;
            }
        }

        public List<NotificationPreferencesDTO> getNoficationPreferencesByApi(int personID, int companyID)
        {
            
            try
            {
                return notificationPrefRepo.GetNotificationReferences(personID, companyID);
            }
            catch (Exception ex)
            {
                // This error is logged under the UpsertNoficationPreferences tag, so read errors
                // share that label with the save method.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:NotificationPreferencesService:UpsertNoficationPreferences", "Company ID |" + companyID.ToString());
                return null;
            }
        }
    }
}

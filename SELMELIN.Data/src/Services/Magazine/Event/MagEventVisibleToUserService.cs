/*
 * Keeps the set of users who can see one magazine event in step with a list the caller sends. The
 * service holds a MagEventVisibleToUserRepository, built from connection settings or passed in.
 * SaveMagEventVisibleToUser compares stored entries with incoming entries by the pair of person_id
 * and user_type. It refreshes the entries that match, adds the missing ones, deletes those no
 * longer listed and returns the stored set read back. Any exception is logged and turned into a
 * null return.
 */
using Newtonsoft.Json.Linq;
using SELMELIN.Data.Repositories.Classes.Magazine.Event;
using SELMELIN.POCOs.Magazine;
using SELMELIN.POCOs.Magazine.Events;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace SELMELIN.Data.Services.Magazine.Event
{
    public class MagEventVisibleToUserService
    {
        #region Properties

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }

        private MagEventVisibleToUserRepository magEventVisibleToUserRepo { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Only this constructor also builds notificationsSrv, from the file-store connection
        /// settings.
        /// </summary>
        public MagEventVisibleToUserService(string dbConnString
                               , string DbProvider
                               , string dbConnStringFiles
                               , string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            magEventVisibleToUserRepo = new MagEventVisibleToUserRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MagEventVisibleToUserService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            magEventVisibleToUserRepo = new MagEventVisibleToUserRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Uses a ready repository, and leaves the connection strings and notificationsSrv null.
        /// </summary>
        public MagEventVisibleToUserService(MagEventVisibleToUserRepository magEventVisibleToUserRepo)
        {
            this.magEventVisibleToUserRepo = magEventVisibleToUserRepo;
        }

        #endregion

        /// <summary>
        /// Saves the existing visible to for an magazine event
        /// </summary>
        /// <returns></returns>
        public List<MagEventVisibleToUser> SaveMagEventVisibleToUser(List<MagEventVisibleToUser> suggestions, int eventID, int personID, int companyID)
        {
            try
            {
                List<MagEventVisibleToUser> existingSuggestions = new List<MagEventVisibleToUser>();
                existingSuggestions = magEventVisibleToUserRepo.GetExistingVisibleTo(companyID, eventID);
                if (existingSuggestions != null)
                {
                    // Despite the names, these are whole incoming entries, not ids. Each entry is
                    // copied into a fresh object that keeps only person_id and user_type, so other
                    // fields sent by the caller do not reach the save.
                    var suggestionIds = suggestions;

                    List<MagEventVisibleToUser> newSuggestions = new List<MagEventVisibleToUser>();
                    foreach (var suggestionId in suggestionIds)
                    {
                        newSuggestions.Add(new MagEventVisibleToUser { person_id = suggestionId.person_id, user_type = suggestionId.user_type });
                    }

                    // An entry matches only when both person_id and user_type are equal. Example:
                    // stored (4, A) and (4, B) with incoming (4, A) and (6, A) give toUpdate (4,
                    // A), toAdd (6, A) and toDelete (4, B).
                    List<MagEventVisibleToUser> toUpdate = existingSuggestions.Where(ea =>
                            newSuggestions.Any(na => na.person_id == ea.person_id && na.user_type == ea.user_type
                    )).ToList();

                    // The same person with a different user_type counts as a separate entry, so it
                    // is added rather than updated.
                    List<MagEventVisibleToUser> toAdd = newSuggestions.Where(na =>
                        !existingSuggestions.Any(ea => ea.person_id == na.person_id && na.user_type == ea.user_type
                    )).ToList();

                    List<MagEventVisibleToUser> toDelete = existingSuggestions.Where(ea =>
                        !newSuggestions.Any(na => na.person_id == ea.person_id && na.user_type == ea.user_type
                    )).ToList();

                    // These are the stored entries, so only their audit fields change. last_user
                    // comes from the logged-in profile, while personID is passed to the
                    // repository.
                    foreach (var item in toUpdate)
                    {
                        item.last_update = DateTime.Now;
                        item.last_user = CurrentProfile.LoginUser.person_id;
                        magEventVisibleToUserRepo.UpsertMagEventVisibleToUser(item, personID, companyID);
                    }

                    // New entries get the event and company keys and full create and update audit
                    // fields before the upsert.
                    foreach (var item in toAdd)
                    {
                        item.mag_event_id = eventID;
                        item.company_id = companyID;
                        item.last_update = DateTime.Now;
                        item.last_user = CurrentProfile.LoginUser.person_id;
                        item.create_user = CurrentProfile.LoginUser.person_id;
                        item.create_date = DateTime.Now;
                        magEventVisibleToUserRepo.UpsertMagEventVisibleToUser(item, personID, companyID);
                    }

                    foreach (var item in toDelete)
                    {
                        magEventVisibleToUserRepo.Delete(item);
                    }
                }
                else
                {
                    foreach (var existingSuggestion in existingSuggestions)
                    {
                        magEventVisibleToUserRepo.Delete(existingSuggestion);
                    }
                }

                // Reads back through the same query used at the start, so the result shows the
                // stored state after this save.
                return magEventVisibleToUserRepo.GetExistingVisibleTo(companyID, eventID);
            }
            catch (Exception ex)
            {
                // Changes made before the exception stay as they are; the caller gets null, and
                // the log line names the company and event.
                ErrorHandler.ErrorLog(ex.Message, "Data:MagEventSuggestedService", "Company ID: " + companyID + " Event ID: " + eventID + "");
                return null;
            }
        }
    }
}

/*
 * Keeps the events suggested alongside one magazine event in step with a list the caller sends.
 * The service holds a MagEventSuggestedRepository, either built from connection settings or passed
 * in. SaveMagEventSuggestions reads the stored rows for a company and event and compares them with
 * the incoming ids. It then refreshes the rows that match, adds the new ones, deletes the rest and
 * reads the result back. Any exception is logged and turned into a null return.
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
    public class MagEventSuggestedService
    {
        #region Properties

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }

        private MagEventSuggestedRepository magEventSuggestedRepo { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Only this constructor also builds notificationsSrv, from the file-store connection
        /// settings; the other two constructors leave it null.
        /// </summary>
        public MagEventSuggestedService(string dbConnString
                               , string DbProvider
                               , string dbConnStringFiles
                               , string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            magEventSuggestedRepo = new MagEventSuggestedRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MagEventSuggestedService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            magEventSuggestedRepo = new MagEventSuggestedRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Uses a ready repository as it is, and leaves dbconnstr, dbprovider and notificationsSrv
        /// null.
        /// </summary>
        public MagEventSuggestedService(MagEventSuggestedRepository magEventSuggestedRepo)
        {
            this.magEventSuggestedRepo = magEventSuggestedRepo;
        }

        #endregion

        /// <summary>
        /// Saves the existing suggested events for an magazine event
        /// </summary>
        /// <returns></returns>
        public List<MagEventSuggested> SaveMagEventSuggestions(List<MagEventSuggested> suggestions, int eventID, int personID, int companyID)
        {
            try
            {
                List<MagEventSuggested> existingSuggestions = new List<MagEventSuggested>();
                existingSuggestions = magEventSuggestedRepo.GetExistingMagEventSuggested(companyID, eventID);
                if (existingSuggestions != null)
                {
                    // The mag_event_id values of the incoming items are compared with the stored
                    // suggested_mag_event_id. Each value becomes a fresh MagEventSuggested holding
                    // only that id, so no other field of the incoming items reaches the save.
                    var suggestionIds = suggestions.Select(x => x.mag_event_id).ToList();

                    List<MagEventSuggested> newSuggestions = new List<MagEventSuggested>();
                    foreach (var suggestionId in suggestionIds)
                    {
                        newSuggestions.Add(new MagEventSuggested { suggested_mag_event_id = suggestionId });
                    }

                    // Example: stored ids {3, 5} and incoming {5, 7} give toUpdate {5}, toAdd {7}
                    // and toDelete {3}.
                    List<MagEventSuggested> toUpdate = existingSuggestions.Where(ea =>
                            newSuggestions.Any(na => na.suggested_mag_event_id == ea.suggested_mag_event_id
                    )).ToList();

                    // An id that is listed twice and not yet stored yields two items here, so the
                    // upsert below runs once for each copy.
                    List<MagEventSuggested> toAdd = newSuggestions.Where(na =>
                        !existingSuggestions.Any(ea => ea.suggested_mag_event_id == na.suggested_mag_event_id
                    )).ToList();

                    List<MagEventSuggested> toDelete = existingSuggestions.Where(ea =>
                        !newSuggestions.Any(na => na.suggested_mag_event_id == ea.suggested_mag_event_id
                    )).ToList();

                    // toUpdate holds the stored rows themselves, so only their audit fields
                    // change. last_user comes from the logged-in profile, while personID goes to
                    // the repository call.
                    foreach (var item in toUpdate)
                    {
                        item.last_update = DateTime.Now;
                        item.last_user = CurrentProfile.LoginUser.person_id;
                        magEventSuggestedRepo.UpsertMagEventSuggested(item, personID, companyID);
                    }

                    foreach (var item in toAdd)
                    {
                        item.mag_event_id = eventID;
                        item.company_id = companyID;
                        item.last_update = DateTime.Now;
                        item.last_user = CurrentProfile.LoginUser.person_id;
                        item.create_user = CurrentProfile.LoginUser.person_id;
                        item.create_date = DateTime.Now;
                        magEventSuggestedRepo.UpsertMagEventSuggested(item, personID, companyID);
                    }

                    foreach (var item in toDelete)
                    {
                        magEventSuggestedRepo.Delete(item);
                    }
                }
                else
                {
                    foreach (var existingSuggestion in existingSuggestions)
                    {
                        magEventSuggestedRepo.Delete(existingSuggestion);
                    }
                }

                // Reads the rows back, so the caller gets what is stored after the adds and
                // deletes rather than the list it sent.
                return magEventSuggestedRepo.GetExistingMagEventSuggested(companyID, eventID);
            }
            catch (Exception ex)
            {
                // Upserts and deletes that ran before the exception are not undone here; the
                // caller sees only null, and the log line carries the company and event ids.
                ErrorHandler.ErrorLog(ex.Message, "Data:MagEventSuggestedService", "Company ID: " + companyID + " Event ID: " + eventID + "");
                return null;
            }
        }
    }
}

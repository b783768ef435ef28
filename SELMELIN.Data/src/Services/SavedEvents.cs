/*
 * Reads saved analytics events for the logged-in person from the table mapped in SavedEventsMap,
 * opening a new SQLExecute connection for each call. Lookups by type, batch or id return a single
 * row. GetSaved returns all pinned rows with type descriptions added and keeps that list in the
 * ASP.NET cache per person for 15 minutes. Every method catches its exceptions and returns 0 or
 * null, so callers cannot tell an error from a missing row.
 */
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Selmelin.Data.Services;
using SELMELIN.Data;
using SELMELIN.Data.Data_Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using SQLExecute = Binarytree.Data.SQLExecute;
using Extenders = Binarytree.Data.Extenders;

namespace Selmelin.Data.Services
{
    public class SavedEvents
    {
        public int id { get; set; }
        public int person_id { get; set; }
        public int type_id { get; set; }
        public string type_descr { get; set; }
        public string json_data { get; set; }
        public int batch_id { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        public string name { get; set; }
        public int entity_type { get; set; }
        public int reference_id { get; set; }
        public bool is_favourite { get; set; }
        public bool is_pinned { get; set; }
        /// <summary>
        /// Returns 1 when the person has any saved row of this type and 0 otherwise or on error;
        /// is_pinned is not checked.
        /// </summary>
        public static int IsTypePinned(int type_id)
        {
            try
            {
                int i = 0;
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    if (sql.Select<SavedEvents>(
                        new Extenders.QueryExtender()
                        {
                            Where = " type_id = " + type_id + " and person_id = " + CurrentProfile.LoginUser.person_id + ""
                        }, true) != null)
                    {
                        i = 1;
                    }

                }
                return i;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }
        /// <summary>
        /// batch_id defaults to 0, so a call without it matches only rows stored with batch 0, not
        /// all batches.
        /// </summary>
        public static SavedEvents GetSavedEventByTypeID(int type_id,int batch_id=0)
        {
            try
            {
            
                SavedEvents saved = null;
              
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    saved =  sql.Select<SavedEvents>(
                        new Extenders.QueryExtender()
                        {
                            Where = " type_id = " + type_id + " and batch_id = "+batch_id+" and person_id = "+ CurrentProfile.LoginUser.person_id + ""
                        },true);
                       
                }
                return saved;

            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Looks up by id alone, with no person filter, unlike the other lookups here.
        /// </summary>
        public static SavedEvents GetSavedEventById(int id)
        {
            try
            {

                SavedEvents a = null;

                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    a = sql.Select<SavedEvents>(
                        new Extenders.QueryExtender()
                        {
                            Where = " id = " + id + ""
                        }, true);

                }
                return a;

            }
            catch (Exception ex)
            {
                return null;
            }
        }
        public static List<SavedEvents> GetSaved()
        {
            try
            {
                try
                {
                    // The cache key is the prefix plus the person id, e.g. person 17 uses
                    // GetSavedPinnedEvents17, so each user has their own entry.
                    if (HttpRuntime.Cache["GetSavedPinnedEvents" + CurrentProfile.LoginUser.person_id] != null)
                    {
                        return HttpRuntime.Cache["GetSavedPinnedEvents" + CurrentProfile.LoginUser.person_id] as List<SavedEvents>;
                    }
                }
                catch (Exception ex)
                {
                    // A failed cache read is logged and the method carries on with a fresh
                    // database load.
                    ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Dashboards::GetDashboardTiles", "Failed to retrieve cached dashboard tiles.");
                }
                List<SavedEvents> saved_list = null;
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    saved_list = sql.Select<SavedEvents>(
                        new Extenders.QueryExtender()
                        {
                            Where = " person_id = " + CurrentProfile.LoginUser.person_id + " and is_pinned=true"
                        }, false);

                    // Each pinned row gets its own type lookup on the same connection; a type with
                    // no match leaves the label null.
                    foreach (var item in saved_list)
                    {
                        LogUserActivityEventType type = sql.Select<LogUserActivityEventType>(
                        new Extenders.QueryExtender()
                        {
                            Where = " type_id = " + item.type_id + ""
                        }, true);
                        if (type != null)
                        {
                            item.type_descr = type.description;
                            // Batch rows get the batch in the label, e.g. a type described as
                            // Sales with batch_id 3 becomes "Sales(3)"; batch 0 or less adds
                            // nothing.
                            if (item.batch_id > 0)
                            {
                                item.type_descr += "(" + item.batch_id + ")";
                            }
                        }

                    }
                }
                // The expiry is absolute, 15 minutes from now with no sliding, so changes to
                // pinned rows can take up to 15 minutes to show here.
                HttpRuntime.Cache.Insert("GetSavedPinnedEvents" + CurrentProfile.LoginUser.person_id, saved_list, null, DateTime.UtcNow.AddMinutes(15), System.Web.Caching.Cache.NoSlidingExpiration);
                // The same list instance is cached and returned, so a caller that edits it also
                // changes what later calls get from the cache.
                return saved_list;
            }
            catch
            {
                return null;
            }
        }
    }
}

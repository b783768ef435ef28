/*
 * Loads the logged-in person's favourite event types from analytics_user_favourites and fills in
 * each type's description from LogUserActivityEventType, all on one connection. FavouriteEventsMap
 * ties the class to that table, makes id the read-only key and excludes type_descr, so the
 * description is only computed after loading and is never stored.
 */
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using SELMELIN.Data;
using SELMELIN.Data.Data_Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using SQLExecute = Binarytree.Data.SQLExecute;
using Extenders = Binarytree.Data.Extenders;

namespace Selmelin.Data.Services
{
    public class FavouriteEvents
    {
        public int id { get; set; }
        public int person_id { get; set; }
        public int type_id { get; set; }
        public string type_descr { get; set; }
        public static List<FavouriteEvents> GetFavouriteEvents()
        {
            try
            {
                List<FavouriteEvents> fav_list = null;
                using (var sql = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Filters by the person in CurrentProfile.LoginUser, so the result is always
                    // the caller's own favourites.
                    fav_list = sql.Select<FavouriteEvents>(
                        new Extenders.QueryExtender()
                        {
                            Where = " person_id = " + CurrentProfile.LoginUser.person_id + ""
                        }, false);

                    // One extra lookup per favourite; a type with no match leaves type_descr null.
                    foreach (var item in fav_list)
                    {
                        LogUserActivityEventType type = sql.Select<LogUserActivityEventType>(
                        new Extenders.QueryExtender()
                        {
                            Where = " type_id = " + item.type_id + ""
                        }, true);
                        if (type != null)
                        {
                            item.type_descr = type.description;
                        }

                    }
                }
                return fav_list;
            }
            catch (Exception ex)
            {
                // Any error gives null rather than an empty list, and the exception is not logged.
                return null;
            }
        }
    }
    public class FavouriteEventsMap : EntityMap<FavouriteEvents>
    {
        public FavouriteEventsMap()
        {
            this.EntityName = "analytics_user_favourites";

            this.Map(f => f.id).Key().ReadOnly();
            this.Map(f => f.person_id);
            this.Map(f => f.type_id);
            this.Map(f => f.type_descr).Ignore();
            AutoMap();
        }
    }
}

/*
 * Writes user activity events for the signed-in profile and reads them back by module, by event
 * type or by a list of types, plus an event type's definition. Each call opens its own SQLExecute
 * on the connection from ConnectionHelpers and disposes it when done. LogActivity builds a
 * LogUserEvent from the request and the profile, then inserts it through the mapped Insert or,
 * when a table name is given, through a hand-built insert statement. Every method catches all
 * exceptions: LogActivity then writes nothing and the readers return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Data;
using Binarytree.Data;
using SELMELIN.Data;
using SELMELIN.Data.Data_Helpers;


namespace Selmelin.Data.Services
{

    /// <summary>
    /// The company and user taken from the current profile live on the instance, and when positive
    /// they win over the ids passed to LogActivity.
    /// </summary>
    public class ActivityService
    {
        public int company_id { get; set; }
        public int user_id { get; set; }
        public string user_code { get; set; }
        public int reference_id { get; set; }
        public string reference_code { get; set; }

        /// <summary>
        /// Reads CurrentProfile.LoginUser while constructing, so it needs a signed-in profile; the
        /// reference values are just kept on the instance.
        /// </summary>
        public ActivityService(int reference_id = 0, string reference_code = "")
        {
            company_id = SELMELIN.Data.CurrentProfile.LoginUser.company;
            user_id = SELMELIN.Data.CurrentProfile.LoginUser.person_id;
            this.reference_id = reference_id;
            this.reference_code = reference_code;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. it's
        /// becomes it''s; null stays null, which string concatenation then writes as nothing.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Needs a live HttpContext, since the client address, user agent and device type all come
        /// from the current request.
        /// </summary>
        public void LogActivity(int type_id, int module_id, int object_id = 0, int entity_Type = 0, int company_id = 0, int user_id = 0, int store_id = 0, string table_name = "",
             DateTime? evnt = null, int mobile_version = 0, string os_version = "")
        {
            // Any failure, including a missing HttpContext or a database error, is swallowed, so
            // logging never throws to the caller.
            try
            {
                // A forwarded-for header set by a proxy takes priority; REMOTE_ADDR is the
                // fallback when it is missing or empty.
                string clientIpAddr = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (string.IsNullOrEmpty(clientIpAddr))
                {
                    clientIpAddr = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                }
                string userAgent = HttpContext.Current.Request.ServerVariables["UserData"];

                using (Binarytree.Data.SQLExecute cmd = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Positive ids from the instance and the profile's store override the
                    // arguments, e.g. this.company_id 12 with argument 40 stores 12, while 0 falls
                    // back to 40. source_id is 1 for a mobile browser and 2 otherwise, and
                    // object_id goes into reference_id.
                    LogUserEvent evt = new LogUserEvent
                    {
                        type_id = type_id,
                        module_id = module_id,
                        event_time = evnt.HasValue ? evnt.Value : DateTime.Now,
                        company_id = this.company_id > 0 ? this.company_id : company_id,
                        user_id = this.user_id > 0 ? this.user_id : user_id,
                        address_ip = clientIpAddr,
                        agent_details = userAgent,
                        reference_id = object_id,
                        entity_type = entity_Type,
                        store_id = CurrentProfile.LoginUser.store > 0 ? CurrentProfile.LoginUser.store : store_id,
                        source_id =  HttpContext.Current.Request.Browser.IsMobileDevice ? 1 : 2,
                        mobile_version = mobile_version,
                        os_version = os_version
                    };

                    // With no table name the event goes through the generic Insert for
                    // LogUserEvent, and its return value replaces evt.
                    if (string.IsNullOrWhiteSpace(table_name))
                    {
                        evt = cmd.Insert(evt);
                    }
                    else
                    {
                        // The hand-built statement repeats the override rules used for evt, writes
                        // an empty user_code, formats the time with the round-trip "o" pattern and
                        // passes the free-text values through SqlText; mobile_version is the only
                        // value left unquoted.
                        cmd.NonQuery("insert into " + table_name + " (company_id,user_id,user_code,event_time,type_id,module_id,source_id,agent_details,address_ip,reference_id,entity_type,store_id,mobile_version,os_version) values('" + (this.company_id > 0 ? this.company_id : company_id) + "','" + (this.user_id > 0 ? this.user_id : user_id) + "','','" + (evnt.HasValue ? evnt.Value : DateTime.Now).ToString("o") + "','" + type_id + "','" + module_id + "','" + (HttpContext.Current.Request.Browser.IsMobileDevice ? 1 : 2) + "','" + SqlText(userAgent) + "','" +
                            SqlText(clientIpAddr) + "','" + object_id + "','" + entity_Type + "','" + (CurrentProfile.LoginUser.store > 0 ? CurrentProfile.LoginUser.store : store_id) + "'," + mobile_version + ",'" + SqlText(os_version) + "')");
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        
        /// <summary>
        /// Returns the events of one module, optionally narrowed to a time window, or null on any
        /// error.
        /// </summary>
        public static List<LogUserEvent> GetModuleActivity(int module_id, DateTime startDate, DateTime endDate, int aggregationLevel)
        {
            try
            {
                List<LogUserEvent> data = null;
                string filter = string.Empty;
                string monthStart = startDate.ToString("o");
                string monthEnd = endDate.ToString("o");
                string dayStart = startDate.Date.ToString("o");
                string dayEnd = endDate.Date.ToString("o");

                using (Binarytree.Data.SQLExecute cmd = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Per_Hour bounds by the exact start and end instants; Per_Day truncates both
                    // to midnight, so an end at 15:00 becomes 00:00 of that day and leaves later
                    // events of that day out. Any other level adds no time filter.
                    if (aggregationLevel == (int)AggregationLevel.Per_Hour)
                    {
                        filter = " and event_time >= '" + monthStart + "' and event_time <= '" + monthEnd + "' ";
                    }
                    else if (aggregationLevel == (int)AggregationLevel.Per_Day)
                    {
                        filter = " and event_time >= '" + dayStart + "' and event_time <= '" + dayEnd + "' ";
                    }

                    // The where clause is the module test plus the optional window, e.g. "
                    // module_id = 4 " followed by the event_time bounds.
                    data = cmd.Select<LogUserEvent>(new Binarytree.Data.Extenders.QueryExtender()
                    {
                        Where = " module_id = " + module_id + " " + filter
                    });
                }
                return data;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Same filtering as GetModuleActivity but keyed by type_id, and the Select overload with
        /// true yields one LogUserEvent instead of a list.
        /// </summary>
        public static LogUserEvent GetEventActivity(int type_id, DateTime startDate, DateTime endDate, int aggregationLevel)
        {
            try
            {
                LogUserEvent data = null;
                string filter = string.Empty;
                string monthStart = startDate.ToString("o");
                string monthEnd = endDate.ToString("o");
                string dayStart = startDate.Date.ToString("o");
                string dayEnd = endDate.Date.ToString("o");

                using (Binarytree.Data.SQLExecute cmd = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    if (aggregationLevel == (int)AggregationLevel.Per_Hour)
                    {
                        filter = " and event_time >= '" + monthStart + "' and event_time <= '" + monthEnd + "' ";
                    }
                    else if (aggregationLevel == (int)AggregationLevel.Per_Day)
                    {
                        filter = " and event_time >= '" + dayStart + "' and event_time <= '" + dayEnd + "' ";
                    }

                    data = cmd.Select<LogUserEvent>(new Binarytree.Data.Extenders.QueryExtender()
                    {
                        Where = " type_id = " + type_id + " " + filter
                    }, true);
                }
                return data;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns events whose type is any in typesList, with the same optional window. An empty
        /// list skips the query and returns null; a null list throws inside the try and also
        /// returns null.
        /// </summary>
        public static List<LogUserEvent> GetEventsActivity(List<int> typesList, DateTime startDate, DateTime endDate, int aggregationLevel)
        {
            try
            {
                List<LogUserEvent> data = null;
                string filter = string.Empty;
                string monthStart = startDate.ToString("o");
                string monthEnd = endDate.ToString("o");
                string dayStart = startDate.Date.ToString("o");
                string dayEnd = endDate.Date.ToString("o");
                using (Binarytree.Data.SQLExecute cmd = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    if (typesList.Count > 0)
                    {
                        // Builds an OR group: [3, 5, 7] gives " (type_id = 3 or type_id = 5 or
                        // type_id = 7)", with the closing parenthesis added by the last item.
                        for (int i = 0; i < typesList.Count; i++)
                        {
                            if (i == 0)
                            {
                                filter += " (type_id = " + typesList[i];
                            }
                            else if (i == typesList.Count - 1)
                            {
                                filter += " or type_id = " + typesList[i] + ")";
                            }
                            else if (i > 0)
                            {
                                filter += " or type_id = " + typesList[i];
                            }

                            // A single type replaces the unclosed group with a plain " type_id =
                            // 3", since the last-item branch cannot run when the first item is
                            // also the last.
                            if (typesList.Count == 1)
                            {
                                filter = " type_id = " + typesList[i];
                            }

                        }
                        // The window is appended with += here because filter already holds the
                        // type test.
                        if (aggregationLevel == (int)AggregationLevel.Per_Hour)
                        {
                            filter += " and event_time >= '" + monthStart + "' and event_time <= '" + monthEnd + "' ";
                        }
                        else if (aggregationLevel == (int)AggregationLevel.Per_Day)
                        {
                            filter += " and event_time >= '" + dayStart + "' and event_time <= '" + dayEnd + "' ";
                        }

                        data = cmd.Select<LogUserEvent>(new Binarytree.Data.Extenders.QueryExtender()
                        {
                            Where = filter
                        });
                    }

                }
                return data;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Loads one event type definition by id through the single-row Select; null on error.
        /// </summary>
        public static LogUserActivityEventType GetEventType(int type_id)
        {
            try
            {

                LogUserActivityEventType type = null;
                using (Binarytree.Data.SQLExecute cmd = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    type = cmd.Select<LogUserActivityEventType>(new Binarytree.Data.Extenders.QueryExtender()
                    {
                        Where = " type_id = " + type_id
                    }, true);
                }
                return type;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

    }
}

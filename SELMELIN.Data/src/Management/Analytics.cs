/*
 * Counts logged user events in time buckets for analytics charts and manages a person's saved
 * chart views. CalculateChart picks an activity view from the event type's module and builds a
 * filter for company, source and reference. It then runs one count query per bucket, either seven
 * days back from now, each hour of each day, or each day of a range, and fills the model's
 * parallel labels and event_counter lists. The pin and favourite methods insert or update rows in
 * analytics_user_pinned. The drill-down methods count events per username or store for one day or
 * hour, trying analytics_activity first and analytics_activity_system when that returns no rows.
 * SqlText and SqlIdList shape caller text into SQL literals, and each SQL string here runs on its
 * own SQLExecute disposed by a using block.
 */
using Binarytree.Data;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Profile;
using SELMELIN.Utilities;
using Selmelin.Data.Services;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Web;

namespace SELMELIN.Data.Management
{
    /// <summary>
    /// Carries a chart request into CalculateChart and its result back out. Type, dates,
    /// aggregation level and range choice are inputs. labels and event_counter are outputs filled
    /// index by index, so event_counter[i] is the count for the bucket named labels[i].
    /// </summary>
    public class Analytics
    {
        public int type_id { get; set; }
        public List<PersonForSerializingMuchData> person { get; set; }
        /// <summary>
        /// Selects the bucketing in CalculateChart: 0 gives seven 24-hour buckets ending now, 1
        /// gives hourly buckets over the date range, and 2 gives daily buckets. Any other value
        /// leaves both result lists empty.
        /// </summary>
        public int aggreLevel { get; set; }
        /// <summary>
        /// Compared with DateTime.MinValue in CalculateChart; an unset value makes the hourly and
        /// daily cases parse the text dates instead.
        /// </summary>
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        public List<int> event_counter { get; set; }
        public List<String> labels { get; set; }
        public int is_pinned { get; set; }
        public bool is_dashboard { get; set; }
        /// <summary>
        /// Fallback for the start_date argument when it is empty; it is parsed with the exact
        /// format "yyyy-MM-dd", so any other shape throws and the chart call returns null.
        /// </summary>
        public String start_date_text { get; set; }
        public String end_date_text { get; set; }
        public List<CompanyStore> stores { get; set; }
        public List<CompanyRole> roles { get; set; }
        /// <summary>
        /// When true, CalculateChart overwrites both dates from rangeTypeDate and forces daily
        /// aggregation.
        /// </summary>
        public bool takeRangeDates { get; set; }
        public int rangeTypeDate { get; set; }
        /// <summary>
        /// Replaces the reference filter only when the caller already passed a positive
        /// reference_id.
        /// </summary>
        public int chosenQuestionnaireID { get; set; }
        public int spifID { get; set; }
        public int pinned_id { get; set; }
        public bool isSaved { get; set; }
        public string type_name { get; set; }
    }

    public class AnalyticsManager
    {
        /// <summary>
        /// Used only to build the CompanyManager that loads stores and roles in the seven-day case;
        /// event counts go through SQLExecute instead.
        /// </summary>
        private ApplicationDbContext db { get; set; }
        public AnalyticsManager(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
        }

        /// <summary>
        /// Maps the module of the event type to the view its events are read from. Modules 1 to 7
        /// each have their own view, and any other module keeps analytics_activity. For example, an
        /// event type in module 3 is counted from analytics_activity_scorecard_view.
        /// </summary>
        public string GetTableName(int type_id)
        {
            LogUserActivityEventType eventType = ActivityService.GetEventType(type_id);

            string tableName = "analytics_activity";

            switch (eventType.module_id)
            {
                case 1:
                    tableName = "analytics_activity_questionnaires_view";
                    break;
                case 2:
                    tableName = "analytics_activity_wallet_view";
                    break;
                case 3:
                    tableName = "analytics_activity_scorecard_view";
                    break;
                case 4:
                    tableName = "analytics_activity_target_view";
                    break;
                case 5:
                    tableName = "analytics_activity_team_view";
                    break;
                case 6:
                    tableName = "analytics_activity_system";
                    break;
                case 7:
                    tableName = "analytics_activity_loyalty_view";
                    break;

                default:
                    break;
            }


            return tableName;
        }

        /// <summary>
        /// Fills model.labels and model.event_counter for model.type_id and returns the same model
        /// instance. Empty string arguments fall back to the model's text dates and to its person
        /// and store lists. Any exception is logged and turns the result into null, so callers must
        /// check for null before reading the lists.
        /// </summary>
        public Analytics CalculateChart(Analytics model, string start_date = "", string end_date = "", string aggrLevel = "", string persons = "", int reference_id = 0, int entity_type = 0, string stores = "", int source_id = 0, string roles = "")
        {
            try
            {
                using (SQLExecute ExecSQLManager = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    string tableName = "analytics_activity";

                    // This name is concatenated into every bucket query below, so it decides which
                    // view all counts come from.
                    tableName = GetTableName(model.type_id);

                    string ExecSQLCondition;

                    // Each range ends at today's midnight and starts 7, 14 or 30 days earlier. For
                    // last_week the daily loop sees TotalDays 7 and runs eight times, so the last
                    // bucket is today itself. An unknown rangeTypeDate keeps the model's dates but
                    // still forces daily aggregation.
                    if (model.takeRangeDates)
                    {
                        if (model.rangeTypeDate == (int)RangeTypeDate.last_week)
                        {
                            model.start_date = DateTime.Now.Date.AddDays(-7);
                            model.end_date = DateTime.Now.Date;
                        }
                        else if (model.rangeTypeDate == (int)RangeTypeDate.last_two_weeks)
                        {
                            model.start_date = DateTime.Now.Date.AddDays(-14);
                            model.end_date = DateTime.Now.Date;
                        }
                        else if (model.rangeTypeDate == (int)RangeTypeDate.last_month)
                        {
                            model.start_date = DateTime.Now.Date.AddDays(-30);
                            model.end_date = DateTime.Now.Date;
                        }

                        // Because takeRangeDates is still true, the daily case skips parsing text
                        // dates and uses the range just computed.
                        model.aggreLevel = 2;
                    }

                    if (start_date == "")
                    {
                        start_date = model.start_date_text;
                    }
                    if (end_date == "")
                    {
                        end_date = model.end_date_text;
                    }
                    // Builds a list with a trailing comma, so ids 5 and 9 become "5,9,". The
                    // bucket loops look for that trailing comma before adding the user filter.
                    // This happens only when the caller passed no persons string.
                    if (persons == "" && model.person != null)
                    {
                        for (int j = 0; j < model.person.Count; j++)
                        {
                            persons = persons + model.person[j].person_id + ",";
                        }
                        
                    }

                    if (stores == "" && model.stores != null)
                    {
                        for (int j = 0; j < model.stores.Count; j++)
                        {
                            stores = stores + model.stores[j].store_id + ",";
                        }
                    }

                    // The company filter is always present and goes at the end of every query.
                    // Source and reference filters are appended to it here, while person, store
                    // and role filters are built separately inside the bucket loops.
                    ExecSQLCondition = " and x.company_id = " + CurrentProfile.LoginUser.company;

                    if (source_id > 0)
                    {
                        ExecSQLCondition += " and source_id=" + source_id;
                    }

                    // A SPIF or questionnaire choice on the model replaces the caller's reference
                    // only when one was passed. If both are set, the questionnaire wins because it
                    // is checked second.
                    if (reference_id > 0)
                    {
                        if (model.spifID > 0)
                        {
                            reference_id = model.spifID;
                            entity_type = (int)EntityTypes.spifs; // SPIF type id
                        }
                        if (model.chosenQuestionnaireID > 0)
                        {
                            reference_id = model.chosenQuestionnaireID;
                            entity_type = (int)EntityTypes.questionnaires; // Questionnaire type id
                        }
                    }

                    // entity_type is filtered together with reference_id. Without an override it
                    // is the caller's value, which defaults to 0.
                    if (reference_id > 0)
                    {

                        ExecSQLCondition += " and reference_id = " + reference_id + " and entity_type = " + entity_type;
                    }

                    // New lists replace any earlier results, so a model reused across calls does
                    // not accumulate buckets.
                    model.labels = new List<string>();
                    model.event_counter = new List<int>();

                    int counter = 0;

                    switch (model.aggreLevel)
                    {
                        // Loads the filter choices onto the model and sets both dates to the
                        // current moment, not midnight. aggreLevel is set to 2 so the returned
                        // model asks for daily buckets next time. This case applies no person,
                        // store or role filter and does not join person_company_role.
                        case 0:
                            model.person = PersonManager.GetPersonsUsernameAndPersonIDs(false);
                            CompanyManager companyManager = new CompanyManager(db);
                            model.stores = companyManager.getCompanyStoresByCompanyId(CurrentProfile.LoginUser.company);
                            model.roles = companyManager.GetCompanyRoles(CurrentProfile.LoginUser.company);
                            model.start_date = DateTime.Now;
                            model.end_date = DateTime.Now;

                            model.aggreLevel = 2;

                            counter = 0;
                            // counter runs 0, -1, ... -6, so bucket x covers from x+1 days before
                            // now up to x days before now. "Today" means the last 24 hours, not
                            // the calendar day.
                            for (int x = 0; x < 7; x++)
                            {
                                if (x == 0)
                                {
                                    model.labels.Add("Today");
                                }
                                else
                                {
                                    model.labels.Add(x + " day before");
                                }

                                // ToString("o") writes the round-trip ISO 8601 form, which is
                                // placed inside quotes in the SQL text.
                                List<LogUserEvent> eventData = ExecSQLManager.Query<LogUserEvent>("select * from " + tableName + " x where event_time >= '" + model.start_date.AddDays(counter - 1).ToString("o") + "' and event_time < '" + model.start_date.AddDays(counter).ToString("o") + "' and type_id=" + model.type_id + ExecSQLCondition);
                                counter--;
                                model.event_counter.Add(eventData.Count);
                            }

                            break;
                        case 1:

                            // Text dates are parsed only when no date is set yet; a preset
                            // start_date is used as is.
                            if (model.start_date <= DateTime.MinValue)
                            {
                                model.start_date = DateTime.ParseExact(start_date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                                model.end_date = DateTime.ParseExact(end_date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                            }

                            string ExecSQLCondition1 = string.Empty;

                            // days
                            for (int i = 0; i < (model.end_date.Subtract(model.start_date).TotalDays) + 1; i++) // need +1 because getting back we will substract 1
                            {
                                // The start of day i; the hour offsets are added to it, so the
                                // buckets run continuously across days.
                                DateTime endDate = model.start_date.AddDays(i);

                                //loop 24 hour
                                for (int j = 0; j < 24; j++)
                                {
                                    // The label is the time of day of start_date plus j hours, so
                                    // the same 24 labels repeat for every day in the range. For a
                                    // midnight start they run from 00:00:00 to 23:00:00.
                                    string tmTime = model.start_date.AddHours(j).TimeOfDay.ToString();
                                    model.labels.Add(tmTime);

                                    //Persons
                                    if (persons != string.Empty && persons.EndsWith(","))
                                    {
                                        persons = persons.Remove(persons.Length - 1);
                                        // Plain assignment is used because the person filter is
                                        // the first part of ExecSQLCondition1; the store and role
                                        // parts append to it.
                                        ExecSQLCondition1 = " and user_id in (" + SqlIdList(persons) + ")";
                                    }
                                    //Stores
                                    if (stores != string.Empty && stores.EndsWith(","))
                                    {
                                        stores = stores.Remove(stores.Length - 1);
                                        ExecSQLCondition1 = ExecSQLCondition1 + " and store_id in (" + SqlIdList(stores) + ")";
                                    }
                                    //Roles
                                    if (roles != string.Empty && roles.EndsWith(","))
                                    {
                                        roles = roles.Remove(roles.Length - 1);
                                        ExecSQLCondition1 = ExecSQLCondition1 + " and role_id in (" + SqlIdList(roles) + ")";
                                    }
                                    // The join to person_company_role supplies role_id for the
                                    // role filter. Each bucket is the half-open hour from endDate
                                    // plus j hours up to the next hour.
                                    List<LogUserEvent> eventData = ExecSQLManager.Query<LogUserEvent>
                                        ("select * from " + tableName + " x left join person_company_role on x.user_id = person_company_role.person_id" +
                                        " where event_time >= '" + endDate.AddHours(j).ToString("o") +
                                        "' and event_time < '" + endDate.AddHours(j + 1).ToString("o") +
                                        "' and type_id=" + model.type_id + ExecSQLCondition1 + ExecSQLCondition);
                                    model.event_counter.Add(eventData.Count);
                                }
                            }


                            break;
                        case 2:

                            // With a preset range the dates were already set above; otherwise the
                            // text dates are parsed only if start_date is still unset.
                            if (!model.takeRangeDates)
                            {
                                if (model.start_date <= DateTime.MinValue)
                                {
                                    model.start_date = DateTime.ParseExact(start_date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                                    model.end_date = DateTime.ParseExact(end_date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
                                }
                            }

                            string ExecSQLCondition2 = string.Empty;

                            // days
                            for (int i = 0; i < (model.end_date.Subtract(model.start_date).TotalDays) + 1; i++) // need +1 because getting back we will substract 1
                            {
                                // Labels use the day number and abbreviated month in invariant
                                // culture, one label per day.
                                model.labels.Add(model.start_date.AddDays(i).ToString("d MMM", System.Globalization.CultureInfo.InvariantCulture));

                                //Persons
                                if (persons != string.Empty && persons.EndsWith(","))
                                {
                                    persons = persons.Remove(persons.Length - 1);
                                    ExecSQLCondition2 = " and user_id in (" + SqlIdList(persons) + ")";
                                }
                                //Stores
                                if (stores != string.Empty && stores.EndsWith(","))
                                {
                                    stores = stores.Remove(stores.Length - 1);
                                    ExecSQLCondition2 = ExecSQLCondition2 + " and store_id in (" + SqlIdList(stores) + ")";
                                }
                                //Roles
                                if (roles != string.Empty && roles.EndsWith(","))
                                {
                                    roles = roles.Remove(roles.Length - 1);
                                    ExecSQLCondition2 = ExecSQLCondition2 + " and role_id in (" + SqlIdList(roles) + ")";
                                }
                                // Each day bucket is half-open, from midnight of day i up to
                                // midnight of day i+1, so events at exactly midnight count once.
                                List<LogUserEvent> eventData = ExecSQLManager.Query<LogUserEvent>("select * from " + tableName + "" +
                                    " x left join person_company_role on x.user_id = person_company_role.person_id" +
                                    " where event_time >= '" + model.start_date.AddDays(i).ToString("o") +
                                    "' and event_time < '" + model.start_date.AddDays(i + 1).ToString("o") +
                                    "' and type_id=" + model.type_id + ExecSQLCondition2 + ExecSQLCondition);
                                model.event_counter.Add(eventData.Count);
                            }
                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                // Only the message is logged, and the caller receives null instead of a partly
                // filled model.
                ErrorHandler.ErrorLog(ex.Message, "Data:AnalyticsManager:CalculateChart", "");
                return null;
            }

            // A failure is logged and returns null above, so the model is returned only with
            // every bucket filled.
            return model;
        }

        /// <summary>
        /// Sets the favourite flag on saved view id. The where clause matches only rows of the
        /// signed-in person, so an id owned by someone else changes nothing.
        /// </summary>
        public void AddToFavourite(int person_id, int id)
        {
            using (SQLExecute ExecSQLManager = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                string ExecSQLCondition = @"update analytics_user_pinned set is_favourite = true where person_id = " + CurrentProfile.LoginUser.person_id + " and id=" + id;

                ExecSQLManager.NonQuery(ExecSQLCondition);
            }
        }
        /// <summary>
        /// Deletes saved view id, limited by the where clause to rows of the signed-in person.
        /// </summary>
        public void DeleteActivityView(int person_id, int id)
        {
            using (SQLExecute ExecSQLManager = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                string ExecSQLCondition = @"delete from analytics_user_pinned where person_id = " + CurrentProfile.LoginUser.person_id + " and id=" + id;

                ExecSQLManager.NonQuery(ExecSQLCondition);
            }
        }

        /// <summary>
        /// Clears the favourite flag on saved view id for the signed-in person only.
        /// </summary>
        public void RemoveFromFavourite(int person_id, int id)
        {
            using (SQLExecute ExecSQLManager = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                string ExecSQLCondition = @"update analytics_user_pinned set is_favourite = false where person_id = " + CurrentProfile.LoginUser.person_id + " and id=" + id;

                ExecSQLManager.NonQuery(ExecSQLCondition);
            }
        }

        /// <summary>
        /// Inserts a saved chart view, or updates one when isUpdateStatement is set. New rows get
        /// the next batch_id after the person's existing rows of this type: existing batch ids 1
        /// and 3 give 4. The first row of a type leaves batch_id out of the insert. Inserts use the
        /// person_id argument, while updates use the signed-in person.
        /// </summary>
        public void PinToHomePage(int person_id, int type_id, string json = "[]", string start_time = "", string end_time = "", string name = "", 
            int entity_type = 0, int reference_id = 0, bool addAsFav = false, bool addAsPin = false, bool isUpdateStatement = false, int id = 0)
        {
            using (SQLExecute ExecSQLManager = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                // Reads every saved row of this person and type; only the largest batch_id is
                // used.
                List<SavedEvents> allSavedEvents = ExecSQLManager.Select<SavedEvents>(new QueryExtender { Where = " type_id = " + type_id + " and person_id = " + person_id }, false);

                // Both date columns are added only when start_time is non-empty; end_time alone
                // does not cause them to be written.
                string columns = start_time == "" ? "" : ",start_date,end_date";
                string values = start_time == "" ? "" : ",'" + SqlText(start_time) + "','" + SqlText(end_time) + "'";

                if (!isUpdateStatement)
                {
                    if (allSavedEvents != null && allSavedEvents.Count > 0)
                    {
                        ExecSQLManager.NonQuery("insert into analytics_user_pinned (name,person_id,type_id,json_data,batch_id" + columns + ",entity_type,reference_id,is_favourite,is_pinned) values ('" +
                            SqlText(name) + "','" + person_id + "','" + type_id + "','" + SqlText(json) + "','" + (allSavedEvents.Max(x => x.batch_id) + 1) + "'" + values +
                            ",'" + entity_type + "','" + reference_id + "'," + addAsFav.ToString() + "," + addAsPin.ToString() + ")");
                    }
                    else
                    {
                        ExecSQLManager.NonQuery("insert into analytics_user_pinned (name,person_id,type_id,json_data" + columns + ",entity_type,reference_id,is_favourite,is_pinned) values ('" +
                            SqlText(name) + "','" + person_id + "','" + type_id + "','" + SqlText(json) + "'" + values + ",'" + entity_type + "','" + reference_id + "'," + addAsFav.ToString() + "," + addAsPin.ToString() + ")");
                    }
                }
                else
                {
                    // The update changes the signed-in person's own saved view only, and always
                    // overwrites both dates; an empty start_time clears them, as it leaves them out on insert.
                    ExecSQLManager.NonQuery("update analytics_user_pinned set name='" + SqlText(name) + "', json_data='" + SqlText(json) + "',entity_type='"
                        + entity_type + "',reference_id='" + reference_id + "'" + (start_time == "" ? ",start_date=null,end_date=null" : ",start_date='" + SqlText(start_time) + "',end_date='" + SqlText(end_time) + "'") + " where person_id = " + CurrentProfile.LoginUser.person_id + " and id = " + id);
                }
            }
        }

        /// <summary>
        /// Clears the pinned flag on saved view id for the signed-in person; batch_id is not used
        /// in the statement.
        /// </summary>
        public void UnPinToHomePage(int person_id, int id, int batch_id)
        {
            using (SQLExecute ExecSQLManager = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                string ExecSQLCondition = @"update analytics_user_pinned set is_pinned = false where person_id = " + CurrentProfile.LoginUser.person_id + " and id=" + id;

                ExecSQLManager.NonQuery(ExecSQLCondition);
            }
        }

        /// <summary>
        /// Sets the pinned flag on saved view id, limited to the signed-in person's rows.
        /// </summary>
        public void PinToHomePageSimple(int person_id, int id)
        {
            using (SQLExecute ExecSQLManager = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                string ExecSQLCondition = @"update analytics_user_pinned set is_pinned = true where person_id = " + CurrentProfile.LoginUser.person_id + " and id=" + id;

                ExecSQLManager.NonQuery(ExecSQLCondition);
            }
        }

        /// <summary>
        /// Returns all SPIF headers whose is_deleted is false, or null after logging if the query
        /// throws.
        /// </summary>
        public List<SPIFHeader> GetSpifLogged()
        {
            try
            {
                object questionnaires = new ExpandoObject();

                using (SQLExecute ExecSQLManager = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    questionnaires = ExecSQLManager.Query<SPIFHeader>("select * from spif_header where is_deleted = false");
                }

                // The as cast yields null if the query result is not a List<SPIFHeader>.
                return questionnaires as List<SPIFHeader>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireLogged", "0");
                return null;
            }
        }

        /// <summary>
        /// Counts events of one type per username for one day, with the highest count first.
        /// search_date must be "yyyy-MM-dd". The lower bound is that raw text, and the upper bound
        /// is the next midnight, both inclusive. A parse failure is not caught here and reaches the
        /// caller.
        /// </summary>
        public List<PersonForSerializingMuchData> GetPersonUserNameForThisEvent(int type_id, string search_date, int reference_id, string personsSearch, string storesSearch)
        {
            List<PersonForSerializingMuchData> person = null;

            string ExecSQLCondition = string.Empty;

            // Unlike CalculateChart, this reference filter does not add entity_type.
            if (reference_id > 0)
            {
                ExecSQLCondition = " and reference_id =" + reference_id;
            }
          
            // As in CalculateChart, only a list ending in a comma adds a filter; "5,9," becomes
            // "5,9" before being cleaned by SqlIdList.
            if (!string.IsNullOrWhiteSpace(personsSearch) && personsSearch.EndsWith(","))
            {
                personsSearch = personsSearch.Remove(personsSearch.Length - 1);
                ExecSQLCondition = ExecSQLCondition + " and user_id in(" + SqlIdList(personsSearch) + ")";
            }
            if (!string.IsNullOrWhiteSpace(storesSearch) && storesSearch.EndsWith(","))
            {
                storesSearch = storesSearch.Remove(storesSearch.Length - 1);
                ExecSQLCondition = ExecSQLCondition + " and store_id in(" + SqlIdList(storesSearch) + ")";
            }
            using (SQLExecute ExecSQLManager = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                person = ExecSQLManager.Query<PersonForSerializingMuchData>("select count(*) counter,person.username from person join analytics_activity on " +
                    "analytics_activity.user_id = person.person_id where analytics_activity.company_id=" + CurrentProfile.LoginUser.company + ExecSQLCondition +
                    " and type_id = " + type_id + " and event_time >='" + search_date + "' and event_time <= '" +
                    DateTime.ParseExact(search_date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture).AddDays(1).ToString("o") + "' group by person.username order by counter desc");

                // The system table is tried only when the first query finds no rows, using the
                // same filters and window.
                if (person.Count == 0)
                {
                    person = ExecSQLManager.Query<PersonForSerializingMuchData>("select count(*) counter,person.username from person join analytics_activity_system on " +
                       "analytics_activity_system.user_id = person.person_id where analytics_activity_system.company_id=" + CurrentProfile.LoginUser.company + ExecSQLCondition +
                       " and type_id = " + type_id + " and event_time >='" + search_date + "' and event_time <= '" +
                       DateTime.ParseExact(search_date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture).AddDays(1).ToString("o") + "' group by person.username order by counter desc");
                }
            }

            return person;
        }

        /// <summary>
        /// Counts events of one type per store description for one day, in the same window and with
        /// the same fallback as the per-person count.
        /// </summary>
        public List<CompanyStore> GetStoresForThisEvent(int type_id, string search_date, int reference_id, string personsSearch, string storesSearch)
        {
            List<CompanyStore> stores = null;

            string ExecSQLCondition = string.Empty;

            if (reference_id > 0)
            {
                ExecSQLCondition = " and reference_id =" + reference_id;
            }

            if (!string.IsNullOrWhiteSpace(personsSearch) && personsSearch.EndsWith(","))
            {
                personsSearch = personsSearch.Remove(personsSearch.Length - 1);
                ExecSQLCondition = ExecSQLCondition + " and user_id in(" + SqlIdList(personsSearch) + ")";
            }
            if (!string.IsNullOrWhiteSpace(storesSearch) && storesSearch.EndsWith(","))
            {
                storesSearch = storesSearch.Remove(storesSearch.Length - 1);
                // The store column is qualified here because company_stores also has store_id; the
                // fallback rewrites this qualifier.
                ExecSQLCondition = ExecSQLCondition + " and analytics_activity.store_id in(" + SqlIdList(storesSearch) + ")";
            }
            using (SQLExecute ExecSQLManager = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                stores = ExecSQLManager.Query<CompanyStore>("select count(*) counter,company_stores.description from company_stores join analytics_activity on " +
                    "analytics_activity.store_id = company_stores.store_id where analytics_activity.company_id=" + CurrentProfile.LoginUser.company + ExecSQLCondition +
                   " and type_id = " + type_id + " and event_time >='" + search_date + "' and event_time <= '" +
                   DateTime.ParseExact(search_date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture).AddDays(1).ToString("o") + "' group by company_stores.description order by counter desc");

                if (stores.Count == 0)
                {
                    // Replace changes the qualifier to analytics_activity_system so the store
                    // filter names the table joined in the fallback query.
                    ExecSQLCondition = ExecSQLCondition.Replace("analytics_activity", "analytics_activity_system");
                    stores = ExecSQLManager.Query<CompanyStore>("select count(*) counter,company_stores.description from company_stores join analytics_activity_system on " +
                    "analytics_activity_system.store_id = company_stores.store_id where analytics_activity_system.company_id=" + CurrentProfile.LoginUser.company + ExecSQLCondition +
                   " and type_id = " + type_id + " and event_time >='" + search_date + "' and event_time <= '" +
                   DateTime.ParseExact(search_date, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture).AddDays(1).ToString("o") + "' group by company_stores.description order by counter desc");
                }
            }

            return stores;
        }

        /// <summary>
        /// Counts events of one type per username for one hour. search_date must be "yyyy-MM-dd
        /// HH:mm:ss", and the window runs from that moment to one hour later with both ends
        /// inclusive.
        /// </summary>
        public List<PersonForSerializingMuchData> GetPersonUserNameForThisEventPerHour(int type_id, string search_date, int reference_id, string personsSearch, string storesSearch, string hour)
        {
            List<PersonForSerializingMuchData> person = null;

            string ExecSQLCondition = string.Empty;

            if (reference_id > 0)
            {
                ExecSQLCondition = " and reference_id =" + reference_id;
            }

            if (!string.IsNullOrWhiteSpace(personsSearch) && personsSearch.EndsWith(","))
            {
                personsSearch = personsSearch.Remove(personsSearch.Length - 1);
                ExecSQLCondition = ExecSQLCondition + " and user_id in(" + SqlIdList(personsSearch) + ")";
            }
            if (!string.IsNullOrWhiteSpace(storesSearch) && storesSearch.EndsWith(","))
            {
                storesSearch = storesSearch.Remove(storesSearch.Length - 1);
                ExecSQLCondition = ExecSQLCondition + " and store_id in(" + SqlIdList(storesSearch) + ")";
            }
            using (SQLExecute ExecSQLManager = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                person = ExecSQLManager.Query<PersonForSerializingMuchData>("select count(*) counter,person.username from person join analytics_activity on " +
                    "analytics_activity.user_id = person.person_id where analytics_activity.company_id=" + CurrentProfile.LoginUser.company + ExecSQLCondition +
                    " and type_id = " + type_id + " and event_time >='" + DateTime.ParseExact(search_date, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture).ToString("o") + "' and event_time <= '" +
                    DateTime.ParseExact(search_date, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture).AddHours(1).ToString("o") + "' group by person.username order by counter desc");

                // Falls back to the system table only when the first query returns no rows.
                if (person.Count == 0)
                {
                    person = ExecSQLManager.Query<PersonForSerializingMuchData>("select count(*) counter,person.username from person join analytics_activity_system on " +
                       "analytics_activity_system.user_id = person.person_id where analytics_activity_system.company_id=" + CurrentProfile.LoginUser.company + ExecSQLCondition +
                       " and type_id = " + type_id + " and event_time >='" + DateTime.ParseExact(search_date, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture).ToString("o") + "' and event_time <= '" +
                       DateTime.ParseExact(search_date, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture).AddHours(1).ToString("o") + "' group by person.username order by counter desc");
                }
            }

            return person;
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a quoted SQL literal; it's becomes
        /// it''s. Null stays null, and concatenating null adds nothing to the string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Splits on commas, trims each entry and keeps only those that parse as a long, then joins
        /// them again: " 5, x,9 " gives "5,9". Null input, or input with no numeric entry, gives an
        /// empty string.
        /// </summary>
        private static string SqlIdList(string ids)
        {
            if (ids == null)
            {
                return string.Empty;
            }
            // Only the result of TryParse is used; the parsed value in number is discarded.
            long number;
            return string.Join(",", ids.Split(',').Select(s => s.Trim()).Where(s => long.TryParse(s, out number)));
        }
    }
}

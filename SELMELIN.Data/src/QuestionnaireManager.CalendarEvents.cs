/*
 * Saves calendar events with their attendee rows and an optional customer record, records
 * scorecard view status, and loads questionnaire questions and relations. AddUpdateEvent sends a
 * request to addEvent when pce_id is zero and to updateEvent otherwise. Both write an event row to
 * company_store_events, then attendee rows to company_store_events_users, and a
 * company_store_event_customer row when the title is "Customer Appointment". Apart from
 * AddUpdateEvent, each method opens its own SQLExecute from ConnectionHelpers. Every method
 * catches any exception, logs it through ErrorHandler and returns null, so callers must treat null
 * as failure.
 */
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using Dapper;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.POCOs.PersonEvents;
using SELMELIN.Utilities;
using Binarytree.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Imaging;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using Npgsql;
using SELMELIN.POCOs.CompanyStoreEventsUsers;
using SELMELIN.POCOs.Profile;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        /// <summary>
        /// Inserts a new ScorecardViewStatus row built from the input's scorecard_id and
        /// view_status. The stored person_id always comes from the login, whatever status.person_id
        /// holds. The method returns the caller's status object, not the inserted copy, so the
        /// returned person_id is whatever the caller sent.
        /// </summary>
        public ScorecardViewStatus AddViewStatus(ScorecardViewStatus status, LoginInfo LoginUser)
        {
            try
            {
                ScorecardViewStatus statusinfo = new ScorecardViewStatus();
                using (SQLExecute q = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    statusinfo.scorecard_id = status.scorecard_id;
                    statusinfo.person_id = LoginUser.person_id;
                    statusinfo.view_status = status.view_status;
                    q.Insert<ScorecardViewStatus>(statusinfo);
                }
                return status;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:addPersonEvents", status.scorecard_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// pce_id decides the route. Zero means a new event and goes to addEvent. Any other value,
        /// including a negative one, goes to updateEvent. Both callees catch their own exceptions
        /// and return null, so a null here usually comes from them rather than from this catch.
        /// </summary>
        public PersonEvents AddUpdateEvent(PersonEvents eventinfo, LoginInfo LoginUser)
        {
            try
            {
                if (eventinfo.pce_id == 0)
                {
                    eventinfo = addEvent(eventinfo, LoginUser);
                }
                else
                {
                    eventinfo = updateEvent(eventinfo, LoginUser);
                }
                return eventinfo;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:AddUpdateEventPersonEvents", eventinfo.pce_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Rewrites the event row, replaces all attendee rows and replaces or removes the customer
        /// row, all on one connection. The create_user, create_date and create_time values are
        /// copied from the caller's object, so the caller must send back the values addEvent
        /// returned or the stored creation stamps are overwritten. last_* values, company_id and
        /// store_id come from the login and the current time.
        /// </summary>
        public PersonEvents updateEvent(PersonEvents eventinfo, LoginInfo LoginUser)
        {
            try
            {
                CompanyStoreEvents eventinfomation = new CompanyStoreEvents();
                using (SQLExecute q = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    eventinfomation.event_id = eventinfo.event_id;
                    eventinfomation.title = eventinfo.title;
                    eventinfomation.description = eventinfo.description;
                    eventinfomation.end = eventinfo.end;
                    eventinfomation.start = eventinfo.start;
                    eventinfomation.start_time = eventinfo.start_time;
                    eventinfomation.end_time = eventinfo.end_time;
                    eventinfomation.create_user = eventinfo.create_user;
                    eventinfomation.create_date = eventinfo.create_date;
                    eventinfomation.create_time = eventinfo.create_time;
                    eventinfomation.last_user = LoginUser.person_id;
                    eventinfomation.last_update = DateTime.Now;
                    eventinfomation.last_time = DateTime.Now.TimeOfDay;
                    eventinfomation.company_id = LoginUser.company;
                    eventinfomation.store_id = LoginUser.store;
                    q.Update<CompanyStoreEvents>(eventinfomation);
                    // The == comparison is ordinal and case-sensitive, so "meeting" takes the
                    // single-attendee branch below.
                    if (eventinfo.title == "Meeting")
                    {
                        // Clearing every attendee row for the event first makes the stored list
                        // match meet_parts exactly. Without it, people removed from the meeting
                        // would keep their rows. Query is used here only to run the DELETE.
                        string query0 = string.Format("DELETE FROM company_store_events_users where event_id={0}", eventinfo.event_id);
                        q.Query<CompanyStoreEventsUsers>(query0);
                        CompanyStoreEventsUsers attendance1 = new CompanyStoreEventsUsers();
                        eventinfo.meet_parts_names = new List<string>();
                        int personid1 = 0;
                        // Each entry of meet_parts is a person id in text form. int.Parse throws
                        // FormatException on text such as "" or "abc", which ends in the catch and
                        // a null result.
                        foreach (string person in eventinfo.meet_parts)
                        {
                            personid1 =int.Parse(person);
                            attendance1.event_id = eventinfo.event_id;
                            attendance1.person_id = personid1;
                            attendance1.company_id = LoginUser.company;
                            attendance1.create_user = LoginUser.person_id;
                            attendance1.create_date = DateTime.Now;
                            attendance1.create_time = DateTime.Now.TimeOfDay;
                            attendance1.last_user = LoginUser.person_id;
                            attendance1.last_update = DateTime.Now;
                            attendance1.last_time = DateTime.Now.TimeOfDay;
                            attendance1.store_id = LoginUser.store;
                            q.Insert<CompanyStoreEventsUsers>(attendance1);
                            // pce_id is reassigned after every insert, so after the loop it holds
                            // the value from the last participant. With an empty meet_parts the
                            // loop never runs and pce_id keeps the caller's value.
                            eventinfo.pce_id = attendance1.person_calendar_event_id;
                            // Looks up each participant's name so the returned object carries
                            // display names in the same order as meet_parts. For example,
                            // meet_parts ["12","7"] yields two attendee rows and two entries in
                            // meet_parts_names.
                            string query1 = string.Format("SELECT first_name, last_name FROM person WHERE person_id={0} ", personid1);
                            
                            var result = new List<Person>();
                            result= q.Query<Person>(query1);
                            eventinfo.meet_parts_names.Add(result[0].first_name +" " + result[0].last_name);
                        }
                    }
                    else
                    {
                        // Non-meeting events keep exactly one attendee row. The old rows are
                        // removed first so that a change of salesman replaces the attendee instead
                        // of adding a second one.
                        string query0 = string.Format("DELETE FROM company_store_events_users where event_id={0}", eventinfo.event_id);
                        q.Query<CompanyStoreEventsUsers>(query0);
                        CompanyStoreEventsUsers attendance = new CompanyStoreEventsUsers();
                        // A salesman_id of zero means no salesman was chosen, so the event is
                        // attached to the logged-in user.
                        if (eventinfo.salesman_id == 0)
                        {
                            attendance.person_id = LoginUser.person_id;
                        }
                        else
                        {
                            attendance.person_id = eventinfo.salesman_id;
                        }
                        attendance.event_id = eventinfo.event_id;
                        attendance.company_id = LoginUser.company;
                        attendance.create_user = LoginUser.person_id;
                        attendance.create_date = DateTime.Now;
                        attendance.create_time = DateTime.Now.TimeOfDay;
                        attendance.last_user = LoginUser.person_id;
                        attendance.last_update = DateTime.Now;
                        attendance.last_time = DateTime.Now.TimeOfDay;
                        attendance.store_id = LoginUser.store;
                        q.Insert<CompanyStoreEventsUsers>(attendance);
                        eventinfo.pce_id = attendance.person_calendar_event_id;
                    }
                    // The customer row is deleted and reinserted so the event holds one row with
                    // the current customer details. Its creation fields are taken from the event's
                    // create_user and create_date sent by the caller.
                    if (eventinfo.title == "Customer Appointment")
                    {
                        string query2 = string.Format("DELETE FROM company_store_event_customer where event_id={0}", eventinfo.event_id);
                        q.Query<EventCustomer>(query2);
                        EventCustomer custinfo = new EventCustomer();
                        custinfo.event_id = eventinfo.event_id;
                        custinfo.customer_name = eventinfo.cust_name;
                        custinfo.customer_code = eventinfo.cust_code;
                        custinfo.customer_phone = eventinfo.cust_phone;
                        custinfo.employee_person_name = eventinfo.salesman_name;
                        custinfo.create_user = eventinfo.create_user;
                        custinfo.create_datetime = eventinfo.create_date;
                        custinfo.last_user = LoginUser.person_id;
                        custinfo.last_update = DateTime.Now;
                        q.Insert<EventCustomer>(custinfo);
                    }
                    else
                    {
                        // For any other title, an existing customer row is removed. An event
                        // changed from "Customer Appointment" to another title therefore loses its
                        // customer details.
                        string query2 = string.Format("DELETE FROM company_store_event_customer where event_id={0}", eventinfo.event_id);
                        q.Query<EventCustomer>(query2);
                    }
                }
               
                return eventinfo;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:UpdatePersonEvents", eventinfo.pce_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Inserts the event row first, then attendee rows and, for customer appointments, a
        /// customer row. It then copies the generated ids and creation stamps back onto eventinfo.
        /// A later AddUpdateEvent call with the returned object therefore has a non-zero pce_id and
        /// is routed to updateEvent.
        /// </summary>
        public PersonEvents addEvent(PersonEvents eventinfo, LoginInfo LoginUser)
        {
            try
            {
                CompanyStoreEvents eventinfomation = new CompanyStoreEvents();
                using (SQLExecute q = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    eventinfomation.title = eventinfo.title;
                    eventinfomation.description = eventinfo.description;
                    eventinfomation.start = eventinfo.start;
                    eventinfomation.end = eventinfo.end;
                    eventinfomation.start_time = eventinfo.start_time;
                    eventinfomation.end_time = eventinfo.end_time;
                    eventinfomation.create_user = LoginUser.person_id;
                    eventinfomation.create_date = DateTime.Now;
                    eventinfomation.create_time = DateTime.Now.TimeOfDay;
                    eventinfomation.last_user = LoginUser.person_id;
                    eventinfomation.last_update = DateTime.Now;
                    eventinfomation.last_time = DateTime.Now.TimeOfDay;
                    eventinfomation.company_id = LoginUser.company;
                    eventinfomation.store_id = LoginUser.store;

                    // This insert must come before the others because the attendee and customer
                    // rows read eventinfomation.event_id after it.
                    q.Insert<CompanyStoreEvents>(eventinfomation);
                    // attendance is declared outside the branches so that its
                    // person_calendar_event_id can be copied to the result after both branches.
                    CompanyStoreEventsUsers attendance = new CompanyStoreEventsUsers();
                    if (eventinfo.title == "Meeting")
                    {
                        eventinfo.meet_parts_names = new List<string>();
                        int personid = 0;
                        // Inserts one attendee row per participant id and looks up each
                        // participant's "first last" name in the same order. A non-numeric entry
                        // throws in int.Parse and the method returns null.
                        foreach (string person in eventinfo.meet_parts)
                        {
                            personid = int.Parse(person);
                            attendance.event_id = eventinfomation.event_id;
                            attendance.person_id = personid;
                            attendance.company_id = LoginUser.company;
                            attendance.create_user = LoginUser.person_id;
                            attendance.create_date = DateTime.Now;
                            attendance.create_time = DateTime.Now.TimeOfDay;
                            attendance.last_user = LoginUser.person_id;
                            attendance.last_update = DateTime.Now;
                            attendance.last_time = DateTime.Now.TimeOfDay;
                            attendance.company_id = LoginUser.company;
                            attendance.store_id = LoginUser.store;

                            q.Insert<CompanyStoreEventsUsers>(attendance);

                            string query1 = string.Format("SELECT first_name, last_name FROM person WHERE person_id={0} ", personid);

                            var result = new List<Person>();
                            result = q.Query<Person>(query1);
                            eventinfo.meet_parts_names.Add(result[0].first_name + " " + result[0].last_name);
                        }
                    }
                    else
                    {
                        attendance.event_id = eventinfomation.event_id;
                        // Zero salesman_id assigns the event to the logged-in user, the same rule
                        // updateEvent applies.
                        if (eventinfo.salesman_id == 0)
                        {
                            attendance.person_id = LoginUser.person_id;
                        }
                        else
                        {
                            attendance.person_id = eventinfo.salesman_id;
                        }
                        attendance.company_id = LoginUser.company;
                        attendance.create_user = LoginUser.person_id;
                        attendance.create_date = DateTime.Now;
                        attendance.create_time = DateTime.Now.TimeOfDay;
                        attendance.last_user = LoginUser.person_id;
                        attendance.last_update = DateTime.Now;
                        attendance.last_time = DateTime.Now.TimeOfDay;
                        attendance.company_id = LoginUser.company;
                        attendance.store_id = LoginUser.store;
                        q.Insert<CompanyStoreEventsUsers>(attendance);
                    }

                    // Only customer appointments get a customer row. No delete is needed here
                    // because the event id was created just above.
                    if (eventinfo.title == "Customer Appointment")
                    {
                        EventCustomer custinfo = new EventCustomer();
                        custinfo.event_id = eventinfomation.event_id;
                        custinfo.customer_name = eventinfo.cust_name;
                        custinfo.customer_phone = eventinfo.cust_phone;
                        custinfo.customer_code = eventinfo.cust_code;
                        custinfo.employee_person_name = eventinfo.salesman_name;
                        custinfo.create_datetime = DateTime.Now;
                        custinfo.last_update = DateTime.Now;
                        custinfo.create_user = LoginUser.person_id;
                        custinfo.last_user = LoginUser.person_id;
                        q.Insert<EventCustomer>(custinfo);
                    }

                    // For a meeting this is the id from the last participant's insert. For other
                    // titles it is from the single attendee row. create_date and create_time are a
                    // fresh DateTime.Now, not the values stored in the row.
                    eventinfo.pce_id = attendance.person_calendar_event_id;
                    eventinfo.event_id = eventinfomation.event_id;
                    eventinfo.description = eventinfomation.description;
                    eventinfo.create_user = LoginUser.person_id;
                    eventinfo.create_date = DateTime.Now;
                    eventinfo.create_time = DateTime.Now.TimeOfDay;
                }
                return eventinfo;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:addPersonEvents", eventinfo.pce_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Removes one attendee row, chosen by pce_id, and the event's customer row. It deletes the
        /// event row itself only when no attendee rows remain. For example, deleting one attendee
        /// of a three-person meeting leaves two rows, so the event stays; deleting the last one
        /// removes the event.
        /// </summary>
        public PersonEvents DeleteCalendarEvent(PersonEvents eventinfo, LoginInfo LoginUser)
        {
            try
            {
                string deleteCalendarEvents = string.Format("DELETE from company_store_events_users where person_calendar_event_id = {0};", eventinfo.pce_id);
                string deleteCalendarEvent = string.Format("DELETE from company_store_events where event_id = {0};", eventinfo.event_id);
                string deleteCustomerEvent = string.Format("DELETE from company_store_event_customer where event_id = {0};", eventinfo.event_id);
                // The check filters by event_id rather than pce_id, so it counts every remaining
                // attendee of the event.
                string checkCalendarEvents = string.Format("SELECT * from company_store_events_users where event_id = {0};", eventinfo.event_id);
                using (SQLExecute q = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    q.Query<CompanyStoreEventsUsers>(deleteCalendarEvents);
                    q.Query<EventCustomer>(deleteCustomerEvent);
                    // The count is read after the attendee delete on the same connection, so it
                    // reflects the rows left once this attendee is gone.
                    var temp = q.Query<CompanyStoreEventsUsers>(checkCalendarEvents);
                    if (temp.Count == 0)
                    {
                        q.Query<CompanyStoreEvents>(deleteCalendarEvent);
                    }
                }
                return eventinfo;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:DeletePersonEvents", eventinfo.pce_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Selects by questionnaire_question_id through a PagingExtender filter and takes the first
        /// row. If nothing matches, FirstOrDefault gives null and the property access on the next
        /// line throws. The catch then logs and returns null, so the caller sees null in both
        /// cases.
        /// </summary>
        public QuestionnaireQuestion GetQuestionnaireQuestion(int questionnaire_question_id)
        {
            try
            {
                PagingExtender pe = new PagingExtender() { totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10, filter = new List<FilterNode> { new FilterNode { key = "questionnaire_question_id", mark = "equals", value = questionnaire_question_id.ToString() } }, sort = new List<SortNode>(), quickFilter = new List<FilterNode>() };
                // The result is held as dynamic. The as-cast below yields null if Select returns
                // anything other than a List<QuestionnaireQuestion>, which the ?. operator passes
                // through.
                dynamic dobjResult = new System.Dynamic.ExpandoObject();
                using (SQLExecute q = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dobjResult = q.Select<QuestionnaireQuestion>(pe.GetExtender<QuestionnaireQuestion>(dbType.Postgres), false);
                }

                var result = (dobjResult as List<QuestionnaireQuestion>)?.FirstOrDefault();
                // allow_other_choice is derived, not stored: an other_choice_id of 55 gives true,
                // while 0 or a negative id gives false.
                result.allow_other_choice = result.other_choice_id > 0 ? true : false;

                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestion", questionnaire_question_id.ToString());
                return null;
            }
        }

        public QuestionnaireRelation GetQuestionnaireRelation(int questionnaire_relation_id)
        {
            try
            {
                // Filters on the column questionnaire_relationship_id. Select is called with true
                // here and its result is returned directly as a QuestionnaireRelation, while the
                // question lookups pass false and receive a list.
                PagingExtender pe = new PagingExtender() { totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10, filter = new List<FilterNode> { new FilterNode { key = "questionnaire_relationship_id", mark = "equals", value = questionnaire_relation_id.ToString() } }, sort = new List<SortNode>(), quickFilter = new List<FilterNode>() };
                using (SQLExecute q = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return q.Select<QuestionnaireRelation>(pe.GetExtender<QuestionnaireRelation>(dbType.Postgres), true);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireRelation", questionnaire_relation_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Loads a questionnaire's questions, attaches group ids, choices and subquestions to each,
        /// and returns them grouped by section. With includeRandom false, an extra filter keeps
        /// only rows where is_random_question is false.
        /// </summary>
        public List<QuestionnaireQuestion> GetQuestionnaireQuestions(int questionnaire_id, bool includeRandom = true)
        {
            try
            {
                PagingExtender pe = new PagingExtender() { totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10, filter = new List<FilterNode> { new FilterNode { key = "questionnaire_id", mark = "equals", value = questionnaire_id.ToString() } }, sort = new List<SortNode> { new SortNode { key = "order_no", order = dbSortDirection.ASC } }, quickFilter = new List<FilterNode>() };
                if (!includeRandom)
                {
                    pe.filter.Add(new FilterNode { key = "is_random_question", mark = "equals", value = "false" });
                }
                List<QuestionnaireQuestion> pkresult = null;
                List<QuestionGroupRelations> relations = null;
                using (SQLExecute q = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    pkresult = q.Select<QuestionnaireQuestion>(pe.GetExtender<QuestionnaireQuestion>(dbType.Postgres), false);
                    // All group links for the questionnaire come back in one query and are matched
                    // to questions in memory below, instead of one query per question.
                    string rel = $"SELECT questionnaire_question_id, questionnaire_id, question_group_id FROM questionnaire_question_question_groups WHERE questionnaire_id={questionnaire_id};";
                    relations = q.Query<QuestionGroupRelations>(rel);
                }

                foreach (var item in pkresult)
                {
                    // question_group_ids is assigned only when the question has at least one link.
                    // Otherwise it keeps the default the model gives it.
                    if (relations.Any(g => g.questionnaire_question_id == item.questionnaire_question_id))
                    {
                        item.question_group_ids = relations.FindAll(g => g.questionnaire_question_id == item.questionnaire_question_id).Select(g => g.question_group_id).ToList();
                    }
                    // Choices are loaded only for question types 30, 40, 100 and 140 when
                    // master_list_id is zero. Every other question gets an empty list, so Choices
                    // is never left null after this loop.
                    if ((item.master_list_id == 0) && ((item.question_type == 30) || (item.question_type == 40) || (item.question_type == 100) || (item.question_type == 140)))
                    {
                        item.Choices = GetQuestionnaireQuestionChoices(item.questionnaire_question_id);
                    }
                    else
                    {
                        item.Choices = new List<QuestionnaireQuestionChoice>();
                    }
                    // Subquestions are loaded only for type 140. Other types get an empty list.
                    if (item.question_type == 140)
                    {
                        item.Subquestions = GetQuestionnaireQuestionSubquestions(item.questionnaire_question_id);
                    }
                    else
                    {
                        item.Subquestions = new List<QuestionnaireQuestionSubquestion>();
                    }
                    // Flags the choice whose id equals other_choice_id and stops at the first
                    // match. With other_choice_id 55 and choices 54, 55 and 56, only 55 is marked.
                    // With no match, no choice is flagged.
                    if ((item.question_type == 30) || (item.question_type == 40))
                    {
                        foreach (QuestionnaireQuestionChoice c in item.Choices)
                        {
                            if (c.questionnaire_question_choice_id == item.other_choice_id)
                            {
                                c.is_choice_other = true;
                                break;
                            }
                        }
                    }
                }

                var result = new List<QuestionnaireQuestion>();
                // Sections are taken in order_no order, and within each section questions are
                // sorted by their own order_no. If section B has order_no 1 and section A has 2,
                // all of B's questions come first. A question whose section id matches none of the
                // returned sections is left out of the result.
                foreach (QuestionnaireSection qs in GetQuestionnaireSections(questionnaire_id).OrderBy(d => d.order_no).ToList())
                {
                    result.AddRange(pkresult.Where(q => q.questionnaire_section_id == qs.questionnaire_section_id).OrderBy(q => q.order_no).ToList());
                }

                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestions", questionnaire_id.ToString());
                return null;
            }
        }
    }
}

/*
 * Carries a questionnaire answer header between the mobile client and the questionnaire_answer
 * table through the Data.ISaveable contract. init and toPoco map in both directions, joining the
 * row's separate date and time columns into single DateTime values and splitting them back. save
 * inserts or updates the row. BeforeSaveCheck compares the incoming state with the stored row, and
 * AfterSaveCheck compares it with the parent questionnaire's status. Both checks record problems
 * in mobile_status and mobile_error_message rather than throwing.
 */
using Binarytree.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.POCOs.Mobile.Questionnaires {
    public class Header : Data.ISaveable {
        public Header() {
        }

        public Header(QuestionnaireAnswer header) {
            init(header);
        }

        /// <summary>
        /// Loads every field from a database row, including id from mobile_id, so after save's
        /// Insert both the Guid and data_id reflect the stored row.
        /// </summary>
        private void init(QuestionnaireAnswer header) {
            data_id = header.questionnaire_answer_id;
            id = header.mobile_id;
            questionnaire_id = header.questionnaire_id;
            team_id = header.store_id;
            person_id = header.person_id;
            rating = header.rating;
            comments = header.comments;
            start = header.start_date;
            end = header.end_date;
            stopped = header.stopped;
            finished = header.finished;
            time = header.completion_time;
            q_total = header.total_questions;
            q_confirmed = header.confirmed_questions;
            points = header.points;
            require_qr = header.require_qr_code;
            date_finished = header.date_finished;
            iteration = header.questionnaire_iteration;
            by_recurrence = header.created_by_recurrence;
            on_demand = header.created_on_demand;
            revision = header.revision_number;
            origin = header.origin;
            person_aod_aa = header.person_aod_aa;
            create_user = header.create_user;
            mobile_status = header.mobile_status;
            mobile_error_message = header.mobile_error_message;
            is_deleted = header.is_deleted;
            task_id = header.task_id;
            poi_id = header.poi_id;
            my_task_id = header.answer_for_company_task_id;
            last_user = header.last_user;
            company_id = header.company_id;
            // The row keeps date and time in two columns, and adding the TimeSpan rebuilds one
            // value: a date at midnight plus 14:30:00 gives that day at 14:30.
            date_create = header.create_date.Add(header.create_time);
            date_last = header.last_update.Add(header.last_time);
        }

        /// <summary>
        /// The unique guid of the answer
        /// </summary>
        public Guid id { get; set; }

        /// <summary>
        /// This is the PRIMARY KEY of the table
        /// </summary>
        public int data_id { get; set; }

        /// <summary>
        /// The Questionnaire
        /// </summary>
        public int questionnaire_id { get; set; }

        /// <summary>
        /// The Team
        /// </summary>
        public int team_id { get; set; }

        /// <summary>
        /// The person
        /// </summary>
        public int person_id { get; set; }

        /// <summary>
        /// The rating
        /// </summary>
        public int rating { get; set; }

        /// <summary>
        /// Comments
        /// </summary>
        public string comments { get; set; }

        /// <summary>
        /// The start date of the answer
        /// </summary>
        public DateTime start { get; set; }

        /// <summary>
        /// The end date of the data
        /// </summary>
        public DateTime end { get; set; }

        /// <summary>
        /// Flag if the answer is stopped
        /// </summary>
        public bool stopped { get; set; }

        /// <summary>
        /// Flag if the answer is finished
        /// </summary>
        public bool finished { get; set; }

        /// <summary>
        /// The time ellapsed for finishing the answer
        /// </summary>
        public int time { get; set; }

        /// <summary>
        /// The total number of Questions
        /// </summary>
        public int q_total { get; set; }

        /// <summary>
        /// The confirmed number of Questions
        /// </summary>
        public int q_confirmed { get; set; }

        /// <summary>
        /// The points gained for the answer
        /// </summary>
        public decimal points { get; set; }

        /// <summary>
        /// Flag if the QR code is required.
        /// </summary>
        public bool require_qr { get; set; }

        /// <summary>
        /// The date when the answer was finished (synchronized in the system)
        /// </summary>
        public DateTime? date_finished { get; set; }

        /// <summary>
        /// The QuestionnaireIterarion
        /// </summary>
        public int iteration { get; set; }

        /// <summary>
        /// Flag if the answer is created by recurrence
        /// </summary>
        public bool by_recurrence { get; set; }

        /// <summary>
        /// Flag if the answer is created on demand
        /// </summary>
        public bool on_demand { get; set; }

        /// <summary>
        /// The revision number
        /// </summary>
        public int revision { get; set; }

        #region Fixes

        /// <summary>
        /// Not serialized; BeforeSaveCheck sets it to 1.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int origin { get; set; }

        /// <summary>
        /// The person that answered this
        /// </summary>
        public int person_aod_aa { get; set; }

        /// <summary>
        /// Not serialized; BeforeSaveCheck resets it to 1, and either check raises it to 2 when it
        /// finds a problem.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int mobile_status { get; set; }

        /// <summary>
        /// Collects the messages of both checks; BeforeSaveCheck clears it, so AfterSaveCheck's
        /// text is appended after any earlier one.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string mobile_error_message { get; set; }

        public bool is_deleted { get; set; }

        public int task_id { get; set; }

        public int poi_id { get; set; }

        public int my_task_id { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public DateTime create_date { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public TimeSpan create_time { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public DateTime last_update { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public TimeSpan last_time { get; set; }

        public int create_user { get; set; }

        public DateTime date_create { get; set; }

        /// <summary>
        /// The CompanyUser that updated the row last
        /// </summary>
        public int last_user { get; set; }

        /// <summary>
        /// The last date of the update of the row
        /// </summary>
        public DateTime date_last { get; set; }

        /// <summary>
        /// The CompanyUser's company
        /// </summary>
        public int company_id { get; set; }

        /// <summary>
        /// Returns 0, below Answer's 1 and Attachment's 5.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int priority { get { return 0; } }

        /// <summary>
        /// A data_id of 0 means a new row: Insert's returned row is loaded back through init, so
        /// data_id gets the new key; otherwise the row is updated in place. Any exception is turned
        /// into (0, message) instead of propagating.
        /// </summary>
        public Tuple<int, string> save(SQLExecuteTrans execute) {
            try {
                if (data_id == 0)
                    init(execute.Insert(toPoco()));
                else
                    execute.Update(toPoco());
                return Tuple.Create(data_id, "");
            }
            catch (Exception e) {
                return Tuple.Create(0, e.Message);
            }
        }

        /// <summary>
        /// The parent collection is not used here; fix only stamps date_last with the local time
        /// and always returns true.
        /// </summary>
        public Tuple<bool, string> fix(List<Data.ISaveable> parent_collection) {
            date_last = DateTime.Now;
            return Tuple.Create(true, "");
        }

        /// <summary>
        /// Splits date_create and date_last into a midnight date and a TimeOfDay, the reverse of
        /// init: 14:30 on a day becomes that day at 00:00 plus 14:30:00.
        /// </summary>
        public QuestionnaireAnswer toPoco() {
            return new QuestionnaireAnswer() {
                mobile_id = id,
                questionnaire_answer_id = data_id,
                questionnaire_id = questionnaire_id,
                store_id = team_id,
                person_id = person_id,
                rating = rating,
                comments = comments,
                start_date = start,
                end_date = end,
                stopped = stopped,
                finished = finished,
                completion_time = time,
                total_questions = q_total,
                confirmed_questions = q_confirmed,
                points = points,
                require_qr_code = require_qr,
                date_finished = date_finished,
                questionnaire_iteration = iteration,
                created_by_recurrence = by_recurrence,
                created_on_demand = on_demand,
                revision_number = revision,
                person_aod_aa = person_aod_aa,
                is_deleted = is_deleted,
                task_id = task_id,
                poi_id = poi_id,
                answer_for_company_task_id = my_task_id,
                company_id = company_id,
                create_user = create_user,
                create_date = date_create.Date,
                create_time = date_create.TimeOfDay,
                last_user = last_user,
                last_update = date_last.Date,
                last_time = date_last.TimeOfDay,
                origin = origin,
                mobile_status = mobile_status,
                mobile_error_message = mobile_error_message,
            };
        }

        /// <summary>
        /// Resets origin, mobile_status and the message. Then, for an existing row (data_id not 0),
        /// reads its stored finished and is_deleted flags. A query that fails or returns no row
        /// (First throws on an empty result) leaves the value null, which is recorded as a problem.
        /// </summary>
        public void BeforeSaveCheck(SQLExecuteTrans data) {
            origin = 1;
            mobile_status = 1;
            mobile_error_message = string.Empty;

            if (data_id != 0) {
                bool? old_finished = null;
                try {
                    old_finished = data.Query<bool>("SELECT finished FROM questionnaire_answer WHERE questionnaire_answer_id = " + data_id).First();
                }
                catch (Exception) {
                    old_finished = null;
                }
                // A stored finished of true with an incoming false is flagged, but finished itself
                // is not changed here.
                if (!old_finished.HasValue) {
                    mobile_status = 2;
                    mobile_error_message += "Could not retrieve original answer status,";
                }
                else
                    if (old_finished.Value && !finished) {
                        mobile_status = 2;
                        mobile_error_message += "Saving over a closed answer,";
                    }
                bool? old_is_deleted = null;
                try {
                    old_is_deleted = data.Query<bool>("SELECT is_deleted FROM questionnaire_answer WHERE questionnaire_answer_id = " + data_id).First();
                }
                catch (Exception) {
                    old_is_deleted = null;
                }
                // Unlike the finished check above, a failure to read is_deleted ends the method.
                if (!old_is_deleted.HasValue) {
                    mobile_status = 2;
                    mobile_error_message += "Could not retrieve original answer status,";
                    return;
                }
                // A row that was deleted stays deleted: is_deleted is forced back to true whatever
                // the client sent.
                if (old_is_deleted.Value) {
                    mobile_status = 2;
                    mobile_error_message += "Saving over a deleted answer,";
                    is_deleted = true;
                }
            }

        }

        /// <summary>
        /// Reads the parent questionnaire's status. Anything other than exactly one row leaves it
        /// at 0, which is treated as unreadable and ends the check.
        /// </summary>
        public void AfterSaveCheck(SQLExecuteTrans data) {
            var statuses = data.Query<int>("SELECT status FROM questionnaire WHERE questionnaire_id = " + questionnaire_id);
            var questionnaire_status = 0;
            if (statuses != null && statuses.Count == 1)
                questionnaire_status = statuses[0];

            if (questionnaire_status == 0) {
                mobile_status = 2;
                mobile_error_message += "Could not retrieve questionnaire status";
                return;
            }
            // When the questionnaire is closed, an unfinished answer is flagged and forced to
            // finished = true.
            if (questionnaire_status == (int)Enums.QuestionnaireStatusDescr.Closed && !finished) {
                mobile_status = 2;
                mobile_error_message += "Saving over a closed questionnaire";
                finished = true;
            }
        }

        #endregion
    }
}

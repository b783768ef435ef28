using Binarytree.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SELMELIN.POCOs.Mobile.Questionnaires {
    public class Answer : Data.ISaveable {
        public Answer() {
        }

        public Answer(QuestionnaireQuestionAnswer answer) {
            init(answer);
        }

        private void init(QuestionnaireQuestionAnswer answer) {
            data_id = answer.questionnaire_question_answer_id;
            header_id = answer.questionnaire_answer_id;
            question_id = answer.questionnaire_question_id;
            answer_type_id = answer.answer_type_id;
            answered = answer.answered;
            confirmed = answer.confirmed;
            comments = answer.comments;
            completion_time = answer.completion_time;
            is_random_question = answer.is_random_question;
            points = answer.points;
            create_user = answer.create_user;
            date_create = answer.create_date;
            last_user = answer.last_user;
            date_last = answer.last_update;
            company_id = answer.company_id;
            person_id = answer.person_id;
            team_id = answer.store_id;
            questionnaire_id = answer.questionnaire_id;
        }

        /// <summary>
        /// The unique guid of the answer
        /// </summary>
        public Guid id { get; set; }

        /// <summary>
        /// The mobile_id of the QuestionnaireAnswer
        /// </summary>
        public Guid parent_id { get; set; }

        /// <summary>
        /// This is the PRIMARY KEY of the table
        /// </summary>
        public int data_id { get; set; }

        /// <summary>
        /// The QuestionnaireAnswer
        /// </summary>
        public int header_id { get; set; }

        /// <summary>
        /// The QuestionnaireQuestion that is answered
        /// </summary>
        public int question_id { get; set; }

        /// <summary>
        /// The AnswerType of the Question
        /// </summary>
        public int answer_type_id { get; set; }

        /// <summary>
        /// Flag if the Question is answered
        /// </summary>
        public bool answered { get; set; }

        /// <summary>
        /// Flag if the Question is confirmed
        /// </summary>
        public bool confirmed { get; set; }

        /// <summary>
        /// Free text of comments for the Question
        /// </summary>
        public string comments { get; set; }

        /// <summary>
        /// The time ellapsed for this Question
        /// </summary>
        public int completion_time { get; set; }

        /// <summary>
        /// Flag if the Question was retrieved from random pool
        /// </summary>
        public bool is_random_question { get; set; }

        /// <summary>
        /// The points assigned to this Question
        /// </summary>
        public decimal points { get; set; }

        /// <summary>
        /// The CompanyUser that created the row
        /// </summary>
        public int create_user { get; set; }

        /// <summary>
        /// The date of the creation of the row
        /// </summary>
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

        #region Fixes

        [JsonIgnore]
        public bool use_master_list { get; set; }

        [JsonIgnore]
        public int team_id { get; set; }

        [JsonIgnore]
        public int person_id { get; set; }

        [JsonIgnore]
        public int questionnaire_id { get; set; }

        [JsonIgnore]
        public int priority { get { return 1; } }

        public Tuple<int, string> save(SQLExecuteTrans execute) {
            try {
                if (answer_type_id == (int)QuestionType.MultipleMany || answer_type_id == (int)QuestionType.MultipleSingle || answer_type_id == (int)QuestionType.MultipleValue) {
                    var questions = execute.Query<QuestionnaireQuestion>("SELECT * FROM questionnaire_question WHERE questionnaire_question_id = " + question_id);
                    if (questions == null || questions.Count != 1)
                        throw new Exception("Δεν βρέθηκε η ερώτηση με κωδικό " + question_id + " για την απάντηση με κωδικό " + header_id);
                    use_master_list = questions[0].master_list_id != 0;
                }
                
                if (use_master_list) {
                    execute.NonQuery("DELETE FROM questionnaire_question_answer_value WHERE questionnaire_question_answer_id = " + data_id);
                }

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

        public Tuple<bool, string> fix(List<Data.ISaveable> parent_collection) {
            if (parent_collection == null || parent_collection.Count == 0)
                return Tuple.Create(false, "Δεν υπάρχουν δεδομένα για την ιεραρχία των απαντήσεων");

            var header = (Header)parent_collection.Where(p => p.id == parent_id).FirstOrDefault();
            if (header == null)
                return Tuple.Create(false, string.Format("Δεν βρέθηκαν δεδομένα για την επικεφαλίδα απάντησης στην απάντηση {0}", id));
            date_last = DateTime.Now;
            person_id = header.person_id;
            team_id = header.team_id;
            questionnaire_id = header.questionnaire_id;
            header_id = header.data_id;

            return Tuple.Create(true, "");
        }

        private QuestionnaireQuestionAnswer toPoco() {
            return new QuestionnaireQuestionAnswer() {
                questionnaire_question_answer_id = data_id,
                questionnaire_answer_id = header_id,
                questionnaire_question_id = question_id,
                answer_type_id = answer_type_id,
                answered = answered,
                confirmed = confirmed,
                comments = comments,
                completion_time = completion_time,
                is_random_question = is_random_question,
                points = points,
                create_user = create_user,
                create_date = date_create,
                last_user = last_user,
                last_update = date_last,
                company_id = company_id,
                person_id = person_id,
                store_id = team_id,
                questionnaire_id = questionnaire_id
            };
        }
        #endregion
    }
}

/*
 * Maps a relation answer row to and from the mobile shape and saves it in the caller's
 * transaction. fix runs first: it finds the parent Header by parent_id and copies its database id,
 * person, team and questionnaire, fields that JSON does not carry. save then sets use_master_list
 * from the related question, clears stored values when that flag is set, and inserts or updates
 * the row. RValue.fix later reads data_id and use_master_list, so each answer must be saved before
 * its values are fixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Newtonsoft.Json;
using SELMELIN.POCOs.Mobile.Data;

namespace SELMELIN.POCOs.Mobile.Questionnaires
{
    public class RAnswer : ISaveable
    {
        public RAnswer() { }

        public RAnswer(QuestionnaireRelationAnswer answer)
        {
            init(answer);
        }

        /// <summary>
        /// Shared by the row constructor and by save after an insert, so the database-assigned id
        /// replaces data_id. It leaves id, parent_id and use_master_list untouched, which keeps the
        /// Guid links that child values use in fix.
        /// </summary>
        private void init(QuestionnaireRelationAnswer answer)
        {
            data_id = answer.questionnaire_relation_answer_id;
            header_id = answer.questionnaire_answer_id;
            question_id = answer.questionnaire_relation_id;
            answer_type_id = answer.answer_type_id;
            answered = answer.answered;
            confirmed = answer.confirmed;
            create_user = answer.create_user;
            date_create = answer.create_date;
            last_user = answer.last_user;
            date_last = answer.last_update;
            company_id = answer.company_id;
            team_id = answer.store_id;
            questionnaire_id = answer.questionnaire_id;
            person_id = answer.person_id;
        }

        /// <summary>
        /// Client-side identity; parent_id names the Header this answer belongs to in the
        /// collection passed to fix.
        /// </summary>
        public Guid id { get; set; }
        public Guid parent_id { get; set; }

        public int data_id { get; set; }
        public int header_id { get; set; }
        public int question_id { get; set; }
        public int answer_type_id { get; set; }
        public bool answered { get; set; }
        public bool confirmed { get; set; }
        public int create_user { get; set; }
        public DateTime date_create { get; set; }
        public int last_user { get; set; }
        public DateTime date_last { get; set; }
        public int company_id { get; set; }

        /// <summary>
        /// These fields are left out of JSON; fix or save fills them.
        /// </summary>
        [JsonIgnore]
        public int team_id { get; set; }
        [JsonIgnore]
        public int person_id { get; set; }
        [JsonIgnore]
        public int questionnaire_id { get; set; }
        [JsonIgnore]
        public bool use_master_list { get; set; }
        /// <summary>
        /// Constant rank 2; Value returns 3 and RValue 4, so sorting saveables by ascending
        /// priority puts answers before their values.
        /// </summary>
        [JsonIgnore]
        public int priority { get { return 2; } }

        public Tuple<int, string> save(SQLExecuteTrans execute)
        {
            try
            {
                // Only the three multiple-choice types can use a master list, and they need the
                // related question row. Anything but exactly one match throws, and the catch turns
                // that into (0, message).
                if (answer_type_id == (int)QuestionType.MultipleMany || answer_type_id == (int)QuestionType.MultipleSingle || answer_type_id == (int)QuestionType.MultipleValue)
                {
                    List<QuestionnaireRelation> questions = execute.Query<QuestionnaireRelation>("SELECT * FROM questionnaire_related_question WHERE questionnaire_relationship_id = " + question_id.ToString());
                    if (questions == null || questions.Count != 1)
                    {
                        throw new Exception("Δεν βρέθηκε η ερώτηση με κωδικό " + question_id.ToString() + " για την απάντηση με κωδικό " + header_id.ToString());
                    }
                    QuestionnaireRelation question = questions[0];
                    use_master_list = question.master_list_id != 0;
                }
                else
                {
                    use_master_list = false;
                }
                // A master-list answer loses its stored values here. RValue.fix resets data_id to
                // 0 in the same case, so those values are inserted again rather than updated.
                if (use_master_list)
                {
                    execute.NonQuery("DELETE FROM questionnaire_related_question_answer_value WHERE questionnaire_relation_answer_id = " + this.data_id.ToString());
                }
                // data_id 0 means a new row; after Insert, init reloads every mapped field from
                // the returned row.
                if (this.data_id == 0)
                {
                    init(execute.Insert(toPoco()));
                }
                else
                {
                    execute.Update(toPoco());
                }
                return Tuple.Create(data_id, "");
            }
            catch (Exception e)
            {
                return Tuple.Create(0, e.Message);
            }
        }

        /// <summary>
        /// Looks up the parent by Guid, and the match must be a Header or the cast throws. On
        /// success it stamps date_last with local time and copies the header's data_id, person,
        /// team and questionnaire, so header_id is whatever that data_id holds at this moment.
        /// </summary>
        public Tuple<bool, string> fix(List<ISaveable> parent_collection)
        {
            if (parent_collection == null || parent_collection.Count == 0) return Tuple.Create(false, "Δεν υπάρχουν δεδομένα για την ιεραρχία των απαντήσεων");
            Header head = (Header)parent_collection.Where(p => p.id == parent_id).FirstOrDefault();
            if (head == null) return Tuple.Create(false, string.Format("Δεν βρέθηκαν δεδομένα για την επικεφαλίδα απάντησης στην απάντηση {0}", id));
            date_last = DateTime.Now;
            person_id = head.person_id;
            team_id = head.team_id;
            questionnaire_id = head.questionnaire_id;
            header_id = head.data_id;
            return Tuple.Create(true, "");
        }

        private QuestionnaireRelationAnswer toPoco()
        {
            return new QuestionnaireRelationAnswer()
            {
                questionnaire_relation_answer_id = this.data_id,
                questionnaire_answer_id = this.header_id,
                questionnaire_relation_id = this.question_id,
                answer_type_id = this.answer_type_id,
                answered = this.answered,
                confirmed = this.confirmed,
                create_user = this.create_user,
                create_date = this.date_create,
                last_user = this.last_user,
                last_update = this.date_last,
                company_id = this.company_id,
                store_id = this.team_id,
                questionnaire_id = this.questionnaire_id,
                person_id = this.person_id
            };
        }
    }
}

/*
 * Maps a question answer value row to and from the mobile shape and saves it in the caller's
 * transaction, as RValue does, with sub_value_id and a free-text field added. fix finds the parent
 * Answer by parent_id, takes its data_id and may reset this value's own id. save may turn a
 * point-of-interest Guid into base_value_id, then inserts or updates the row and returns the id
 * with any warning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Newtonsoft.Json;
using SELMELIN.POCOs.Mobile.Data;
using SELMELIN.POCOs.Mobile.Pois;

namespace SELMELIN.POCOs.Mobile.Questionnaires
{
    public class Value : ISaveable
    {
        public Value() { }

        public Value(QuestionnaireQuestionAnswerValue value)
        {
            init(value);
        }

        /// <summary>
        /// Runs from the constructor and after an insert. other takes free_text_answer, and id,
        /// parent_id and poi_id stay unchanged, so client links hold after save.
        /// </summary>
        private void init(QuestionnaireQuestionAnswerValue value)
        {
            data_id = value.answer_detail_id;
            answer_id = value.questionnaire_question_answer_id;
            answer_text = value.answer_text;
            answer_integer = value.answer_integer;
            answer_decimal = value.answer_decimal;
            answer_boolean = value.answer_boolean;
            answer_selected = value.answer_selected;
            answer_date = value.answer_date;
            value_type = value.value_type;
            base_value_id = value.base_value_id;
            sub_value_id = value.sub_value_id;
            other = value.free_text_answer;
        }

        public Guid id { get; set; }
        public Guid parent_id { get; set; }

        public int data_id { get; set; }
        public int answer_id { get; set; }
        public string answer_text { get; set; }
        public int? answer_integer { get; set; }
        public decimal? answer_decimal { get; set; }
        public bool? answer_boolean { get; set; }
        public bool answer_selected { get; set; }
        public DateTime? answer_date { get; set; }
        public int value_type { get; set; }
        public int base_value_id { get; set; }
        public int sub_value_id { get; set; }
        /// <summary>
        /// Maps to the row's free_text_answer column in both directions.
        /// </summary>
        public string other { get; set; }

        [JsonIgnore]
        public Guid poi_id { get; set; }
        /// <summary>
        /// Rank 3, between RAnswer at 2 and RValue at 4.
        /// </summary>
        [JsonIgnore]
        public int priority { get { return 3; } }

        /// <summary>
        /// Any exception, including one from Insert or Update, is caught, so callers see a failure
        /// as id 0 with the exception text.
        /// </summary>
        public Tuple<int, string> save(SQLExecuteTrans execute)
        {
            try
            {
                string message = string.Empty;
                // Only a set poi_id with base_value_id still 0 triggers the lookup, so a value
                // already pointing at a base value keeps it.
                if (this.poi_id != Guid.Empty && this.base_value_id == 0)
                {
                    List<int> poi_list = execute.Query<int>(" SELECT id " +
                                                            " FROM company_poi" +
                                                            " WHERE mobile_id = '" + this.poi_id.ToString() + "' ");
                    // Anything but one company_poi row keeps base_value_id at 0 and records a
                    // warning, yet the value is still written.
                    if (poi_list.Count != 1)
                    {
                        message = "Δεν μπορούσε να βρεθεί η εγγραφή για το PoI " + this.poi_id.ToString();
                    }
                    else
                    {
                        this.base_value_id = poi_list[0];
                    }
                }
                // New rows (data_id 0) are inserted and reloaded through init, so data_id takes
                // the stored id; other rows are updated in place.
                if (this.data_id == 0)
                {
                    init(execute.Insert(toPoco()));
                }
                else
                {
                    execute.Update(toPoco());
                }
                return Tuple.Create(data_id, message);
            }
            catch (Exception e)
            {
                return Tuple.Create(0, e.Message);
            }
        }

        /// <summary>
        /// The parent must be an Answer, or the cast throws; a missing match returns false with a
        /// message naming this value's Guid.
        /// </summary>
        public Tuple<bool, string> fix(List<ISaveable> parent_collection)
        {
            if(parent_collection == null || parent_collection.Count == 0) return Tuple.Create(false, "Δεν υπάρχουν δεδομένα για την ιεραρχία των απαντήσεων");
            Answer answer = (Answer)parent_collection.Where(p => p.id == parent_id).FirstOrDefault();
            if(answer == null) return Tuple.Create(false, string.Format("Δεν βρέθηκαν δεδομένα για την απάντηση στην αξία {0}", id));
            answer_id = answer.data_id;
            // When the parent answer uses a master list, data_id drops to 0, so save inserts a new
            // row instead of updating the old one.
            if (answer.use_master_list)
            {
                this.data_id = 0;
            }
            return Tuple.Create(true, "");
        }

        private QuestionnaireQuestionAnswerValue toPoco()
        {
            return new QuestionnaireQuestionAnswerValue()
            {
                answer_detail_id = data_id,
                questionnaire_question_answer_id = answer_id,
                answer_text = answer_text,
                answer_integer = answer_integer,
                answer_decimal = answer_decimal,
                answer_boolean = answer_boolean,
                answer_selected = answer_selected,
                answer_date = answer_date,
                value_type = value_type,
                base_value_id = base_value_id,
                sub_value_id = sub_value_id,
                free_text_answer = other
            };
        }
    }
}

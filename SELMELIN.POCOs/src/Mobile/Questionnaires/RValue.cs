/*
 * Maps a relation answer value row to and from the mobile shape and saves it in the caller's
 * transaction. fix comes first: it finds the parent RAnswer by parent_id and takes its data_id as
 * answer_id, so that answer must already be saved. save may resolve a point of interest from its
 * mobile Guid into base_value_id, then inserts or updates the row. It returns the id with a
 * message that is empty unless that lookup failed.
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
    public class RValue : ISaveable
    {
        public RValue() { }

        public RValue(QuestionnaireRelationAnswerValue value)
        {
            init(value);
        }

        /// <summary>
        /// Used by the constructor and after an insert. It does not touch id, parent_id or poi_id,
        /// so the client links survive a save.
        /// </summary>
        private void init(QuestionnaireRelationAnswerValue value)
        {
            data_id = value.answer_detail_id;
            answer_id = value.questionnaire_relation_answer_id;
            answer_text = value.answer_text;
            answer_integer = value.answer_integer;
            answer_decimal = value.answer_decimal;
            answer_boolean = value.answer_boolean;
            answer_selected = value.answer_selected;
            answer_date = value.answer_date;
            value_type = value.value_type;
            base_value_id = value.base_value_id;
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

        /// <summary>
        /// Mobile Guid of a point of interest; only save resolves it to an integer id.
        /// </summary>
        [JsonIgnore]
        public Guid poi_id { get; set; }
        [JsonIgnore]
        public int priority { get { return 4; } }

        public Tuple<int, string> save(SQLExecuteTrans execute)
        {
            try
            {
                string message = string.Empty;
                // The lookup runs only when a poi is given and no base value is set yet. For
                // example, if company_poi has one row with that mobile_id and id 57, base_value_id
                // becomes 57.
                if (this.poi_id != Guid.Empty && this.base_value_id == 0)
                {
                    List<int> poi_list = execute.Query<int>(" SELECT id " +
                                                            " FROM company_poi" +
                                                            " WHERE mobile_id = '" + this.poi_id.ToString() + "' ");
                    // Zero or several matches leave base_value_id at 0 and set a warning, but the
                    // row is still saved and its id is returned with that message.
                    if (poi_list.Count != 1)
                    {
                        message = "Δεν μπορούσε να βρεθεί η εγγραφή για το PoI " + this.poi_id.ToString();
                    }
                    else
                    {
                        this.base_value_id = poi_list[0];
                    }
                }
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
        /// The parent must be an RAnswer, or the cast throws.
        /// </summary>
        public Tuple<bool, string> fix(List<ISaveable> parent_collection)
        {
            if (parent_collection == null || parent_collection.Count == 0) return Tuple.Create(false, "Δεν υπάρχουν δεδομένα για την ιεραρχία των απαντήσεων");
            RAnswer answer = (RAnswer)parent_collection.Where(p => p.id == parent_id).FirstOrDefault();
            if (answer == null) return Tuple.Create(false, string.Format("Δεν βρέθηκαν δεδομένα για την απάντηση στην αξία {0}", id));
            answer_id = answer.data_id;
            // RAnswer.save deletes a master-list answer's values, so data_id goes to 0 and save
            // inserts a fresh row. This depends on the answer being saved before this call, since
            // only save sets use_master_list.
            if (answer.use_master_list)
            {
                this.data_id = 0;
            }
            return Tuple.Create(true, "");
        }

        private QuestionnaireRelationAnswerValue toPoco()
        {
            return new QuestionnaireRelationAnswerValue()
            {
                answer_detail_id = data_id,
                questionnaire_relation_answer_id = answer_id,
                answer_text = answer_text,
                answer_integer = answer_integer,
                answer_decimal = answer_decimal,
                answer_boolean = answer_boolean,
                answer_selected = answer_selected,
                answer_date = answer_date,
                value_type = value_type,
                base_value_id = base_value_id
            };
        }
    }
}

/*
 * Turns saved list-type answers into choice records and serves offer questionnaires. Each
 * Transform method collects a set of id triples from the answer details, loads the codes and texts
 * for those ids with a single SQL query, and builds one choice per triple whose id is the negated
 * looked-up id. The question and relation variants read master list items; the user and POI
 * variants resolve persons and company points of interest through the stored answer values.
 * HandleOnOfferRequest checks the request, then returns either the newest existing answer for the
 * offer at the store or a newly created one. The remaining methods log events, read a question's
 * stored choices, and send subquestion saves to add or update.
 */
using Binarytree.Data;
using Binarytree.Data.Configuration;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using static SELMELIN.POCOs.Enums;
using SELMELIN.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using System.Linq.Dynamic;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs.Company;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {

        #region HelpMethods

        /// <summary>
        /// Returns null when either list is null or empty, or when anything throws; returns an
        /// empty list when no answer has details. Otherwise it returns one choice per distinct
        /// (list id, item id, question id) triple.
        /// </summary>
        public List<QuestionnaireQuestionChoice> TransformListSelectionToChoice(List<QuestionnaireQuestion> questions,
            List<QuestionnaireQuestionAnswer> answers)
        {
            try
            {
                if (questions == null || questions.Count == 0 || answers == null || answers.Count == 0)
                {
                    return null;
                }

                // Only the first question's company is used, and the query filters both the list
                // header and the item on it.
                var company_id = questions.First().company_id;
                // Tuples compare by value, so the set drops repeats. The same item picked twice
                // for one question gives one choice, but picked for two questions it gives two.
                var itemsMap = new HashSet<Tuple<int, int, int>>();
                var ret = new List<QuestionnaireQuestionChoice>();
                List<QuestionnaireQuestionAnswer> tmpAnswers = null;
                questions.ForEach(q =>
                {
                    // Answers are matched to the current question by id, and answers with no
                    // details are skipped. tmpAnswers is reused for each question.
                    tmpAnswers = answers.Where(a => a.questionnaire_question_id == q.questionnaire_question_id && a.Details.Count > 0).ToList();
                    if (tmpAnswers.Count > 0)
                    {
                        tmpAnswers.ForEach(a =>
                        {
                            a.Details.ForEach(ad => { itemsMap.Add(new Tuple<int, int, int>(q.master_list_id, ad.base_value_id, q.questionnaire_question_id)); });
                        });
                    }
                });

                if (itemsMap.Count == 0)
                {
                    return new List<QuestionnaireQuestionChoice>();
                }

                var itms = new List<Generic_ListItem>();
                // List ids and item ids go into two separate IN lists. For example, triples
                // (5,42,7) and (5,43,8) give "lh.id in (5,5) AND li.id in (42,43)". The item title
                // is aliased to description so it maps onto Generic_ListItem.
                string query =
                    String.Format(@"select li.id,li.code,li.title as description from master_list_header lh join master_list_item li on lh.id = li.master_list_id
                                                where li.company_id={2} AND lh.company_id={2} AND lh.id in ({0}) AND li.id in({1});"
                                    , String.Join(",", itemsMap.Select(t => t.Item1.ToString()))
                                    , String.Join(",", itemsMap.Select(t => t.Item2.ToString()))
                                    , company_id
                                    );
                // The connection lives only for this one query, and all rows are read before the
                // loop below.
                using (var t = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    itms = t.Query<Generic_ListItem>(query);
                }

                foreach (var item in itemsMap)
                {
                    // First throws if an item id came back with no row, for example because it
                    // belongs to another company. The catch then turns the whole result into null.
                    var itm = itms.First(i => i.id == item.Item2);
                    // The text is "code - description", and the choice id is the item id negated,
                    // so item 42 becomes choice -42.
                    ret.Add(new QuestionnaireQuestionChoice()
                    {
                        questionnaire_question_id = item.Item3
                    ,
                        description = itm.code + " - " + itm.description
                    ,
                        questionnaire_question_choice_id = (-1) * item.Item2
                    });
                }

                return ret;

            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and callers see just the null return.
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:TransformListSelectionToChoice", string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Works the same way as the question version, but keys triples by relation id and reads
        /// li.description directly rather than the title. The return rules are the same: null for
        /// empty input or failure, and an empty list when there are no details.
        /// </summary>
        public List<QuestionnaireRelationChoice> TransformRelationListSelectionToChoice(List<QuestionnaireRelation> relations,
            List<QuestionnaireRelationAnswer> answers)
        {
            try
            {
                if (relations == null || relations.Count == 0 || answers == null || answers.Count == 0)
                {
                    return null;
                }

                // Items are restricted to the first relation's company, as in the question
                // variant.
                var company_id = relations.First().company_id;
                var itemsMap = new HashSet<Tuple<int, int, int>>();
                var ret = new List<QuestionnaireRelationChoice>();
                List<QuestionnaireRelationAnswer> tmpAnswers = null;
                relations.ForEach(q =>
                {
                    // Answers link to relations through questionnaire_relation_id, which is
                    // compared with the relation's questionnaire_relationship_id.
                    tmpAnswers = answers.Where(a => a.questionnaire_relation_id == q.questionnaire_relationship_id && a.Details.Count > 0).ToList();
                    if (tmpAnswers.Count > 0)
                    {
                        tmpAnswers.ForEach(a =>
                        {
                            a.Details.ForEach(ad => { itemsMap.Add(new Tuple<int, int, int>(q.master_list_id, ad.base_value_id, q.questionnaire_relationship_id)); });
                        });
                    }
                });

                if (itemsMap.Count == 0)
                {
                    return new List<QuestionnaireRelationChoice>();
                }

                var itms = new List<Generic_ListItem>();
                // List and item ids are filtered independently, so any item of any referenced list
                // whose id is in the item set can come back. The loop below only looks up ids
                // present in the set.
                string query =
                    String.Format(@"select li.id,li.code,li.description from master_list_header lh join master_list_item li on lh.id = li.master_list_id
                                                where li.company_id={2} AND lh.company_id={2} AND lh.id in ({0}) AND li.id in({1});"
                                    , String.Join(",", itemsMap.Select(t => t.Item1.ToString()))
                                    , String.Join(",", itemsMap.Select(t => t.Item2.ToString()))
                                    , company_id
                                    );
                using (var t = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    itms = t.Query<Generic_ListItem>(query);
                }

                foreach (var item in itemsMap)
                {
                    // A missing row makes First throw, and the method returns null from the catch.
                    var itm = itms.First(i => i.id == item.Item2);
                    ret.Add(new QuestionnaireRelationChoice()
                    {
                        questionnaire_relationship_id = item.Item3
                    ,
                        description = itm.code + " - " + itm.description
                    ,
                        questionnaire_relationship_choice_id = (-1) * item.Item2
                    });
                }

                return ret;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:TransformRelationListSelectionToChoice", string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Resolves relation answers whose values are persons. Each triple is (base value id,
        /// relation answer id, relation id), so unlike the list variants the looked-up id is Item1.
        /// </summary>
        public List<QuestionnaireRelationChoice> TransformRelationListUserSelectionToChoice(List<QuestionnaireRelation> relations,
            List<QuestionnaireRelationAnswer> answers)
        {
            try
            {
                if (relations == null || relations.Count == 0 || answers == null || answers.Count == 0)
                {
                    return null;
                }

                var company_id = relations.First().company_id;
                var itemsMap = new HashSet<Tuple<int, int, int>>();
                var ret = new List<QuestionnaireRelationChoice>();
                List<QuestionnaireRelationAnswer> tmpAnswers = null;
                relations.ForEach(q =>
                {
                    tmpAnswers = answers.Where(a => a.questionnaire_relation_id == q.questionnaire_relationship_id && a.Details.Count > 0).ToList();
                    if (tmpAnswers.Count > 0)
                    {
                        tmpAnswers.ForEach(a =>
                        {
                            // Because the answer id is part of the tuple, the same person chosen
                            // in two different answers of one relation gives two tuples and two
                            // choices with the same id.
                            a.Details.ForEach(ad => { itemsMap.Add(new Tuple<int, int, int>(ad.base_value_id, ad.questionnaire_relation_answer_id, q.questionnaire_relationship_id)); });
                        });
                    }
                });

                if (itemsMap.Count == 0)
                {
                    return new List<QuestionnaireRelationChoice>();
                }

                var itms = new List<Generic_ListItem>();
                // The query does not use the base value ids from the triples. It passes the
                // relation answer ids and lets the subquery read their stored base values back as
                // person ids. Username and employee code are aliased onto description and code.
                string query =
                    String.Format(@"select person_id as id , username as description, employee_code as code from person
                                                where person_id in (select base_value_id from questionnaire_related_question_answer_value
                                                                    where questionnaire_relation_answer_id in ({0}));"
                                    , String.Join(",", itemsMap.Select(t => t.Item2.ToString()))
                                    );
                using (var t = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    itms = t.Query<Generic_ListItem>(query);
                }

                foreach (var item in itemsMap)
                {
                    // Matching is on the person id held in Item1, and the choice id is that person
                    // id negated, so person 310 becomes -310.
                    var itm = itms.First(i => i.id == item.Item1);
                    ret.Add(new QuestionnaireRelationChoice()
                    {
                        questionnaire_relationship_id = item.Item3
                    ,
                        description = itm.code + " - " + itm.description
                    ,
                        questionnaire_relationship_choice_id = (-1) * item.Item1
                    });
                }

                return ret;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:TransformRelationListSelectionToChoice", string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Same as the user variant, but the base values are read as company point-of-interest ids,
        /// limited to the first relation's company.
        /// </summary>
        public List<QuestionnaireRelationChoice> TransformRelationListPoiSelectionToChoice(List<QuestionnaireRelation> relations,
            List<QuestionnaireRelationAnswer> answers)
        {
            try
            {
                if (relations == null || relations.Count == 0 || answers == null || answers.Count == 0)
                {
                    return null;
                }

                var company_id = relations.First().company_id;
                var itemsMap = new HashSet<Tuple<int, int, int>>();
                var ret = new List<QuestionnaireRelationChoice>();
                List<QuestionnaireRelationAnswer> tmpAnswers = null;
                relations.ForEach(q =>
                {
                    tmpAnswers = answers.Where(a => a.questionnaire_relation_id == q.questionnaire_relationship_id && a.Details.Count > 0).ToList();
                    if (tmpAnswers.Count > 0)
                    {
                        tmpAnswers.ForEach(a =>
                        {
                            a.Details.ForEach(ad => { itemsMap.Add(new Tuple<int, int, int>(ad.base_value_id, ad.questionnaire_relation_answer_id, q.questionnaire_relationship_id)); });
                        });
                    }
                });

                if (itemsMap.Count == 0)
                {
                    return new List<QuestionnaireRelationChoice>();
                }

                var itms = new List<Generic_ListItem>();
                // Only id and description are selected here. The description below is still built
                // as code, then " - ", then description.
                string query =
                    String.Format(@"select id, description from company_poi
                                               where company_id = {1} AND
                                               id in (select base_value_id from questionnaire_related_question_answer_value
                                                      where questionnaire_relation_answer_id in ({0}));"
                                    , String.Join(",", itemsMap.Select(t => t.Item2.ToString()))
                                    , company_id
                                    );
                using (var t = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    itms = t.Query<Generic_ListItem>(query);
                }

                foreach (var item in itemsMap)
                {
                    // A POI id found in the answers but missing from the company's rows makes
                    // First throw, and the method returns null.
                    var itm = itms.First(i => i.id == item.Item1);
                    ret.Add(new QuestionnaireRelationChoice()
                    {
                        questionnaire_relationship_id = item.Item3
                    ,
                        description = itm.code + " - " + itm.description
                    ,
                        questionnaire_relationship_choice_id = (-1) * item.Item1
                    });
                }

                return ret;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:TransformRelationListSelectionToChoice", string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Error texts are added to the caller's results list, and on any problem an empty,
        /// unsuccessful response is returned. Because the method tests results.Count, the list must
        /// be empty on entry or it returns early. finished is set only when a response is
        /// successful.
        /// </summary>
        public DemandQuestionnaireResponse HandleOnOfferRequest(string empCode, string storeCode, string Type, string offerCode, int companyID, ref List<string> results, ref bool finished, string token = "")
        {
            // Both helper managers are built over this manager's db.
            var db_manager = new CompanyManager(db);
            var person_manager = new PersonManager(db);

            // All four required fields are checked before returning, so the caller gets every
            // missing-field message at once.
            if (string.IsNullOrWhiteSpace(empCode))
            {
                results.Add("Employee Code field is Required.");
            }
            if (string.IsNullOrWhiteSpace(Type))
            {
               results.Add("Type Field is Required.");
            }
            if (string.IsNullOrWhiteSpace(offerCode))
            {
                results.Add("Offer Code field is Required.");
            }
            if (string.IsNullOrWhiteSpace(storeCode))
            {
                results.Add("Store Code field is Required.");
            }
            
            if (results.Count > 0)
            {
                return new DemandQuestionnaireResponse(string.Empty, false);
            }

            // The lookups run only after the required fields are present. The checks below again
            // collect all failures before returning.
            var store = db_manager.GetCompanyStoreByCode(storeCode, companyID);
            var relatedTypes = GetRelatedEntitiesTypesByCompanyID(companyID);
            var person = person_manager.GetPersonByEmployeeCode(empCode);

            //Checks for System malfunction 
            if (store == null)
            {
                results.Add("Δεν βρέθηκε κατάστημα με κωδικό καταστήματος " + storeCode+ ".");
            }
            if (person == null)
            {
                results.Add("Δεν βρέθηκε κανένας χρήστης με κωδικό " + empCode + ".");
            }
            // Each type code is lowercased but Type is not, so a Type with any uppercase letter
            // never matches and is reported as unknown.
            if (!relatedTypes.Any(t => t.code.ToLower() == Type))
            {
                results.Add("Δεν βρέθηκε τύπος αντικειμένου " + Type + ".");
            }
            if (!validateOfferCode(offerCode, companyID))
            {
                results.Add("Ο κωδικός " + offerCode + " δεν είναι έγκυρος.");
            }
            if (results.Count() > 0)
            {
                return new DemandQuestionnaireResponse(string.Empty, false);
            }

            //Check for an already created questionnaire for this Entity
            var QuestionnaireAnswers = GetQuestionnaireAnswerByRelatedEntityCode(offerCode, companyID);//code for Offers
            // A null result means there is no answer record for the offer code. An empty list is
            // not treated as null here; it falls through to FirstOrDefault and then to creating an
            // answer.
            if (QuestionnaireAnswers == null)
            {
                results.Add("Δεν βρέθηκε απάντηση συσχετισμένη με τον κωδικό " + offerCode??"");
                return new DemandQuestionnaireResponse(string.Empty, false);
            }

            // The newest revision is taken across all stores, and only then is the store matched.
            // If the highest revision belongs to another store, the result is null and a new
            // answer is created for this store.
            QuestionnaireAnswer QuestionnaireAnswer = QuestionnaireAnswers.FirstOrDefault(a => a.store_id == store.store_id && a.revision_number == QuestionnaireAnswers.Max(z => z.revision_number));

            //An answer already exists for this entity at this store
            if (QuestionnaireAnswer != null)
            {

                // The answer's render type comes from the questionnaire info loaded in "en". The
                // response text has the form render type + "~" + answer id, so render type 3 and
                // answer 15 give "3~15".
                var qInfo = GetQuestionnaireInfo(QuestionnaireAnswer.questionnaire_id, "en");
                // finished is copied from the existing answer, so an already completed answer is
                // reported as finished.
                finished = QuestionnaireAnswer.finished;
                return new DemandQuestionnaireResponse((qInfo.Header.render_type + "~" + QuestionnaireAnswer.questionnaire_answer_id.ToString()), true);
            }

            //No Answear for this questionnaire related entity ,create an answer
            var questionnaire = GetQuestionnaireForRelatedEntity(store.store_id, companyID, relatedTypes.FirstOrDefault(t => t.code.ToLower() == Type).type_id);
            if (questionnaire == null)
            {
                results.Add("Δεν υπάρχει διαθέσιμο ερωτηματολόγιο για Προσφορές σε αυτό το κατάστημα.");
                return new DemandQuestionnaireResponse(string.Empty, false);
            }
            var questInfo = GetQuestionnaireInfo(questionnaire.questionnaire_id, "en");
            QuestionnaireAnswer = CreateQuestionnaireAnswerOnDemand(questInfo, person.person_id, store.store_id, offerCode, 0);//0 represents Offer type
            if (QuestionnaireAnswer == null)
            {
                results.Add("Παρουστιάστηκε πρόβλημα κατά την δημιουργία του ερωτηματολογίου σας. Παρακαλώ επικοινωνήστε με τον Administrator.");
                return new DemandQuestionnaireResponse(string.Empty, false);
            }

            // A newly created answer always starts unfinished.
            finished = false;
            return new DemandQuestionnaireResponse((questionnaire.render_type + "~" + QuestionnaireAnswer.questionnaire_answer_id.ToString()), true);
        }

        public bool validateOfferCode(string offerCode, int companyID)
        {


            return true;
        }

        #endregion

        #region API

        /// <summary>
        /// Writes one event row with the local time and the enum's integer value as log_type. It
        /// returns true when Insert returns a non-null result, and false on any exception.
        /// </summary>
        public bool LogUserIssuedEvent(int personID, int questAnswerID, int companyID, QuestionnaireEventType eventType)
        {
            try
            {
                QuestionnaireEventLog log = new QuestionnaireEventLog()
                {
                    questionnaire_answer_id = questAnswerID
                ,
                    person_id = personID
                ,
                    company_id = companyID
                ,
                    log_type = (int)eventType
                ,
                    event_timestamp = DateTime.Now
                };

                using (var t = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return t.Insert<QuestionnaireEventLog>(log) != null;
                }

            }
            catch (Exception ex)
            {
                // The log line includes the answer, person, event type and company, so a failed
                // insert can be traced.
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:LogUserIssuedEvent", "QuestAnswerID :" + questAnswerID.ToString() + " |PersonID: " + personID.ToString()
                                        + " |LogType: " + eventType.ToString() + " |CompanyID: " + companyID.ToString());
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Static and separate from the instance's db, so it opens its own connection. It returns
        /// every stored choice row for the question id, or null on any exception, which is not
        /// logged.
        /// </summary>
        public static List<QuestionnaireQuestionChoice> GetChoices(int questionnaire_question_id)
        {

            try
            {
                List<QuestionnaireQuestionChoice> choices = null;
                using (var x = new SQLExecute(Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    choices = x.Query<QuestionnaireQuestionChoice>("select * from questionnaire_question_choice where questionnaire_question_id ="
                        + questionnaire_question_id);

                }

                return choices;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// An id above zero is treated as an existing subquestion and updated; zero or a negative
        /// id adds a new one. The person and company ids are passed through unchanged in both
        /// cases.
        /// </summary>
        public QuestionnaireQuestionSubquestion AddUpdateQuestionnaireQuestionSubquestion(QuestionnaireQuestionSubquestion subQuest, int personID, int companyID)
        {
            if (subQuest.subquestion_id > 0)
            {
                return UpdateQuestionnaireQuestionSubquestion(subQuest, personID, companyID);
            }
            else
            {
                return AddQuestionnaireQuestionSubquestion(subQuest, personID, companyID);
            }
        }

    }
}

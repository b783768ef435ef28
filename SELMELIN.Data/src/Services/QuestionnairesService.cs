/*
 * Saves a user's questionnaire answers as a tree with four record types: a header, per-question
 * answers with their values, and per-relation answers with their values. Each type is stored
 * through its own repository, keyed by its own id column. SaveQuestionnaireAnswer drives the path:
 * it derives the completion counts and finish state, saves the header first, then puts the
 * header's id into each question and relation answer, and each saved answer's id into its detail
 * values. Every upsert inserts when the id is below 1 and updates otherwise. Other methods change
 * a relation's evaluated user and export filtered answer headers to an Excel file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SELMELIN.POCOs;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Repositories.Classes;
using System.Dynamic;
using Dapper;
using BTInfra.Data;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services
{
    public class QuestionnairesService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Entity context used only to build the SearchEngine that turns paging filters into a
        /// where clause for the export.
        /// </summary>
        private ApplicationDbContext db { get; set; }
        private QuestionnaireAnswerRepo questionnaireAnswerRepo { get; set; }
        private QuestionnaireQuestionAnswerRepo questionAnswerRepo { get; set; }
        private QuestionnaireQuestionAnswerValueRepo questionAnswerValueRepo { get; set; }
        private QuestionnaireRelationAnswerRepo relationAnswerRepo { get; set; }
        private QuestionnaireRelationAnswerValueRepo relationAnswerValueRepo { get; set; }
        private SearchQuestionnaireAnswerRepository questAnswersRepo { get; set; }

        /// <summary>
        /// Every repository shares the same connection string and provider and differs only in the
        /// key column name passed as the third argument.
        /// </summary>
        public QuestionnairesService(string dbConnString, string DbProvider, ApplicationDbContext dbCtx, string dbFilesConnString = null, string dbFilesProvider = null)
        {
            db = dbCtx;
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            questionnaireAnswerRepo = new QuestionnaireAnswerRepo(dbconnstr, dbprovider, "questionnaire_answer_id");
            relationAnswerRepo = new QuestionnaireRelationAnswerRepo(dbconnstr, dbprovider, "questionnaire_relation_answer_id");
            questionAnswerRepo = new QuestionnaireQuestionAnswerRepo(dbconnstr, dbprovider, "questionnaire_question_answer_id");
            questionAnswerValueRepo = new QuestionnaireQuestionAnswerValueRepo(dbconnstr, dbprovider, "answer_detail_id");
            relationAnswerValueRepo = new QuestionnaireRelationAnswerValueRepo(dbconnstr, dbprovider, "answer_detail_id");
            questAnswersRepo = new SearchQuestionnaireAnswerRepository(dbconnstr, dbprovider, "questionnaire_answer_id");
        }

        /// <summary>
        /// Each private insert and update helper forwards the record to one repository and returns
        /// what it gives back, which the upserts treat as the saved record carrying its key.
        /// </summary>
        private ROQuestionnaireAnswer InsertQuestionnaireAnswer(ROQuestionnaireAnswer data, int personID, int companyID)
        {
            return questionnaireAnswerRepo.Insert(data);
        }
        private ROQuestionnaireAnswer UpdateQuestionnaireAnswer(ROQuestionnaireAnswer data, int personID, int companyID)
        {
            return questionnaireAnswerRepo.Update(data);
        }
        private ROQuestionnaireQuestionAnswer InsertQuestionnaireQuestionAnswer(ROQuestionnaireQuestionAnswer data, int personID, int companyID)
        {
            return questionAnswerRepo.Insert(data);
        }
        private ROQuestionnaireQuestionAnswer UpdateQuestionnaireQuestionAnswer(ROQuestionnaireQuestionAnswer data, int personID, int companyID)
        {
            return questionAnswerRepo.Update(data);
        }
        private ROQuestionnaireQuestionAnswerValue InsertQuestionnaireQuestionAnswerValue(ROQuestionnaireQuestionAnswerValue data, int personID, int companyID)
        {
            return questionAnswerValueRepo.Insert(data);
        }
        private ROQuestionnaireQuestionAnswerValue UpdateQuestionnaireQuestionAnswerValue(ROQuestionnaireQuestionAnswerValue data, int personID, int companyID)
        {
            return questionAnswerValueRepo.Update(data);
        }

        private ROQuestionnaireRelationAnswer InsertQuestionnaireRelationAnswer(ROQuestionnaireRelationAnswer data, int personID, int companyID)
        {
            return relationAnswerRepo.Insert(data);
        }
        private ROQuestionnaireRelationAnswer UpdateQuestionnaireRelationAnswer(ROQuestionnaireRelationAnswer data, int personID, int companyID)
        {
            return relationAnswerRepo.Update(data);
        }
        private ROQuestionnaireRelationAnswerValue InsertQuestionnaireRelationAnswerValue(ROQuestionnaireRelationAnswerValue data, int personID, int companyID)
        {
            return relationAnswerValueRepo.Insert(data);
        }
        private ROQuestionnaireRelationAnswerValue UpdateQuestionnaireRelationAnswerValue(ROQuestionnaireRelationAnswerValue data, int personID, int companyID)
        {
            return relationAnswerValueRepo.Update(data);
        }
        /// <summary>
        /// These overloads of the question-answer helpers take a relation answer and use the
        /// relation-answer repository, so a relation answer passed here is stored with the relation
        /// answers.
        /// </summary>
        private ROQuestionnaireRelationAnswer InsertQuestionnaireQuestionAnswer(ROQuestionnaireRelationAnswer data, int personID, int companyID)
        {
            return relationAnswerRepo.Insert(data);
        }
        private ROQuestionnaireRelationAnswer UpdateQuestionnaireQuestionAnswer(ROQuestionnaireRelationAnswer data, int personID, int companyID)
        {
            return relationAnswerRepo.Update(data);
        }

        /// <summary>
        /// An id of 0 or any negative value means a new header, so it is inserted; any positive id
        /// is updated in place. Example: questionnaire_answer_id 0 goes to Insert, 17 goes to
        /// Update.
        /// </summary>
        public ROQuestionnaireAnswer UpsertQuestionnaireAnswer(ROQuestionnaireAnswer data, int personID, int companyID)
        {
            if (data.questionnaire_answer_id < 1)
                return InsertQuestionnaireAnswer(data, personID, companyID);
            else
                return UpdateQuestionnaireAnswer(data, personID, companyID);
        }
        /// <summary>
        /// Status is recomputed on the object before the id check, so inserts and updates both
        /// store the refreshed status.
        /// </summary>
        public ROQuestionnaireQuestionAnswer UpsertQuestionnaireQuestionAnswer(ROQuestionnaireQuestionAnswer data, int personID, int companyID)
        {
            data.UpdateStatus(); //Update status before saving 
            if (data.questionnaire_question_answer_id < 1)
                return InsertQuestionnaireQuestionAnswer(data, personID, companyID);
            else
                return UpdateQuestionnaireQuestionAnswer(data, personID, companyID);
        }
        public ROQuestionnaireQuestionAnswerValue UpsertQuestionnaireQuestionAnswerValue(ROQuestionnaireQuestionAnswerValue data, int personID, int companyID)
        {
            if (data.answer_detail_id < 1)
                return InsertQuestionnaireQuestionAnswerValue(data, personID, companyID);
            else
                return UpdateQuestionnaireQuestionAnswerValue(data, personID, companyID);
        }

        /// <summary>
        /// The call resolves to the relation-answer overload of the question-answer helpers, which
        /// writes through the relation-answer repository.
        /// </summary>
        public ROQuestionnaireRelationAnswer UpsertQuestionnaireRelationAnswer(ROQuestionnaireRelationAnswer data, int personID, int companyID)
        {
            data.UpdateStatus(); //Update status before saving 
            if (data.questionnaire_relation_answer_id < 1)
                return InsertQuestionnaireQuestionAnswer(data, personID, companyID);
            else
                return UpdateQuestionnaireQuestionAnswer(data, personID, companyID);
        }
        public ROQuestionnaireRelationAnswerValue UpsertQuestionnaireRelationAnswerValue(ROQuestionnaireRelationAnswerValue data, int personID, int companyID)
        {
            if (data.answer_detail_id < 1)
                return InsertQuestionnaireRelationAnswerValue(data, personID, companyID);
            else
                return UpdateQuestionnaireRelationAnswerValue(data, personID, companyID);
        }

        /// <summary>
        /// Overload taking a relation answer; it behaves exactly like
        /// UpsertQuestionnaireRelationAnswer.
        /// </summary>
        public ROQuestionnaireRelationAnswer UpsertQuestionnaireQuestionAnswer(ROQuestionnaireRelationAnswer data, int personID, int companyID)
        {
            data.UpdateStatus(); //Update status before saving 
            if (data.questionnaire_relation_answer_id < 1)
                return InsertQuestionnaireQuestionAnswer(data, personID, companyID);
            else
                return UpdateQuestionnaireQuestionAnswer(data, personID, companyID);
        }


        /// <summary>
        /// Delegates to the repository with a header id; SaveQuestionnaireAnswer calls it only
        /// after storing a finished header that is linked to a company task.
        /// </summary>
        public bool UpdateCompanyTaskStatusFromAnswerCompletion(int questAnswerID)
        {
            return questionnaireAnswerRepo.UpdateCompanyTaskStatusFromAnswerCompletion(questAnswerID);
        }

        public ROQuestionnaireAnswerInfo SaveQuestionnaireAnswer(ROQuestionnaireAnswerInfo data, int personID, int companyID)
        {
            // Totals are taken from the question answers only; relation answers do not count.
            // Example: 5 question answers with 3 confirmed gives total 5 and confirmed 3, so the
            // header stays unfinished.
            data.QuestionnaireAnswer.total_questions = data.QuestionAnswers.Count();
            data.QuestionnaireAnswer.confirmed_questions = data.QuestionAnswers.Count(x => x.confirmed);

            // Finishing happens once: a header that already has date_finished is not re-evaluated,
            // and finished is never set back to false here. An empty question list gives 0 equal
            // to 0, so the header is marked finished on its first save.
            if (!data.QuestionnaireAnswer.date_finished.HasValue && (data.QuestionnaireAnswer.total_questions == data.QuestionnaireAnswer.confirmed_questions))
            {
                data.QuestionnaireAnswer.finished = true;
                data.QuestionnaireAnswer.date_finished = DateTime.Now;
            }

            //save the Header
            data.QuestionnaireAnswer = UpsertQuestionnaireAnswer(data.QuestionnaireAnswer, personID, companyID);

            //save All questions information
            int savedHeaderID = data.QuestionnaireAnswer.questionnaire_answer_id;
            // savedHeaderID is read after the header upsert, so a newly inserted header's
            // generated id reaches every child linked below.
            if (data.QuestionAnswers.Count > 0)
            {
                data.QuestionAnswers.ForEach(qa =>
                {
                    //set the qa.questionnaire_answer_id to be the answer header from headerAnswerID  (already saved) 
                    qa.questionnaire_answer_id = savedHeaderID;
                    // Reassigning qa only rebinds the lambda variable. The details below read the
                    // key from the object the upsert returned, which for a new row carries the
                    // generated questionnaire_question_answer_id.
                    qa = UpsertQuestionnaireQuestionAnswer(qa, personID, companyID);

                    // Values are saved only after their parent answer, so each one can receive the
                    // parent's key. Details is read from the object returned by the upsert.
                    qa.Details.ForEach(qav =>
                    {
                        //set the qav.questionnaire_question_answer_id to be the saved question answer
                        qav.questionnaire_question_answer_id = qa.questionnaire_question_answer_id;
                        qav = UpsertQuestionnaireQuestionAnswerValue(qav, personID, companyID);
                    });
                });
            }


            //save all the relations View Model
            if (data.RelationAnswers.Count > 0)
            {
                data.RelationAnswers.ForEach(ra =>
                {
                    //set the ra.questionnaire_answer_id to be the answer header from headerAnswerID  (already saved) 
                    ra.questionnaire_answer_id = savedHeaderID;
                    // The upsert refreshes the relation answer's status before saving, and a new
                    // relation answer gets its key from the insert.
                    ra = UpsertQuestionnaireRelationAnswer(ra, personID, companyID);

                    // As with question answers, each value is linked to the saved relation answer
                    // before it is upserted.
                    ra.Details.ForEach(rav =>
                    {
                        //set the rav.questionnaire_relation_answer_id to be the saved relation answer
                        rav.questionnaire_relation_answer_id = ra.questionnaire_relation_answer_id;
                        rav = UpsertQuestionnaireRelationAnswerValue(rav, personID, companyID);
                    });
                });
            }

            //If the questionnaire is Finised and is Linked to a Company Task,
            //update the Company task status
            if (data.QuestionnaireAnswer.finished && (data.QuestionnaireAnswer.answer_for_company_task_id > 0))
            {
                // Runs when the header is finished, including one finished on an earlier save, and
                // its answer_for_company_task_id is positive.
                UpdateCompanyTaskStatusFromAnswerCompletion(savedHeaderID);
            }

            // Returns the same info object, with its header replaced by the repository's result;
            // the child objects had their parent ids assigned along the way.
            return data;
        }

        public List<int> GetAnswerValuesForComparison(int questAnswerID)
        {
            return questionnaireAnswerRepo.GetAnswerValuesForComparison(questAnswerID);
        }

        /// <summary>
        /// Branches on how many value rows the relation answer already has: none, exactly one, or
        /// several.
        /// </summary>
        public bool UpdateEvaluationUserRelation(UpdateEvaluationUserRelationDTO data, int personID, int companyID)
        {
            int countResult = questionnaireAnswerRepo.GetRelationAnswerAnswerValuesCount(data.questionnaire_relation_answer_id);
            //Zero records means that the relation with base user does not exist and needs to be created
            if (countResult == 0)
            {
                // The new value row marks the relation as selected and points at the chosen base
                // value. All other answer fields are empty, null or zero.
                ROQuestionnaireRelationAnswerValue newRelationAnswerValue = new ROQuestionnaireRelationAnswerValue()
                {
                    questionnaire_relation_answer_id = data.questionnaire_relation_answer_id,
                    answer_text = String.Empty,
                    answer_integer = null,
                    answer_decimal = null,
                    answer_boolean = null,
                    answer_selected = true,
                    answer_date = null,
                    answer_order = null,
                    answer_attachment_id = 0,
                    value_type = 0,
                    base_value_id = data.base_value_id
                };
                newRelationAnswerValue = InsertQuestionnaireRelationAnswerValue(newRelationAnswerValue, personID, companyID);
                // Success is judged by the generated key: a positive answer_detail_id means the
                // insert produced a row.
                return newRelationAnswerValue.answer_detail_id > 0;
            }

            //Only one record -> the relation with user and its value are updated
            if (countResult == 1)
            {
                // Loads the single existing row through a text filter on the relation answer id
                // and changes only its base_value_id. True is returned without inspecting the
                // update result.
                ROQuestionnaireRelationAnswerValue currentRelation = relationAnswerValueRepo.GetData("questionnaire_relation_answer_id=" + data.questionnaire_relation_answer_id).First();
                currentRelation.base_value_id = data.base_value_id;
                currentRelation = relationAnswerValueRepo.Update(currentRelation);
                return true;
            }

            //More than one record -> only the evaluation user is changed, but not its value (because it has multiple values associated)
            return questionnaireAnswerRepo.UpdateEvaluationUserRelation(data, personID, companyID);
        }

        /// <summary>
        /// Builds an Excel file of the questionnaire answer headers that match the paging filters,
        /// always limited to the given company, and returns its bytes. If anything throws, it logs
        /// and returns null. The filter adjustments change the caller's Paging.filter list in
        /// place.
        /// </summary>
        public byte[] ExportQuestsAnswerHeaders(PagingQuery Paging, int companyID)
        {
            try
            {
                SearchEngine searchEngine = new SearchEngine(db);
                string filters = string.Empty;
                dynamic parameters = new ExpandoObject();
                dynamic questAnswersDynamic = new ExpandoObject();

                //always filter by the company ID
                Paging.filter.Add(new FilterNode() { key = "company_id", mark = "equals", value = companyID.ToString() });

                //Check for IS ADVANCED FILTER
                if (Paging.filter.Any(x => x.key == "is_advanced_search"))
                {
                    //IS ADVANCED FILTER FOUND
                    FilterNode isAdvFilter = Paging.filter.First(x => x.key == "is_advanced_search");
                    // In advanced mode an is_deleted value of "0" removes the is_deleted condition
                    // entirely. Any other supplied value is kept, and a missing one defaults to
                    // false.
                    if (isAdvFilter.value == "true")
                    {
                        //THIS IS AN ADVANCED FILTER
                        FilterNode isDeleted = Paging.filter.FirstOrDefault(x => x.key == "is_deleted");
                        if (isDeleted != null && isDeleted.value == ("0"))
                        {
                            Paging.filter.Remove(isDeleted);
                        }
                        else if (isDeleted == null)
                        {
                            Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });
                        }
                        //Remove the is_advanced filter, because it is not a column for query
                        Paging.filter.Remove(isAdvFilter);
                    }
                    else
                    {
                        //This is a base filter, simple and automatic
                        FilterNode isDeleted = Paging.filter.FirstOrDefault(x => x.key == "is_deleted");
                        // In basic mode is_deleted is forced to false whatever the caller sent, so
                        // deleted headers are excluded.
                        if (isDeleted != null)
                        {
                            isDeleted.value = "false";
                        }
                        else if (isDeleted == null)
                        {
                            Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });
                        }
                        //Remove the is_advanced filter, because it is not a column for query
                        //REMOVE special Column keys from the Filters
                        Paging.filter.RemoveAll(x => (x.key == "questionnaire_iteration" || x.key == "completion_time" || x.key == "is_advanced_search"));
                    }
                }
                else
                {
                    //No advanced filters used
                    Paging.filter.Add(new FilterNode() { key = "is_deleted", mark = "equals", value = "false" });
                }

                if (Paging.filter.Count > 0)
                {
                    // FiltersAndWhere fills filters and parameters through its ref arguments, and
                    // the repository query then uses both.
                    searchEngine.FiltersAndWhere(ref parameters, ref filters, Paging);
                    questAnswersDynamic = questAnswersRepo.GetData(parameters, filters);
                }
                else
                {
                    questAnswersDynamic = questAnswersRepo.GetData(null);
                }

                SELMELIN.Utilities.Reporting.ExcelReport<SearchQuestionnaireAnswer> excel = new SELMELIN.Utilities.Reporting.ExcelReport<SearchQuestionnaireAnswer>();
                // The dynamic rows are copied into a typed List of SearchQuestionnaireAnswer so
                // the generic Excel report can build the sheet titled "Questionnaire Headers".
                return excel.ExportExcel(new List<SearchQuestionnaireAnswer>(questAnswersDynamic), "Questionnaire Headers", true);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireService:ExportQuestionnaireAnswerHeaders", "");
                return null;
            }
        }
    }
}

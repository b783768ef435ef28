/*
 * Loads and saves questionnaire questions and relations with their choices and subquestions, and
 * assembles the full questionnaire view. Reads either format SQL text directly or pass a
 * PagingExtender filter to SQLExecute.Select, and each read or write opens its own SQLExecute from
 * ConnectionHelpers.GetConnectionInfo. Saves first upsert the parent row, then stamp the parent
 * ids onto each child and save it, then remove the children listed in the delete-id lists. Each
 * method except GetQuestionnaireInfo catches exceptions, logs them through
 * Data.ErrorHandler.ErrorLog and returns null or 0, so callers must check for those values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SELMELIN.POCOs;
using SELMELIN.Data.Data_Helpers;
using System.Web;
using System.Runtime.CompilerServices;
using Dapper;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        /// <summary>
        /// Returns the requested questions of one questionnaire, each with its choices attached,
        /// ordered by section order and then order_no, with each subquestion placed after its
        /// parent. Returns an empty list for an empty id list and null on any exception.
        /// </summary>
        public List<QuestionnaireQuestion> GetQuestionnaireQuestionsByIds(int questionnaire_id, List<int> questionnaire_questions_ids, bool includeRandom = true)
        {
            try
            {
                // Early exit keeps the IN clause below from being built empty.
                if (questionnaire_questions_ids.Count == 0)
                {
                    return new List<QuestionnaireQuestion>();
                }
                  // Builds a comma-separated id list, e.g. [4, 9, 12] becomes "4,9,12" once the
                  // trailing comma is removed below.
                  string ids = string.Empty;
                foreach (int id in questionnaire_questions_ids)
                {
                    ids += id.ToString() + ",";
                }

                // Always true here because the empty case returned above; it removes the single
                // trailing comma left by the loop.
                if (questionnaire_questions_ids.Count > 0)
                {
                    ids = ids.Remove(ids.Length - 1);
                }

                string sql = string.Format("SELECT *,questionnaire_question_id as questionnaire_question_id,questionnaire_id as questionnaire_id,questionnaire_group_id as questionnaire_group_id,questionnaire_section_id as questionnaire_section_id FROM questionnaire_question WHERE questionnaire_id = {0} AND questionnaire_question_id IN ({1}) ORDER BY order_no ASC ",questionnaire_id, ids);

                dynamic result = new System.Dynamic.ExpandoObject();
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = sqlExecute.Query<QuestionnaireQuestion>(sql);
                }

 
                // If the query result is not a List of QuestionnaireQuestion, the cast yields null
                // and the loop below throws, which ends in the catch and a null return.
                List<QuestionnaireQuestion> questions = result as List<QuestionnaireQuestion>;


               //get all the choices for the questions
                List<int> ids_choice = new List<int>();
               // Choices for all loaded questions are fetched in one call and then split per
               // question in memory, rather than one query per question.
               foreach (QuestionnaireQuestion q in questions)
                {
                    ids_choice.Add(q.questionnaire_question_id);
                }
                List<QuestionnaireQuestionChoice> choices = GetQuestionnaireQuestionChoicesByQuestionIDs(ids_choice);

                foreach(QuestionnaireQuestion item in questions)
                {
                        // Questions with no matching choices get an empty list, not null.
                        item.Choices = choices.Where(c => c.questionnaire_question_id == item.questionnaire_question_id).ToList();
                }


                // Flattens the questions into parent order: each top-level question is followed by
                // its subquestions whose parent_question_id matches it. For example, top-level 5
                // with subquestions 7 and 8 gives 5, 7, 8. A subquestion whose parent is not among
                // the requested ids is dropped here.
                List<QuestionnaireQuestion> results = new List<QuestionnaireQuestion>();
                foreach (QuestionnaireQuestion q in questions.Where(q => !q.is_subquestion))
                {
                    results.Add(q);
                    results.AddRange(questions.Where(q2 => q2.is_subquestion && q2.parent_question_id == q.questionnaire_question_id));
                }

                // If GetQuestionnaireSections fails it returns null, OrderBy then throws, and the
                // whole method returns null through the catch.
                List<QuestionnaireSection> questionnaire_sections =  GetQuestionnaireSections(questionnaire_id).OrderBy(d => d.order_no).ToList();
               

                // Copies the parent-ordered list so results can be cleared and refilled section by
                // section.
                List<QuestionnaireQuestion> main_questions = results.ToList();
                results.Clear();


                // Questions are grouped in section order; a question whose
                // questionnaire_section_id matches no section of this questionnaire is left out of
                // the result. OrderBy is stable, so a subquestion sharing its parent's order_no
                // keeps its place after the parent.
                foreach (QuestionnaireSection qs in questionnaire_sections)
                {
                    results.AddRange(main_questions.Where(q => q.questionnaire_section_id == qs.questionnaire_section_id).OrderBy(q => q.order_no).ToList());
                }


                return results;
            }
            catch (Exception Ex)
            {
                Data.ErrorHandler.ErrorLog(Ex.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestionsByIds", questionnaire_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the requested relations of one questionnaire with their choices attached; an
        /// empty id list gives an empty list and any exception gives null.
        /// </summary>
        public List<QuestionnaireRelation> GetQuestionnaireRelationsByIds(int questionnaire_id, List<int> questionnaire_relations_ids)
        {
            try
            {
                if(questionnaire_relations_ids.Count==0)
                {
                    return new List<QuestionnaireRelation>();
                }
                // string.Join turns the ids into the IN list, e.g. [3, 6] becomes "3,6".
                string sql = string.Format("select * from questionnaire_related_question where questionnaire_id={0} AND questionnaire_relationship_id in ({1});", questionnaire_id, string.Join(",", questionnaire_relations_ids));
                             

               List<QuestionnaireRelation> relations = new List<QuestionnaireRelation>();
               using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    relations = sqlExecute.Query<QuestionnaireRelation>(sql);
                }

               
                //Get all related options
                List<QuestionnaireRelationChoice> allChoices = null;
                // Choices are loaded once for all relations and then distributed by
                // questionnaire_relationship_id.
                if (relations.Count>0)
                {
                    allChoices = GetQuestionnaireRelationChoicesByRelationsIDs(relations.Select(r => r.questionnaire_relationship_id).ToList());
                    relations.ForEach(r =>
                    {
                        // Choices is created only when null; if a relation already has a list, the
                        // loaded choices are appended to it.
                        if(r.Choices==null)
                        {
                            r.Choices = new List<QuestionnaireRelationChoice>();
                        }
                        r.Choices.AddRange(allChoices.Where(c => c.questionnaire_relationship_id == r.questionnaire_relationship_id));
                    }

                    );
                }
                
                return relations;
            }
            catch (Exception Ex)
            {
                Data.ErrorHandler.ErrorLog(Ex.Message, "Data:QuestionnaireManager:GetQuestionnaireRelationsByIds", questionnaire_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Get Questionnaire Relations
        /// </summary>
        /// <param name="questionnaire_id">Questionnaire</param>
        /// <returns></returns>
        public List<QuestionnaireRelation> GetQuestionnaireRelations(int questionnaire_id)
        {

            // The extender filters rows where questionnaire_id equals the argument and sorts by
            // order_no ascending; the paging values and the false flag are handed to Select as
            // they are.
            try
            {

                PagingExtender extension = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                        {
                           new FilterNode
                           {
                               key ="questionnaire_id",
                               mark ="equals",
                               value =questionnaire_id.ToString()
                           }
                        },
                    sort = new List<SortNode>
                       {
                           new SortNode
                           {
                              key = "order_no",
                              order = dbSortDirection.ASC
                           }
                       },
                    quickFilter = new List<FilterNode>()
                };
               


                List<QuestionnaireRelation> list = null;
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    list = sqlExecute.Select<QuestionnaireRelation>(extension.GetExtender<QuestionnaireRelation>(dbType.PostgreSQL), false);
                }

                // get options for those types that contains choices;
                foreach (QuestionnaireRelation item in list)
                 {
                       // Only relations of question_type 30, 40 or 100 get their choices loaded,
                       // with a separate query per relation; for other types Choices keeps
                       // whatever Select produced.
                       if(item.question_type==30 || item.question_type==40 ||item.question_type==100 )
                       {
                           item.Choices = GetQuestionnaireRelationChoices(item.questionnaire_relationship_id);
                       }
                 }

                return list;


            }
            catch (Exception Ex)
            {
                Data.ErrorHandler.ErrorLog(Ex.Message, "Data:QuestionnaireManager:GetQuestionnaireRelations", questionnaire_id.ToString());
                return null;
            }


        }

        /// <summary>
        /// Deletes the choices listed in DetailIdsToDelete and then the question itself, returning
        /// 1 on success and 0 if any step throws.
        /// </summary>
        public int DeleteQuestionnaireQuestion(QuestionnaireQuestion obj)
        {
             
            try
            {
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    if (obj.DetailIdsToDelete !=null)
                    {
                        foreach (int child in obj.DetailIdsToDelete)
                        {
                            // Each choice is read by id first, through a separate connection, so
                            // that Delete receives the full row object.
                            QuestionnaireQuestionChoice con = GetQuestionnaireQuestionChoise(child);
                            sqlExecute.Delete<QuestionnaireQuestionChoice>(con);
                        }
                    }

                    // The question is deleted after its listed choices; if an earlier choice
                    // delete throws, the question row is not reached.
                    sqlExecute.Delete<QuestionnaireQuestion>(obj);
                }


                return 1;

            }
            catch (Exception Ex)
            {
                Data.ErrorHandler.ErrorLog(Ex.Message, "Data:QuestionnaireManager:DeleteQuestionnaire", "");
                return 0;
            }

        }

        /// <summary>
        /// Same pattern as DeleteQuestionnaireQuestion for relations: listed relation choices
        /// first, then the relation, returning 1 or 0.
        /// </summary>
        public int DeleteQuestionnaireRelation(QuestionnaireRelation obj)
        {
            try
            {
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    if (obj.DetailIdsToDelete != null)
                    {
                        foreach (int child in obj.DetailIdsToDelete)
                        {
                            QuestionnaireRelationChoice con = GetQuestionnaireRelationChoice(child);
                            sqlExecute.Delete<QuestionnaireRelationChoice>(con);
                        }
                    }

                    sqlExecute.Delete<QuestionnaireRelation>(obj);
                }


                return 1;

            }
            catch (Exception Ex)
            {
                Data.ErrorHandler.ErrorLog(Ex.Message, "Data:QuestionnaireManager:DeleteQuestionnaire", "");
                return 0;
            }

        }

        /// <summary>
        /// Upserts a question with its choices and subquestions and applies requested child
        /// deletions, returning the saved question or null on rejection or failure. Child writes
        /// happen one at a time, so a null return midway leaves the rows written before that point
        /// as they are in this method.
        /// </summary>
        public QuestionnaireQuestion SaveQuestionnaireQuestion(QuestionnaireQuestion questionnaireQuestion, int company_id, int person_id)
        {


            try
            {


                // The conditional always takes its second branch, so a description that is exactly
                // the empty string is rejected; a null description passes this check.
                if (!(1 == 0 ? false : questionnaireQuestion.description != ""))
                {
                    return null;
                }


                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {


                    QuestionnaireQuestion obj2 = null;

                    // For a new question (id below 1) the child ids are reset to 0 so each choice
                    // and subquestion is saved as a new row and not as an update of a row it was
                    // copied from.
                    if(questionnaireQuestion.Choices != null && questionnaireQuestion.questionnaire_question_id < 1)
                    {
                        foreach(QuestionnaireQuestionChoice c in questionnaireQuestion.Choices)
                        {
                            c.questionnaire_question_choice_id = 0;
                        }
                    }

                    if (questionnaireQuestion.Subquestions != null && questionnaireQuestion.questionnaire_question_id < 1)
                    {
                        foreach (QuestionnaireQuestionSubquestion s in questionnaireQuestion.Subquestions)
                        {
                            s.subquestion_id = 0;
                        }
                    }

                    // The first upsert stores the question before its children; the audit data
                    // person_id and company_id are passed to SelmelinBaseEntity.UpSert.
                    obj2 = SelmelinBaseEntity.UpSert<QuestionnaireQuestion>(sqlExecute, person_id, company_id, questionnaireQuestion, null);

                    if (obj2 == null)
                    {
                        return null;
                    }


                    // The children take questionnaire_question_id from the input object after the
                    // upsert, not from obj2.
                    if (questionnaireQuestion.Choices != null )
                    {
                        // This resets other_choice_id on the input object; the value stored comes
                        // from obj2 below.
                        questionnaireQuestion.other_choice_id = 0;
                        foreach (QuestionnaireQuestionChoice c in questionnaireQuestion.Choices)
                        {
                             c.questionnaire_id = questionnaireQuestion.questionnaire_id;
                            c.questionnaire_question_id = questionnaireQuestion.questionnaire_question_id;

                             QuestionnaireQuestionChoice choice = SaveQuestionnaireQuestionChoice(c, company_id, person_id);

                            if(choice == null)
                            {
                                return null;
                            }
                            else if(choice.is_choice_other)
                            {
                                // The choice flagged is_choice_other is recorded on obj2; if
                                // several are flagged, the last one saved wins. For example, a
                                // saved other choice with id 57 sets other_choice_id to 57.
                                obj2.other_choice_id = choice.questionnaire_question_choice_id;
                            }
                        }
                    }

                    // Only question types 30 and 40 keep an other choice; any other type is forced
                    // to 0 whatever the loop above set.
                    if(obj2.question_type!=30 && obj2.question_type!=40)
                    {
                        obj2.other_choice_id = 0;
                    }

                    // The second upsert persists the other_choice_id worked out from the saved
                    // choices.
                    obj2 = SelmelinBaseEntity.UpSert<QuestionnaireQuestion>(sqlExecute, person_id, company_id, obj2, null);

                    if (questionnaireQuestion.Subquestions != null)
                    {
                        foreach (QuestionnaireQuestionSubquestion c in questionnaireQuestion.Subquestions)
                        {
                            c.questionnaire_id = questionnaireQuestion.questionnaire_id;
                            c.questionnaire_question_id = questionnaireQuestion.questionnaire_question_id;

                            // Note the argument order here is person_id then company_id, unlike
                            // the choice save call above.
                            QuestionnaireQuestionSubquestion subquestion =  AddUpdateQuestionnaireQuestionSubquestion(c, person_id, company_id);

                            if (subquestion == null)
                            {
                                return null;
                            }
                        }
                    }

                    // Delete any choice selected for deletion
                    if (questionnaireQuestion.DetailIdsToDelete != null)
                    {
                        foreach (int questionnaire_question_choice_id in questionnaireQuestion.DetailIdsToDelete)
                        {
                            // Ids that no longer match a choice return null and are skipped.
                            QuestionnaireQuestionChoice choice = GetQuestionnaireQuestionChoise(questionnaire_question_choice_id);

                            if (choice != null)
                            {
                                sqlExecute.Delete<QuestionnaireQuestionChoice>(choice);
                            }
                           
                        }
                    }

                    // Delete any subquestion selected for deletion
                    if (questionnaireQuestion.SubquestionsIDsToDelete != null)
                    {
                        foreach (int subquestion_id in questionnaireQuestion.SubquestionsIDsToDelete)
                        {

                            // The subquestion is deleted through a stub object that carries only
                            // its id.
                            sqlExecute.Delete(new QuestionnaireQuestionSubquestion { subquestion_id = subquestion_id });
                           
                        }
                    }

                    return obj2;
                }

            }
            catch (Exception Ex)
            {
                Data.ErrorHandler.ErrorLog(Ex.Message, "Data:QuestionnaireManager:SaveQuestionnaireQuestion", "");
                return null;
            }

        }

        /// <summary>
        /// Upserts a relation with its choices and applies requested choice deletions, returning
        /// the saved relation or null on rejection or failure. Unlike the question save, it sets
        /// the audit fields itself and calls sqlExecute.UpSert directly.
        /// </summary>
        public QuestionnaireRelation SaveQuestionnaireRelation(QuestionnaireRelation questionnaireRelation, int company_id, int person_id)
        {


            try
            {


                // Same check as for questions: an exactly empty description is rejected, a null
                // one passes.
                if (!(1 == 0 ? false : questionnaireRelation.description != ""))
                {
                    return null;
                }


                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {


                    QuestionnaireRelation obj2 = null;

                    // New relations reset their choice ids to 0 so the choices are inserted as new
                    // rows.
                    if (questionnaireRelation.Choices != null && questionnaireRelation.questionnaire_relationship_id < 1)
                    {
                        foreach (QuestionnaireRelationChoice c in questionnaireRelation.Choices)
                        {
                            c.questionnaire_relationship_choice_id = 0;
                        }
                    }
                    


                    // Creation stamps are set only for new relations; an existing relation keeps
                    // its stored create_date and create_user.
                    if (questionnaireRelation.questionnaire_relationship_id < 1)
                    {
                        questionnaireRelation.create_date = System.DateTime.Now;
                        questionnaireRelation.create_user = person_id;
                    }


                    // Update stamps and company_id are set on every save, using local time from
                    // DateTime.Now.
                    questionnaireRelation.last_update = System.DateTime.Now;
                    questionnaireRelation.last_user = person_id;
                    questionnaireRelation.company_id = company_id;


                    obj2 = sqlExecute.UpSert<QuestionnaireRelation>(questionnaireRelation, null);

                    if (obj2 == null)
                    {
                        return null;
                    }

                    if (questionnaireRelation.Choices != null)
                    {
                        foreach (QuestionnaireRelationChoice c in questionnaireRelation.Choices)
                        {
                            c.questionnaire_id = questionnaireRelation.questionnaire_id;
                            // As with questions, the choices take questionnaire_relationship_id
                            // from the input object after the upsert.
                            c.questionnaire_relationship_id = questionnaireRelation.questionnaire_relationship_id;

                            QuestionnaireRelationChoice choice = SaveQuestionnaireRelationChoice(c, company_id, person_id);

                            if (choice == null)
                            {
                                return null;
                            }
                           
                        }
                    }

                    // Delete any choice selected for deletion
                    if (questionnaireRelation.DetailIdsToDelete != null)
                    {
                        // Choice ids that no longer match a row return null and are skipped.
                        foreach (int questionnaire_relationship_choice_id in questionnaireRelation.DetailIdsToDelete)
                        {
                            QuestionnaireRelationChoice choice = GetQuestionnaireRelationChoice(questionnaire_relationship_choice_id);

                            if (choice != null)
                            {
                                sqlExecute.Delete<QuestionnaireRelationChoice>(choice);
                            }

                        }
                    }

                   

                    return obj2;
                }

            }
            catch (Exception Ex)
            {
                Data.ErrorHandler.ErrorLog(Ex.Message, "Data:QuestionnaireManager:SaveQuestionnaireRelation", "");
                return null;
            }

        }
        /// <summary>
        /// Reads one question choice by its id; returns null when no row matches or on any
        /// exception.
        /// </summary>
        public QuestionnaireQuestionChoice GetQuestionnaireQuestionChoise(int questionnaire_question_choice_id)
        {
            try
            {
                PagingExtender extension = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                        {
                           new FilterNode
                           {
                               key ="questionnaire_question_choice_id",
                               mark ="equals",
                               value =questionnaire_question_choice_id.ToString()
                           }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };


                dynamic result = new System.Dynamic.ExpandoObject();
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    result = sqlExecute.Select<QuestionnaireQuestionChoice>(extension.GetExtender<QuestionnaireQuestionChoice>(dbType.PostgreSQL), false);
                }


                // FirstOrDefault gives null when the filter matched nothing.
                return (result as List<QuestionnaireQuestionChoice>).FirstOrDefault();


            }
            catch (Exception Ex)
            {
                Data.ErrorHandler.ErrorLog(Ex.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestionChoise", questionnaire_question_choice_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Reads one relation choice by its id; returns null when no row matches or on any
        /// exception.
        /// </summary>
        public QuestionnaireRelationChoice GetQuestionnaireRelationChoice(int questionnaire_relationship_choice_id)
        {
            try
            {
                PagingExtender extension = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                        {
                           new FilterNode
                           {
                               key ="questionnaire_relationship_choice_id",
                               mark ="equals",
                               value =questionnaire_relationship_choice_id.ToString()
                           }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };


                dynamic result = new System.Dynamic.ExpandoObject();
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    result = sqlExecute.Select<QuestionnaireRelationChoice>(extension.GetExtender<QuestionnaireRelationChoice>(dbType.PostgreSQL), false);
                }


                return (result as List<QuestionnaireRelationChoice>).FirstOrDefault();


            }
            catch (Exception Ex)
            {
                Data.ErrorHandler.ErrorLog(Ex.Message, "Data:QuestionnaireManager:GetQuestionnaireRelationChoice", questionnaire_relationship_choice_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Assembles the full questionnaire view from the separate getters. There is no catch here;
        /// each getter logs its own failure and returns null, so any of Header, Details, Sections,
        /// Relations, QuestionGroups or PointSystemRules can be null in the result.
        /// </summary>
        public QuestionnaireInfo GetQuestionnaireInfo(int questionnaire_id, string language)
        {
            QuestionnaireInfo obj = new QuestionnaireInfo();
            // language is used only for the header lookup.
            obj.Header = GetQuestionnaireHeader(questionnaire_id, language);

            obj.Details = GetQuestionnaireQuestions(questionnaire_id, false);
            // The delete-id lists start empty so a caller can add ids before sending the object
            // back to be saved.
            obj.DetailIdsToDelete = new List<int>();
            obj.Sections = GetQuestionnaireSections(questionnaire_id);
            obj.SectionIdsToDelete = new List<int>();
            obj.Relations = GetQuestionnaireRelations(questionnaire_id);
            // last_user is copied from the header only when the header loaded; otherwise it keeps
            // the QuestionnaireInfo default.
            if (obj.Header != null)
            {obj.last_user = obj.Header.last_user;}

            obj.QuestionGroups = GetQuestionnaireQuestionGroups(questionnaire_id);

            obj.PointSystemRules = GetQuestionnairePointSystemRules(questionnaire_id);

            return obj;
        }

        /// <summary>
        /// Returns all sections of a questionnaire sorted by order_no, or null on any exception.
        /// </summary>
        public List<QuestionnaireSection> GetQuestionnaireSections(int questionnaire_id)
        {
            try
            {
                PagingExtender extension = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>
                        {
                           new FilterNode
                           {
                               key ="questionnaire_id",
                               mark ="equals",
                               value =questionnaire_id.ToString()
                           }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };


                dynamic result = new System.Dynamic.ExpandoObject();
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    result = sqlExecute.Select<QuestionnaireSection>(extension.GetExtender<QuestionnaireSection>(dbType.PostgreSQL), false);
                }


                // The extender's sort list is empty, so the order_no sort is applied here in
                // memory after loading.
                return (result as List<QuestionnaireSection>).OrderBy(s => s.order_no).ToList();


            }
            catch (Exception Ex)
            {
                Data.ErrorHandler.ErrorLog(Ex.Message, "Data:QuestionnaireManager:GetQuestionnaireSections", questionnaire_id.ToString());
                return null;
            }
        }


    }
}

/*
 * Builds, saves and loads a respondent's answers to a questionnaire. The Initialize methods fill
 * an unsaved answer's Details with empty value rows that match its answer type.
 * SaveQuestionnaireAnswer writes the header first and then its question and relation answers under
 * the header's id. The Create methods resolve target person and store lists and pass them to
 * CreateQuestionnaireAnswerIfNotExist. Each query or save opens its own SQLExecute from
 * ConnectionHelpers.GetConnectionInfo() and disposes it in a using block, so no connection is
 * shared between calls. Most public methods catch exceptions, log them through
 * ErrorHandler.ErrorLog and report failure as false, null or a negative number instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using SELMELIN.Data.Data_Helpers;
using System.Data.SqlClient;
using RestSharp;
using SELMELIN.POCOs;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using SELMELIN.Utilities;
using Npgsql;
using System.Data.Common;


namespace SELMELIN.Data
{
  // Questionnaire methods
  public partial class QuestionnaireManager
  {
    #region Initialize

    /// <summary>
    /// Initialize collection QuestionnaireRelationAnswerValue based on Relation choices
    /// </summary>
    public bool InitializeQRAnswerDetails(QuestionnaireRelationAnswer relationAnswer)
    {
      // An answer that already belongs to a saved questionnaire answer (positive
      // questionnaire_answer_id) keeps its rows, and only unsaved answers are reset. The caller
      // gets false here, just as it does on an error.
      if (relationAnswer.questionnaire_answer_id > 0) return false;
      try {
        //delete all lines
        if (relationAnswer.Details == null)
          relationAnswer.Details = new List<QuestionnaireRelationAnswerValue>();
        // Clear runs even when Details already held rows, so the result depends only on the answer
        // type and the current choices, never on earlier contents.
        relationAnswer.Details.Clear();


        switch (relationAnswer.answer_type_id)
        {

          case PArrays.pAnswerTypes.aShortText:
          case PArrays.pAnswerTypes.aLongText:
          case PArrays.pAnswerTypes.aNumber:
          case PArrays.pAnswerTypes.aDecimal:
            // Free-entry types need no choice, so a single row with choice id 0 and third argument
            // 0 is created as the placeholder for the one entered value.
            relationAnswer.Details.Add(new QuestionnaireRelationAnswerValue(relationAnswer.questionnaire_relation_answer_id, 0, 0)); // just one object of empty answer value
            break;
          // Choice types get one row per relation choice, in the order
          // GetQuestionnaireRelationChoices returns them. For example, a relation with three
          // choices yields three rows, each with its own choice id and third argument 0.
          case PArrays.pAnswerTypes.aRadioButton:
          case PArrays.pAnswerTypes.aCheckbox:
          case PArrays.pAnswerTypes.aMultiChoiceSelect:
            //based on questionnaire_relationship choices (all question choices from the questionnaire)
            relationAnswer.Details.AddRange(GetQuestionnaireRelationChoices(relationAnswer.questionnaire_relation_id).
              Select(x => new QuestionnaireRelationAnswerValue(relationAnswer.questionnaire_relation_answer_id, x.questionnaire_relationship_choice_id, 0)));

            break;
          // Yes/no types carry no choice id. The two rows differ only in the third argument: 1 on
          // the YES row and 2 on the NO row.
          case PArrays.pAnswerTypes.aYesNo:
          case PArrays.pAnswerTypes.aMultiYesNo:

            //YES/NO answer - yes & no
            relationAnswer.Details.Add(new QuestionnaireRelationAnswerValue(relationAnswer.questionnaire_relation_answer_id, 0, 1)); //YES
            relationAnswer.Details.Add(new QuestionnaireRelationAnswerValue(relationAnswer.questionnaire_relation_answer_id, 0, 2));//NO
            break;
          // Likert and date answers add nothing, so after a successful call these types have zero
          // rows in Details.
          case PArrays.pAnswerTypes.aLikert5:
            //likert - left right
            //likert5 - 5 answers left right
            break;
          case PArrays.pAnswerTypes.aLikert7:
            //likert7 - 7 answers left right


            break;
          case PArrays.pAnswerTypes.aDate:
            break;
            //no changes - calendar date 

        }
        
        // True means Details was rebuilt, not that it contains rows.
        return true;
      }
      catch (Exception exc) {
        // Clear has already run, so an exception from the choice lookup can leave Details empty or
        // partly filled when false is returned.
        ErrorHandler.ErrorLog(exc.Message, "Data:QuestionnaireManager:InitializeQQAnswerDetails", "");
        return false;
      }
    }
    /// <summary>
    /// Initialize collection QuestionnaireQuestionAnswerValue based on Question choices
    /// </summary>
    public bool InitializeQQAnswerDetails(SELMELIN.POCOs.ROQuestionnaireQuestionAnswer questAnswer)
    {
      // Same guard as the relation version: question answers attached to a saved header are not
      // rebuilt.
      if (questAnswer.questionnaire_answer_id > 0) return false;
      try
      {
        List<QuestionnaireQuestionSubquestion> subQuestions;

        //delete all lines
        if (questAnswer.Details == null)
          questAnswer.Details = new List<ROQuestionnaireQuestionAnswerValue>();
        questAnswer.Details.Clear();


        switch (questAnswer.answer_type_id) {

          case PArrays.pAnswerTypes.aShortText:
          case PArrays.pAnswerTypes.aLongText:
          case PArrays.pAnswerTypes.aNumber:
          case PArrays.pAnswerTypes.aDecimal:
            // Rows here take two arguments more than relation rows: the fourth receives a
            // subquestion id in the matrix case and the fifth a disabled flag. Free-entry rows set
            // them to 0 and false.
            questAnswer.Details.Add(new ROQuestionnaireQuestionAnswerValue(questAnswer.questionnaire_question_answer_id, 0, 0, 0, false)); // just one object of empty answer value
            break;
          // Each choice's is_disabled flag is copied onto its row, so disabled choices still get a
          // row but carry the flag.
          case PArrays.pAnswerTypes.aRadioButton:
          case PArrays.pAnswerTypes.aCheckbox:
          case PArrays.pAnswerTypes.aMultiChoiceSelect:
            //based on questionnaire_question choices (all question choices from the questionnaire)

            questAnswer.Details.AddRange(GetQuestionnaireQuestionChoices(questAnswer.questionnaire_question_id)
              .Select(x => new ROQuestionnaireQuestionAnswerValue(questAnswer.questionnaire_question_answer_id, x.questionnaire_question_choice_id, 0, 0, x.is_disabled)));

            break;
          case PArrays.pAnswerTypes.aYesNo:
          case PArrays.pAnswerTypes.aMultiYesNo:
            //YES/NO answer - yes & no
            questAnswer.Details.Add(new ROQuestionnaireQuestionAnswerValue(questAnswer.questionnaire_question_answer_id, 0, 1, 0, false)); //YES
            questAnswer.Details.Add(new ROQuestionnaireQuestionAnswerValue(questAnswer.questionnaire_question_answer_id, 0, 2, 0, false));//NO
            break;
          case PArrays.pAnswerTypes.aLikert5:
            //likert - left right
            //likert5 - 5 answers left right
            break;
          case PArrays.pAnswerTypes.aLikert7:
            //likert7 - 7 answers left right


            break;
          // Matrix answers get one row per choice and subquestion pair, with choices as the outer
          // loop. For example, 3 choices and 4 subquestions give 12 rows: choice 1 with
          // subquestions 1 to 4, then choice 2, and so on.
          case PArrays.pAnswerTypes.aMatrix:
            //matrix is slider + inner-quest

            List<QuestionnaireQuestionChoice> choices = GetQuestionnaireQuestionChoices(questAnswer.questionnaire_question_id);
            subQuestions = GetQuestionnaireQuestionSubquestions(questAnswer.questionnaire_question_id);

            // If either list is null or empty, no rows are added and the method still returns
            // true.
            if (choices != null && choices.Count > 0 && subQuestions != null && subQuestions.Count > 0)
              choices.ForEach(ch => { subQuestions.ForEach(subq => { questAnswer.Details.Add(new ROQuestionnaireQuestionAnswerValue(questAnswer.questionnaire_question_answer_id, ch.questionnaire_question_choice_id, 0, subq.subquestion_id, false)); }); });
            break;
          case PArrays.pAnswerTypes.aDate:
            break;
            //no changes - calendar date 

        }
        return true;
      }
      catch (Exception exc) {
        ErrorHandler.ErrorLog(exc.Message, "Data:QuestionnaireManager:InitializeQQAnswerDetails", "");
        return false;
      }
    }
    /// <summary>
    /// Initialize collection ROQuestionnaireRelationAnswerValue based on Relation choices
    /// </summary>
    public bool InitializeQRAnswerDetails(SELMELIN.POCOs.ROQuestionnaireRelationAnswer relationAnswer) {
      // Same steps as the first InitializeQRAnswerDetails, applied to
      // ROQuestionnaireRelationAnswer and its ROQuestionnaireRelationAnswerValue rows. Keeping the
      // rows the two overloads build identical requires changing both.
      if (relationAnswer.questionnaire_answer_id > 0) return false;
      try {
        //delete all lines
        if (relationAnswer.Details == null)
          relationAnswer.Details = new List<ROQuestionnaireRelationAnswerValue>();
        relationAnswer.Details.Clear();


        switch (relationAnswer.answer_type_id) {

          case PArrays.pAnswerTypes.aShortText:
          case PArrays.pAnswerTypes.aLongText:
          case PArrays.pAnswerTypes.aNumber:
          case PArrays.pAnswerTypes.aDecimal:
            relationAnswer.Details.Add(new ROQuestionnaireRelationAnswerValue(relationAnswer.questionnaire_relation_answer_id, 0, 0)); // just one object of empty answer value
            break;
          case PArrays.pAnswerTypes.aRadioButton:
          case PArrays.pAnswerTypes.aCheckbox:
          case PArrays.pAnswerTypes.aMultiChoiceSelect:
            //based on questionnaire_relationship choices (all question choices from the questionnaire)
            relationAnswer.Details.AddRange(GetQuestionnaireRelationChoices(relationAnswer.questionnaire_relation_id).
              Select(x => new ROQuestionnaireRelationAnswerValue(relationAnswer.questionnaire_relation_answer_id, x.questionnaire_relationship_choice_id, 0)));

            break;
          case PArrays.pAnswerTypes.aYesNo:
          case PArrays.pAnswerTypes.aMultiYesNo:

            //YES/NO answer - yes & no
            relationAnswer.Details.Add(new ROQuestionnaireRelationAnswerValue(relationAnswer.questionnaire_relation_answer_id, 0, 1)); //YES
            relationAnswer.Details.Add(new ROQuestionnaireRelationAnswerValue(relationAnswer.questionnaire_relation_answer_id, 0, 2));//NO
            break;
          case PArrays.pAnswerTypes.aLikert5:
            //likert - left right
            //likert5 - 5 answers left right
            break;
          case PArrays.pAnswerTypes.aLikert7:
            //likert7 - 7 answers left right


            break;
          case PArrays.pAnswerTypes.aDate:
            break;
            //no changes - calendar date 

        }

        return true;
      }
      catch (Exception exc) {
        ErrorHandler.ErrorLog(exc.Message, "Data:QuestionnaireManager:InitializeQQAnswerDetails", "");
        return false;
      }
    }

    #endregion Initialize


    #region Save and helpers

    /// <summary>
    /// Saves only the header. For an existing header it first recomputes confirmed_questions in the
    /// database. company_id is overwritten with the caller's value before anything is read or
    /// written.
    /// </summary>
    public QuestionnaireAnswer SaveQuestionnaireAnswerHeader(QuestionnaireAnswer ansHead, int company_id, int person_id) {
      try {

        using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
        {
          ansHead.company_id = company_id;

          //update confirmed questions
          if (ansHead.questionnaire_answer_id > 0) {

            // For an existing header, one UPDATE counts this answer's confirmed question answer
            // rows, stores that count and returns it through the PostgreSQL RETURNING clause. The
            // company_id condition limits the update to the caller's company.
            string sql = string.Format(
            @"UPDATE questionnaire_answer
									SET confirmed_questions = ( select count(questionnaire_answer_id) from questionnaire_question_answer where questionnaire_answer_id = {0} AND confirmed )
									where questionnaire_answer_id = {0} AND company_id={1} RETURNING confirmed_questions;",
                ansHead.questionnaire_answer_id,
                ansHead.company_id);

            // The count read back is copied onto the header, so the following UpSert writes the
            // same value rather than a stale one from the client.
            ansHead.confirmed_questions = db.Query<int>(sql)[0];
          }

          // A null from UpSert is treated as a failed save and reported as null. Otherwise the
          // same ansHead instance is returned, not UpSert's result.
          if (QuestionnaireAnswer.UpSert<QuestionnaireAnswer>(db, person_id, company_id, ansHead) == null) return null;

          return ansHead;
        }
      }
      catch (Exception e) {
        ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:SaveQuestionnaireAnswerHeader", "");
        return null;
      }


    }


    public QuestionnaireAnswerInfo SaveQuestionnaireAnswer(QuestionnaireAnswerInfo answer, int company_id, int person_id)
    {
      try
      {

        // The id from before saving tells whether the answer existed. Deletions below only run
        // when oldID is not 0, because a new answer has no stored rows to delete.
        int oldID = answer.QuestionnaireAnswer.questionnaire_answer_id;
        answer.QuestionnaireAnswer.company_id = company_id;
        //count questions of answer
        answer.QuestionnaireAnswer.total_questions = answer.QuestionAnswers.Count();
        // Both counts come from the in-memory list, not the database. For example, 10 question
        // answers with 7 confirmed give total 10 and confirmed 7, and the answer is not finished.
        answer.QuestionnaireAnswer.confirmed_questions = answer.QuestionAnswers.Count(x => x.confirmed == true);
        //finished all questions
        if (answer.QuestionnaireAnswer.date_finished == null && answer.QuestionnaireAnswer.total_questions == answer.QuestionnaireAnswer.confirmed_questions)
        {
          // Finishing happens only once: when date_finished is still null and every question is
          // confirmed, finished is set and the time is stamped. A later save keeps the original
          // date. With zero questions, 0 equals 0, so the answer also finishes.
          answer.QuestionnaireAnswer.finished = true;
          answer.QuestionnaireAnswer.date_finished = DateTime.Now;
        }

        //save answer header
        answer.QuestionnaireAnswer.last_update = DateTime.Now;
        // last_user is only overwritten for a positive person id, so a save with person_id 0 keeps
        // the previous value.
        if (person_id > 0)
        answer.QuestionnaireAnswer.last_user = person_id;

        QuestionnaireAnswer savedAnswer = null;
        using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
        {
          // The header is saved on its own connection, which is disposed before any details are
          // written. The children below take their parent id from savedAnswer, not from the input
          // header.
          if ((savedAnswer = QuestionnaireAnswer.UpSert<QuestionnaireAnswer>(db, person_id, company_id, answer.QuestionnaireAnswer)) == null)
            return null;
        }

        //save answer details
        foreach (var questionAns in answer.QuestionAnswers)
        {
          // Each child is written by its own call. If one returns null, the method returns null at
          // once, and earlier writes in this method, such as the header, are not undone here.
          questionAns.questionnaire_answer_id = savedAnswer.questionnaire_answer_id;
          if (SaveQuestionnaireQuestionAnswer(questionAns, company_id, person_id) == null)
            return null;
        }

        foreach (var relationAns in answer.RelationAnswers)
        {
          relationAns.questionnaire_answer_id = savedAnswer.questionnaire_answer_id;
          if (SaveQuestionnaireRelationAnswer(relationAns, company_id, person_id) == null)
            return null;
        }


        //delete question answer
        if (oldID != 0 && answer.QuestionIdsToDelete != null)
        {
          // An id is deleted only when its loaded row belongs to this same answer. Ids that no
          // longer exist (null), or that point at another answer, are skipped without error.
          foreach (int questAnsID in answer.QuestionIdsToDelete)
          {
            QuestionnaireQuestionAnswer qAns = GetQuestionnaireQuestionAnswer(questAnsID);
            if (qAns != null && qAns.questionnaire_answer_id == savedAnswer.questionnaire_answer_id)
              DeleteQuestionnaireQuestionAnswer(qAns);
          }
        }


        //delete relation answer
        if (oldID != 0 && answer.RelationIdsToDelete != null)
        {
          foreach (int relAnsID in answer.RelationIdsToDelete)
          {
            // Same ownership check as above, applied to relation answers.
            QuestionnaireRelationAnswer qrAns = GetQuestionnaireRelationAnswer(relAnsID);
            if (qrAns != null && qrAns.questionnaire_answer_id == savedAnswer.questionnaire_answer_id)
              DeleteQuestionnaireRelationAnswer(qrAns);
          }
        }


        //update task status to Completed on finish
        if (answer.QuestionnaireAnswer.finished && answer.QuestionnaireAnswer.answer_for_company_task_id > 0)
          UpdateCompanyTaskStatusFromAnswerCompletion(answer.QuestionnaireAnswer.questionnaire_answer_id);


        // A finished answer with a positive answer_for_company_task_id triggers the task status
        // update just above. The caller's own object is returned, not savedAnswer.
        return answer;




      }
      catch (Exception e)
      {
        ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:SaveQuestionnaireAnswer", "");
        return null;
      }


    }


    /// <summary>
    /// One UPDATE finds the task through the answer's answer_for_company_task_id and sets
    /// completion_number to 100. Tasks with requires_review get ToReview, and all others get
    /// Completed. If the answer has no task id, the subquery yields NULL and no row matches. The
    /// method returns true whenever it returns; exceptions are not caught here and reach the
    /// caller, which in SaveQuestionnaireAnswer is its catch block.
    /// </summary>
    public bool UpdateCompanyTaskStatusFromAnswerCompletion(int questAnswerID)
    {
      string sql = string.Format(
     @"UPDATE company_task
										SET status = CASE WHEN requires_review THEN {1} ELSE {2} END,
											completion_number = 100
											WHERE task_id= (select answer_for_company_task_id
															from questionnaire_answer
															where questionnaire_answer_id={0});", questAnswerID, PArrays.TaskStatuses.ToReview, PArrays.TaskStatuses.Completed);

      using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
      {
        db.NonQuery(sql);
      }

      return true;
    }

    /// <summary>
    /// Sets the status on the tasks the answer points to, limited to the given company. The IN form
    /// matches nothing when the subquery returns no row. Like the completion update, it returns
    /// true whenever it returns and lets exceptions reach the caller.
    /// </summary>
    public bool UpdateCompanyTaskStatusOnAnswerStart(int questAnswerID, int companyID)
    {
      string sql = string.Format(
     @"UPDATE company_task
										SET status = {0}
											WHERE company_id = {1} AND task_id in (SELECT answer_for_company_task_id
															FROM questionnaire_answer
															WHERE questionnaire_answer_id = {2});", 40, companyID.ToString(), questAnswerID);

      using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
      {
        db.NonQuery(sql);
      }
      return true;
    }

    #endregion Save and helpers

    #region Filler

    /// <summary>
    /// Loads the header first, then the question answers and relation answers stored under that
    /// header's id.
    /// </summary>
    public QuestionnaireAnswerInfo GetQuestionnaireAnswerInfo(int questionnaire_answer_id, bool finished = false)
    {
      try
      {
        QuestionnaireAnswerInfo AnsInfo = new QuestionnaireAnswerInfo();
        //header
        AnsInfo.QuestionnaireAnswer = GetQuestionnaireAnswer(questionnaire_answer_id);
        // If the header is not found, QuestionAnswers stays an empty list and RelationAnswers
        // keeps its initial value. The object is returned with a null header rather than as null.
        AnsInfo.QuestionAnswers = new List<QuestionnaireQuestionAnswer>();

        if (AnsInfo.QuestionnaireAnswer != null)
        {
          AnsInfo.QuestionAnswers = GetQuestionnaireQuestionAnswerInfo(AnsInfo.QuestionnaireAnswer.questionnaire_answer_id);
        }
          
        if (AnsInfo.QuestionnaireAnswer != null)
      {
          AnsInfo.RelationAnswers = GetQuestionnaireRelationAnswerInfo(AnsInfo.QuestionnaireAnswer.questionnaire_answer_id);
      }


        return AnsInfo;
      }
      catch (Exception e)
      {
        ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireAnswerInfo", questionnaire_answer_id.ToString());
        return null;

      }


    }

   
    /// <summary>
    /// Returns the first answer id from GetQuestionnaireAnswers for the company, -1 when that list
    /// is empty and -2 after a logged exception. Callers can therefore tell "none found" apart from
    /// a failure.
    /// </summary>
    public int GetQuestionnaireAnswerByStoreID(int company_id, int person_id, int store_id)
    {
      try
      {
        List<QuestionnaireAnswer> allAns = GetQuestionnaireAnswers(company_id);
        if (allAns.Count() > 0)
          return allAns.FirstOrDefault().questionnaire_answer_id;

        return (-1);
      }
      catch (Exception exc)
      {
        ErrorHandler.ErrorLog(exc.Message, "Data:QuestionnaireManager:GetQuestionnaireAnswerByStoreID", store_id.ToString());
        return (-2);
      }
    }
    #endregion Filler

   
    #region Create


    /// <summary>
    /// Counts the questionnaire's answers that have a positive questionnaire_iteration and reads
    /// the single COUNT row with First(). Exceptions are not caught here.
    /// </summary>
    public int CountAnswersWithIteration(int questID)
    {
      string sqlCount = string.Format(@"select count(*) from questionnaire_answer where questionnaire_id = {0} AND questionnaire_iteration > 0;", questID);

      using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
      {
        return db.Query<int>(sqlCount).First();
      }
    }


    /// <summary>
    /// Counts the questionnaire's answers still marked finished = false. As with the iteration
    /// count, errors propagate to the caller.
    /// </summary>
    public int CountUnfinishedAnswersByQuestionnaireID(int questID)
    {
      string sqlCount = string.Format(@"select count(*) from questionnaire_answer where questionnaire_id = {0} AND finished = false;", questID);

      using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
      {
        return db.Query<int>(sqlCount).First();
      }
    }

    //Company admin view in list all answer - grid
    public List<QuestionnaireAnswer> GetQuestionnaireAnswersByQuestionnaireID(int questionnaire_id)
    {
      try
      {
        // The paging request asks for page index 0 with size 10, filtered on questionnaire_id
        // equal to the given id. The SortNode is built with desc, but the initializer then sets
        // its order to asc.
        PagingExtender paging = new PagingExtender()
        {
          totalPages = 1,
          totalRows = 1,
          pageIndex = 0,
          pageSize = 10,
          filter = new List<FilterNode>() {
            new FilterNode(
            "","","",""){key="questionnaire_id",mark="equals",value=questionnaire_id.ToString()}},
          sort = new List<SortNode>() { new SortNode("", Binarytree.Data.Enums.dbSortDirection.desc)
          {
            key = "questionnaire_answer_id",
            order = Binarytree.Data.Enums.dbSortDirection.asc
          }},
          quickFilter = new List<FilterNode>() { }

        };

        dynamic result = new System.Dynamic.ExpandoObject();
        using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
        {
            result = db.Select<QuestionnaireAnswer>(paging.GetExtender<QuestionnaireAnswer>(Binarytree.Data.Enums.dbType.PostgreSQL));
        }

          // Whatever order the database returns, the list is re-sorted here so the highest ids
          // come first. For example, ids 3, 7, 5 come back as 7, 5, 3.
          return (result as List<QuestionnaireAnswer>).OrderByDescending(s => s.questionnaire_answer_id).ToList();
        


      }
      catch (Exception e)
      {
        ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireAnswersByQuestionnaireID", questionnaire_id.ToString());
        return null;

      }
    }

    //Company users create answer 
      public bool CreateQuestionnaireAnswers(SELMELIN.POCOs.QuestionnaireInfo questionnaire, int person_id, int company_id, int quest_iteration)
      {
        try
        {
          List<int> targetPersonsIds = new List<int>();
          List<int> targetStoresIds = new List<int>();

          // target and target_stores are comma-separated strings split into lists for
          // GetTargetPersonsAndStores, which fills the two id lists through out parameters. A
          // false from it ends the call with false, and a null string makes Split throw, which is
          // logged and returns false.
          if (!GetTargetPersonsAndStores(questionnaire.Header.target.Split(',').ToList(), questionnaire.Header.target_stores.Split(',').ToList(), company_id, out targetPersonsIds, out targetStoresIds))
            return false;


          int CreatedAnswersCount = 0;
          // The resolved person and store ids and the iteration go to
          // CreateQuestionnaireAnswerIfNotExist. The created count it reports is not kept by this
          // overload.
          return CreateQuestionnaireAnswerIfNotExist(questionnaire, targetPersonsIds, targetStoresIds, person_id, out CreatedAnswersCount, quest_iteration);



        }
        catch (Exception e)
        {
          ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:CreateQuestionnaireAnswers", "");
          return false;
        }
      }

    //Manager users create answer for specific target person/store
    public bool CreateQuestionnaireAnswers(SELMELIN.POCOs.QuestionnaireAnswerAddInfo answerAddInfo, string language, int person_id)
    {
      try
      {
        List<int> targetPersonsIds = new List<int>();
        List<int> targetStoresIds = new List<int>();
        List<int> answerPersonIds = new List<int>();
        List<int> answerStoreIds = new List<int>();

        SELMELIN.POCOs.QuestionnaireInfo questionnaire = GetQuestionnaireInfo(answerAddInfo.questionnaire_id, language);
        // Each entry is appended to the header's target string, and the characters after its first
        // two are parsed as a person id. For example, "ab15" adds ",ab15" to target and 15 to
        // answerPersonIds. An entry that is too short or not numeric makes Substring or int.Parse
        // throw, which is logged and returns false.
        foreach (string v in answerAddInfo.targetList)
        {
          questionnaire.Header.target += "," + v;
          answerPersonIds.Add(int.Parse(v.Substring(2)));
        }
        

        foreach (string v in answerAddInfo.target_storesList)
        {
          // Store entries follow the same rule, feeding target_stores and answerStoreIds.
          questionnaire.Header.target_stores += "," + v;
          answerStoreIds.Add(int.Parse(v.Substring(2)));
        }

        // The outcome of this check gates the call, while answer creation below uses only the ids
        // parsed from this request.
        if (!GetTargetPersonsAndStores(questionnaire.Header.target.Split(',').ToList(), questionnaire.Header.target_stores.Split(',').ToList(), answerAddInfo.company_id, out targetPersonsIds, out targetStoresIds))
          return false;

        //solve save + finished issue
        using (var db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
        {
          // The header, now holding the extended target strings, is written back before any
          // answers are created.
          QuestionnaireAnswer.UpSert<SELMELIN.POCOs.Questionnaire>(db, person_id, questionnaire.company_id, questionnaire.Header);
        }

        int CreatedAnswersCount = 0;
        bool result = CreateQuestionnaireAnswerIfNotExist(questionnaire, answerPersonIds, answerStoreIds, person_id, out CreatedAnswersCount, answerAddInfo.target_iteration);
        // The number of answers created is copied onto the request object so the caller can read
        // it after the call.
        answerAddInfo.CreatedAnswersCount = CreatedAnswersCount;
        return result;
      }
      catch (Exception e)
      {
        ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:CreateQuestionnaireAnswers", "");
        return false;
      }
    }

    #endregion Create
  }
}

/*
 * Updates questionnaire records and their answers for completion limits, schedules and submission,
 * and derives section numbering. The section methods walk the tree from a level's nodes down
 * through allNodes: one pass sets depth and a sortable order number, and a later pass builds
 * dotted codes from those depths. CheckCompletionLimitDays only previews what
 * UpdateCompletionLimitDays would do to the status, without saving anything.
 * UpdateCompletionLimitDays then saves the new limit, end date and status, and extends or closes
 * the answer rows to match. SubmitQuestionnaire checks the questionnaire and its targets before
 * handing off to SaveQuestionnaire.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;

using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;

using SELMELIN.Utilities;
using SELMELIN.Data.Entity;
using SELMELIN.Data;
using SELMELIN.Data.Data_Helpers;


namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        /// <summary>Set the depth and linear rendering order of the sections</summary>
        /// <param name="iterationNodes">Nodes of the current iteration</param>
        /// <param name="allNodes">Nodes of whole tree</param>
        /// <param name="iterationDepth">Current iteration</param>
        public void SetSectionNumberingAndLinearRenderingOrder(List<QuestionnaireSection> iterationNodes, List<QuestionnaireSection> allNodes, int iterationDepth)
        {
            // Siblings are numbered in order_no order, so position i follows that sort and not the
            // order of the list passed in.
            List<QuestionnaireSection> nodes = iterationNodes.OrderBy(s => s.order_no).ToList();
            int depth = iterationDepth;

            for (int i = 0; i < nodes.Count; i++)
            {
                QuestionnaireSection currentSection = nodes[i];
                currentSection.depth = depth;

                // Each depth owns one decimal place of the number, 10^(12-depth), and the sibling
                // position is multiplied into it. For example, the second root gets 2×10^12, and
                // its first child at depth 1 gets 10^11 + 2×10^12 = 2.1×10^12, so a plain numeric
                // sort lists parents before their children.
                currentSection.linear_render_order_no = (long)Math.Pow(10, 12 - depth) * (i + 1);

                // The parent is always handled before its children, because the recursion below
                // runs only after this node's own number is set. A node with no parent in
                // allNodes, such as a root, keeps only its own part.
                QuestionnaireSection parent = allNodes.Where(s => s.questionnaire_section_id == currentSection.parent_section_id).FirstOrDefault();

                if (parent != null)
                {
                    currentSection.linear_render_order_no += parent.linear_render_order_no;
                }

                // Children are found by scanning allNodes on every call, so the whole tree must be
                // present in allNodes. A leaf yields an empty list, and the recursive call then
                // does nothing.
                List<QuestionnaireSection> newIterationNodes = allNodes.Where(s => s.parent_section_id == currentSection.questionnaire_section_id).ToList();

                SetSectionNumberingAndLinearRenderingOrder(newIterationNodes, allNodes, depth + 1);
            }
        }

        /// <summary>Set the section number according to their depth</summary>
        /// <param name="iterationNodes">Nodes of the current iteration</param>
        /// <param name="allNodes">Nodes of whole tree</param>
        public void SetSectionNumbering(List<QuestionnaireSection> iterationNodes, List<QuestionnaireSection> allNodes)
        {
            // Unlike the method above, this keeps the order of the list as given. The depth field
            // must already be set, because the check below reads it rather than tracking the
            // recursion level.
            for (int i = 0; i < iterationNodes.Count; i++)
            {
                QuestionnaireSection currentSection = iterationNodes[i];

                // Roots get "1", "2" and so on. A child gets its parent's code, a dot and its
                // position, so the first child of root 2 becomes "2.1".
                if (currentSection.depth == 0)
                    currentSection.sectionCode = (i + 1).ToString();
                else
                {
                    QuestionnaireSection parent = allNodes.Where(s => s.questionnaire_section_id == currentSection.parent_section_id).FirstOrDefault();

                    // When no parent is found, sectionCode is left at whatever value it already
                    // had.
                    if (parent != null)
                        currentSection.sectionCode = parent.sectionCode + "." + (i + 1).ToString();
                }

                List<QuestionnaireSection> newIterationNodes = allNodes.Where(s => s.parent_section_id == currentSection.questionnaire_section_id).ToList();
                // The parent's code is assigned before this call, so children can build on it.
                SetSectionNumbering(newIterationNodes, allNodes);
            }

        }

        /// <summary>
        /// This function checks if current date is bigger than or equal to start date + new completion limit days
        /// </summary>
        public QuestionnaireUpdatableFields CheckCompletionLimitDays(QuestionnaireUpdatableFields data, int person_id)
        {
            // Any exception returns null, including a non-numeric completion_days_limit that makes
            // int.Parse throw, so callers must treat null as failure.
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    PagingExtender ext = new PagingExtender()
                    {
                        totalPages = 1,
                        totalRows = 1,
                        pageIndex = 0,
                        pageSize = 10,
                        filter = new List<FilterNode>() {

                            new FilterNode() {
                                key = "questionnaire_id",
                                mark = "equals",
                                value = data.questionnaire_id.ToString()
                        }
                        },
                        sort = new List<SortNode>(),
                        quickFilter = new List<FilterNode>()
                    };

                    // Only the first row of the page is read, filtered by questionnaire_id.
                    Questionnaire QuestionnaireObj = exec.Select<Questionnaire>(ext.GetExtender<Questionnaire>(), false)[0];

                    // The new expiry is counted from start_date. For example, start 10 days ago
                    // with a new limit of 5 gives an expiry 5 days ago.
                    DateTime expireDate = QuestionnaireObj.start_date.AddDays(int.Parse(data.completion_days_limit));

                    // Shortening the limit can only close the questionnaire, and only when the new
                    // expiry is already before today. With the example above, going from 30 to 5
                    // days asks for confirmation to close.
                    if (QuestionnaireObj.completion_days_limit > int.Parse(data.completion_days_limit))
                    {
                        if (expireDate < DateTime.Now.Date)
                        {

                            data.validation_question = "The questionnaire will be closed. Are you sure you want to proceed?";

                            return data;
                        }
                    }
                    else if (QuestionnaireObj.status == (int)Enums.QuestionnaireStatusDescr.Closed)
                    {
                        if (expireDate >= DateTime.Now.Date)
                        {
                            data.validation_question = "The questionnaire will be opened again. Are you sure you want to proceed?";

                            return data;
                        }
                    }

                    // "OK" means the status will not change, so callers can go ahead without
                    // asking.
                    data.validation_question = "OK";

                    return data;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// This function updates the completion limit days for the questionnaire
        /// </summary>
        public QuestionnaireUpdatableFields UpdateCompletionLimitDays(QuestionnaireUpdatableFields data, int person_id)
        {
            // Like the check method, a parse failure or any other exception returns null before
            // anything is written.
            try
            {
                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    PagingExtender ext = new PagingExtender()
                    {
                        totalPages = 1,
                        totalRows = 1,
                        pageIndex = 0,
                        pageSize = 10,
                        filter = new List<FilterNode>() {

                            new FilterNode() {
                                key = "questionnaire_id",
                                mark = "equals",
                                value = data.questionnaire_id.ToString()
                        }
                        },
                        sort = new List<SortNode>(),
                        quickFilter = new List<FilterNode>()
                    };

                    Questionnaire questionnaire = exec.Select<Questionnaire>(ext.GetExtender<Questionnaire>(), false)[0];

                    // The expiry here comes from start_date even for recurring questionnaires,
                    // while end_date below may be based on the last recurrence.
                    DateTime expireDate = questionnaire.start_date.AddDays(int.Parse(data.completion_days_limit));

                    #region reopen and close logic
                    if (questionnaire.completion_days_limit > int.Parse(data.completion_days_limit))
                    {
                        if (expireDate < DateTime.Now.Date)
                        {
                            questionnaire.status = (int)Enums.QuestionnaireStatusDescr.Closed;
                        }
                    }
                    else if (questionnaire.status == (int)Enums.QuestionnaireStatusDescr.Closed)
                    {
                        // An equal or longer limit reopens a closed questionnaire as Published (40)
                        // only when the new expiry has not passed.
                        if (expireDate >= DateTime.Now.Date)
                            questionnaire.status = (int)Enums.QuestionnaireStatusDescr.Published;
                    }
                    #endregion

                    // end_date is worked out from the limit just stored. When republishing is
                    // scheduled and a recurrence exists, it counts from last_recurrence_at. For
                    // example, a recurrence 3 days ago with a limit of 7 gives an end date 4 days
                    // from now.
                    questionnaire.completion_days_limit = int.Parse(data.completion_days_limit);
                    if (questionnaire.last_recurrence_at.HasValue && questionnaire.scheduled_republish)
                    {
                        questionnaire.end_date = questionnaire.last_recurrence_at.Value.AddDays(questionnaire.completion_days_limit);
                    }
                    else
                    {
                        questionnaire.end_date = questionnaire.start_date.AddDays(questionnaire.completion_days_limit);
                    }

                    // The returned data carries the status code and its text so the caller can
                    // show the result without reloading.
                    data.questionnaire_status = questionnaire.status;
                    data.status_descr = GetQuestionnaireStatusDescriptionByID(questionnaire.status);

                    questionnaire.last_user = person_id;
                    // The date and the time of day are stored in two separate fields.
                    questionnaire.last_update = DateTime.Now.Date;
                    questionnaire.last_time = DateTime.Now.TimeOfDay;

                    // Answers are touched only after the questionnaire upsert returns a record. If
                    // it returns null, the data is still returned, but the answer rows keep their
                    // old dates.
                    questionnaire = exec.UpSert<Questionnaire>(questionnaire);

                    if (questionnaire != null)
                    {
                        // Extending runs whenever the saved status is Published, not only when
                        // this call reopened it, so every limit change on a live questionnaire
                        // moves its answers' end dates.
                        if (questionnaire.status == (int)Enums.QuestionnaireStatusDescr.Published)
                        {
                            ExtendQuestionnaireAnswersByQuestionnaireID(questionnaire.questionnaire_id, questionnaire.end_date);
                        }
                        else
                        {
                            if (questionnaire.status == (int)Enums.QuestionnaireStatusDescr.Closed)
                            {
                                CloseQuestionnaireAnswersByQuestionnaireID(questionnaire.questionnaire_id, questionnaire.end_date);
                            }
                        }
                    }

                    return data;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool ExtendQuestionnaireAnswersByQuestionnaireID(int questID, DateTime endDate)
        {

            try
            {
                // The date is written with the same dd/MM/yyyy pattern that to_date parses, so the
                // two must be changed together. finished is recomputed per row and becomes true
                // only when every question is confirmed.
                string query = string.Format(@"UPDATE questionnaire_answer
                                                SET end_date=to_date('{0}','dd/MM/yyyy')
                                                ,last_update = CURRENT_DATE
                                                ,finished=
                                                case when confirmed_questions=total_questions
                                                then true
                                                else false
                                                end
                                                where questionnaire_id ={1}", endDate.ToString("dd/MM/yyyy"), questID);

                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    // Returns true when the query call gives back a non-null result. Any exception
                    // is logged and gives false.
                    return exec.Query<int>(query) != null;

                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:ExtendQuestionnaireAnswersByQuestionnaireID", "QuestID: " + questID.ToString() + " |EndDate: " + endDate.ToString("yyyy/MM/dd"));
                return false;
            }
        }

        public bool CloseQuestionnaireAnswersByQuestionnaireID(int questID, DateTime endDate)
        {
            try
            {
                // Closing sets the same end date but marks every answer row of the questionnaire
                // as finished, whatever its progress.
                string query = string.Format(@"UPDATE questionnaire_answer SET end_date=to_date('{0}','dd/MM/yyyy'),finished=true, last_update = CURRENT_DATE
                                                where questionnaire_id ={1}", endDate.ToString("dd/MM/yyyy"), questID);


                using (SQLExecute exec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {

                    // Success is judged as in the extend method: a non-null query result means
                    // true, and a logged exception means false.
                    return exec.Query<int>(query) != null;

                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:CloseQuestionnaireAnswersByQuestionnaireID", "QuestID: " + questID.ToString() + " |EndDate: " + endDate.ToString("yyyy/MM/dd"));
                return false;
            }
        }

        /// <summary>
        /// Exceptions are not caught here and go to the caller.
        /// </summary>
        public QuestionnaireUpdatableScheduleInfo UpdateScheduleInfo(QuestionnaireUpdatableScheduleInfo data)
        {
            PagingExtender ext = new PagingExtender()
            {
                totalPages = 1,
                totalRows = 1,
                pageIndex = 0,
                pageSize = 10,
                filter = new List<FilterNode>() {

                            new FilterNode() {
                                key = "questionnaire_id",
                                mark = "equals",
                                value = data.questionnaire_id.ToString()
                        }
                        },
                sort = new List<SortNode>(),
                quickFilter = new List<FilterNode>()
            };

            Questionnaire Quest = null;

            using (SQLExecute sqlExec = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                // The true flag makes Select return a single Questionnaire here, rather than the
                // list indexed in the methods above.
                Quest = sqlExec.Select<Questionnaire>(ext.GetExtender<Questionnaire>(), true);

                // Booleans to check in which case we are
                bool regularToRecurring = data.scheduled_republish && Quest.schedule_attached == 0;
                bool recurringToRegular = !data.scheduled_republish && Quest.schedule_attached != 0;
                bool recurringToRecurring = data.scheduled_republish && Quest.schedule_attached != 0;

                // If the questionnaire is already scheduled, disable it
                if (recurringToRegular)
                {
                    HandleScheduleRemoval(Quest.questionnaire_id);
                }
                else if (regularToRecurring)
                {
                    HandleNewScheduleAttached(Quest.questionnaire_id, data.schedule_attached, data);
                }
                else if (recurringToRecurring)
                {
                    // The old schedule id is passed from the stored record, which is why the
                    // handlers must run before Quest is overwritten below.
                    HandleScheduleReplacement(Quest.questionnaire_id, data.schedule_attached, Quest.schedule_attached, data.last_recurrence_at);
                }

                // Update the questionnaire record
                Quest.scheduled_republish = data.scheduled_republish;
                Quest.schedule_attached = data.schedule_attached;
                Quest.last_recurrence_at = data.last_recurrence_at;
                Quest.last_update = DateTime.Now;
                Quest.last_time = DateTime.Now.TimeOfDay;

                // The upserted record is assigned but not returned; the caller gets back the input
                // data unchanged.
                Quest = sqlExec.UpSert<Questionnaire>(Quest);

                return data;
            }
        }

        /**
         * Possible return values :
         * Template,
         * Draft,
         * Queued,
         * Pending,
         * Closed,
         * Published
         */
        public string GetQuestionnaireStatusDescriptionByID(int status_ID)
        {
            // The status codes run 1, 10, 15, 20, 30 and 40. For example, 40 returns "Published",
            // and any other code returns an empty string.
            switch (status_ID)
            {
                case 1:
                    return "Template";
                case 10:
                    return "Draft";
                case 15:
                    return "Queued";
                case 20:
                    return "Pending";
                case 30:
                    return "Closed";
                case 40:
                    return "Published";
                default:
                    return "";

            }
        }

        /// <summary>
        /// Negative section ids stand for sections created on the client. For example, clientID -3
        /// with dbID 57 moves every question in section -3 to section 57. A clientID of zero or
        /// more changes nothing.
        /// </summary>
        public void setSectionIdsToQuestions(int clientID, int dbID, List<QuestionnaireQuestion> destQuests)
        {
            // when clientID is negative => its a new section => assign the new section (dbID) to its questions
            if (clientID < 0)
            {
                foreach (var quest in destQuests.Where(q => q.questionnaire_section_id == clientID))
                {
                    quest.questionnaire_section_id = dbID;
                }
            }
        }

        /**
         * Return Boolean value if valid: true
         */
        public bool ValidateTargets(QuestionnaireInfo questionnaireInfo, int company_id)
        {
            // The company_id used for targets comes from the questionnaire header. Any exception
            // is logged and counts as invalid.
            try
            {
                CompanyManager CompMan = new CompanyManager(this.db);
                PersonManager PerMan = new PersonManager(this.db);

                List<int> targetP = null;
                List<int> targetS = null;

                List<int> tempList = new List<int>();

                // set target persons and targetstores from objects
                this.GetTargetPersonsAndStores(questionnaireInfo.Header.targetList, questionnaireInfo.Header.target_storesList, questionnaireInfo.Header.company_id, out targetP, out targetS);

                // The loop stops at the first target person with a matching store. With no target
                // persons the result is false.
                foreach (int person in targetP)
                {
                    // Each pass replaces tempList, so the loop ends at the start of the next pass
                    // once a person has at least one matching store.
                    if (tempList.Count > 0) break;

                    // if no stores take all the user's stores
                    if (targetS.Count == 0)
                    {
                        // With no stores selected, any store linked to the person makes the
                        // targets valid.
                        tempList = CompMan.getCompanyStoreUsersByUserID(person).Select(s => s.store_id).ToList();
                    }
                    // else take the selected stores and select the person's stores that match the ones selected
                    else
                    {
                        // Only the person's stores that are also among the selected stores are
                        // kept.
                        tempList = CompMan.getCompanyStoreUsersByUserID(person).Select(s => s.store_id).Where(i => targetS.Any(ts => ts == i)).ToList();
                    }
                }
                return tempList.Count > 0;

            }
            catch (Exception ex)
            {
                // Sql Error Log
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:validateTargets", "");
                return false;
            }

        }

        public QuestionnaireInfo SubmitQuestionnaire(QuestionnaireInfo questionnaireInfo, int target_status, int company_id, int person_id, string language, string page_code)
        {
            try
            {
                // Validate and return false if not valid
                if (!questionnaireInfo.ValidateQuestionnaire(ValidationType.WithPolicies))
                {
                    questionnaireInfo.IsValid = false;
                    return questionnaireInfo;
                }

                // Targets are checked only when used_for is zero or negative. The full validation
                // above runs first, so a questionnaire that fails it never reaches the target
                // check.
                if (questionnaireInfo.Header.used_for <= 0 && !ValidateTargets(questionnaireInfo, company_id))
                {
                    questionnaireInfo.IsValid = false;
                    questionnaireInfo.Header.IsValid = false;

                    // The error goes onto the header's validation results so the caller can show
                    // which fields clash.
                    CustomValidationResult err = new CustomValidationResult();
                    err.Field = "UsersTarget - StoreTarget";
                    err.ErrorMessage = "No valid targets. Please select a valid combination of UsersTarget and/or StoresTarget!";
                    questionnaireInfo.Header.ValidationResults.Add(err);

                    return questionnaireInfo;
                }

                // The questionnaire is saved only after both checks pass. An exception is logged
                // and returns null, whereas a failed check returns the input with IsValid set to
                // false.
                return SaveQuestionnaire(questionnaireInfo, target_status, company_id, person_id, language, page_code);

            }
            catch (Exception ex)
            {
                // Sql Error Log
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:SubmitQuestionnaire", "");
                return null;
            }
        }
    }
}

/*
 * Reads and writes questionnaire answer attachments, question templates with their choices and
 * categories, and related entity types. Each database step opens a new SQLExecute on the shared
 * connection info. Reads filter through a PagingExtender and writes go through UpSert, Update,
 * Delete or NonQuery. Exceptions become null, false or a plain return, most of them after an
 * ErrorHandler log entry. Saving a template choice reloads the parent template afterwards, so that
 * its other_choice_id follows whichever choice is flagged as the "other" option. Related entity
 * type saves take the user and company from the current login profile rather than from parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Dynamic;
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        #region Production

        #region Get Answer Attachments

        /// <summary>
        /// Returns every attachment row whose questionnaire_question_answer_id matches the parsed
        /// id, or null when anything fails.
        /// </summary>
        public List<QuestionnaireQuestionAnswerAttachmentThumb> GetQuestionnaireQuestionAnswerAttachmentByAnswerID(string Answer_ID)
        {
            try
            {
                // Answer_ID must parse as an int: "42" gives 42, while "abc" or null throws here,
                // and the catch turns that into a null result.
                int aID = int.Parse(Answer_ID);
                PagingExtender p = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { 
                                new FilterNode("", "", "", "") { key = "questionnaire_question_answer_id", mark = "equals", value = aID.ToString()}
                            },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                // The result is held as dynamic, so the cast on return gives null if Select
                // produced anything other than this list type.
                dynamic items = new ExpandoObject();
                using (SQLExecute sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    items = sql.Select<QuestionnaireQuestionAnswerAttachmentThumb>(p.GetExtender<QuestionnaireQuestionAnswerAttachmentThumb>(dbType.PgSql), false);
                }
                return items as List<QuestionnaireQuestionAnswerAttachmentThumb>;
            }
            catch (Exception e)
            {
                // This method returns null on failure without writing an error log entry.
                return null;
            }
        }

        #endregion

        #region DELETE Answer Attachments

        /// <summary>
        /// Removes all attachment rows of one answer and echoes the caller's string back, or
        /// returns null when parsing or the statement fails.
        /// </summary>
        public object DeleteQuestionnaireQuestionAnswerAttachmentByAnswerID(string Answer_ID)
        {
            try
            {
                // The SQL gets the parsed number, not the raw text, so "007" is sent as 7 while
                // "007" is still what the method returns.
                int aID = int.Parse(Answer_ID);
                using (SQLExecute sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Zero matching rows is not an error here, so the id is returned whether or
                    // not any attachment existed.
                    sql.NonQuery("DELETE FROM questionnaire_question_answer_attachment WHERE questionnaire_question_answer_id = " + aID.ToString());
                    return Answer_ID;
                }
            }
            catch (Exception e)
            {
                return null;
            }
        }

        #endregion

        #region Questions Template
        #region Questionnaire Question
        /// <summary>
        /// Gets a queestionnaire question template by the unique identifier
        /// </summary>
        /// <param name="id">Questionnaire question template ID</param>
        /// <returns>Questionnaire question template</returns>
        public QuestionnaireQuestionTemplate GetQuestionnaireQuestionTemplateByID(int id, int companyId)
        {
            try
            {
                // An id of 0 returns a blank, unsaved template without touching the database. It
                // is a Text question, mandatory, not requiring a photo, with empty strings, empty
                // lists and both timestamps set to now.
                if (id == 0)
                    return new QuestionnaireQuestionTemplate()
                    {
                        answer = "",
                        Choices = new List<QuestionnaireQuestionTemplateChoice>(),
                        comments = "",
                        company_id = 0,
                        create_date = DateTime.Now,
                        create_user = 0,
                        description = "",
                        DetailIdsToDelete = new List<int>(),
                        estimated_completion_seconds = 0,
                        formula = "",
                        hint = "",
                        IsValid = true,
                        last_update = DateTime.Now,
                        last_user = 0,
                        mandatory = true,
                        photo_required = false,
                        points = 0m,
                        question_type = (int)QuestionType.Text,
                        question_type_descr = "",
                        questionCode = "",
                        questionnaire_question_template_id = 0,
                        range_from = 0,
                        range_to = 0,
                        range_step = 0,
                        ValidationResults = new List<CustomValidationResult>(),
                        weight = 0m
                    };

                using (SQLExecute sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    PagingExtender p = new PagingExtender();
                    // The lookup filters only on the template id.
                    p.filter.Add(new FilterNode("", "", "", "") { key = "questionnaire_question_template_id", mark = "equals", value = id.ToString() });
                    // Passing true makes Select yield a single template here, whereas the calls
                    // with false elsewhere in this file yield lists.
                    return sql.Select<QuestionnaireQuestionTemplate>(p.GetExtender<QuestionnaireQuestionTemplate>(dbType.PgSql), true);
                }
            }
            catch (Exception e)
            {
                // The log entry carries the requested id, so a failed lookup can be traced from
                // the log.
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestionTemplateByID", "Questionnaire Question Template ID: " + id);
                return null;
            }
        }

        /// <summary>
        /// Insert or update of a template. Creation fields are stamped only when the id is 0.
        /// company_id, last_user and last_update are overwritten on every save, so the caller's
        /// values for them are ignored.
        /// </summary>
        public QuestionnaireQuestionTemplate SaveQuestionnaireQuestionTemplate(QuestionnaireQuestionTemplate newObj, int companyId, int userId)
        {
            try
            {
                using (SQLExecute sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // An id of 0 marks a new row. Any other id keeps the create_user and
                    // create_date the caller sent.
                    if (newObj.questionnaire_question_template_id == 0)
                    {
                        newObj.create_user = userId;
                        newObj.create_date = DateTime.Now;
                    }
                    newObj.company_id = companyId;
                    newObj.last_user = userId;
                    newObj.last_update = DateTime.Now;
                    // The upserted object is returned, so a new template comes back carrying its
                    // generated id.
                    return sql.UpSert<QuestionnaireQuestionTemplate>(newObj);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:SaveQuestionnaireQuestionTemplate", "SaveQuestionnaireQuestionTemplate");
                return null;
            }
        }

        /// <summary>
        /// Deletes the template and returns the same instance on success, or null after logging a
        /// failure.
        /// </summary>
        public QuestionnaireQuestionTemplate DeleteQuestionnaireQuestionTemplate(QuestionnaireQuestionTemplate obj)
        {
            try
            {
                using (SQLExecute sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    sql.Delete<QuestionnaireQuestionTemplate>(obj);
                }
                return obj;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:DeleteQuestionnaireQuestionTemplate", "Questionnaire Question Template ID: " + obj.questionnaire_question_template_id);
                return null;
            }
        }

        /// <summary>
        /// Returns all choices belonging to one template. It yields a list, which may be empty, or
        /// null on failure.
        /// </summary>
        public List<QuestionnaireQuestionTemplateChoice> GetQuestionnaireQuestionTemplateChoiceByQuestionTemplateID(int masterId, int companyId)
        {
            try
            {
                using (SQLExecute sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    PagingExtender p = new PagingExtender();
                    p.filter.Add(new FilterNode("", "", "", "")
                    {
                        key = "questionnaire_question_template_id",
                        mark = "equals",
                        value = masterId.ToString()
                    });
                    return sql.Select<QuestionnaireQuestionTemplateChoice>(p.GetExtender<QuestionnaireQuestionTemplateChoice>(dbType.PgSql), false);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireQuestionTemplateByID", "Questionnaire Question Template ID: " + masterId);
                return null;
            }
        }
        /// <summary>
        /// Saves one choice and then updates the parent template's other_choice_id when this choice
        /// is, or used to be, the "other" choice.
        /// </summary>
        public QuestionnaireQuestionTemplateChoice SaveQuestionnaireQuestionTemplateChoice(QuestionnaireQuestionTemplateChoice item, int companyId)
        {
            try
            {
                using (SQLExecute sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The upsert comes first, so that a new choice has its generated id before it
                    // can be compared with or stored as other_choice_id.
                    item = sql.UpSert<QuestionnaireQuestionTemplateChoice>(item);
                }
                var template = GetQuestionnaireQuestionTemplateByID(item.questionnaire_question_template_id, companyId);
                // The second test handles unflagging. If template 5 has other_choice_id 7 and
                // choice 7 is saved with is_choice_other false, the update runs and resets the
                // reference to 0.
                if (item.is_choice_other == true || (template != null && template.other_choice_id == item.questionnaire_question_template_choice_id))
                    UpdateQuestionnaireQuestionTemplateOtherChoice(item, template);
                return item;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:SaveQuestionnaireQuestionTemplateChoice", "");
                return null;
            }
        }

        /// <summary>
        /// Batch version. It upserts all choices and then makes a single template update based on
        /// the first flagged choice.
        /// </summary>
        public List<QuestionnaireQuestionTemplateChoice> SaveQuestionnaireQuestionTemplateChoices(List<QuestionnaireQuestionTemplateChoice> items, int companyId)
        {
            try
            {
                using (SQLExecute sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The upserted list replaces the input, so the following lookups see the
                    // stored ids.
                    items = sql.UpSert<QuestionnaireQuestionTemplateChoice>(items);
                }
                // If no choice is flagged, null is passed and the template's reference is cleared.
                // If several are flagged, only the first counts. An empty list makes items[0]
                // throw, so the method returns null after logging.
                UpdateQuestionnaireQuestionTemplateOtherChoice(items.Where(x => x.is_choice_other == true).FirstOrDefault(), items[0].questionnaire_question_template_id, companyId);
                return items;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:SaveQuestionnaireQuestionTemplateChoices", "");
                return null;
            }
        }

        /// <summary>
        /// Public entry that loads the template by id and hands it to the private overload.
        /// </summary>
        public void UpdateQuestionnaireQuestionTemplateOtherChoice(QuestionnaireQuestionTemplateChoice data, int questionnaire_question_template_id, int companyId)
        {
            UpdateQuestionnaireQuestionTemplateOtherChoice(data, GetQuestionnaireQuestionTemplateByID(questionnaire_question_template_id, companyId));
        }

        /// <summary>
        /// Sets the template's other_choice_id from the given choice and writes the template back.
        /// Errors are only logged, so callers cannot tell whether the update happened.
        /// </summary>
        private void UpdateQuestionnaireQuestionTemplateOtherChoice(QuestionnaireQuestionTemplateChoice data, QuestionnaireQuestionTemplate questionnaire_question_template)
        {
            try
            {
                using (SQLExecute sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Only the two multiple-choice types may carry an "other" choice reference.
                    if (questionnaire_question_template.question_type == (int)QuestionType.MultipleMany || questionnaire_question_template.question_type == (int)QuestionType.MultipleSingle)
                    {
                        if (data != null && data.is_choice_other == true)
                        {
                            // The choice id is copied as it is after the upsert, so it has to be
                            // the stored id and not 0.
                            questionnaire_question_template.other_choice_id = data.questionnaire_question_template_choice_id;
                        }
                        else
                        {
                            // A multiple-choice template with no flagged choice, or with a null
                            // one, loses its reference.
                            questionnaire_question_template.other_choice_id = 0;
                        }
                    }
                    else
                    {
                        // Any non-multiple type always has the reference cleared, even when a
                        // flagged choice was passed.
                        questionnaire_question_template.other_choice_id = 0;
                    }

                    // The whole template is written back on every call, even when other_choice_id
                    // did not change.
                    sql.Update(questionnaire_question_template);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:UpdateQuestionnaireQuestionTemplateOtherChoice", "");
            }
        }

        /// <summary>
        /// Deletes one choice and returns it. The parent template's other_choice_id is left as it
        /// is here.
        /// </summary>
        public QuestionnaireQuestionTemplateChoice DeleteQuestionnaireQuestionTemplateChoices(QuestionnaireQuestionTemplateChoice item, int companyId)
        {
            try
            {
                using (SQLExecute sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    sql.Delete<QuestionnaireQuestionTemplateChoice>(item);
                    return item;
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:DeleteQuestionnaireQuestionTemplateChoices", "");
                return null;
            }
        }

        /// <summary>
        /// Deletes the category and returns the same instance, or null after logging.
        /// </summary>
        public QuestionnaireQuestionTemplateCategory DeleteQuestionnaireQuestionTemplateCategory(QuestionnaireQuestionTemplateCategory obj)
        {
            try
            {
                using (SQLExecute sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    sql.Delete<QuestionnaireQuestionTemplateCategory>(obj);
                }
                return obj;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:DeleteQuestionnaireQuestionTemplateCategory", "Questionnaire Question Template Category ID: " + obj.questionnaire_question_template_category_id);
                return null;
            }
        }
        /// <summary>
        /// Same stamping rules as the template save: creation fields only for id 0, and company and
        /// last-update fields on every save.
        /// </summary>
        public QuestionnaireQuestionTemplateCategory SaveQuestionnaireQuestionTemplateCategory(QuestionnaireQuestionTemplateCategory newObj, int companyId, int userId)
        {
            try
            {
                using (SQLExecute sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    if (newObj.questionnaire_question_template_category_id == 0)
                    {
                        newObj.create_user = userId;
                        newObj.create_date = DateTime.Now;
                    }
                    newObj.company_id = companyId;
                    newObj.last_user = userId;
                    newObj.last_update = DateTime.Now;
                    return sql.UpSert<QuestionnaireQuestionTemplateCategory>(newObj);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:SaveQuestionnaireQuestionTemplateCategory", "SaveQuestionnaireQuestionTemplateCategory");
                return null;
            }
        }

        /// <summary>
        /// Batch upsert that sets only company_id on each item. Creation and last-update fields
        /// keep whatever values the caller supplied.
        /// </summary>
        public List<QuestionnaireQuestionTemplateCategory> SaveQuestionnaireQuestionTemplateCategories(List<QuestionnaireQuestionTemplateCategory> items, int companyId)
        {
            try
            {
                using (SQLExecute sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // This changes the caller's objects in place before the upsert.
                    items.ForEach(i => { i.company_id = companyId; });
                    return sql.UpSert<QuestionnaireQuestionTemplateCategory>(items);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:SaveQuestionnaireQuestionTemplateCategories", "");
                return null;
            }
        }

        #endregion
        #endregion

        #region Questionnaire Related Entity Types

        /// <summary>
        /// Adds or updates a related entity type
        /// </summary>
        /// <param name="entityType">entity type POCO</param>
        public QuestionnaireRelatedEntityType AddUpdateQuestionnaireRelatedEntityType(QuestionnaireRelatedEntityType entityType)
        {
            try
            {
                // An id of 0 marks a new type, so creation fields are stamped only then.
                if (entityType.type_id == 0)
                {
                    entityType.create_date = DateTime.Now;
                    // The user id comes from the current login profile, not from a parameter, so
                    // an active profile is needed for this to succeed.
                    entityType.create_user = CurrentProfile.LoginUser.person_id;
                }
                entityType.last_update = DateTime.Now;
                entityType.last_user = CurrentProfile.LoginUser.person_id;
                // company_id is always overwritten with the logged-in user's company.
                entityType.company_id = CurrentProfile.LoginUser.company;

                using (SQLExecute sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    return sql.UpSert<QuestionnaireRelatedEntityType>(entityType);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:AddUpdateQuestionnaireRelatedEntityType", "Type ID: " + entityType.type_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Adds or updates list of related entity type
        /// </summary>
        /// <param name="entityTypes">entity types list POCO</param>
        public List<QuestionnaireRelatedEntityType> AddUpdateQuestionnaireRelatedEntitiesTypes(List<QuestionnaireRelatedEntityType> entityTypes)
        {
            try
            {
                // Each element is replaced in place by the saved result, which is null when that
                // single save failed.
                for (int i = 0; i < entityTypes.Count; i++)
                {
                    entityTypes[i] = AddUpdateQuestionnaireRelatedEntityType(entityTypes[i]);
                }
                // Failed saves are dropped. For example, three types where the second fails return
                // a list of two, and that list is the same instance the caller passed in.
                entityTypes.RemoveAll(t => t == null);
                return entityTypes;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:AddUpdateQuestionnaireRelatedEntitiesTypes", string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Deletes
        /// </summary>
        /// <param name="type">entity type POCO</param>
        public bool DeleteQuestionnaireRelatedEntityType(QuestionnaireRelatedEntityType type)
        {
            try
            {
                using (SQLExecute sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The success value is whatever Delete reports. An exception gives false after
                    // logging.
                    return sql.Delete<QuestionnaireRelatedEntityType>(type);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:DeleteQuestionnaireRelatedEntityType", "TypeID: " + type.type_id.ToString());
                return false;
            }
        }


        /// <summary>
        /// Gets Related Entities Types by company ID
        /// </summary>
        /// <param name="companyID">Company ID</param>

        public List<QuestionnaireRelatedEntityType> GetRelatedEntitiesTypesByCompanyID(int companyID)
        {
            try
            {
                PagingExtender p = new PagingExtender();
                // Filters on company_id only, so every related entity type of that company is
                // returned.
                p.filter.Add(new FilterNode("", "", "", "")
                {
                    key = "company_id",
                    mark = "equals",
                    value = companyID.ToString()
                });
                // Stays null until the select assigns it. The method returns null only when Select
                // itself yields null or an exception is caught.
                List<QuestionnaireRelatedEntityType> types = null;
                using (SQLExecute sql = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    types = sql.Select<QuestionnaireRelatedEntityType>(p.GetExtender<QuestionnaireRelatedEntityType>(dbType.PgSql), false);
                }
                return types;
            }
            catch (Exception e)
            {
                // The log entry records the company id so that a failed lookup can be traced.
                ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetEntitiesTypesByCompanyID", "companyID: " + companyID.ToString());
                return null;
            }


        }
        #endregion
        #endregion
    }

}

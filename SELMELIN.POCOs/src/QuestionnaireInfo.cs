/*
 * Holds a questionnaire being edited: its header, fixed questions, sections, relations and related
 * lists, with rollups that write totals back into the header and a validation pass. A validation
 * run first clears the header's results in ValidateFieldsLengths, then ValidateHeader sets
 * Header.IsValid from those results, and the section, question and relation checks after it can
 * only turn that flag to false. Errors go either into Header.ValidationResults or into the item's
 * own list, so callers must look at both the flag and the header list. The rollup methods read
 * Details and Sections directly and write into Header.
 */
using SELMELIN.POCOs.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Carries a questionnaire id with its status, status description, completion day limit and
    /// validation question, apart from the full header. completion_days_limit is a string here.
    /// </summary>
    public class QuestionnaireUpdatableFields : SelmelinBaseEntity
    {
        public int questionnaire_id { get; set; }
        public string completion_days_limit { get; set; }
        public int questionnaire_status { get; set; }
        public string status_descr { get; set; }
        public string validation_question { get; set; }

        public QuestionnaireUpdatableFields() { }
    }

    /// <summary>
    /// Carries a questionnaire id with the same republish, schedule and last-recurrence fields that
    /// ValidateHeader checks on the header.
    /// </summary>
    public class QuestionnaireUpdatableScheduleInfo
    {
        public int questionnaire_id { get; set; }
        public bool scheduled_republish { get; set; }
        public int schedule_attached { get; set; }
        public DateTime? last_recurrence_at { get; set; }
    }

    public class QuestionnaireInfo : SelmelinBaseEntity
    {
        [ValidationMainItem]
        public Questionnaire Header { get; set; }

        /// <summary>
        /// The list-required rule applies only for Publish, and only when the named prerequisite
        /// value is lower than or equal to 0.
        /// </summary>
        [TranslationKey("QuestionnaireInfo.Questions", "Questions")]
        [CustomListRequired(ValidationType = ValidationType.Publish, PrerequisitePropertyName = "SectionsWithRandomQuestions", PrerequisitePropertyOperator = ValidationCompareOperator.LowerThanOrEqual, PrerequisitePropertyValue = "0")]
        public List<QuestionnaireQuestion> Details { get; set; }

        public List<int> DetailIdsToDelete { get; set; }

        /// <summary>
        /// Sections are required on Publish. Under any validation type, two sections in the list
        /// may not share a random_questions_pool_id.
        /// </summary>
        [TranslationKey("QuestionnaireInfo.Sections", "Sections")]
        [CustomListRequired(ValidationType = ValidationType.Publish)]
        [CustomListUniqueProperty("random_questions_pool_id", typeof(QuestionnaireSection), ValidationType = ValidationType.Always)]
        public List<QuestionnaireSection> Sections { get; set; }

        public List<int> SectionIdsToDelete { get; set; }

        public List<QuestionnaireRelation> Relations { get; set; }

        public List<int> RelationIdsToDelete { get; set; }

        public List<QuestionnaireResource> Resources { get; set; }

        public List<QuestionnaireQuestionGroup> QuestionGroups { get; set; }

        public List<int> QuestionGroupsToDelete { get; set; }

        public List<PointSystemRule> PointSystemRules { get; set; }

        public List<int> PointSystemRulesToDelete { get; set; }

        public bool success { get; set; }

        /// <summary>
        /// Sums each fixed question's estimated seconds into the header, with a floor of one
        /// minute. For example, 10 + 15 + 20 = 45 is stored as 60, and 30 + 40 = 70 is stored as
        /// 70. Questions drawn at random from pools add nothing.
        /// </summary>
        public void UpdateQuestionnaireEstimatedTime()
        {
            var estimatedTimeInSeconds = 0;
            foreach (var question in Details)
            {
                estimatedTimeInSeconds += question.estimated_completion_seconds;
            }

            Header.estimated_completion_seconds = (estimatedTimeInSeconds < 60) ? 60 : estimatedTimeInSeconds;
        }

        /// <summary>
        /// Counts the fixed questions in each section into fixed_questions. Sections with ids 5 and
        /// 7 and questions in sections 5, 5, 7 and 0 give 5 → 2 and 7 → 1. A duplicate section id
        /// makes Dictionary.Add throw. A question whose section id is not in Sections makes the
        /// indexer throw KeyNotFoundException.
        /// </summary>
        public void CalculateSectionsFixedQuestionCount()
        {
            var questionsPerSection = new Dictionary<int, int>();
            foreach (var section in Sections)
            {
                questionsPerSection.Add(section.questionnaire_section_id, 0);
            }

            // Questions with section id 0 have no section yet and are skipped, so they are never
            // looked up.
            foreach (var question in Details.Where(d => d.questionnaire_section_id != 0))
            {
                questionsPerSection[question.questionnaire_section_id]++;
            }

            // Every section is overwritten, so a section with no questions gets 0 rather than
            // keeping an old count.
            foreach (var section in Sections)
            {
                section.fixed_questions = questionsPerSection[section.questionnaire_section_id];
            }
        }

        /// <summary>
        /// The header's points are the sum of section points only. Question points are not added
        /// here.
        /// </summary>
        public void UpdateTotalPoints()
        {
            decimal total = default(decimal);

            foreach (var section1 in Sections)
            {
                total += section1.points;
            }

            Header.points = total;
        }

        /// <summary>
        /// The total is fixed questions plus each section's random draw count. For example, 4
        /// entries in Details and sections with number_of_questions 3 and 0 give 7.
        /// </summary>
        public void UpdateTotalQuestionsCount()
        {
            var total = 0;

            total += Details.Count();

            foreach (var section in Sections)
            {
                total += section.number_of_questions;
            }

            Header.total_questions = total;
        }

        /// <summary>
        /// Runs only the length checks, with the campaign flag off. It does not set Header.IsValid
        /// or run the publish rules.
        /// </summary>
        public void ValidateInfo()
        {
            ValidateFieldsLengths();
        }

        /// <summary>
        /// Expects ValidateFieldsLengths to have created and cleared Header.ValidationResults
        /// first. The final IsValid depends on everything in that list, so length errors also make
        /// the header invalid.
        /// </summary>
        private void ValidateHeader(ValidationType valType)
        {
            if (string.IsNullOrWhiteSpace(Header.title))
            {
                Header.ValidationResults.Add(new CustomValidationResult()
                {
                    Field = "Title",
                    ErrorMessage = "Field Title is Required."
                });
            }

            // Only publishing questionnaires with used_for equal to 0 get the date, schedule and
            // target rules. The title rule applies to every validation type.
            if (valType == ValidationType.Publish)
            {
                if (Header.used_for == 0)
                {
                    // Only the date parts are compared, so a start date of today passes whatever
                    // its time.
                    if (Header.start_date.Date < DateTime.Now.Date)
                    {
                        Header.ValidationResults.Add(new CustomValidationResult()
                        {
                            Field = "StartDate",
                            ErrorMessage = "Start Date can not be a past Date."
                        });
                    }


                    if (Header.scheduled_republish && Header.schedule_attached < 1)
                    {
                        Header.ValidationResults.Add(new CustomValidationResult()
                        {
                            Field = "Schedule",
                            ErrorMessage = "Specify Schedule or uncheck Schedule for Republish option."
                        });
                    }

                    // This compares full timestamps. With a start of 10:00 on one day, a last
                    // recurrence at 10:00 the next day passes, and one at 09:00 the next day
                    // fails.
                    if (Header.last_recurrence_at != null && Header.last_recurrence_at < Header.start_date.AddDays(1))
                    {
                        Header.ValidationResults.Add(new CustomValidationResult()
                        {
                            Field = "LastRecurrenceAt",
                            ErrorMessage = "Last Recurrence Date must be at least 1 Day ahead of Start Date."
                        });
                    }

                    // A single non-blank target list, either users or stores, is enough.
                    if (string.IsNullOrWhiteSpace(Header.target) && string.IsNullOrWhiteSpace(Header.target_stores))
                    {
                        Header.ValidationResults.Add(new CustomValidationResult()
                        {
                            Field = "Targets",
                            ErrorMessage = "Invalid Targets.Select At Least 1 Target."
                        });
                    }
                }

                // The reset comes after the republish checks and only on Publish. It changes the
                // header data, so a save after validation stores the cleared values.
                if (Header.available_on_demand)
                {
                    Header.scheduled_republish = false;
                    Header.last_recurrence_at = null;
                }
            }

            // This is the baseline flag. The section, question and relation validators run later
            // and only lower it.
            Header.IsValid = !Header.ValidationResults.Any();
        }

        /// <summary>
        /// Starts each validation run by creating or clearing the header's result list. Each limit
        /// check skips blank values. isComingFromCampaign skips the user target, store target and
        /// completion-day-limit checks. Any exception during the checks becomes one generic entry,
        /// so the caller gets a result rather than an exception.
        /// </summary>
        private void ValidateFieldsLengths(bool isComingFromCampaign = false)
        {
            if (Header.ValidationResults == null)
            {
                Header.ValidationResults = new List<CustomValidationResult>();   
            }

            Header.ValidationResults.Clear();

            try
            {
                if (!string.IsNullOrWhiteSpace(Header.title) && Header.title.Length > 195)
                {
                    Header.ValidationResults.Add(new CustomValidationResult()
                    {
                        Field = "Title",
                        ErrorMessage = "Field Title can not exceed 195 characters"
                    });
                }
                if (!string.IsNullOrWhiteSpace(Header.description) && Header.description.Length > 995)
                {
                    Header.ValidationResults.Add(new CustomValidationResult()
                    {
                        Field = "Description",
                        ErrorMessage = "Field Description can not exceed 995 characters"
                    });
                }
                if (!string.IsNullOrWhiteSpace(Header.comments) && Header.comments.Length > 400)
                {
                    Header.ValidationResults.Add(new CustomValidationResult()
                    {
                        Field = "Comments",
                        ErrorMessage = "Field Comments can not exceed 400 characters"
                    });
                }
                if (!string.IsNullOrWhiteSpace(Header.categories) && Header.categories.Length > 195)
                {
                    Header.ValidationResults.Add(new CustomValidationResult()
                    {
                        Field = "Categories",
                        ErrorMessage = "Field Categories can not exceed 195 characters"
                    });
                }
                if (!isComingFromCampaign && !string.IsNullOrWhiteSpace(Header.target) && Header.target.Length > 995)
                {
                    Header.ValidationResults.Add(new CustomValidationResult()
                    {
                        Field = "Target",
                        ErrorMessage = "Field User Targets can not exceed 995 characters"
                    });
                }
                if (!isComingFromCampaign && !string.IsNullOrWhiteSpace(Header.target_stores) && Header.target_stores.Length > 995)
                {
                    Header.ValidationResults.Add(new CustomValidationResult()
                    {
                        Field = "Target Stores",
                        ErrorMessage = "Field Stores Targets can not exceed 995 characters"
                    });
                }
                if (!isComingFromCampaign && Header.completion_days_limit > 99999)
                {
                    Header.ValidationResults.Add(new CustomValidationResult()
                    {
                        Field = "Completion Days Limit",
                        ErrorMessage = "Field Completion Days Limit field can not exceed 99999"
                    });
                }
            }
            catch (Exception)
            {
                Header.ValidationResults.Add(new CustomValidationResult()
                {
                    Field = "Internal Server Error",
                    ErrorMessage = "Field's length validation failed."
                });
            }
        }
        /// <summary>
        /// A missing section title is recorded on the section and sets both flags, but adds nothing
        /// to Header.ValidationResults.
        /// </summary>
        private void ValidateSections( ValidationType valType )
        {
            foreach (QuestionnaireSection questSection in Sections)
            {
                if( String.IsNullOrWhiteSpace( questSection.title ) )
                {
                    questSection.ValidationResults.Add( new CustomValidationResult()
                    {
                        Field = "Title",
                        ErrorMessage = "Field Title is required."
                    });
                    questSection.IsValid = false;
                    Header.IsValid = false;
                }
            }

            if (valType == ValidationType.Publish)
            {
                if (Sections == null || Sections.Count == 0)            {
                        Header.ValidationResults.Add(new CustomValidationResult()
                        {
                            Field = "Sections",
                            ErrorMessage = "At least one Section is required!"
                        });
                }
                foreach (QuestionnaireSection section in Sections)
                {
                    // A section counts as empty in two cases: it draws from a pool but asks for 0
                    // questions, or it uses no pool and no fixed question points to it.
                    if ((section.random_questions_pool_id > 0 && section.number_of_questions == 0) || (section.random_questions_pool_id == 0 && Details.Count(q => q.questionnaire_section_id == section.questionnaire_section_id) == 0))
                    {
                        // A section that is the parent_section_id of another section is allowed to
                        // be empty, since its content sits in its child sections.
                        if (!Sections.Any(inners => inners.parent_section_id == section.questionnaire_section_id))
                        {
                            section.ValidationResults.Add(new CustomValidationResult()
                            {
                                Field = "Questions",
                                ErrorMessage = "At least 1 question is required."
                            });
                            // The empty-section error is recorded twice, once on the section and
                            // once on the header with the section title. That way it also shows in
                            // the list that ValidateQuestionnaireFromCampaign returns.
                            Header.ValidationResults.Add(new CustomValidationResult()
                            {
                                Field = "Questions",
                                ErrorMessage = "Section " + section.title + " has no questions."
                            });
                            section.IsValid = false;
                            Header.IsValid = false;
                        }
                    }
                }

                
                // For each pool-using section, the draws of every section sharing its pool are
                // summed and compared with that section's pool_total_questions. For example, a
                // pool of 10 used by two sections asking for 6 and 5 gives 11 > 10, which fails.
                if (Sections.Any(s => s.random_questions_pool_id > 0 && Sections.Any(section => section.random_questions_pool_id == s.random_questions_pool_id) && Sections.Where(section => section.random_questions_pool_id == s.random_questions_pool_id).Sum(x => x.number_of_questions) > s.pool_total_questions))
                {
                    Header.ValidationResults.Add(new CustomValidationResult()
                    {
                        Field = "Sections",
                        ErrorMessage = "One or more pools is used<br>more than once and sum of random questions must not be<br>over the total pool questions."
                    });
                    Header.IsValid = false;
                }
            }
        }

        /// <summary>
        /// Missing description and missing section are recorded only on the question, and they
        /// clear Header.IsValid. The list is created on demand so the checks can add to it.
        /// </summary>
        private void ValidateFixedQuestions(ValidationType valType)
        {
            foreach (var question in Details)
            {
                if (question.ValidationResults == null)
                {
                    question.ValidationResults = new List<CustomValidationResult>();
                }
                if (String.IsNullOrEmpty(question.description))
                {
                    question.ValidationResults.Add(new CustomValidationResult()
                    {
                        Field = "Description",
                        ErrorMessage = "Field Description is required!"
                    });
                }
                if (question.questionnaire_section_id == 0)
                {
                    question.ValidationResults.Add(new CustomValidationResult()
                    {
                        Field = "Section",
                        ErrorMessage = "Field Section is required!"
                    });
                }
                if (question.ValidationResults.Count > 0)
                {
                    Header.IsValid = false;
                }
            }

            if (valType == ValidationType.Publish)
            {
                foreach (var question in Details)
                {
                    // The publish-time checks add to the same list that already holds the basic
                    // errors. The header test that follows counts both kinds.
                    question.ValidateQuestion(true);
                    Header.IsValid = Header.IsValid && (question.ValidationResults.Count > 0 ? false : true);
                }
            }

        }

        /// <summary>
        /// Relations are checked only when there is at least one. An empty or null list adds no
        /// errors, even when relations_question_title is blank.
        /// </summary>
        private void ValidateRelations(ValidationType valType)
        {
            if (Relations != null && Relations.Count > 0)
            {
                // This error goes only into the header list. It leaves IsValid alone, but the
                // count check in ValidateQuestionnaire still fails on it.
                if (String.IsNullOrEmpty(Header.relations_question_title))
                {
                    Header.ValidationResults.Add(new CustomValidationResult()
                    {
                        Field = "RelationsHeader",
                        ErrorMessage = "Field Title of Relations is required!"
                    });
                }
                foreach (var relation in Relations)
                {
                    if (String.IsNullOrEmpty(relation.description))
                    {
                        relation.ValidationResults.Add(new CustomValidationResult()
                        {
                            Field = "Description",
                            ErrorMessage = "Field Description is required!"
                        });
                        Header.IsValid = false;
                        relation.IsValid = false;
                    }
                }

                if (valType == ValidationType.Publish)
                {
                    foreach (var relation in Relations)
                    {
                        relation.ValidateRelation(true);
                        Header.IsValid = Header.IsValid && (relation.ValidationResults.Count > 0 ? false : true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when no validator lowered Header.IsValid and the header list is empty.
        /// The inherited ValidationResults list is only cleared here; nothing adds to it. The call
        /// order matters: the length checks reset the header list that ValidateHeader reads.
        /// </summary>
        public bool ValidateQuestionnaire( ValidationType valType )
        {
            if( ValidationResults == null )
                ValidationResults = new List<CustomValidationResult>();
            
            ValidationResults.Clear();
            ValidateFieldsLengths();
            ValidateHeader( valType );
            ValidateSections( valType );
            ValidateFixedQuestions( valType );
            ValidateRelations( valType );

            return Header.IsValid && Header.ValidationResults.Count == 0;
        }

        /// <summary>
        /// Runs the same sequence but lets the caller skip the campaign-excluded length checks, and
        /// returns the header's error list instead of a flag. Errors kept only on sections,
        /// questions or relations, such as a missing section title, stay on those items and are not
        /// in the returned list.
        /// </summary>
        public List<CustomValidationResult> ValidateQuestionnaireFromCampaign(ValidationType valType, bool isComingFrmCampaign = false)
        {
            if (ValidationResults == null)
                ValidationResults = new List<CustomValidationResult>();

            ValidationResults.Clear();
            ValidateFieldsLengths(isComingFrmCampaign);
            ValidateHeader(valType);
            ValidateSections(valType);
            ValidateFixedQuestions(valType);
            ValidateRelations(valType);

            return Header.ValidationResults;
        }
    }
}

/*
 * Question answer row that also carries the answer as text, its attachments, its value details and
 * flags used during selection and validation. Besides the ids of the answer, question,
 * questionnaire, store and person, it records the answered and confirmed flags, points, completion
 * time and audit fields. Lists of detail and attachment ids to delete sit beside the full lists.
 */
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using System;
using System.Collections.Generic;
using SELMELIN.POCOs.Helpers;

namespace SELMELIN.POCOs
{
    public class QuestionnaireQuestionAnswerWithValueText
    {
    	[PrimaryKey]
        public int questionnaire_question_answer_id { get; set; }
        public int questionnaire_answer_id { get; set; }
        public int questionnaire_question_id { get; set; }
        public int questionnaire_id { get; set; }
        public int store_id { get; set; }
        
        public int person_id { get; set; }
        public int answer_type_id { get; set; }

        public bool answered { get; set; }
        public bool confirmed { get; set; }

        public string comments { get; set; }
      
        public int completion_time { get; set; }

        public bool is_random_question { get; set; }
        public decimal points { get; set; }

        public int create_user { get; set; }
        public DateTime create_date { get; set; }
        public int last_user { get; set; }
        public DateTime last_update { get; set; }
        public int company_id { get; set; }

        #region text
	        public string answer_value_text { get; set; }
        #endregion

        #region images details
	        public List<QuestionnaireQuestionAnswerAttachment> Attachments { get; set; }
        #endregion

        #region details
        /// <summary>
        /// Details and both id lists have no initializer and start null.
        /// </summary>
        public List<QuestionnaireQuestionAnswerValue> Details { get; set; }
            public List<int> DetailIDsToDelete { get; set; }
        #endregion

        #region attachments
	        /// <summary>
	        /// A separate counter that is not computed from Attachments, so the two can differ
	        /// unless the caller keeps them in step.
	        /// </summary>
	        public int AttachmentCount { get; set; }
	        public bool photo_uploaded { get; set; }
            public List<int> AttachmentIdsToDelete { get; set; }
        #endregion

        #region helper for selection
            public bool validated { get; set; }

            public string answer_number { get; set; }
            public int section_number { get; set; }
        #endregion

        /// <summary>
        /// A plain flag; nothing in this class assigns it.
        /// </summary>
        public bool IsValid { get; set; }

        public bool IsValidAnswer(QuestionnaireQuestion question)
        {
            return true;
        }
    }
}

/*
 * Carries one report row that ties a questionnaire question answer to a task generated from a
 * question. The row holds the task's title, status, priority and progress, whether the task is
 * currently assigned, and the assignee's code, username and names.
 */
namespace SELMELIN.POCOs
{
    public class QuestionnaireAnswerReportTaskInfo 
    {

        public int questionnaire_question_answer_id { get; set; }

        public int task_id { get; set; }

        public string task_title { get; set; }

        public string task_description { get; set; }

        public int status { get; set; }

        public int priority { get; set; }

        public bool currently_assigned { get; set; }

        public string assignee_employee_code { get; set; }

        public string assignee_username { get; set; }

        public string assignee_last_name { get; set; }

        public string assignee_first_name { get; set; }

        public int generated_from_question_id { get; set; }

        public decimal task_progress_percent { get; set; }

    }

}

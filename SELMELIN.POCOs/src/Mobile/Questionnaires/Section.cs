/*
 * Copies a questionnaire section row into the mobile shape, with its order, question count, fixed
 * questions, points and colour.
 */
namespace SELMELIN.POCOs.Mobile.Questionnaires
{
    public class Section
    {
        public Section(QuestionnaireSection section)
        {
            data_id = section.questionnaire_section_id;
            questionnaire_id = section.questionnaire_id;
            title = section.title;
            description = section.description;
            comments = section.comments;
            order_no = section.order_no;
            number_of_questions = section.number_of_questions;
            colour = section.colour;
            points = section.points;
            fixed_questions = section.fixed_questions;
            // wizard is true only when render_type equals 20; every other render type, zero
            // included, gives false, and the raw render_type is not kept.
            wizard = section.render_type == 20;
        }

        public int data_id { get; set; }
        public int questionnaire_id { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string comments { get; set; }
        public int order_no { get; set; }
        public int number_of_questions { get; set; }
        public string colour { get; set; }
        public decimal points { get; set; }
        public int fixed_questions { get; set; }
        public bool wizard { get; set; }
    }
}

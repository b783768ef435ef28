/*
 * Groups everything one questionnaire carries to the mobile side: the questionnaire, its header,
 * questions, choices, sections, relation questions and choices, columns, answers, values,
 * attachments and task summaries. Because it is a struct, copying it copies the list references,
 * not the lists themselves.
 */
using System.Collections.Generic;
using SELMELIN.POCOs.Mobile.Questionnaires;

namespace SELMELIN.POCOs.Mobile.MyTasks
{
    public struct FullQuestionnaire
    {
        public Questionnaire questionnaire { get; set; }
        public List<Question> questions { get; set; }
        public List<Choice> choices { get; set; }
        public List<Section> sections { get; set; }
        public List<RQuestion> r_questions { get; set; }
        public List<RChoice> r_choices { get; set; }
        public List<Column> columns { get; set; }
        public Header header { get; set; }
        public List<Answer> answers { get; set; }
        public List<RAnswer> r_answers { get; set; }
        public List<Value> values { get; set; }
        public List<RValue> r_values { get; set; }
        public List<Attachment> attachments { get; set; }
        public List<MyTaskMin> tasks { get; set; }
    }
}

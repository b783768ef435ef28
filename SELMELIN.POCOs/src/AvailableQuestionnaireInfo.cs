/*
 * Flat record for a questionnaire a user can open, with its availability window, on-demand flag,
 * the linked answer id and whether that answer is finished.
 */
using System;
using SELMELIN.Utilities;
using BTInfra.Data;

namespace SELMELIN.POCOs
{
    public class AvailableQuestionnaireInfo
    {
        public int questionnaire_id { get; set; }
        public string title { get; set; }
        public bool available_on_demand { get; set; }
        public DateTime start_date { get; set; }
        public DateTime end_date { get; set; }
        public int questionnaire_answer_id { get; set; }
        public bool finished { get; set; }
    }
}

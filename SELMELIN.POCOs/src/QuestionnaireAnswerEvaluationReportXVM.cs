/*
 * Read model for the evaluation report of one questionnaire answer: a header with timing and
 * points, store and people info, per-group results, per-question answers and rule outcomes. Most
 * members are plain data; the computed getters turn stored numbers into display strings. Group
 * results are stored as fractions (0.25 means 25%) and are scaled by 100 both in the report total
 * and in each group's contribution. Rule totals instead take an already scaled percentage and
 * clamp it to 0–100.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data.Extenders;
using System.Globalization;

namespace SELMELIN.POCOs
{
    public class QuestionnaireAnswerEvaluationReport
    {
        public QuestionnaireAnswerHeader Header { get; set; }
        public AnswerStoreInfo StoreInfo { get; set; }
        public QuestionnaireAnswerRelatedUsersInfo UsersInfo { get; set; }
        public List<QuestionGroupsInfo> QuestionGroupsInfo { get; set; }
        public List<UserAnswersInfo> UserAnswers { get; set; }
        public List<RulesInfoView> RulesInfo { get; set; }

        /// <summary>
        /// Adds every group's group_total_result scaled by 100: groups of 0.25 and 0.40 give 65 and
        /// "65.00%". A null list gives "-" and an empty list gives "00.00%". The "00.00" format
        /// pads to two integer digits (0.05 gives "05.00%") and, having no culture argument, uses
        /// the current culture's decimal separator.
        /// </summary>
        public string groups_total_results_sum
        {
            get
            {
                if (QuestionGroupsInfo == null)
                    return "-";

                var sumOfTotalPercents = QuestionGroupsInfo.Sum(g => (g.group_total_result * 100M));
                return String.Format("{0}%", sumOfTotalPercents.ToString("00.00"));
            }
        }
    }

    public class QuestionnaireAnswerHeader
    {
        public int questionnaire_answer_id { get; set; }

        public decimal points { get; set; }

        public DateTime create_date { get; set; }

        public TimeSpan create_time { get; set; }

        public DateTime? date_finished { get; set; }

        /// <summary>
        /// Builds "start - end". Start is create_date's date plus create_time, formatted by adding
        /// the TimeSpan to DateTime's zero value so only its hours and minutes show. End is "Not
        /// completed yet" when unfinished, only the time when finished on the creation day (e.g. "…
        /// 09:15 - 10:40"), and otherwise the full date and time. The "/" in these formats is the
        /// current culture's date separator.
        /// </summary>
        public string date_information
        {
            get
            {
                var startDateTimeString = String.Format("{0} {1}", create_date.ToString("dd/MM/yyyy"), (new DateTime()).Add(create_time).ToString("HH:mm"));
                var endDateTimeString = String.Empty;

                if (!date_finished.HasValue)
                    endDateTimeString = "Not completed yet";
                else if (create_date.Date == date_finished.Value.Date)
                    endDateTimeString = date_finished.Value.ToString("HH:mm");
                else
                    endDateTimeString = date_finished.Value.ToString("dd/MM/yyyy HH:mm");

                return String.Format("{0} - {1}", startDateTimeString, endDateTimeString);

            }
        }
    }
    public class AnswerStoreInfo
    {
        public int store_id { get; set; }

        public string store_code { get; set; }
        public string description { get; set; }
        public string address { get; set; }
    }
    public class QuestionnaireAnswerRelatedUsersInfo
    {
        public int inspector_person_id { get; set; }
        public string inspector_description { get; set; }

        public int consultant_person_id { get; set; }
        public string consultant_description { get; set; }
    }

    public class UserAnswersInfo
    {
        public int questionnaire_question_id { get; set; }

        public string question_description { get; set; }
        public string question_hint { get; set; }

        public int questionnaire_section_id { get; set; }
        public string section_description { get; set; }

        public string user_comments { get; set; }
        public int user_points { get; set; }

        public int max_question_points { get; set; }

        public int question_type { get; set; }
        public string answer_representation { get; set; }
    }

    public class QuestionGroupsInfo
    {
        public int questionnaire_answer_id { get; set; }

        public int question_group_id { get; set; }

        public string title { get; set; }

        public decimal group_calculation_weight { get; set; }

        public int group_questions_count { get; set; }
        public int group_max_points { get; set; }
        public int group_earned_points { get; set; }
        public decimal group_total_result { get; set; }
        
        /// <summary>
        /// Earned points over maximum points as a percentage with invariant formatting: 7 of 8
        /// gives "87.50". Decimal.Divide throws DivideByZeroException when group_max_points is 0.
        /// </summary>
        public string user_achieved_percent
        {
            get
            {
                var pct = Decimal.Divide(group_earned_points, group_max_points) * 100;
                return pct.ToString("0.00", CultureInfo.InvariantCulture);
            }
        }
        /// <summary>
        /// Scales the stored fraction to a percentage with a "%" suffix, so 0.125 gives "12.50%".
        /// This uses invariant formatting, unlike groups_total_results_sum.
        /// </summary>
        public string group_total_pct_contribution
        {
            get
            {
                return ((group_total_result) * 100).ToString("0.00", CultureInfo.InvariantCulture) + "%";
            }
        }

        public bool corrective_actions_modifier_applied { get; set; }

        public int rule_modifier { get; set; }
    }

    public class RulesInfo
    {
        public int questionnaire_answer_id { get; set; }
        public int rule_id { get; set; }
        public bool applied { get; set; }
        public int applied_modifier { get; set; }

        /// <summary>
        /// Only the two ids are set here; applied starts false and applied_modifier starts at 0
        /// until the caller fills them.
        /// </summary>
        public RulesInfo(int questAnswerID, int ruleID)
        {
            questionnaire_answer_id = questAnswerID;
            rule_id = ruleID;
        }
    }

    public class RulesInfoView
    {
        public int rule_id { get; set; }
        public int type { get; set; }
        public bool applied { get; set; }
        public int applied_modifier { get; set; }

        /// <summary>
        /// Unapplied rules read "Not applied"; applied ones show the raw modifier, so -15 gives
        /// "-15%".
        /// </summary>
        public string rule_applied_pct {
            get
            {
                if (!applied)
                    return "Not applied";
                return applied_modifier.ToString() + "%";
            }
        }

        /// <summary>
        /// Adds the modifier to an already scaled percentage and clamps the sum to 0–100: 95 with
        /// +10 gives "100.00%", and 30 with -40 gives "00.00%". Formatting follows the current
        /// culture.
        /// </summary>
        public string rule_after_application_total(decimal groupsTotal)
        {
            var sumOfTotalPercents = groupsTotal + applied_modifier;

            if (sumOfTotalPercents < 0)
                sumOfTotalPercents = 0;
            else if (sumOfTotalPercents > 100)
                sumOfTotalPercents = 100;

            return String.Format("{0}%", sumOfTotalPercents.ToString("00.00"));
        }

        /// <summary>
        /// Types 1 and 2 have their own labels; type 3 and every other value, including 0, share
        /// one label.
        /// </summary>
        public string type_description
        {
            get
            {
                switch (type)
                {
                    case 1:
                        return "Ποινή Κρίσιμων Πεδίων";
                    case 2:
                        return "Συντελεστής Ναι/Οχι";
                    case 3:
                        return "Μηδενισμός Group";
                    default:
                        return "Μηδενισμός Group";
                }
            }
        }
    }

}

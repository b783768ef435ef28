/*
 * Holds team member data in three shapes: TeamMemberInfo for display, TeamMemberInfoKo as its
 * Knockout mapping, and TeamMember, which carries a list of TeamEvaluation rows. TeamMemberInfoKo
 * configures the client-side object in a fixed sequence. It names the object, gives last_visit a
 * moment.js display format, adds a computed last_visit_date function and only then calls AutoMap.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using BTInfra.Data;
using SELMELIN.POCOs.Helpers;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Mapping;
using SELMELIN.Utilities.Reporting;
using SELMELIN.POCOs.Knockout;

namespace SELMELIN.POCOs
{
    public class TeamMemberInfo
    {
        public int person_id { get; set; }
        public string person_name { get; set; }
        public string person_surname { get; set; }
        public string person_description { get; set; }
        public int times_visited_target { get; set; }
        public DateTime last_visit { get; set; }
        public string image_thumbnail_b64 { get; set; }
        public bool has_shift { get; set; }
        public int role_id { get; set; }
        public string employee_code { get; set; }

        public bool IsVisible { get; set; }
    }

    public class TeamMemberInfoKo : KoObject<TeamMemberInfo>
    {
        public TeamMemberInfoKo()
        {
            this.ObjectName = "TeamMemberInfo";

            // The #Data# token sits inside a moment.js expression that renders two-digit day and
            // month, a four-digit year, and then 24-hour hours and minutes.
            Map(f => f.last_visit).Format("moment(#Data#).format('DD/MM/YYYY HH:mm')");
            // last_visit_date returns '-' unless times_visited_target is above 0: 0 visits gives
            // '-', and 3 visits gives last_visit in the same format as the mapping above. The
            // function reads both values as observables on self.
            Extends = @"
                self.last_visit_date = function () {
                    return self.times_visited_target() > 0 ? moment(self.last_visit()).format('DD/MM/YYYY HH:mm') : '-';
                };";

            AutoMap();
        }
    }


    public class TeamMember
    {
        public int person_id { get; set; }
        public string employee_code { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public int role_id { get; set; }
        public List<TeamEvaluation> Evaluations { get; set; }
    }

    public class TeamEvaluation
    {
        public int task_id { get; set; }
        public int evaluator_id { get; set; }
        public int store_id { get; set; }
        public int quest_answer_id { get; set; }
        public int evaluated_person_id { get; set; }
        public int evaluated_person_role_id { get; set; }
        public DateTime create_date { get; set; }
        /// <summary>
        /// Nullable, unlike create_date, so an evaluation can exist with no finish date.
        /// </summary>
        public DateTime? date_finished { get; set; }
        public decimal points { get; set; }
    }
}

/*
 * Tells the Binarytree.Data mapper how QuestionnaireAnswer properties line up with columns of the
 * questionnaire_answer table. Most properties map to a column of the same name.
 * questionnaire_answer_id is the only key, sort field and read-only mapping, and five descriptive
 * properties are ignored. AutoMap is called only after every explicit mapping, as the last step of
 * the constructor.
 */
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Mapping;
using SELMELIN.POCOs.Helpers;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SELMELIN.POCOs
{
    /// <summary>
    /// Class QuestionnaireAnswerMap - POCO Class mapping for QuestionnaireAnswer Table.
    /// </summary>
    public class QuestionnaireAnswerMap : EntityMap<QuestionnaireAnswer>
    {
        public QuestionnaireAnswerMap()
        {
            EntityName = "questionnaire_answer";

            // Key, OrderBy and ReadOnly appear only on this mapping, so the id is the row
            // identity, the sort field and the one column marked read-only.
            Map(f => f.questionnaire_answer_id).Column("questionnaire_answer_id").Key().OrderBy().ReadOnly();
            Map(f => f.questionnaire_id).Column("questionnaire_id");
            // company_id and the create/last-update audit fields below are mapped by name here,
            // and the same set is mapped again in QuestionnaireAnswerSearchMap.
            Map(f => f.company_id).Column("company_id");
            Map(f => f.store_id).Column("store_id");
            Map(f => f.person_id).Column("person_id");

            Map(f => f.rating).Column("rating");
            Map(f => f.comments).Column("comments");
            Map(f => f.start_date).Column("start_date");
            Map(f => f.end_date).Column("end_date");
            Map(f => f.completion_time).Column("completion_time");
            Map(f => f.paused).Column("paused");
            Map(f => f.stopped).Column("stopped");

            Map(f => f.create_user).Column("create_user");
            Map(f => f.create_date).Column("create_date");
            Map(f => f.create_time).Column("create_time");
            Map(f => f.last_user).Column("last_user");
            Map(f => f.last_update).Column("last_update");
            Map(f => f.last_time).Column("last_time");

            Map(f => f.finished).Column("finished");

            Map(f => f.total_questions).Column("total_questions");
            Map(f => f.confirmed_questions).Column("confirmed_questions");

            Map(f => f.points).Column("points");
            Map(f => f.require_qr_code).Column("require_qr_code");
            Map(f => f.date_finished).Column("date_finished");

            // These five descriptive fields are not mapped to columns of questionnaire_answer;
            // Ignore leaves them out, while QuestionnaireAnswerSearchMap maps the same five names
            // to columns of its own source.
            Map(f => f.store_descr).Ignore();
            Map(f => f.person_descr).Ignore();
            Map(f => f.user_first_name).Ignore();
            Map(f => f.user_last_name).Ignore();
            Map(f => f.user_employee_code).Ignore();

            Map(f => f.questionnaire_iteration).Column("questionnaire_iteration");
            Map(f => f.created_by_recurrence).Column("created_by_recurrence");
            Map(f => f.created_on_demand).Column("created_on_demand");
            Map(f => f.exposed_via_url).Column("exposed_via_url");
            Map(f => f.related_entity_code).Column("related_entity_code");

            Map(f => f.allow_revision).Column("allow_revision");
            Map(f => f.revision_for).Column("revision_for");
            Map(f => f.revision_number).Column("revision_number");
            Map(f => f.revised_by).Column("revised_by");

            // The mobile fields (origin, status, error message, mobile id) are stored with the
            // answer and mapped by their own names.
            Map(f => f.origin).Column("origin");
            Map(f => f.mobile_status).Column("mobile_status");
            Map(f => f.mobile_error_message).Column("mobile_error_message");
            Map(f => f.mobile_id).Column("mobile_id");
            Map(f => f.person_aod_aa).Column("person_aod_aa");
            Map(f => f.is_deleted).Column("is_deleted");

            Map(f => f.task_id).Column("task_id");
            Map(f => f.poi_id).Column("poi_id");
            Map(f => f.answer_for_company_task_id).Column("answer_for_company_task_id");

            Map(f => f.questionnaire_open_date).Column("questionnaire_open_date");
            Map(f => f.final_submit_date).Column("final_submit_date");

            // AutoMap comes after every explicit Map, Column and Ignore call above, so those
            // choices are already recorded when it runs.
            AutoMap();
        }
    }
}

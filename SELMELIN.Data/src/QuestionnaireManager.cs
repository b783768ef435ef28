/*
 * Reads questionnaire rows from the database for the current login user's company, or for one
 * answer, through a new SQLExecute opened on each call and disposed at the end. The constructor
 * stores the given ApplicationDbContext and builds a QuestionnairesService from two configured
 * connection strings, but the query methods shown use neither. Every query method follows one
 * pattern: run SQL built by concatenation, cast the result with as, and on any exception log it
 * and return null. Callers must therefore treat null as failure, separate from an empty list.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Dynamic;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using SELMELIN.Data;
using SELMELIN.POCOs;
using SELMELIN.Utilities;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {

        /// <summary>
        /// Held only so the constructor can hand it to questSrv; the queries below open their own
        /// connections instead.
        /// </summary>
        SELMELIN.Data.Entity.ApplicationDbContext db { get; set; }
        public SELMELIN.Data.Services.QuestionnairesService questSrv { get; set; }

        public QuestionnaireManager(SELMELIN.Data.Entity.ApplicationDbContext dbCtx)
        {
            db = dbCtx;
            // The ConnectionStrings indexer gives null for a missing name, so the ToString call
            // throws and construction fails unless both PgSqlServices and FilesDb are configured.
            questSrv = new Services.QuestionnairesService(ConfigurationManager.ConnectionStrings["PgSqlServices"].ToString(), "Npgsql", dbCtx, ConfigurationManager.ConnectionStrings["FilesDb"].ToString(), "Npgsql");
        }

        public List<SELMELIN.POCOs.Questionnaire> GetQuestionnaireLogged(int entity_type)
        {
            try
            {
                // The ExpandoObject is only a placeholder: the query result replaces it, and the
                // as cast at the return gives null if that result is not the requested type.
                dynamic questionnaire = new ExpandoObject();
                using (var svc = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // PostgreSQL's distinct on keeps one row per questionnaire_id, so a
                    // questionnaire joined to three matching analytics_activity rows comes back
                    // once, not three times.
                    questionnaire = svc.Query<SELMELIN.POCOs.Questionnaire>("select distinct on (questionnaire.questionnaire_id)questionnaire.questionnaire_id, questionnaire.* from questionnaire join analytics_activity on analytics_activity.reference_id = questionnaire.questionnaire_id where entity_type =" + entity_type + " and questionnaire.company_id = " + CurrentProfile.LoginUser.company);
                }

                return questionnaire as List<SELMELIN.POCOs.Questionnaire>;

            }
            catch (Exception ex)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireLogged", "0");
                // Null here means the query or connection failed, as distinct from a questionnaire
                // list that is merely empty.
                return null;
            }
        }

        public List<SELMELIN.POCOs.Questionnaire> GetQuestionnairesThatAreNotInCampaign()
        {
            try
            {
                dynamic questionnaire = new ExpandoObject();
                using (var svc = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The clause starts with " and", so it only works when appended after the
                    // company_id condition, as on the next line.
                    var where = " and status = " + 15 + " and has_used_in_campaign = false AND used_for=" + 1;
                    questionnaire = svc.Query<SELMELIN.POCOs.Questionnaire>("select questionnaire.* from questionnaire where company_id = " + CurrentProfile.LoginUser.company + where).ToList();
                }

                return questionnaire as List<SELMELIN.POCOs.Questionnaire>;

            }
            catch (Exception ex)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnairesByCompanyID", "");
                return null;
            }
        }

        public List<SELMELIN.POCOs.Questionnaire> GetQuestionnaires(bool draftOnly = false)
        {
            try
            {
                dynamic questionnaire = new ExpandoObject();
                using (var svc = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    var where = "";
                    // Without draftOnly the company's questionnaires of every status are returned;
                    // with it, only those whose status is 10.
                    if (draftOnly)
                    {
                        where = " and status = " + 10;
                    }
                    questionnaire = svc.Query<SELMELIN.POCOs.Questionnaire>("select questionnaire.* from questionnaire where company_id = " + CurrentProfile.LoginUser.company + where).ToList();
                }

                return questionnaire as List<SELMELIN.POCOs.Questionnaire>;

            }
            catch (Exception ex)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnairesByCompanyID", "");
                return null;
            }
        }


        public List<SELMELIN.POCOs.QuestionnaireSearch> GetActiveQuestionnaires()
        {
            try
            {
                dynamic questionnaire = new ExpandoObject();
                using (var svc = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // Unlike the other methods, this goes through Select with a QueryExtender,
                    // whose Where text carries no leading "where" keyword, and it maps rows to
                    // QuestionnaireSearch instead of Questionnaire.
                    questionnaire = svc.Select<SELMELIN.POCOs.QuestionnaireSearch>(new QueryExtender { Where = " company_id = " + CurrentProfile.LoginUser.company + " and status = " + 40 }, false);
                }

                return questionnaire as List<SELMELIN.POCOs.QuestionnaireSearch>;

            }
            catch (Exception ex)
            {
                SELMELIN.Data.ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnairesByCompanyID", "");
                return null;
            }
        }

        public SELMELIN.POCOs.Questionnaire GetQuestionnaireByAnswerID(int answer_id)
        {
            try
            {
                dynamic questionnaire = new ExpandoObject();
                using (var svc = new SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    // The join yields the questionnaire that owns the given answer; FirstOrDefault
                    // gives null when no answer row has that ID.
                    questionnaire = svc.Query<SELMELIN.POCOs.Questionnaire>("select questionnaire.* from questionnaire join questionnaire_answer on questionnaire_answer.questionnaire_id = questionnaire.questionnaire_id where questionnaire_answer_id = " + answer_id).FirstOrDefault();
                }

                return questionnaire as SELMELIN.POCOs.Questionnaire;
            }
            catch (Exception ex)
            {
                // The answer ID is passed as the third log argument so the failing lookup can be
                // identified.
                SELMELIN.Data.ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireByAnswerID", answer_id.ToString());
                return null;
            }
        }
    }
}

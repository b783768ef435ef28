/*
 * Builds PostgreSQL queries that list a person's questionnaire answers, the questionnaires they
 * may start on demand, a company's event types, a person's calendar events and a store's users,
 * and maps the rows onto POCOs. Each method formats its arguments straight into the SQL text,
 * opens a SQLExecute with connection info from ConnectionHelpers, runs Query<T>, and disposes the
 * connection when the using block ends. The on-demand methods first ask a CompanyManager built on
 * this.db for the person's role at the store, because their targeting rules match person, role,
 * attribute tag and store tokens. GetStoreUsers takes no arguments and reads the company and store
 * from CurrentProfile.LoginUser. Errors are logged through ErrorHandler.ErrorLog and swallowed:
 * the answer overview methods fall back to an empty list or object, and the remaining methods fall
 * back to null.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Web;
using Binarytree.Data;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.QuestionnaireOverviews;
using SELMELIN.POCOs.PersonEvents;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs.Profile;

namespace SELMELIN.Data
{
    public partial class QuestionnaireManager
    {
        /// <summary>
        /// Get the intial questionnaire overviews when requested.
        /// </summary>
        /// <param name="person_id">Current person logged in.</param>
        /// <param name="company_id">Current company.</param>
        /// <param name="store_id">Current store.</param>
        /// <returns></returns>
        public List<QuestionnaireOverview> GetQuestionnaireOverviewInitialData (int person_id, int company_id, int store_id, int AmountofQuestionnaires, int Offset)
        {
            // Any failure while building or running the query lands in the catch, so callers get
            // an empty list instead of an exception and cannot tell an error from having no data.
            try
            {
                // Finished and unfinished answers are two halves joined by UNION ALL, and each
                // half has its own OFFSET and LIMIT, so one call can return up to twice
                // AmountofQuestionnaires rows: with 10 and Offset 20, rows 21 to 30 of each half.
                // Within a half, rows sort by questionnaire_answer_id descending. The left join on
                // revision_for with qa2 null keeps only answers that no other answer revises.
                // complete_percent uses integer division, so 3 confirmed of 8 gives 300 / 8 = 37,
                // and zero total_questions gives 0. answered_questions falls back to 0 through
                // COALESCE.
                string query = string.Format(@"
					WITH answered_questions AS (
					    SELECT questionnaire_answer_id, count(questionnaire_answer_id) as answered_questions
					    FROM questionnaire_question_answer WHERE store_id = {2} AND person_id = {0} AND answered=true AND questionnaire_id not in (303,456,426,463,700) GROUP BY questionnaire_answer_id
					)
                    select dt.questionnaire_answer_id as quest_id, dt.*, cs.description as store_description ,COALESCE(aq.answered_questions,0) as answered_questions from
                    (select
                    	qa.questionnaire_answer_id
                    	,qa.store_id
                    	,qu.title as questionnaire_title
                    	,qu.status
                    	,qa.points as points
                    	,qu.points as total_points
                    	,qa.finished
                    	,qa.start_date
                    	,qa.end_date
                    	,qa.total_questions
                    	,qa.confirmed_questions
                    	,qa.revision_number
                    	,qu.reminder_days
                    	,qa.allow_revision
                    	,qa.date_finished
                    	,qa.questionnaire_iteration iteration
                    	, qa.created_by_recurrence
                    	,qa.created_on_demand
                        ,CASE WHEN qa.total_questions > 0 THEN qa.confirmed_questions * 100 / qa.total_questions ELSE 0 END AS complete_percent
                    from
                    	questionnaire_answer  qa
                     left join questionnaire_answer qa2 on qa.questionnaire_answer_id = qa2.revision_for
                    	join questionnaire qu on qu.questionnaire_id = qa.questionnaire_id
                    	where qa.company_id = {1} and qa.person_id = {0} and qa.store_id = {2} and qa.finished and qa2.questionnaire_answer_id is null and qu.status in (30,40) AND qu.used_for=0 AND qu.questionnaire_id NOT IN (303,456,426,463,700)
                    	order by 1 desc
                    OFFSET {4}
                    	limit {3}
                    ) dt join company_stores cs on cs.store_id = dt.store_id left join answered_questions aq on aq.questionnaire_answer_id = dt.questionnaire_answer_id
                    UNION ALL
                    select dt.questionnaire_answer_id as quest_id, dt.*, cs.description as store_description ,COALESCE(aq.answered_questions,0) as answered_questions from
                    (select
                    	qa.questionnaire_answer_id
                    	,qa.store_id
                    	,qu.title as questionnaire_title
                    	,qu.status
                    	,qa.points as points
                    	,qu.points as total_points
                    	,qa.finished
                    	,qa.start_date
                    	,qa.end_date
                    	,qa.total_questions
                    	,qa.confirmed_questions
                    	,qa.revision_number
                    	,qu.reminder_days
                    	,qa.allow_revision
                    	,qa.date_finished
                    	,qa.questionnaire_iteration iteration
                    	, qa.created_by_recurrence
                    	,qa.created_on_demand
                        ,CASE WHEN qa.total_questions > 0 THEN qa.confirmed_questions * 100 / qa.total_questions ELSE 0 END AS complete_percent
                    from
                    	questionnaire_answer  qa
                     left join questionnaire_answer qa2 on qa.questionnaire_answer_id = qa2.revision_for
                    	join questionnaire qu on qu.questionnaire_id = qa.questionnaire_id
                    	where qa.company_id = {1} and qa.person_id = {0} and qa.store_id = {2} and not qa.finished and qa2.questionnaire_answer_id is null and qu.status in (30,40) AND qu.used_for=0 AND qu.questionnaire_id NOT IN (303,456,426,463,700)
                    	order by 1 desc
                    OFFSET {4}
                    	limit {3}
                    ) dt join company_stores cs on cs.store_id = dt.store_id left join answered_questions aq on aq.questionnaire_answer_id = dt.questionnaire_answer_id;
							", person_id, company_id, store_id, AmountofQuestionnaires, Offset);

                // A fresh connection is opened for each call and the using block disposes it even
                // when Query throws, after which the exception reaches the catch below.
                using (SQLExecute sqlDB = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlDB.Query<QuestionnaireOverview>(query).ToList();
                }
            }
            catch(Exception ex)
            {
                // The log entry carries the exception message together with the person id and the
                // requested page size as context.
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:QuestionnaireOverviewPagination, Person Id: ", person_id.ToString() + " Amount of Questionnaires: " + AmountofQuestionnaires.ToString());
                // An empty list keeps the return shape of a successful call, so list callers need
                // no null check here.
                return new List<QuestionnaireOverview>();
            }
        }


        /// <summary>
        /// Get questionnaire overviews by title.
        /// </summary>
        /// <param name="person_id">Current person logged in.</param>
        /// <param name="company_id">Current company.</param>
        /// <param name="store_id">Current store.</param>
        /// <param name="CompletionStatus">If the questionnaire is completed.</param>
        /// <param name="AmountofQuestionnaires">Amount required by request.</param>
        /// <param name="Offset">Current offset for pagination request.</param>
        /// <param name="Title">Title to be searched for.</param>
        /// <returns></returns>      
        public List<QuestionnaireOverview> GetQuestionnaireByTitle(int person_id, int company_id, int store_id, bool CompletionStatus, int AmountofQuestionnaires, int Offset, string Title)
        {
            try
            {
                // finished = {2} takes CompletionStatus, which formats as True or False, and both
                // are PostgreSQL boolean literals. The title has its single quotes doubled and is
                // lowercased, then matched as a substring of lower(qu.title), so "Store's Audit"
                // becomes '%store''s audit%'. A null Title formats as empty, and '%%' matches
                // every non-null title. Among answers that share a revision_for, the CASE keeps
                // only the one with the highest revision_number. For finished answers, that
                // maximum is taken over finished answers only, and no finished answer may name the
                // row in revision_for.
                string query = string.Format(@"SELECT qa.questionnaire_answer_id as quest_id, qu.title as questionnaire_title, qu.status, qa.points as points, qu.points as total_points,
                                                            qa.finished, cs.description as store_description, qa.start_date, qa.end_date, qa.total_questions, qa.confirmed_questions,qa.revision_number,
                                                            case
                                                                when iqqa.answered_questions > 0 then iqqa.answered_questions else 0
                                                            end as answered_questions,
                                                            qa.date_finished,qa.questionnaire_iteration iteration, qa.created_by_recurrence,qa.created_on_demand,
                                                          case when qa.total_questions > 0 then qa.confirmed_questions * 100 / qa.total_questions else 0 end as complete_percent
                                                    FROM company_stores cs
                                                    INNER JOIN questionnaire_answer qa
                                                        ON (cs.store_id=qa.store_id and person_id = {0} and qa.store_id={3})
                                                    INNER JOIN questionnaire qu
                                                        ON (qu.questionnaire_id = qa.questionnaire_id and person_id = {0})
							                            LEFT JOIN (SELECT questionnaire_answer_id,count(*) as answered_questions
                                                            from questionnaire_question_answer
                                                            where store_id = {3} AND person_id = {0}
                                                            AND answered=true
                                                            group by questionnaire_answer_id) iqqa ON iqqa.questionnaire_answer_id = qa.questionnaire_answer_id
                                                    WHERE (qu.status in (30,40) and qu.company_id = {1} and qa.finished = {2} and lower(qu.title) LIKE '%{6}%')
                                                    AND
							                            CASE
								                           WHEN qa.finished = true THEN (  (qa.questionnaire_answer_id NOT IN (select distinct revision_for from questionnaire_answer where finished = true)) AND (qa.revision_number = (SELECT MAX(revision_number) FROM questionnaire_answer WHERE finished = true AND revision_for = qa.revision_for)))
								                           WHEN qa.finished = false THEN qa.revision_number = (SELECT MAX(revision_number) FROM questionnaire_answer WHERE revision_for = qa.revision_for)
							                           END
                                                    ORDER BY 1 DESC
                                                    OFFSET {5}
                                                    LIMIT {4};", person_id, company_id, CompletionStatus, store_id, AmountofQuestionnaires, Offset, Title == null ? null : Title.Replace("'", "''").ToLower());
                object result = new ExpandoObject();

                using (SQLExecute sqlDB = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = sqlDB.Query<QuestionnaireOverview>(query);
                }
                // Query returns a List<T>, as GetPersonEvents shows by assigning the result to one
                // directly, so this cast yields the list that was read.
                return result as List<QuestionnaireOverview>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:QuestionnaireOverviewPagination, Person Id: ", person_id.ToString() + " Pagination Request: Completion Status: " + CompletionStatus.ToString() + " Amount of Questionnaires: " + AmountofQuestionnaires.ToString());
                // On failure an empty list comes back, so to the caller an error looks the same as
                // a search with no matches.
                return new List<QuestionnaireOverview>();
            }
        }

        /// <summary>
        /// Get questionnaire overview by id.
        /// </summary>
        /// <param name="id">Questionnaires ID (questionnaire_answer_id).</param>
        /// <returns></returns>
        public QuestionnaireOverview GetQuestionnaireOverviewByID(string id)
        {
            try
            {
                // id must be numeric text, because long.Parse throws on anything else and the
                // catch then returns an empty overview. Only title, store description and
                // require_qr_code are selected for the single answer.
                string query = string.Format(@"SELECT qu.title as questionnaire_title
                                                            , cs.description as store_description
                                                            , qu.require_qr_code
										FROM company_stores cs
										INNER JOIN questionnaire_answer qa
										ON (cs.store_id=qa.store_id)
										INNER JOIN questionnaire qu
                                                    ON (qu.questionnaire_id = qa.questionnaire_id)
                                                    WHERE qa.questionnaire_answer_id = {0};", long.Parse(id));

                object result = new ExpandoObject();

                using (SQLExecute sqlDB = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = sqlDB.Query<QuestionnaireOverview>(query);
                }

                // FirstOrDefault gives null when no answer has this id, while a failure gives a
                // new empty object, so callers can tell the two cases apart.
                return ((result as List <QuestionnaireOverview>)).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetQuestionnaireOverviewByID", "" + id.ToString());
                // The fallback is a freshly constructed object, not null, so callers that only
                // check for null will treat a failed lookup as a found record.
                return new QuestionnaireOverview();
            }
        }

        /// <summary>
        /// Get the questionnaires available for on demand filling.
        /// </summary>
        /// <param name="person_id">Current person logged in.</param>
        /// <param name="company_id">Current company.</param>
        /// <param name="store_id">Current store.</param>
        /// <returns></returns>
        public List<OpenQuestionnaireOverview> GetOpenQuestionnairesOverview(int person_id, int company_id, int store_id)
        {
            try
            {
                // The CompanyManager shares this manager's db handle and is used here only for the
                // role and store group lookups.
                CompanyManager companyManager = new CompanyManager(this.db);

                // Only the first role the person holds at this store feeds the 'r_' target token.
                // The person is expected to hold at least one role there, because otherwise
                // FirstOrDefault yields null and reading role_id throws into the catch.
                int roleID = companyManager.GetPersonStoreRoles(company_id, store_id, person_id).FirstOrDefault().role_id;
                List<CompanyStoreGroupStores> storeGroupsList = companyManager.getGroupStoresByStoreID(store_id);
                // Joins the store's group ids into a comma list and then trims the trailing comma:
                // groups 4 and 9 give "4,9," and then "4,9". When the store is in no group the
                // string stays empty, and the Substring step is skipped, so it never runs on an
                // empty string.
                string storeGroups = "";
                if (storeGroupsList != null && storeGroupsList.Count > 0)
                {
                    storeGroupsList.Select(i => i.store_group_id).ToList().ForEach(i =>
                    {
                        storeGroups += i + ",";
                    });
                    storeGroups = storeGroups.Substring(0, storeGroups.Length - 1);
                }

                // Lists company questionnaires with status 40 that are available on demand, with
                // this person's finished and pending answer counts at this store, shown as 0 when
                // there are none. target is a comma-separated list of tokens matched against 'u_'
                // plus the person id or 'r_' plus the role id. target_stores matches 's_' plus the
                // store id, or 'd_' plus a group containing the store. When both lists are set,
                // both must match. When only one is set, that one decides, and when both are empty
                // the questionnaire is never offered. So target "u_5,r_2" admits anyone holding
                // role 2.
                string query=string.Format(@"select qu.questionnaire_id questionnaire_id,title questionnaire_title,start_date,end_date,qu.total_questions,
                                                                case
                                                                    when fin_requests.finished > 0 then fin_requests.finished
                                                                    else 0
                                                                end finished,
                                                                case
                                                                    when pen_requests.pending > 0 then pen_requests.pending
                                                                    else 0
                                                                end pending
                                                                from questionnaire qu
                                                                left join ( select questionnaire_id,count(*) finished  from questionnaire_answer where person_id = {0} AND store_id = {3} AND finished = true GROUP BY questionnaire_id) fin_requests
                                                                    on qu.questionnaire_id = fin_requests.questionnaire_id
                                                                left join ( select questionnaire_id,count(*) pending  from questionnaire_answer where person_id = {0} AND store_id = {3} AND finished = false GROUP BY questionnaire_id) pen_requests
                                                                    on qu.questionnaire_id = pen_requests.questionnaire_id
                                                                where qu.company_id={4} AND available_on_demand = true AND status = 40
                                                                AND
                                                                    case
                                                                        when qu.target != '' then
                                                                                                case
                                                                                                    when qu.target_stores = '' then 'u_{0}' in (select regexp_split_to_table(target,E',')) OR 'r_{1}' in (select regexp_split_to_table(target,E','))
                                                                                                    when qu.target_stores != '' then ('u_{0}' in (select regexp_split_to_table(target,E',')) OR 'r_{1}' in (select regexp_split_to_table(target,E','))) AND ('s_{3}' in (select regexp_split_to_table(target_stores,E',')) OR {3} in ( select distinct(store_id) from company_store_group_stores where 'd_'||store_group_id in (select regexp_split_to_table(target_stores,E','))))
                                                                                                end
                                                                        when qu.target = '' then
                                                                                                case
 	                                                				                                when qu.target_stores = '' then false
 	                                                				                                when qu.target_stores != '' then  's_{3}' in (select regexp_split_to_table(target_stores,E',')) OR {3} in (select distinct(store_id) from company_store_group_stores where 'd_'||store_group_id in (select regexp_split_to_table(target_stores,E',')))
                                                                                                end
	                                                                end"
                                                    ,person_id,roleID,storeGroups,store_id,company_id);

                using (SQLExecute sqlDB = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // This overload has no ORDER BY, OFFSET or LIMIT, so every matching
                    // questionnaire comes back in whatever order the database yields.
                    return sqlDB.Query<OpenQuestionnaireOverview>(query);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetOpenQuestionnairesOverview", "PersonID: " + person_id.ToString() + " | StoreID: " + store_id.ToString() + " | CompanyID: " + company_id.ToString());
                // A failure returns null rather than an empty list, so callers of the on-demand
                // lists must check for null.
                return null;
            }
        }

        /// <summary>
        /// Get questionnaires avaiable for on-demand filling as requested.
        /// </summary>
        /// <param name="person_id">Current personlogged in.</param>
        /// <param name="company_id">Current company.</param>
        /// <param name="store_id">Current store.</param>
        /// <param name="amount">Amount required by request.</param>
        /// <param name="offset">Current offset for pagination request.</param>
        /// <returns></returns>
        public List<OpenQuestionnaireOverview> GetOpenQuestionnairesOverview(int person_id, int company_id, int store_id, int amount, int offset)
        {
            try
            {
                CompanyManager companyManager = new CompanyManager(this.db);

                // As in the unpaged overload, the first role the person holds at the store
                // supplies the 'r_' token, and at least one role is expected.
                int roleID = companyManager.GetPersonStoreRoles(company_id, store_id, person_id).FirstOrDefault().role_id;

                // Uses the same person, role and store targeting as the unpaged overload, plus
                // 't_' tokens: such a token matches when the person has a person_company_attribute
                // whose attribute_id equals the text left after trimming the prefix, so "t_12"
                // matches attribute 12. It also requires expose_via_url to be false and used_for
                // to be 0. ORDER BY 1 sorts on reminder_days, the first selected column, in
                // descending order before OFFSET offset and LIMIT amount apply. The two CTEs
                // supply the counts, which COALESCE turns to 0 when absent.
                string query = string.Format(@"
								WITH finished_requests AS (
									SELECT questionnaire_id,count(questionnaire_answer_id) finished FROM questionnaire_answer WHERE person_id = {0} AND store_id = {2} AND finished = true GROUP BY questionnaire_id
								),
								pending_requests AS (
									SELECT questionnaire_id,count(questionnaire_answer_id) pending FROM questionnaire_answer WHERE person_id = {0} AND store_id = {2} AND finished = false GROUP BY questionnaire_id
								)
								SELECT qu.reminder_days,
									qu.questionnaire_id questionnaire_id,
									title questionnaire_title,
									start_date,
									end_date,
									qu.total_questions,
									coalesce(finished_requests.finished,0) finished,
									coalesce(pending_requests.pending,0) pending
								FROM questionnaire qu
								LEFT JOIN finished_requests ON qu.questionnaire_id = finished_requests.questionnaire_id
								LEFT JOIN pending_requests ON qu.questionnaire_id = pending_requests.questionnaire_id
								WHERE qu.company_id={3} AND qu.available_on_demand=true AND qu.expose_via_url=false AND qu.status = 40 AND qu.used_for=0
								AND
									CASE
									 WHEN qu.target != '' THEN
											CASE
												WHEN qu.target_stores = '' THEN 'u_{0}' in (select regexp_split_to_table(target,E',')) OR 'r_{1}' in (select regexp_split_to_table(target,E',')) OR (select count(*) from person_company_attribute JOIN(select trim('t_' from A.targets) tag_id from (select regexp_split_to_table(target,E',') targets) A where  A.targets like 't%') as attr on attr.tag_id = person_company_attribute.attribute_id :: text where person_id = {0} ) > 0
												WHEN qu.target_stores != '' THEN ('u_{0}' in (select regexp_split_to_table(target,E',')) OR 'r_{1}' in (select regexp_split_to_table(target,E',')) OR (select count(*) from person_company_attribute JOIN(select trim('t_' from A.targets) tag_id from (select regexp_split_to_table(target,E',') targets) A where  A.targets like 't%') as attr on attr.tag_id = person_company_attribute.attribute_id :: text where person_id = {0} ) > 0 ) AND ('s_{2}' in (select regexp_split_to_table(target_stores,E',')) OR {2} in ( SELECT DISTINCT(store_id) FROM company_store_group_stores WHERE 'd_'||store_group_id IN ( SELECT regexp_split_to_table(target_stores,E','))))
											END
									 WHEN qu.target = '' THEN
											CASE
												WHEN qu.target_stores = '' THEN false
												WHEN qu.target_stores != '' THEN  's_{2}' IN ( SELECT regexp_split_to_table(target_stores,E',')) OR {2} IN ( SELECT DISTINCT(store_id) FROM company_store_group_stores WHERE 'd_'||store_group_id IN ( SELECT regexp_split_to_table(target_stores,E',')))
											END
									END
								ORDER BY 1 DESC OFFSET {5} LIMIT {4};", person_id, roleID, store_id, company_id, amount, offset);
                using (SQLExecute sqlDB = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlDB.Query<OpenQuestionnaireOverview>(query);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetOpenQuestionnairesOverview", "PersonID: " + person_id.ToString() + " | StoreID: " + store_id.ToString() + " | CompanyID: " + company_id.ToString());
                // A failure returns null, as in the other on-demand list methods.
                return null;
            }
        }

        /// <summary>
        /// Get questionnaires aviable for on-demand filling by title.
        /// </summary>
        /// <param name="person_id">Current person logged in.</param>
        /// <param name="company_id">Current company.</param>
        /// <param name="store_id">Current store.</param>
        /// <param name="amount">Amount required by request.</param>
        /// <param name="offset">Current offset for pagination request.</param>
        /// <param name="title">Title to be searched for.</param>
        /// <returns></returns>
        public List<OpenQuestionnaireOverview> GetOpenQuestionnairesOverviewByTitle(int person_id, int company_id, int store_id, int amount, int offset, string title)
        {
            try
            {
                CompanyManager companyManager = new CompanyManager(this.db);

                int roleID = companyManager.GetPersonStoreRoles(company_id, store_id, person_id).FirstOrDefault().role_id;
                // The group list is built the same way as in the unpaged overload: ids are joined
                // by commas, the trailing comma is trimmed, and the list stays empty when the
                // store belongs to no group.
                List<CompanyStoreGroupStores> storeGroupsList = companyManager.getGroupStoresByStoreID(store_id);
                string storeGroups = "";
                if (storeGroupsList != null && storeGroupsList.Count > 0)
                {
                    storeGroupsList.Select(i => i.store_group_id).ToList().ForEach(i =>
                    {
                        storeGroups += i + ",";
                    });
                    storeGroups = storeGroups.Substring(0, storeGroups.Length - 1);
                }

                // Uses the same person, role and store targeting as the unpaged overload, without
                // 't_' attribute tokens, and also requires expose_via_url to be false. The title
                // search is a case-insensitive substring match: quotes are doubled and the text is
                // lowercased, so "Store's Audit" searches '%store''s audit%', and a null title
                // becomes '%%'. Rows sort by reminder_days descending, and then OFFSET offset and
                // LIMIT amount apply, so amount 20 with offset 40 returns matches 41 to 60.
                string query = string.Format(@"select qu.reminder_days,qu.questionnaire_id questionnaire_id,title questionnaire_title,start_date,end_date,qu.total_questions,
                                                    case
                                                        when fin_requests.finished > 0 then fin_requests.finished
                                                        else 0
                                                    end finished,
                                                    case
                                                        when pen_requests.pending > 0 then pen_requests.pending
                                                        else 0
                                                    end pending
                                                from questionnaire qu
                                                left join ( select questionnaire_id,count(*) finished  from questionnaire_answer where person_id = {0} AND store_id = {3} AND finished = true GROUP BY questionnaire_id) fin_requests
                                                    on qu.questionnaire_id = fin_requests.questionnaire_id
                                                left join ( select questionnaire_id,count(*) pending  from questionnaire_answer where person_id = {0} AND store_id = {3} AND finished = false GROUP BY questionnaire_id) pen_requests
                                                    on qu.questionnaire_id = pen_requests.questionnaire_id
                                                where (qu.company_id={4} AND available_on_demand=true AND qu.expose_via_url=false AND status = 40 AND lower(title) LIKE '%{7}%')
                                                AND
	                                                case
 	                                                 when qu.target != '' then
  	                                                			case
  	                                                				when qu.target_stores = '' then 'u_{0}' in (select regexp_split_to_table(target,E',')) OR 'r_{1}' in (select regexp_split_to_table(target,E','))
  	                                                				when qu.target_stores != '' then ('u_{0}' in (select regexp_split_to_table(target,E',')) OR 'r_{1}' in (select regexp_split_to_table(target,E','))) AND ('s_{3}' in (select regexp_split_to_table(target_stores,E',')) OR {3} in ( select distinct(store_id) from company_store_group_stores where 'd_'||store_group_id in (select regexp_split_to_table(target_stores,E','))))
  	                                                			end
 	                                                 when qu.target = '' then
  	                                                			case
 	                                                				when qu.target_stores = '' then false
 	                                                				when qu.target_stores != '' then  's_{3}' in (select regexp_split_to_table(target_stores,E',')) OR {3} in (select distinct(store_id) from company_store_group_stores where 'd_'||store_group_id in (select regexp_split_to_table(target_stores,E',')))
  	                                                			end
	                                                end
                                                ORDER BY 1 DESC OFFSET {6} LIMIT {5}", person_id, roleID, storeGroups, store_id, company_id, amount, offset, title == null ? null : title.Replace("'", "''").ToLower());
                using (SQLExecute sqlDB = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlDB.Query<OpenQuestionnaireOverview>(query);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetOpenQuestionnairesOverview", "PersonID: " + person_id.ToString() + " | StoreID: " + store_id.ToString() + " | CompanyID: " + company_id.ToString());
                // A failure returns null, so a caller cannot tell an error from a search that
                // matched nothing unless it checks for null.
                return null;
            }
        }

        /// <summary>
        /// Get event types.
        /// </summary>
        /// <param name="company_id">Current company id.</param>
        /// <returns></returns>
        public List<EventTypes> GetEventTypes(int company_id)
        {
            try
            {
                // Only event types flagged active for the given company are returned, as type_id
                // and type pairs.
                string query = string.Format(@"SELECT type_id, type FROM sys_company_event_types WHERE company_id={0} and active=TRUE;", company_id);
                object result = new ExpandoObject();

                using (SQLExecute sqlDB = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = sqlDB.Query<EventTypes>(query);
                }
                // The cast yields the list that Query returned, which is the same pattern as the
                // other lookups here.
                return result as List<EventTypes>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetEventTypes", company_id.ToString());
                // A failure returns null here, unlike the empty list returned by the questionnaire
                // answer overview methods.
                return null;
            }
        }

        /// <summary>
        /// Get personal meetings, tasks and events.
        /// </summary>
        /// <param name="person_id">Curennt person logged in id.</param>
        /// <returns></returns>
        public List<PersonEvents> GetPersonEvents(int person_id)
        {
            try
            {
                // Rows come from the events the person is linked to with active = TRUE in
                // company_store_events_users. The customer and person tables are left joined, so
                // events without a customer still appear, with null customer fields. concat_ws
                // skips null name parts, so a missing last name leaves just the first name.
                // event_type is exposed as title, which the loop below compares.
                string query = string.Format(@"SELECT concat_ws(' ', p.first_name, p.last_name) as salesman_name, csc.customer_name as cust_name, csc.customer_phone as cust_phone, csc.customer_code as cust_code, ca.event_id, pce.person_calendar_event_id as pce_id, ca.event_type as title, ca.event_description as description, ca.end_date as end, ca.start_date as start, ca.start_time as start_time, ca.end_time as end_time, ca.create_user, ca.create_date, ca.create_time
                FROM company_store_events ca
                INNER JOIN company_store_events_users pce
                ON (pce.event_id=ca.event_id)
                LEFT JOIN company_store_event_customer csc
                ON (csc.event_id=ca.event_id)
                LEFT JOIN person p
                ON p.person_id = pce.person_id
                WHERE pce.person_id={0} and pce.active=TRUE;", person_id);

                List<PersonEvents> result = new List<PersonEvents>();

                // The connection stays open for the whole loop, because each meeting needs a
                // follow-up query on the same sqlDB.
                using (SQLExecute sqlDB = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = sqlDB.Query<PersonEvents>(query);

                    foreach (PersonEvents evnt in result)
                    {
                        // Only events whose type is exactly "Meeting", compared case-sensitively
                        // as an ordinal string, get participant lists here. Other events are left
                        // without them.
                        if (evnt.title == "Meeting")
                        {
                            // The extra query for each meeting lists every person linked to the
                            // event in company_store_events_users, including the current person,
                            // and has no filter on the active flag. A meeting with three linked
                            // users therefore yields three ids and three names.
                            string meetQuery = string.Format(@"SELECT person_id, first_name, last_name FROM person WHERE person_id in (SELECT person_id FROM company_store_events_users WHERE event_id={0}) ", evnt.event_id);
                            List<Person> dbResult = new List<Person>();
                            dbResult = sqlDB.Query<Person>(meetQuery);

                            evnt.meet_parts = new List<string>();
                            evnt.meet_parts_names = new List<string>();

                            // meet_parts and meet_parts_names are filled in step, so index i of
                            // one pairs with index i of the other. Each name is the first name and
                            // the last name joined by a single space.
                            foreach (Person person in dbResult)
                            {
                                evnt.meet_parts.Add(person.person_id.ToString());
                                evnt.meet_parts_names.Add(person.first_name + " " + person.last_name);
                            }
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetPersonEvents", person_id.ToString());
                // A failure returns null, and an error in any meeting lookup also discards the
                // events already read.
                return null;
            }
        }

        /// <summary>
        /// Get store users.
        /// </summary>
        /// <returns></returns>
        public List<CompanyPersons> GetStoreUsers()
        {
            try
            {
                // Company and store come from CurrentProfile.LoginUser rather than from
                // parameters, so the result depends on who is logged in when the call runs. Users
                // are linked to the store through company_store_users.
                string query = string.Format(@"SELECT pe.first_name, pe.last_name, pe.employee_code, pe.person_id
                FROM person pe
                INNER JOIN company_store_users csu
                ON (csu.user_id=pe.person_id)
                WHERE csu.company_id={0} and csu.store_id={1};", CurrentProfile.LoginUser.company, CurrentProfile.LoginUser.store);
                object result = new ExpandoObject();

                using (SQLExecute sqlDB = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = sqlDB.Query<CompanyPersons>(query);
                }
                return result as List<CompanyPersons>;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:GetStoreUsers", CurrentProfile.LoginUser.company.ToString());
                // A failure returns null, like the other lookups in this file that are not answer
                // overviews.
                return null;
            }
        }
    }
}

/*
 * Reads and writes questionnaire subquestions, questionnaire resources and their usages, and
 * assembles the report for one questionnaire answer. Each method opens its own SQLExecute
 * connection from ConnectionHelpers and disposes it before returning. The report is built
 * top-down: the answer ID fans out into a header (user info plus answer info) and a body (ordered
 * sections with their question answers, plus generated tasks), each filled by its own query. Write
 * methods stamp audit fields before inserting or updating. Methods wrapped in try/catch log
 * through ErrorHandler and return null or false, while the header and section queries let
 * exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
	public partial class QuestionnaireManager
	{
		/// <summary>
		/// Creation and update fields get the same person and current time, and company_id is
		/// overwritten with the given company. The result is whatever db.Insert returns. On any
		/// exception the subquestion ID is logged and null is returned.
		/// </summary>
		public QuestionnaireQuestionSubquestion AddQuestionnaireQuestionSubquestion(QuestionnaireQuestionSubquestion subQuest, int personID, int companyID)
		{
			try
			{
				subQuest.create_date = DateTime.Now;
				subQuest.create_user = personID;
				subQuest.last_update = DateTime.Now;
				subQuest.last_user = personID;
				subQuest.company_id = companyID;

				using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					return  db.Insert(subQuest);
				}
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:AddQuestionnaireQuestionSubquestion", "SubQuest ID: " + subQuest.subquestion_id.ToString());
				return null;
			}
		}

		/// <summary>
		/// Only last_update and last_user are refreshed here. Creation fields and company_id are
		/// written back exactly as the passed object holds them, so the caller must supply a fully
		/// loaded row.
		/// </summary>
		public QuestionnaireQuestionSubquestion UpdateQuestionnaireQuestionSubquestion(QuestionnaireQuestionSubquestion subQuest, int personID, int companyID)
		{
			try
			{
				subQuest.last_update = DateTime.Now;
				subQuest.last_user = personID;

				using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					return  db.Update(subQuest);
				}
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:UpdateQuestionnaireQuestionSubquestion", "SubQuest ID: " + subQuest.subquestion_id.ToString());
				return null;
			}
		}

		/// <summary>
		/// Returns db.Delete's result, or false after logging if the delete throws.
		/// </summary>
		public bool DeleteQuestionnaireQuestionSubquestion(QuestionnaireQuestionSubquestion subQuest)
		{
			try
			{
				using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					return  db.Delete<QuestionnaireQuestionSubquestion>(subQuest);
				}
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:DeleteQuestionnaireQuestionSubquestion", "SubQuestion ID: " + subQuest.subquestion_id.ToString());
				return false;
			}
		}

		/// <summary>
		/// The header and the body are fetched independently by the same answer ID. A failure in
		/// the user, answer-info or section queries propagates out of this call, whereas a failure
		/// in the task query only leaves the body's task list null.
		/// </summary>
		public QuestionnaireAnswerReport GetQuestionnaireAnswerReport(int questionnaireAnswerID)
		{
			QuestionnaireAnswerReportHeader header = GetReportHeaderByQuestionnaireAnswerID(questionnaireAnswerID);
			QuestionnaireAnswerReportBody body = GetReportBodyByQuestionnaireAnswerID(questionnaireAnswerID);
			
			return new QuestionnaireAnswerReport(header, body);
		}

		public QuestionnaireAnswerReportHeader GetReportHeaderByQuestionnaireAnswerID (int questAnswerID)
		{
			QuestionnaireAnswerReportHeaderUserInfo userInfo = GetReportUserInfoByQuestionnaireAnswerID(questAnswerID);
			QuestionnaireAnswerReportHeaderAnswerInfo answerInfo = GetReportAnswerInfoByQuestionnaireAnswerID(questAnswerID);
			
			return new QuestionnaireAnswerReportHeader(userInfo, answerInfo);
		}

		public QuestionnaireAnswerReportBody GetReportBodyByQuestionnaireAnswerID(int questAnswerID)
		{
			List<QuestionnaireAnswerReportSectionInfo> sections = GetReportAnswerSectionsInfoByQuestionnaireAnswerID(questAnswerID);
			List<QuestionnaireAnswerReportTaskInfo> generatedTasks = GetReportAnswerGeneratedTasksInfoByQuestionnaireAnswerID(questAnswerID);
			
			return new QuestionnaireAnswerReportBody(sections, generatedTasks);
		}

		public QuestionnaireAnswerReportHeaderUserInfo GetReportUserInfoByQuestionnaireAnswerID(int questAnswerID)
		{
			QuestionnaireAnswerReportHeaderUserInfo userInfo = null;
			// The nested select finds the answering person through the answer row, and full_name
			// joins last and first name with a space. FirstOrDefault yields null when the answer
			// or the person does not exist.
			string q = $@"SELECT p.username,
											p.employee_code,
											p.last_name || ' ' || p.first_name full_name
										FROM person p
										WHERE person_id = ( SELECT person_id FROM questionnaire_answer WHERE questionnaire_answer_id = {questAnswerID});";

			using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
			{
				userInfo = db.Query<QuestionnaireAnswerReportHeaderUserInfo>(q).FirstOrDefault();
			}

			return userInfo;
		}

		public QuestionnaireAnswerReportHeaderAnswerInfo GetReportAnswerInfoByQuestionnaireAnswerID(int questAnswerID)
		{
			QuestionnaireAnswerReportHeaderAnswerInfo answerInfo = null;
			// Both joins are inner, so an answer whose questionnaire or store row is missing
			// produces no row and null is returned. The user score comes from the answer's points
			// and the maximum from the questionnaire's points.
			string q = $@"SELECT qa.questionnaire_answer_id,
											cs.store_code || ' - ' || cs.description as relative_team_description,
											qa.date_finished AS finished_on,
											qa.completion_time AS answer_duration,
											qa.points AS answer_user_score,
											q.points AS answer_max_score
										FROM questionnaire_answer qa
										JOIN questionnaire q ON qa.questionnaire_id = q.questionnaire_id
										JOIN company_stores cs ON qa.store_id = cs.store_id
										WHERE questionnaire_answer_id = {questAnswerID};";

			using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
			{
				answerInfo = db.Query<QuestionnaireAnswerReportHeaderAnswerInfo>(q).FirstOrDefault();
			}

			return answerInfo;
		}

		public List<QuestionnaireAnswerReportSectionInfo> GetReportAnswerSectionsInfoByQuestionnaireAnswerID (int questAnswerID)
		{
			List<QuestionnaireAnswerReportSectionInfo> sections = new List<QuestionnaireAnswerReportSectionInfo>();
			// Lists every section of the questionnaire that was answered, ordered by order_no. For
			// each section, the correlated subquery sums the points of this answer's question
			// answers whose question belongs to that section. A section with no matching question
			// answers gets NULL from SUM rather than zero.
			string q = $@"SELECT qs.questionnaire_section_id AS section_id,
											qs.title,
											qs.points AS section_max_score,
											(SELECT SUM(points)
												FROM questionnaire_question_answer
												WHERE questionnaire_answer_id = {questAnswerID} AND questionnaire_question_id in (
													SELECT questionnaire_question_id
													FROM questionnaire_question
													WHERE questionnaire_section_id = qs.questionnaire_section_id
							)) AS section_user_score
										FROM questionnaire_section qs
										WHERE questionnaire_id = (SELECT questionnaire_id FROM questionnaire_answer WHERE questionnaire_answer_id = {questAnswerID})
										ORDER BY qs.order_no;";
			
			using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
			{
				sections = db.Query<QuestionnaireAnswerReportSectionInfo>(q).ToList();
			}

			// The HashSet removes duplicate section IDs before they are joined into the array
			// argument.
			HashSet<int> uniqueSectionIDs = new HashSet<int>(sections.Select(s => s.section_id));

			List<QuestionnaireAnswerReportQuestionAnswerInfo> unmappedData = null;
			// The doubled braces in the interpolated string emit literal braces around the joined
			// IDs. For answer 12 with sections 4 and 7, the query becomes select * from
			// questionnaire_answer_report_answer_info(12,'{4,7}'), and no sections produce '{}'.
			q = $"select * from questionnaire_answer_report_answer_info({questAnswerID},'{{{string.Join(",", uniqueSectionIDs)}}}')"; // to send the param as an int array to the postgre function

			using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
			{
				unmappedData = db.Query<QuestionnaireAnswerReportQuestionAnswerInfo>(q);
			}

			// Each section receives only the rows whose questionnaire_section_id equals its
			// section_id. Rows matching no listed section are left out, and a section without rows
			// gets an empty list.
			sections.ForEach(s =>
			{
				s.Answers = unmappedData.FindAll(a => a.questionnaire_section_id == s.section_id);
			});

			return sections;
		}

		public List<QuestionnaireAnswerReportTaskInfo> GetReportAnswerGeneratedTasksInfoByQuestionnaireAnswerID (int questAnswerID)
		{
			try
			{
				List<QuestionnaireAnswerReportTaskInfo> list = new List<QuestionnaireAnswerReportTaskInfo>();
				// Generated tasks are selected through the question answers that belong to this
				// questionnaire answer, so tasks tied to other answers are excluded.
				string q = $@"SELECT *
											FROM questionnaire_answer_report_generated_tasks
											WHERE questionnaire_question_answer_id IN ( SELECT questionnaire_question_answer_id FROM questionnaire_question_answer WHERE questionnaire_answer_id = {questAnswerID});";
				
				using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					return db.Query<QuestionnaireAnswerReportTaskInfo>(q);
				}
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetReportAnswerGeneratedTasksInfoByQuestionnaireAnswerID", "Questionnaire Answer ID: " + questAnswerID.ToString());
				return null;
			}
		}

		public QuestionnaireAnswerReportSectionInfo GetReportSectionInfoByQuestionnaireAnswerID(int questAnswerID)
		{
			return new QuestionnaireAnswerReportSectionInfo();
		}
		public List<QuestionnaireAnswerReportQuestionAnswerInfo> GetReportSectionAnswersInfoByQuestionnaireAnswerID(int questAnswerID)
		{
			return new List<QuestionnaireAnswerReportQuestionAnswerInfo>();
		}

		
		public List<QuestionnaireResource> GetQuestionnaireResourcesByQuestionnaireID(int questionnaire_id)
		{
			try
			{
				List<QuestionnaireResource> relation = null;
				using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					// file_data is not selected, so the listed resources carry metadata only.
					// FindQuestionnaireResourceByID is the method that loads the content.
					string q = $"SELECT resource_id, questionnaire_id, file_name, file_extension, company_id FROM questionnaire_resource WHERE questionnaire_id = {questionnaire_id};";
					relation = db.Query<QuestionnaireResource>(q);
				}

				return relation;
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireRelations", questionnaire_id.ToString());
				return null;
			}
		}

		
		public List<QuestionnaireResourceUsage> GetQuestionnaireResourcesUsagesByQuestionnaireID(int questionnaire_id)
		{
			try
			{
				List<QuestionnaireResourceUsage> relation = null;
				using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					string q = $"SELECT record_id, usage_id, resource_id, questionnaire_id, create_date, last_date, create_user, last_user, company_id FROM questionnaire_resource_usage WHERE questionnaire_id = {questionnaire_id};";
					relation = db.Query<QuestionnaireResourceUsage>(q);
				}

				return relation;
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:GetQuestionnaireRelations", questionnaire_id.ToString());
				return null;
			}
		}

		public QuestionnaireResource FindQuestionnaireResourceByID (int resource_id, int questionnaire_id)
		{
			try
			{
				QuestionnaireResource result = new QuestionnaireResource();
				using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					// A row must match both resource_id and questionnaire_id. First throws when
					// nothing matches, and that case is logged and turned into null by the catch.
					string q = $"SELECT resource_id, questionnaire_id, file_name, file_data, file_extension, company_id FROM questionnaire_resource WHERE resource_id = {resource_id} AND questionnaire_id = {questionnaire_id};";
					result = db.Query<QuestionnaireResource>(q).First();
				}

				return result;
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:InsertQuestionnaireResourceImage", "");
				return null;
			}
		}

		public QuestionnaireResource InsertQuestionnaireResourceImage (QuestionnaireResource data, int personID, int companyID)
		{
			try
			{
				// A resource_id of 0 marks a resource not yet stored. Only then are the creation
				// fields taken from the caller; the update fields and company are set in every
				// case.
				if (data.resource_id == 0)
				{
					data.create_user = personID;
					data.create_date = DateTime.Now;
				}
				data.last_update = DateTime.Now;
				data.last_user = personID;
				data.company_id = companyID;

				using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					if (data.resource_id == 0)
						return  db.Insert(data);
					// An existing row is updated and keeps its stored creation fields.
					QuestionnaireResource stored = db.Select<QuestionnaireResource>(new Binarytree.Data.Extenders.PagingExtender { filter = { new Binarytree.Data.Extenders.FilterNode(data.resource_id.ToString(), "resource_id", "equals") } }, true);
					data.create_user = stored.create_user;
					data.create_date = stored.create_date;
					return db.Update(data);
				}
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:InsertQuestionnaireResourceImage", "");
				return null;
			}
		}

		/// <summary>
		/// Handles each usage in one of three ways on a single connection. Flagged is_deleted: it
		/// is deleted and left out of the returned list. record_id 0: it is inserted with the
		/// login's person and company, and the inserted result is returned. Any other usage is
		/// returned unchanged without being written. An exception part-way through returns null,
		/// and the deletes and inserts already made inside the loop are not undone here.
		/// </summary>
		public List<QuestionnaireResourceUsage> UpdateQuestionnaireResourceUsages (List<QuestionnaireResourceUsage> Usages, LoginInfo LoginUser)
		{
			try
			{
				List<QuestionnaireResourceUsage> returnList = new List<QuestionnaireResourceUsage>();
				using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					foreach (QuestionnaireResourceUsage U in Usages)
					{
						if (U.is_deleted)
						{
							db.Delete<QuestionnaireResourceUsage>(U);
						}
						else if (U.record_id == 0)
						{
							U.create_user = LoginUser.person_id;
							U.last_user = LoginUser.person_id;
							U.company_id = LoginUser.company;
							returnList.Add(db.Insert(U));
						}
						else
						{
							returnList.Add(U);
						}
						
					}
				}

				return returnList;
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:UpdateQuestionnaireResourceUsages", string.Empty);
				return null;
			}
		}

		public bool DeleteQuestionnaireResource (int resourceID, int personID, int companyID)
		{
			try
			{
				using (SQLExecute db = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					// The delete uses a stub carrying only resource_id as its key. The usage rows
					// that reference the resource are then removed with raw SQL. The returned flag
					// reflects only the resource delete, and if that delete throws, the usages are
					// left in place.
					bool Result = db.Delete<QuestionnaireResource>(new QuestionnaireResource { resource_id = resourceID });
					db.NonQuery($"DELETE FROM questionnaire_resource_usage WHERE resource_id = {resourceID};");
					return Result;
				}
			}
			catch (Exception e)
			{
				ErrorHandler.ErrorLog(e.Message, "Data:QuestionnaireManager:DeleteQuestionnaireResource", "");
				return false;
			}
		}
	}
}

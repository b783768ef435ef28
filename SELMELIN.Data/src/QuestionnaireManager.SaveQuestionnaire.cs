/*
 * Saves a questionnaire graph (header, sections, question groups, questions, point rules,
 * relations and notification targets) in one pass over a single SQLExecute context. Items not yet
 * in the database carry zero or negative ids. Each save records an old-id to saved-id map, and
 * later steps use these maps to rewrite references to groups, rules, questions and parent
 * sections. On a failed save of a new questionnaire its header row is removed; on an existing one
 * the listed child rows are deleted at the end. The method then reloads the sections to renumber
 * them and may publish the questionnaire at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Binarytree.Data;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using static SELMELIN.POCOs.Enums;
 

namespace SELMELIN.Data
{
	public partial class QuestionnaireManager
	{
		#region Save questionnaire
		/// <summary>
		/// Returns the input object marked invalid when validation fails, null when a save fails or
		/// any exception is thrown, and otherwise the updated object or, in the same-day pending
		/// case, the result of PublishQuestionnaire.
		/// </summary>
		public QuestionnaireInfo SaveQuestionnaire(QuestionnaireInfo questionnaireInfo, int target_status, 
            int company_id, int person_id, string language, string page_code)
		{
			try
			{
                //validate
				bool valid = questionnaireInfo.ValidateQuestionnaire(ValidationType.QuestionnaireValidation);
				// Maps each incoming section id (negative or zero for new ones) to its saved id;
				// RecalculateSectionDepthAndOrdering needs it to rewrite parent_section_id.
				Dictionary<int, int> sectionOldIdToNewIdMap = new Dictionary<int, int>();
				// Both checks are needed: a non-empty ValidationResults list rejects the save even
				// when ValidateQuestionnaire returned true.
				if (!valid ||
                    questionnaireInfo.ValidationResults.Count() > 0)
				{
					questionnaireInfo.IsValid = false;
					return questionnaireInfo;
				}

				using (SQLExecute DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
				{
					// Keeps the incoming id because the template branch below resets it to zero;
					// zero here means the questionnaire is new and is what later decides between
					// deleting the header on failure and deleting removed children.
					var tmpQuestionnaireId = questionnaireInfo.Header.questionnaire_id;

					// Copies the stored create_time onto the incoming header so an update can't
					// overwrite the original creation time with whatever the client sent.
					if (questionnaireInfo.Header.questionnaire_id != 0)
					{
						var tmpHeader = new QuestionnaireInfo();
						/*GET FROM DB*/
						tmpHeader.Header = GetQuestionnaireHeader(questionnaireInfo.Header.questionnaire_id, "en");
						
                        questionnaireInfo.Header.create_time = tmpHeader.Header.create_time;
					}

					//set by the provided target_status
					//if current status is template and target is publish
					//UPDATE ALL ELEMENT IDS TO ZERO FOR DUPLICATION
					if (questionnaireInfo.Header.status != (int)QuestionnaireStatusDescr.Template)
                    {
                        // Only reached when the current status is not Template; if it already is
                        // Template, the header status is not changed here at all. Saving to
                        // Template turns the questionnaire into a copy: ids become zero or
                        // negative, so every element below is inserted as new while the negative
                        // ids still link children to parents. For example, section 12 becomes -12
                        // on both the section and its questions, and is later mapped to its new
                        // id.
                        if (target_status == (int)QuestionnaireStatusDescr.Template)
                        {
                            questionnaireInfo.Header.status = target_status;
                            questionnaireInfo.Header.questionnaire_id = 0;
                            // Links to a group still in the list follow its new id; a soft-deleted group gets none.
                            List<int> groupIds = questionnaireInfo.QuestionGroups.Select(g => g.question_group_id).ToList();
                            foreach (var item in questionnaireInfo.Details)
                            {
                                item.questionnaire_question_id = 0;
                                if (item.questionnaire_section_id > 0)
                                {
                                    item.questionnaire_section_id = (-1 * item.questionnaire_section_id);
                                }
                                if (item.question_group_ids != null)
                                {
                                    // A group id is negated only when that group is in
                                    // QuestionGroups, which are negated below, so that the -id
                                    // lookup in groupsMap later finds it; other ids are left
                                    // unchanged.
                                    item.question_group_ids = item.question_group_ids.Select(gid => gid > 0 && groupIds.Contains(gid) ? (-1 * gid) : gid).ToList();
                                }
                            }

                            foreach (var item in questionnaireInfo.Sections)
                            {
                                if (item.questionnaire_section_id > 0)
                                {
                                    item.questionnaire_section_id = (-1 * item.questionnaire_section_id);
                                }                                 
                            }

                            // Rules are negated for the same reason as groups, so
                            // condition.rule_id can be resolved through rulesMap after the rules
                            // are inserted.
                            foreach (var rule in questionnaireInfo.PointSystemRules)
                            {
                                if (rule.rule_id > 0)
                                {
                                    rule.rule_id = (-1 * rule.rule_id);
                                }
                                foreach (var condition in rule.Conditions)
                                {
                                    // Condition and relation ids become zero rather than negative
                                    // because nothing else refers to them.
                                    condition.rule_condition_id = 0;
                                    if (condition.rule_id > 0)
                                    {
                                        condition.rule_id = (-1 * condition.rule_id);
                                    }
                                    // Uses the same membership test as the question links, so only
                                    // conditions on copied groups are resolved through groupsMap.
                                    if (condition.question_group_id > 0 && groupIds.Contains(condition.question_group_id))
                                    {
                                        condition.question_group_id = (-1 * condition.question_group_id);
                                    }
                                }
                            }

                            foreach (var item in questionnaireInfo.QuestionGroups)
                            {
                                if (item.question_group_id > 0)
                                {
                                    item.question_group_id = (-1 * item.question_group_id);
                                }
                            }

                            foreach (var item in questionnaireInfo.Relations)
                            {
                                item.questionnaire_relationship_id = 0;
                            }
                        }
                        else
                        {
                            // Republishing always resets release_date to the current time.
                            if (target_status == (int)QuestionnaireStatusDescr.Published)
                            {
                                // THIS IS TO CONFIRM THE PUBLISH DATE ALL THE TIME...
                                questionnaireInfo.Header.release_date = DateTime.Now; 

                            }
                            questionnaireInfo.Header.status = target_status;
                        }
                    }

				    questionnaireInfo.Header.company_id = company_id;
                    // Uses target_status, so the description can differ from Header.status when
                    // the current status was Template and the status was left unchanged.
                    questionnaireInfo.Header.status_descr = GetQuestionnaireStatusDescriptionByID(target_status); 
                    // These totals are recomputed from the current sections and questions before
                    // the header is saved, so the stored header matches the saved content.
                    questionnaireInfo.CalculateSectionsFixedQuestionCount();
                    questionnaireInfo.UpdateTotalPoints();
                    questionnaireInfo.UpdateQuestionnaireEstimatedTime();
                    questionnaireInfo.UpdateTotalQuestionsCount();
                    //ignore start date ; use LEGACY ; last_recurrence_at + limit
                    if( questionnaireInfo.Header.scheduled_republish )
                    {
                        // With scheduled republish the deadline counts from the last recurrence
                        // when there is one, otherwise from start_date; e.g. start 1 March and
                        // completion_days_limit 10 give end_date 11 March.
                        if( questionnaireInfo.Header.last_recurrence_at != null )
                        {
                            questionnaireInfo.Header.end_date = ((DateTime)questionnaireInfo.Header.last_recurrence_at).
                                AddDays(questionnaireInfo.Header.completion_days_limit);
                        }
                        else
                        {
                            questionnaireInfo.Header.end_date = questionnaireInfo.Header.start_date.
                                AddDays(questionnaireInfo.Header.completion_days_limit);
                        }
                        
                    }
                    else
                    {
                        questionnaireInfo.Header.end_date = questionnaireInfo.Header.start_date.
                                AddDays(questionnaireInfo.Header.completion_days_limit);
                    }

					Questionnaire dbQuestionnaire = null;

					// The header is saved first because every child row below needs
					// dbQuestionnaire.questionnaire_id.
					dbQuestionnaire = SelmelinBaseEntity.UpSert<Questionnaire>(DataContext, person_id, company_id, questionnaireInfo.Header);

					if (dbQuestionnaire == null)
						return null;

					#region SECTIONS

					// Shared failure flag for the section, question and relation loops; it is
					// checked after the section loop and again before the removed elements are
					// deleted.
					bool valid_q = true;
					//set already validated questionnaire_id to all the inner elements
					foreach (var item in questionnaireInfo.Sections)
					{
						item.questionnaire_id = dbQuestionnaire.questionnaire_id;
 
						var oldSectionId = item.questionnaire_section_id;
						int currentSectionId = item.questionnaire_section_id;
						// A zero or negative id marks a new section; the id is set to 0 before the
						// upsert so that it inserts.
						if (item.questionnaire_section_id <= 0)
						{
							item.questionnaire_section_id = 0;
							QuestionnaireSection resultSection = SelmelinBaseEntity.UpSert<QuestionnaireSection>(DataContext, person_id, company_id, item);
							if (resultSection == null)
							{
                                //if there is an error saving a section AND this is a new questionnaire, delete what we have saved
								valid_q = false;
								// Stops at the first failed insert; sections after it are not
								// saved and are missing from sectionOldIdToNewIdMap.
								break;
							}
							else
							{
								// Questions that still carry the temporary section id are moved to
								// the new id here, before the questions themselves are saved.
								currentSectionId = resultSection.questionnaire_section_id;
								//we need to update the foreign ids of section-less questions assigned to this (new) section id
								setSectionIdsToQuestions(oldSectionId, currentSectionId, questionnaireInfo.Details);
							}
						}
						else
						{
							// A failed update of an existing section returns at once, without the
							// header cleanup used for new sections.
							if ((QuestionnaireSection)SelmelinBaseEntity.UpSert<QuestionnaireSection>(DataContext, person_id, company_id, item) == null)
							{
								return null;
							}
						}

						// Existing sections map to themselves. Two sections with the same incoming
						// id, for example two new ones both sent as 0, make Add throw, and the
						// outer catch then returns null.
						sectionOldIdToNewIdMap.Add(oldSectionId, currentSectionId);
					}
                    // For a new questionnaire, a section failure removes the header just saved, so
                    // no half-created questionnaire is left.
                    if (tmpQuestionnaireId == 0 && !valid_q)
                    {
                        DeleteQuestionnaire(dbQuestionnaire);
                        return null;
                    }
					#endregion
					#region QUESTION GROUPS
					//delete first
					if (questionnaireInfo.QuestionGroupsToDelete != null &&
						questionnaireInfo.QuestionGroupsToDelete.Count > 0)
					{
						// Group removal is a soft delete (is_deleted set to true), so rows that
						// link questions to the group are not removed here.
						questionnaireInfo.QuestionGroupsToDelete.ForEach(qg =>
							{
								DataContext.NonQuery(string.Format(
									@"
												UPDATE questionnaire_question_group
												SET is_deleted=true, last_update=now(),last_user={1}
												WHERE question_group_id = {0};", qg, person_id));
							});
					}
					//insert the rest
					var groupsMap = new Dictionary<int, int>();
					// Every incoming group id is registered with placeholder 0 before any save;
					// duplicate incoming ids, such as two new groups both at 0, make Add throw.
					if (questionnaireInfo.QuestionGroups != null &&
						questionnaireInfo.QuestionGroups.Count > 0)
					{
						questionnaireInfo.QuestionGroups.ForEach(qg =>
							{
								groupsMap.Add(qg.question_group_id, 0);
							});
					}
					int newQuestionGroupID = 0;
					foreach (var item in questionnaireInfo.QuestionGroups)
					{
						item.questionnaire_id = dbQuestionnaire.questionnaire_id;
						// Ids below 1 are new groups and get creation data; existing ones only get
						// last_update and last_user.
						if (item.question_group_id < 1)
						{
							item.create_date = DateTime.Now;
							item.create_user = person_id;
							item.last_update = DateTime.Now;
							item.last_user = person_id;
							item.company_id = company_id;
						}
						else
						{
							item.last_update = DateTime.Now;
							item.last_user = person_id;
						}
						newQuestionGroupID = item.question_group_id;
						QuestionnaireQuestionGroup groupResult = DataContext.UpSert<QuestionnaireQuestionGroup>(item);
						// Maps the incoming id to the stored one, e.g. -7 saved as 42 gives
						// groupsMap[-7] = 42.
						groupsMap[newQuestionGroupID] = groupResult.question_group_id;
					}
					#endregion
                    #region Save and validate the QUESTIONS
                    // Maps each question's id before the save to its id after it; point rule
                    // conditions and zero-out lists use it to resolve question references.
                    Dictionary<int, int> questionsOldIdToNewIdMap = new Dictionary<int, int>();
					int oldQuestionId = 0;
					foreach (var item in questionnaireInfo.Details)
					{
					    item.company_id = company_id;
						item.questionnaire_id = dbQuestionnaire.questionnaire_id;
						oldQuestionId = item.questionnaire_question_id;
						// A null result stops the loop; questions after the failing one are not
						// saved.
						var resultQ = SaveQuestionnaireQuestion(item, company_id, person_id);
						if (resultQ == null)
						{
							valid_q = false;
                            break;
						}
						else
						{
                            // The new id is read back from item after the save; if the save left
                            // it unchanged, the entry maps the id to itself.
                            questionsOldIdToNewIdMap[oldQuestionId] = item.questionnaire_question_id;
							#region Question Groups
							if (item.question_group_ids != null && item.question_group_ids.Count > 0)
							{

								var fixedIDs = new List<int>();
								item.question_group_ids.ForEach(gid =>
								{
									// Positive ids are kept as they are; any other id must be a
									// key of groupsMap or the lookup throws and the outer catch
									// returns null.
									fixedIDs.Add(gid > 0 ? gid : groupsMap[gid]);
								});

								item.question_group_ids = fixedIDs;

								// The links are replaced rather than merged: every row for the
								// question is deleted, then one row per group id is inserted.
								var qry = string.Format(@"delete from questionnaire_question_question_groups where questionnaire_question_id={0};",
									  item.questionnaire_question_id);
								DataContext.NonQuery(qry);
								item.question_group_ids.ForEach(gid =>
									{
										qry = string.Format(@"INSERT INTO questionnaire_question_question_groups(questionnaire_question_id,questionnaire_id,question_group_id) VALUES ({0},{1},{2});",
											  item.questionnaire_question_id,
											  item.questionnaire_id, gid);
										DataContext.NonQuery(qry);
									});
							}
							else if (item.question_group_ids != null && item.question_group_ids.Count == 0)
							{
								// An empty, non-null list clears all group links; a null list
								// leaves the stored links as they are.
								var qry = string.Format(@"delete from questionnaire_question_question_groups where questionnaire_question_id={0};",
										 item.questionnaire_question_id);
								DataContext.NonQuery(qry);
							} 
							#endregion 
						} 
					}
					#endregion

					#region POINT SYSTEMS
					//delete first
					if (questionnaireInfo.PointSystemRulesToDelete != null &&
                        questionnaireInfo.PointSystemRulesToDelete.Count > 0)
					{
                        // Rules removed by the client are soft deleted before the remaining rules
                        // are saved.
                        questionnaireInfo.PointSystemRulesToDelete.ForEach(pr =>
                            {
                                DataContext.NonQuery(string.Format(
@" UPDATE questionnaire_point_system_rule SET is_deleted=true, last_update=now(), last_user={1} WHERE rule_id={0};", pr, person_id));
                            });
					}
					//insert the rest
					var rulesMap = new Dictionary<int, int>();
                    if (questionnaireInfo.PointSystemRules != null &&
                        questionnaireInfo.PointSystemRules.Count > 0)
					{
                        // Registers every incoming rule id so that conditions can resolve negative
                        // rule ids through rulesMap; duplicate incoming ids throw here.
                        questionnaireInfo.PointSystemRules.ForEach(pr =>
                            {
                                rulesMap.Add(pr.rule_id, 0);
                            });
					}
					int newRuleId = 0;
					foreach (var rule in questionnaireInfo.PointSystemRules)
					{
						rule.questionnaire_id = dbQuestionnaire.questionnaire_id;
						// Ids below 1 are new rules and get creation data; every rule gets
						// last_update and last_user.
						if (rule.rule_id < 1)
						{
							rule.create_user = person_id;
							rule.create_date = DateTime.Now;
							rule.company_id = company_id;
						}
						rule.last_update = DateTime.Now;
						rule.last_user = person_id;
						newRuleId = rule.rule_id;
						PointSystemRule resultRule = DataContext.UpSert<PointSystemRule>(rule);
						rulesMap[newRuleId] = resultRule.rule_id;
                        // fix the FIXED QUESTIONS IN R5 FOR PAGE ANSWER COUNT
                        if( questionsOldIdToNewIdMap.Count > 0 )
                        {
                            // Rewrites question ids in the zero-out list that were replaced during
                            // the question save, e.g. question -3 saved as 88 becomes 88; ids not
                            // in the map are kept.
                            for( int i = 0; i < rule.QuestionsZeroQuestionGroup.Count; i++ )
                            {
                                if( questionsOldIdToNewIdMap.ContainsKey(rule.QuestionsZeroQuestionGroup[i]))
                                {
                                    rule.QuestionsZeroQuestionGroup[i] = questionsOldIdToNewIdMap[rule.QuestionsZeroQuestionGroup[i]];
                                }
                            }
                        }

                        foreach (var condition in rule.Conditions)
						{
							condition.questionnaire_id = dbQuestionnaire.questionnaire_id;
							if (condition.rule_condition_id < 1)
							{
								condition.create_user = person_id;
								condition.create_date = DateTime.Now;
								condition.company_id = company_id;
							}
							condition.last_update = DateTime.Now;
							condition.last_user = person_id;
							// Each reference that is not zero is translated the same way: positive
							// ids are kept, others are looked up in the map filled above, and a
							// missing key throws and ends the save with null.
							if (condition.question_group_id != 0)
							{
								condition.question_group_id = condition.question_group_id > 0 ? condition.question_group_id : groupsMap[condition.question_group_id];
							}
							if (condition.rule_id != 0)
							{
								condition.rule_id = condition.rule_id > 0 ? condition.rule_id : rulesMap[condition.rule_id];
							}
							if (condition.question_id != 0)
							{
								condition.question_id = condition.question_id > 0 ? condition.question_id : questionsOldIdToNewIdMap[condition.question_id];
							}
							DataContext.UpSert<PointSystemRuleCondition>(condition);

						}
						//delete conditions first
						if (rule.ConditionsToDelete != null &&
							rule.ConditionsToDelete.Count > 0)
						{
							// Conditions removed by the client are soft deleted after the
							// remaining conditions have been saved.
							rule.ConditionsToDelete.ForEach(c =>
							{
								DataContext.NonQuery(string.Format("UPDATE questionnaire_point_system_rule_condition SET is_deleted=true, last_update=now(), last_user={1} WHERE rule_condition_id={0};", c, person_id));
							});
						}
						//RULE 5 RELATED
						var queZero = string.Format(@"DELETE FROM questionnaire_point_system_rule_questions_zero_sections WHERE rule_id={0};", rule.rule_id);
						// The zero-out question list is always replaced: it is cleared for every
						// rule and refilled only for ZeroOutGroup rules with a non-empty list.
						DataContext.NonQuery(queZero);
						if (rule.type == (byte)PointRuleType.ZeroOutGroup && rule.QuestionsZeroQuestionGroup != null && rule.QuestionsZeroQuestionGroup.Count > 0)
						{
							var insertQuery = string.Empty;
							rule.QuestionsZeroQuestionGroup.ForEach(i =>
							{
								insertQuery = string.Format(@"INSERT INTO questionnaire_point_system_rule_questions_zero_sections(rule_id,questionnaire_question_id,last_user)
										VALUES ({0},{1},{2});", rule.rule_id, i, person_id);
								DataContext.NonQuery(insertQuery);
							});
						}
					} 
					#endregion

					#region RELATIONS
					//insert the rest
					foreach (var relation in questionnaireInfo.Relations)
					{
                        relation.company_id = company_id;
						relation.questionnaire_id = dbQuestionnaire.questionnaire_id;
						// A failed relation sets valid_q and stops the loop; the flag is acted on
						// after the notifier targets are written.
						var rel = SaveQuestionnaireRelation(relation, company_id, person_id);
						if (rel == null)
						{
							valid_q = false;
							break;
						}
					} 
					#endregion
					#region NOTIFIER TARGETS
					// A null list leaves the stored notifier rows untouched; an empty list deletes
					// them all and inserts none.
					if (questionnaireInfo.Header.target_mailsList != null)
					{
						DataContext.NonQuery(string.Format(@"DELETE FROM questionnaire_notifier 
						WHERE questionnaire_id = {0} AND company_id = {1}", dbQuestionnaire.questionnaire_id, company_id));
						var targetMailId = string.Empty;
						QuestionnaireNotifyType targetType = 0;
						foreach (var mail in questionnaireInfo.Header.target_mailsList)
						{
							// Entries are prefixed ids, e.g. "u_42" becomes a User target with id
							// 42 and "r_5" a Role target with id 5; other prefixes are skipped.
							if (mail.StartsWith("u_"))
							{
								targetMailId = mail.Replace("u_", "");
								targetType = QuestionnaireNotifyType.User;
							}
							else if (mail.StartsWith("r_"))
							{
								targetMailId = mail.Replace("r_", "");
								targetType = QuestionnaireNotifyType.Role;
							}
							else
								continue;
							long targetId;
							// Entries whose remainder is not a whole number are skipped rather
							// than failing the save.
							if (!long.TryParse(targetMailId, out targetId))
								continue;
							var insertMailQuery = string.Format(@"INSERT INTO questionnaire_notifier 
												(questionnaire_id, target_id, company_id, target_type) 
											VALUES ({0}, {1}, {2}, {3} ) ", dbQuestionnaire.questionnaire_id,
													targetId, company_id, (int)targetType);
							DataContext.NonQuery(insertMailQuery);
						}
					} 
					#endregion

					#region IN CASE OF UPDATE DELETE REMOVED ELEMENTS
					// When any loop above failed, a new questionnaire is deleted; for an existing
					// one, rows already written above stay in place and the caller still gets
					// null.
					if (!valid_q)
                    {
                        if (tmpQuestionnaireId == 0)
                            DeleteQuestionnaire(dbQuestionnaire);
					    return null;
                    }

                    /* UPDATING A PROGRAMME HERE */

					if (tmpQuestionnaireId != 0)
					{
						//delete details
						if (questionnaireInfo.DetailIdsToDelete != null)
						{
							// The ids to delete are looked up one by one, and ids that are not
							// found are skipped.
							foreach (int dId in questionnaireInfo.DetailIdsToDelete)
							{
								var detailToDelete = GetQuestionnaireQuestion(dId);
								if (detailToDelete != null)
								{
									DeleteQuestionnaireQuestion(detailToDelete);
								}
							}
						}
						//delete relations
						if (tmpQuestionnaireId != 0 && questionnaireInfo.RelationIdsToDelete != null)
						{
							foreach (int rId in questionnaireInfo.RelationIdsToDelete)
							{
								var qRelationToDelete = GetQuestionnaireRelation(rId);
								if (qRelationToDelete != null)
								{
									DeleteQuestionnaireRelation(qRelationToDelete);
								}
							}
						}

                        //delete sections
                        if (tmpQuestionnaireId != 0 && questionnaireInfo.SectionIdsToDelete != null)
                        {
                            foreach (int sId in questionnaireInfo.SectionIdsToDelete)
                            {
                                var sectionToDelete = GetQuestionnaireSection(sId);
                                if (sectionToDelete != null)
                                {
                                    // Sections are removed here through DataContext.Delete, while
                                    // questions and relations go through their own delete methods.
                                    DataContext.Delete<QuestionnaireSection>(sectionToDelete);
                                }
                            }
                        }
					}
 					#endregion

                    //recalculate data for response  
                    questionnaireInfo.Sections = questionnaireInfo.Sections.OrderBy(d => d.order_no).ToList();
                    // Rebuilds Details in section order, each section's questions sorted by
                    // order_no; questions whose section id matches no entry in Sections are left
                    // out of the returned list.
                    var dets = questionnaireInfo.Details.ToList();
                    questionnaireInfo.Details.Clear();
                    foreach (var s in questionnaireInfo.Sections)
                    {
                        questionnaireInfo.Details.AddRange(dets.Where(q => q.questionnaire_section_id == s.questionnaire_section_id).ToList().OrderBy(q => q.order_no));
                    }

                    //ignore start date ; use LEGACY ; last_recurrence_at + limit
                    if( questionnaireInfo.Header.scheduled_republish )
                    {
                        // Same end_date rule as before the header save; it is applied again to the
                        // returned object before the assigned answers are updated.
                        if( questionnaireInfo.Header.last_recurrence_at != null )
                        {
                            questionnaireInfo.Header.end_date = ((DateTime)questionnaireInfo.Header.last_recurrence_at).
                                AddDays(questionnaireInfo.Header.completion_days_limit);
                        }
                        else
                        {
                            questionnaireInfo.Header.end_date = questionnaireInfo.Header.start_date.
                                AddDays(questionnaireInfo.Header.completion_days_limit);
                        }
                        
                    }
                    else
                    {
                        questionnaireInfo.Header.end_date = questionnaireInfo.Header.start_date.
                                AddDays(questionnaireInfo.Header.completion_days_limit);
                    }

                    /* UPDATE ALL END_DATES FOR QUESTIONNAIRES ASSIGNED */
                    UpdateQuestionnaireAnswerEndDate(dbQuestionnaire.questionnaire_id);

                    /* RE-RENDER SECTION LINEAR ORDERING and SECTION.DEPTH */
                    questionnaireInfo.Sections = RecalculateSectionDepthAndOrdering(dbQuestionnaire.questionnaire_id, sectionOldIdToNewIdMap, person_id, company_id);

                    // Section numbering starts from the root sections, those with
                    // parent_section_id 0, and walks down through the full list.
                    var rsections = questionnaireInfo.Sections.Where(s => s.parent_section_id == 0).ToList();

                    SetSectionNumbering(rsections, questionnaireInfo.Sections);

                    // Compares the start day and today as dd/MM/yyyy text, so the time of day is
                    // ignored.
                    var startDateText = questionnaireInfo.Header.start_date.ToString("dd/MM/yyyy");
                    var currentDateText = DateTime.Now.ToString("dd/MM/yyyy");
                    //save the program
                    if (startDateText == currentDateText && target_status == (int)QuestionnaireStatusDescr.Pending)
                    {
                        // A pending questionnaire that starts today is published at once, and the
                        // returned object is the one PublishQuestionnaire returns.
                        questionnaireInfo =  PublishQuestionnaire(dbQuestionnaire.questionnaire_id, 
                            "EN", "SYSTEM BEFORE PENDING");
                    }

                    return questionnaireInfo;
				}
			}
			catch (Exception ex)
			{
				// Only the exception message is logged; every exception, including missing map
				// keys and duplicate map entries, ends in a null return.
				ErrorHandler.ErrorLog(ex.Message, "Data:QuestionnaireManager:SaveQuestionnaire", "");
				return null;
			}
		}
        #endregion

        #region RECALCULATE SECTION DEPTH AND ORDERING
        /// <summary>
        /// Reloads the saved sections, fixes their parent links, recomputes numbering and linear
        /// render order, writes each section back and returns them in render order.
        /// </summary>
        public List<QuestionnaireSection> RecalculateSectionDepthAndOrdering(int questionnaireID,
            Dictionary<int, int> oldIdNewIdMap, int person_id, int company_id)
        {
            var questionnaireSections = new List<QuestionnaireSection>(GetQuestionnaireSectionsDTO(questionnaireID).OrderBy(s => s.order_no).ToList());
            List<QuestionnaireSection> rSections;
            foreach (var item in questionnaireSections)
            {
                // Parents that were saved as new sections still carry their temporary id; e.g.
                // parent -3 whose section was stored as 57 becomes 57. Parents with an id not in
                // the map are kept.
                if (oldIdNewIdMap.ContainsKey(item.parent_section_id))
                {
                    item.parent_section_id = oldIdNewIdMap[item.parent_section_id];
                }
            }

            // Sections with parent_section_id 0 are the roots; numbering walks down from them
            // through the full list.
            rSections = questionnaireSections.Where(s => s.parent_section_id == 0).ToList();

            SetSectionNumberingAndLinearRenderingOrder(rSections, questionnaireSections, 0);

            // Writes through a new SQLExecute context of its own rather than the caller's.
            using (SQLExecute DataContext = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                foreach (var item in questionnaireSections)
                {
                    SelmelinBaseEntity.UpSert<QuestionnaireSection>(DataContext, person_id, company_id, item);
                }
            }

            // Sorted by linear_render_order_no, so the result follows the order just computed
            // instead of order_no.
            return questionnaireSections.OrderBy(s => s.linear_render_order_no).ToList();
        }
        #endregion
	}
}

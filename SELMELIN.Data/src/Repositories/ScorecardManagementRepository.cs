/*
 * Reads and writes scorecards in scn_scorecard, together with their child records: ranking
 * selections, periods and period items, KPIs and scale items, rules and rule items, targets and
 * rewards. It reaches those child tables through ten sibling repositories that both constructors
 * create from the same connection settings or context. Most methods build SQL text with
 * string.Format, run it through QueryContext, and on an exception log through ErrorHandler and
 * return null or false. SaveScorecardDeepTransaction writes a whole ScorecardDTO inside one
 * transaction on context.conn, parents before children, so that ids returned by Insert can be
 * copied into child foreign keys. DuplicateScorecardManagement copies an existing scorecard graph
 * in the same parent-to-child order. Calculation, import and status changes are handed to database
 * functions that are called with SELECT.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.POCOs.ScorecardsNew;
using SELMELIN.Data.Repositories.Interfaces;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Profile;
using System.Text.RegularExpressions;
using System.Linq.Dynamic;
using static SELMELIN.POCOs.Enums;
using System.Data;
using Dapper;
using BTInfra.Data.Dapper;

namespace SELMELIN.Data.Repositories
{
    /// <summary>
    /// Extends the Dapper base repository for ScorecardManagement and overrides its SQL text
    /// properties for scn_scorecard. The Insert, Update and Delete calls used below are inherited
    /// from that base. The public fields let callers and this class reach the related scorecard
    /// tables through one object.
    /// </summary>
    public class ScorecardManagementRepository : BTInfra.Data.Dapper.DapperRepository<ScorecardManagement>, IScorecardManagementRepository
    {
        /// <summary>
        /// Each of these fields is assigned in both constructors, so none is null after
        /// construction. All of them use the key column "id" except rewardsRepo, which uses
        /// "rewards_id". Callers may reach them directly because they are public.
        /// </summary>
        public ScorecardRankingRepository scorecardRankingRepository;
        public ScorecardPeriodsQuartalsRepository scorecardPeriodsQuartalsRepository;
        public ScorecardPeriodItemRepository scorecardPeriodItemRepository;
        public ScorecardKpiRepository scorecardKpiRepository;
        public ScorecardKpiScaleItemRepository scorecardKpiScaleItemRepository;
        public ScorecardRulesRepository scorecardRulesRepository;
        public ScorecardRuleItemRepository scorecardRuleItemRepository;
        public ScorecardTargetsRepository scorecardTargetsRepository;
        public ScorecardImportedValuesBatchInfoLogRepository batchInfoRepo;
        public ScorecardRewardsRepository rewardsRepo;
        /// <summary>
        /// Builds every child repository from the same connection string and provider name. The
        /// caller's keyColumn is passed only to the base class; the child repositories get fixed
        /// key names. Each child is its own instance, separate from this one.
        /// </summary>
        public ScorecardManagementRepository(string connstr, string providerName, string keyColumn)
          : base(connstr, providerName, keyColumn)
        {
            scorecardRankingRepository = new ScorecardRankingRepository(connstr, providerName, "id");
            scorecardPeriodsQuartalsRepository = new ScorecardPeriodsQuartalsRepository(connstr, providerName, "id");
            scorecardPeriodItemRepository = new ScorecardPeriodItemRepository(connstr, providerName, "id");
            scorecardKpiRepository = new ScorecardKpiRepository(connstr, providerName, "id");
            scorecardKpiScaleItemRepository = new ScorecardKpiScaleItemRepository(connstr, providerName, "id");
            scorecardRulesRepository = new ScorecardRulesRepository(connstr, providerName, "id");
            scorecardRuleItemRepository = new ScorecardRuleItemRepository(connstr, providerName, "id");
            scorecardTargetsRepository = new ScorecardTargetsRepository(connstr, providerName, "id");
            batchInfoRepo = new ScorecardImportedValuesBatchInfoLogRepository(connstr, providerName, "id");
            // The rewards table is keyed on rewards_id, not id, so Insert and Update in that
            // repository target a different key column than the other children.
            rewardsRepo = new ScorecardRewardsRepository(connstr, providerName, "rewards_id");
        }

        /// <summary>
        /// Passes the same DapperContext object to the base and to every child repository. All of
        /// them therefore refer to one context, and its conn is the connection on which
        /// SaveScorecardDeepTransaction begins its transaction.
        /// </summary>
        public ScorecardManagementRepository(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn)
        {
            scorecardRankingRepository = new ScorecardRankingRepository(ctx, "id");
            scorecardPeriodsQuartalsRepository = new ScorecardPeriodsQuartalsRepository(ctx, "id");
            scorecardPeriodItemRepository = new ScorecardPeriodItemRepository(ctx, "id");
            scorecardKpiRepository = new ScorecardKpiRepository(ctx, "id");
            scorecardKpiScaleItemRepository = new ScorecardKpiScaleItemRepository(ctx, "id");
            scorecardRulesRepository = new ScorecardRulesRepository(ctx, "id");
            scorecardRuleItemRepository = new ScorecardRuleItemRepository(ctx, "id");
            scorecardTargetsRepository = new ScorecardTargetsRepository(ctx, "id");
            batchInfoRepo = new ScorecardImportedValuesBatchInfoLogRepository(ctx, "id");
            rewardsRepo = new ScorecardRewardsRepository(ctx, "rewards_id");
        }
        
        /// <summary>
        /// Column list for the generic select; the base fills {where} and {orderby}. title_type_id
        /// is not in this list, although insertSql and updateSql write it. The hand-written SELECT
        /// * queries further down do return that column.
        /// </summary>
        public override string selectSql
        {
            get
            {
                return @"SELECT id, title, code, description, total_score, target_type_id, watcher_type_id, status, ranking_calculation, incremental_factor_type_id, incremental_factor_value, decimal_places, incremental_factor_tooltip, hyper_achievement_tooltip,
                        comment, company_id, create_user, last_user, create_date, last_update, is_deleted,scorecard_template_id
						FROM scn_scorecard {where} {orderby}";
            }
        }

        public override string countSql
        {
            get
            {
                // Shares the {where} placeholder with selectSql, so a count and a page built from
                // the same filter describe the same rows.
                return "SELECT count(id) FROM scn_scorecard {where} ";
            }
        }

        public override string insertSql
        {
            get
            {
                // The id column is left out, so the database assigns it. The RETURNING clause
                // hands back the stored row, including the new id. SaveScorecardDeepTransaction
                // and DuplicateScorecardManagement rely on that id when they assign the Insert
                // result back to their local variable and copy scorecard.id into child rows.
                return @"INSERT INTO scn_scorecard(title, code, description, total_score, target_type_id, watcher_type_id, status, ranking_calculation, incremental_factor_type_id, incremental_factor_value, decimal_places, incremental_factor_tooltip, hyper_achievement_tooltip, comment, company_id, create_user, last_user, create_date, last_update, is_deleted,scorecard_template_id,title_type_id)
                            VALUES (:title, :code, :description, :total_score, :target_type_id, :watcher_type_id, :status, :ranking_calculation, :incremental_factor_type_id, :incremental_factor_value, :decimal_places, :incremental_factor_tooltip, :hyper_achievement_tooltip, :comment, :company_id, :create_user, :last_user, :create_date, :last_update, :is_deleted,:scorecard_template_id,:title_type_id)
                            RETURNING id, title, code, description, total_score, target_type_id, watcher_type_id, status, ranking_calculation, incremental_factor_type_id, incremental_factor_value, decimal_places, incremental_factor_tooltip, hyper_achievement_tooltip, comment, company_id, create_user, last_user, create_date, last_update, is_deleted,scorecard_template_id,title_type_id";
            }
        }
        
        public override string updateSql
        {
            get
            {
                // Parameters use the colon-prefixed names of the model properties, and the row is
                // matched on :id. company_id, create_user and create_date are not in the SET list,
                // so an update never changes who created the row, when, or which company owns it.
                // Only the columns listed here change.
                return @"UPDATE scn_scorecard
							SET title = :title,
                                code = :code,
                                description = :description,
                                total_score = :total_score,
                                target_type_id = :target_type_id,
                                watcher_type_id = :watcher_type_id,
                                status = :status,
                                ranking_calculation = :ranking_calculation,
                                incremental_factor_type_id = :incremental_factor_type_id, 
                                incremental_factor_value = :incremental_factor_value,
                                decimal_places = :decimal_places,
                                incremental_factor_tooltip = :incremental_factor_tooltip, 
                                hyper_achievement_tooltip = :hyper_achievement_tooltip,
                                comment = :comment,
                                last_user = :last_user,
                                last_update = :last_update,
                                is_deleted = :is_deleted,
                                scorecard_template_id=:scorecard_template_id,
                                title_type_id = :title_type_id
							WHERE id = :id
							RETURNING id, title, code, description, total_score, target_type_id, watcher_type_id, status, ranking_calculation, incremental_factor_type_id, incremental_factor_value, decimal_places, incremental_factor_tooltip, hyper_achievement_tooltip, comment, company_id, create_user, last_user, create_date, last_update, is_deleted,scorecard_template_id,title_type_id";
            }
        }
        public override string deleteSql
        {
            get
            {
                // Delete is a soft delete: the row stays and is_deleted becomes true. That is why
                // the reads below filter on is_deleted = false, and why lookups that omit the
                // filter can still find removed rows.
                return @"
                    UPDATE scn_scorecard SET is_deleted = true WHERE id = :id
                ";
            }
        }
        
        /// <summary>
        /// Returns one page of a company's non-deleted scorecards, sorted by title with id as a
        /// tiebreaker, so pages stay stable when titles repeat. For example, pageSize 20 and
        /// offsetRecord 40 return rows 41 to 60 of that ordering.
        /// </summary>
        public List<ScorecardManagement> GetScorecardList(int company_id, int pageSize, int offsetRecord, string whereFilter, bool keepDbConnectionOpen = false)
        {
            try {
                // COUNT(s.id) OVER() is evaluated before LIMIT, so every returned row carries the
                // total number of matches in RowsCount, and one round trip serves both the page
                // and the pager. whereFilter is pasted in raw right after "is_deleted = false", so
                // it must be empty or begin with AND.
                string queryNew = string.Format(@"SELECT COUNT(s.id) OVER() AS ""RowsCount"", * FROM scn_scorecard s WHERE s.company_id = {0} AND s.is_deleted = false {3} ORDER BY s.title ASC, s.id ASC LIMIT {1} OFFSET {2}", company_id, pageSize, offsetRecord, whereFilter);
                return QueryContext<ScorecardManagement>(queryNew).ToList();
            } catch (Exception ex) {
                // Any failure is logged with the company id and reported as null, so callers have
                // to tell null (error) apart from an empty list (no matches).
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardList", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Picks one of four query shapes by status and can rewrite parts of whereFilter before
        /// pasting it in. A page size and offset are applied in every branch.
        /// </summary>
        public List<ScorecardManagement> GetScorecardListByStatus(int company_id, int pageSize, int offsetRecord, string whereFilter, int status, bool keepDbConnectionOpen = false)
        {
            try {
                string queryNew = "";
                // Pending and Published both join each scorecard to its non-deleted periods and
                // period items and group per scorecard, so that HAVING can test the earliest item
                // date_from. Published keeps scorecards whose earliest start is at or before
                // NOW(); Pending keeps those whose earliest start is still ahead. Scorecards with
                // no such period items fall out of both lists because of the inner joins.
                if (status == (int)ScorecardStatus.Pending || status == (int)ScorecardStatus.Published) {
                    string having_text = "HAVING MIN(pi.date_from) <= NOW()";
                    if (status == (int)ScorecardStatus.Pending) {
                        having_text = "HAVING MIN(pi.date_from) > NOW()";
                        // Replace matches only the exact text " and status = 1", with a leading
                        // space and in lower case, and turns it into " and status = 2". A filter
                        // written in another form is left unchanged. A null whereFilter throws
                        // here and the method returns null through the catch.
                        whereFilter = whereFilter.Replace(" and status = " + 1 + "", " and status = " + 2 + "");
                    }
                    // COUNT OVER() runs after GROUP BY, so RowsCount is the number of scorecards,
                    // not the number of joined period rows. The grouping also keeps each scorecard
                    // to one row despite its many items.
                    queryNew = string.Format(@"SELECT COUNT(s.id) OVER() AS RowsCount, s.* FROM scn_scorecard s INNER JOIN scn_scorecard_periods_quartals pq ON pq.scorecard_id = s.id AND pq.company_id = s.company_id AND pq.is_deleted = false INNER JOIN scn_scorecard_period_item pi ON pi.scorecard_id = s.id AND pi.periods_quartals_id = pq.id AND pi.company_id = s.company_id AND pi.is_deleted = false WHERE s.company_id = {0} AND s.is_deleted = false {3} GROUP BY s.id, s.* {4} ORDER BY s.title ASC, s.id ASC LIMIT {1} OFFSET {2}", company_id, pageSize, offsetRecord, whereFilter, having_text);
                } else if (status == (int)ScorecardStatus.Draft) {
                    // Draft rows are those whose is_stage is NULL; rows with is_stage set to any
                    // value are excluded here.
                    queryNew = string.Format(@"SELECT COUNT(id) OVER() AS ""RowsCount"", * FROM scn_scorecard WHERE company_id = {0} AND is_deleted = false {3} AND is_stage is null ORDER BY title ASC, id ASC LIMIT {1} OFFSET {2}", company_id, pageSize, offsetRecord, whereFilter);
                } else if (status == (int)ScorecardStatus.Staging) {
                    // Staging rewrites the exact text "status = 100" in the filter to "status = 0"
                    // and then requires is_stage = TRUE.
                    whereFilter = whereFilter.Replace("status = 100", "status = 0");
                    queryNew = string.Format(@"SELECT COUNT(id) OVER() AS ""RowsCount"", * FROM scn_scorecard WHERE company_id = {0} AND is_deleted = false {3}  AND is_stage = TRUE ORDER BY title ASC, id ASC LIMIT {1} OFFSET {2}", company_id, pageSize, offsetRecord, whereFilter);
                } else {
                    // Any other status uses the filter unchanged, with no extra staging or date
                    // conditions.
                    queryNew = string.Format(@"SELECT COUNT(id) OVER() AS ""RowsCount"", * FROM scn_scorecard WHERE company_id = {0} AND is_deleted = false {3} ORDER BY title ASC, id ASC LIMIT {1} OFFSET {2}", company_id, pageSize, offsetRecord, whereFilter);
                }
                
                return QueryContext<ScorecardManagement>(queryNew).ToList();
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardList", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Lists the company's scorecards that contain at least one non-deleted KPI built from the
        /// given template. kpi_id is compared with kpi_template_id, not with the scorecard KPI row
        /// id. Unlike the other list methods, the placeholders here run {1} kpi, {2} page size, {3}
        /// offset.
        /// </summary>
        public List<ScorecardManagement> GetScorecardListByKpi(int company_id, int kpi_id, int pageSize, int offsetRecord, bool keepDbConnectionOpen = false)
        {
            try {
                string queryNew = string.Format(@"SELECT COUNT(id) OVER() AS ""RowsCount"", * FROM scn_scorecard WHERE company_id = {0} AND is_deleted = false AND id IN (SELECT DISTINCT scorecard_id FROM scn_scorecard_kpi WHERE company_id = {0} AND kpi_template_id = {1} AND is_deleted = false) ORDER BY title ASC, id ASC LIMIT {2} OFFSET {3}", company_id, kpi_id, pageSize, offsetRecord);
                return QueryContext<ScorecardManagement>(queryNew).ToList();
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardListByKpi", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Calls the inherited Delete, which with the deleteSql override above only marks the row
        /// deleted. Child rows are not touched. Errors are logged and reported as false.
        /// </summary>
        public bool DeleteScorecard(ScorecardManagement scorecard)
        {
            try {
                Delete(scorecard);
                return true;
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:DeleteScorecard", "ID: " + scorecard.id);
                return false;
            }
        }

        /// <summary>
        /// Stamps the editor and the local clock time on the object before updating. company_id is
        /// also set on the object, but updateSql does not write that column, so it affects only the
        /// in-memory value.
        /// </summary>
        public bool UpdateScorecard(ScorecardManagement scorecard, int company_id, int person_id)
        {
            try {
                scorecard.company_id = company_id;
                scorecard.last_user = person_id;
                scorecard.last_update = System.DateTime.Now;
                Update(scorecard);
                return true;
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:UpdateScorecard", "ID: " + scorecard.id);
                return false;
            }
        }

        public ScorecardManagement GetScorecardBasicInfoById(int scorecard_id, int company_id)
        {
            try { 
                // The company filter means an id belonging to another company, or a deleted
                // scorecard, gives the same null result as a missing id. SELECT * returns every
                // column, including title_type_id, which selectSql omits.
                string query = string.Format(@"SELECT * FROM scn_scorecard WHERE company_id = {0} AND id = {1} AND is_deleted = false ", company_id, scorecard_id);
                return QueryContext<ScorecardManagement>(query).FirstOrDefault();
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardById", "CompanyID: " + company_id + " |Scorecard ID: " + scorecard_id);
                return null;
            }
        }

        /// <summary>
        /// Assembles a ScorecardDTO from about a dozen queries: rewards, the scorecard row and then
        /// each child collection. The DTO itself is returned even when the scorecard does not
        /// exist; in that case BasicInfo stays unset but Rewards may already be filled. null is
        /// returned only when an exception is caught.
        /// </summary>
        public ScorecardDTO GetScorecardById(int scorecard_id, int company_id)
        {
            try {
                ScorecardDTO scorecardDto = new ScorecardDTO();

                // Rewards are read before the scorecard row is checked. Only the first matching
                // rewards row is kept, and its order is not fixed.
                string querys = string.Format(@"SELECT * FROM scn_scorecard_rewards WHERE company_id = {0} AND scorecard_id = {1} AND is_deleted = false ", company_id, scorecard_id);
                ScorecardRewards rewards = QueryContext<ScorecardRewards>(querys).FirstOrDefault();
                if (rewards != null) {
                    scorecardDto.Rewards = rewards;
                }
                string query = string.Format(@"SELECT * FROM scn_scorecard WHERE company_id = {0} AND id = {1} AND is_deleted = false ", company_id, scorecard_id);
                ScorecardManagement scorecard = QueryContext<ScorecardManagement>(query).FirstOrDefault();
                if (scorecard != null)
                {
                    // Ranking selections hang off the scorecard object itself, not off the DTO.
                    scorecard.scorecardRankingList = scorecardRankingRepository.GetScorecardRanking(company_id, scorecard_id);
                    scorecardDto.BasicInfo = scorecard;

                    // Period items are loaded with one extra query per period. A null period list
                    // leaves Periods unassigned, so callers must expect null there as well as an
                    // empty list.
                    List<ScorecardPeriodsQuartals> periodsList = scorecardPeriodsQuartalsRepository.GetAllScorecardPeriodsQuartals(company_id, scorecard_id);
                    if (periodsList != null)
                    {
                        foreach (var item in periodsList)
                        {
                            item.PeriodItems = scorecardPeriodItemRepository.GetAllScorecardPeriodItem(company_id, scorecard_id, item.id);
                        }
                        scorecardDto.Periods = periodsList;
                    }

                    // Assigned as returned, so Kpis may be null if the child repository reports an
                    // error that way.
                    scorecardDto.Kpis = scorecardKpiRepository.GetAllScorecardKpis(company_id, scorecard_id);

                    List<ScorecardRules> rulesList = scorecardRulesRepository.GetAllScorecardRules(company_id, scorecard_id);

                    if (rulesList != null)
                    {
                        foreach (var item in rulesList)
                        {
                            item.RuleItems = scorecardRuleItemRepository.GetAllScorecardRuleItem(company_id, scorecard_id, item.id);
                        }

                        // Rule items are attached first, and then the rules are split by
                        // rule_type. A rule whose type is neither HyperAchievement nor
                        // IncrementalFactor does not appear in the DTO at all.
                        scorecardDto.HyperAchRules = rulesList.Where(x => x.rule_type == (int)ScorecardRuleType.HyperAchievement).ToList();
                        scorecardDto.IncrementalRules = rulesList.Where(x => x.rule_type == (int)ScorecardRuleType.IncrementalFactor).ToList();
                    }

                    scorecardDto.TargetList = getScoreCardTargets(company_id, scorecard_id);

                    // serial_number is a 1-based position in the order GetdataByID returns, so
                    // three rows get 1, 2 and 3. It is computed here and not read from the table.
                    List<ScorecardRulesRewards> rewardsList = rewardsRepo.GetdataByID(scorecard_id);
                    if (rewardsList != null) {
                        for (int m = 0; m < rewardsList.Count; m++) {
                            rewardsList[m].serial_number = m + 1;
                        }
                        scorecardDto.RewardsRules = rewardsList;
                    }
                }

                return scorecardDto;
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardById", "CompanyID: " + company_id + " |Scorecard ID: " + scorecard_id);
                return null;
            }
        }

        private List<ScorecardTargetDTO> getScoreCardTargets(int company_id, int scorecard_id)
        {
            try {
                // Builds a display text for each target from its entity_type code. 'u' gives the
                // person's employee code and name, 'r' the role, 's' the store (active stores
                // only), 'g' the group, and any other code falls to the area lookup. If the
                // referenced row is deleted or inactive, the subquery yields no row and text is
                // NULL. value joins the type and id, for example 's_15', in the same type_id form
                // that insertScorecardTarget splits on '_'.
                string query = string.Format(@"SELECT id, entity_id, entity_type, target_watcher_type, CASE entity_type WHEN 'u' THEN(SELECT 'User: ' || employee_code || '-' || last_name || ' ' || first_name FROM person WHERE person_id = s.entity_id AND is_deleted = false) WHEN 'r' THEN(SELECT 'Role: ' || description FROM company_role where role_id = s.entity_id and company_id = s.company_id AND is_deleted = false) WHEN 's' THEN(SELECT 'Store: ' || store_code || ' - ' || description FROM company_stores WHERE store_id = s.entity_id and company_id = s.company_id AND is_deleted = false AND active = true) WHEN 'g' THEN(SELECT 'Group: ' || group_code || ' - ' || description FROM company_store_group WHERE store_group_id = s.entity_id AND company_id = s.company_id and is_deleted = false) ELSE(SELECT 'Area: ' || area_code || ' - ' || description FROM company_store_area WHERE store_area_id = s.entity_id AND company_id = s.company_id AND is_deleted = false) END AS text, entity_type || '_' || entity_id AS value FROM scn_scorecard_targets s WHERE company_id = {0} AND scorecard_id = {1} AND is_deleted = false", company_id, scorecard_id);

                return QueryContext<ScorecardTargetDTO>(query).ToList();
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:getScoreCardTargets", "CompanyID: " + company_id + " |Scorecard ID: " + scorecard_id);
                return null;
            }
        }

        /// <summary>
        /// Saves the scorecard and all child collections of the DTO inside one transaction begun on
        /// context.conn. Records are added or updated only; children missing from the lists are not
        /// deleted here, except targets, which are cleared and written again. Exceptions roll back
        /// and propagate to the caller instead of being turned into null or false.
        /// </summary>
        public ScorecardDTO SaveScorecardDeepTransaction(ScorecardDTO scorecardDTO, int person_id, int company_id, bool keepDbConnectionOpen = false)
        {
            // BeginTransaction requires an open connection, so the connection is opened first. The
            // using block disposes the transaction whether it was committed or rolled back.
            base.EnsureOpenConnection();
            using (var transaction = context.conn.BeginTransaction())
            {
                try {
                    ScorecardManagement scorecard = scorecardDTO.BasicInfo;

                    // An id of 0 marks a new scorecard. Any other id is treated as an existing row
                    // and only its last-editor fields are refreshed.
                    if (scorecard.id == 0) {
                        //Insert
                        scorecard.create_user = person_id;
                        scorecard.create_date = System.DateTime.Now;
                        scorecard.last_user = person_id;
                        scorecard.last_update = System.DateTime.Now;
                        scorecard.company_id = company_id;

                        scorecard.scorecard_template_id = scorecardDTO.BasicInfo.scorecard_template_id;
                        // Insert returns the row read back through RETURNING. Assigning it to
                        // scorecard gives the local variable the database id that every child row
                        // below receives as scorecard_id.
                        scorecard = this.Insert(scorecard);
                    } else {
                        scorecard.last_user = person_id;
                        scorecard.last_update = System.DateTime.Now;
                        this.Update(scorecard);
                    }
                    // Each rankingParamsList entry is a ranking parameter; its id is stored as
                    // ranking_parameter_id. The lookup does not filter on is_deleted, so an
                    // earlier deselected row is found and reused rather than duplicated.
                    // is_deleted is set to !is_selected: selecting parameter 3 the first time
                    // inserts a live row, and deselecting it later marks that same row deleted.
                    foreach (var item in scorecard.rankingParamsList) {
                        item.scorecard_id = scorecard.id;
                        string queryRanking = string.Format(@"SELECT * FROM scn_scorecard_ranking WHERE company_id = {0} AND scorecard_id = {1} AND ranking_parameter_id = {2} ", company_id, scorecard.id, item.id);
                        ScorecardRanking ranking = scorecardRankingRepository.QueryContext<ScorecardRanking>(queryRanking).FirstOrDefault();

                        if (ranking == null) {
                            ranking = new ScorecardRanking();
                            ranking.scorecard_id = item.scorecard_id;
                            ranking.ranking_parameter_id = item.id;
                            ranking.comment = "";

                            ranking.create_user = person_id;
                            ranking.create_date = System.DateTime.Now;
                            ranking.last_user = person_id;
                            ranking.last_update = System.DateTime.Now;
                            ranking.company_id = company_id;
                            ranking.is_deleted = !item.is_selected;

                            scorecardRankingRepository.Insert(ranking);

                        } else {
                            ranking.last_user = person_id;
                            ranking.last_update = System.DateTime.Now;
                            ranking.is_deleted = !item.is_selected;

                            scorecardRankingRepository.Update(ranking);
                        }
                    }

                    // Periods are written before their items, because a new item needs its
                    // parent's id. The reassigned period supplies the periods_quartals_id copied
                    // into each new item.
                    for (int i = 0; i < scorecardDTO.Periods.Count; i++) {
                        var period = scorecardDTO.Periods[i];
                        if (period.id == 0) {
                            period.scorecard_id = scorecard.id;
                            period.company_id = company_id;
                            period.create_user = person_id;
                            period.create_date = System.DateTime.Now;
                            period.last_user = person_id;
                            period.last_update = System.DateTime.Now;

                            period = scorecardPeriodsQuartalsRepository.Insert(period);
                        } else {
                            period.last_user = person_id;
                            period.last_update = System.DateTime.Now;
                            period = scorecardPeriodsQuartalsRepository.Update(period);
                        }

                        // New items get the scorecard, parent period and company ids. Existing
                        // items keep their stored foreign keys, so moving an item between periods
                        // is not done here.
                        for (int j = 0; j < period.PeriodItems.Count; j++) {
                            var item = period.PeriodItems[j];
                            if (item.id == 0) {
                                item.scorecard_id = scorecard.id;
                                item.periods_quartals_id = period.id;
                                item.company_id = company_id;
                                item.create_user = person_id;
                                item.create_date = System.DateTime.Now;
                                item.last_user = person_id;
                                item.last_update = System.DateTime.Now;

                                item = scorecardPeriodItemRepository.Insert(item);
                            } else {
                                item.last_user = person_id;
                                item.last_update = System.DateTime.Now;

                                item = scorecardPeriodItemRepository.Update(item);
                            }
                        }
                    }

                    // The KPI comment is cleared to an empty string on both insert and update, so
                    // any comment sent in the DTO is dropped.
                    for (int i = 0; i < scorecardDTO.Kpis.Count; i++) {
                        var item = scorecardDTO.Kpis[i];
                        if (item.id == 0) {
                            item.scorecard_id = scorecard.id;
                            item.company_id = company_id;
                            item.comment = "";
                            item.create_user = person_id;
                            item.create_date = System.DateTime.Now;
                            item.last_user = person_id;
                            item.last_update = System.DateTime.Now;

                            item = scorecardKpiRepository.Insert(item);
                        } else {
                            item.comment = "";
                            item.last_user = person_id;
                            item.last_update = System.DateTime.Now;

                            item = scorecardKpiRepository.Update(item);
                        }

                        // Scale items take scorecard_kpi_id from the KPI just saved. color is
                        // replaced by "" when empty on both paths; comment is defaulted only when
                        // the item is inserted.
                        for (int j = 0; j < item.ScaleItems.Count; j++) {
                            var scaleItem = item.ScaleItems[j];
                            if (scaleItem.id == 0) {
                                scaleItem.scorecard_kpi_id = item.id;
                                scaleItem.comment = !string.IsNullOrEmpty(scaleItem.comment) ? scaleItem.comment : "";
                                scaleItem.color =  !string.IsNullOrEmpty(scaleItem.color) ? scaleItem.color : "";
                                scaleItem.company_id = company_id;
                                scaleItem.create_user = person_id;
                                scaleItem.create_date = System.DateTime.Now;
                                scaleItem.last_user = person_id;
                                scaleItem.last_update = System.DateTime.Now;

                                scaleItem = scorecardKpiScaleItemRepository.Insert(scaleItem);
                            } else {
                                scaleItem.last_user = person_id;
                                scaleItem.last_update = System.DateTime.Now;
                                scaleItem.color = !string.IsNullOrEmpty(scaleItem.color) ? scaleItem.color : "";


                                scaleItem = scorecardKpiScaleItemRepository.Update(scaleItem);
                            }
                        }
                    }

                    //hyperachievement rule
                    scorecardDTO.HyperAchRules = insertRuleItem(scorecard.id, company_id, person_id, scorecardDTO.HyperAchRules, scorecardDTO.Kpis);

                    //incremental rule
                    scorecardDTO.IncrementalRules = insertRuleItem(scorecard.id, company_id, person_id, scorecardDTO.IncrementalRules, scorecardDTO.Kpis);
                    
                    //Targets
                    scorecardTargetsRepository.DeleteAllScorecardItems(company_id, scorecard.id);
                    // The clearing call just above removes the scorecard's existing targets, and
                    // each non-null selection array is then written again. There are three target
                    // arrays and two watcher arrays. A target that getScorecardTarget still finds
                    // is revived with is_deleted set to false rather than inserted twice. The rule
                    // lists are saved before this point because insertRuleItem checks rule items
                    // against scorecardDTO.Kpis.
                    if (scorecardDTO.TargetUsersRolesSelected != null) {
                        // insertScorecardTarget catches its own errors, logs them and returns
                        // false instead of throwing. The result is not inspected, so such an error
                        // never reaches the catch below and the transaction still commits.
                        var result = insertScorecardTarget(scorecard.id, company_id, person_id, scorecardDTO.TargetUsersRolesSelected, (int)ScorecardTargetWatcher.Target);
                    }
                    if (scorecardDTO.TargetStoreGroupAreaSelected != null) {
                        var result = insertScorecardTarget(scorecard.id, company_id, person_id, scorecardDTO.TargetStoreGroupAreaSelected, (int)ScorecardTargetWatcher.Target);
                    }
                    if (scorecardDTO.TargetAreaSelected != null) {
                        var result = insertScorecardTarget(scorecard.id, company_id, person_id, scorecardDTO.TargetAreaSelected, (int)ScorecardTargetWatcher.Target);
                    }
                    if (scorecardDTO.WatcherUsersRolesSelected != null) {
                        var result = insertScorecardTarget(scorecard.id, company_id, person_id, scorecardDTO.WatcherUsersRolesSelected, (int)ScorecardTargetWatcher.Watcher);
                    }
                    if (scorecardDTO.WatcherStoreGroupAreaSelected != null) {
                        var result = insertScorecardTarget(scorecard.id, company_id, person_id, scorecardDTO.WatcherStoreGroupAreaSelected, (int)ScorecardTargetWatcher.Watcher);
                    }

                    // Commit runs only after every step above succeeded. BasicInfo is then
                    // replaced with the saved scorecard, so a newly created one goes back to the
                    // caller with its id.
                    transaction.Commit();
                    scorecardDTO.BasicInfo = scorecard;
                    return scorecardDTO;
                }
                catch (Exception ex)
                {
                    // Undoes every write made in this transaction and passes the exception on, so
                    // the caller sees the failure rather than a null DTO.
                    transaction.Rollback();
                    throw ex;
                }
                finally
                {
                    // Runs after both the return and the rethrow. The connection stays open only
                    // when keepDbConnectionOpen is true, which lets a caller chain further calls
                    // on the same connection.
                    if (!keepDbConnectionOpen)
                        context.conn.Close();
                }
            }
        }

        public ScorecardRewards GetdatabyRuleID(int id)
        {
            // Reads one wallet smart-control rule by id. The left join keeps the rule even when it
            // has no live condition on any of the three listed parameter enums; kpi_value is then
            // NULL, otherwise it is the matching rule id. The reward type group comes from a
            // scalar subquery on the rule's rewardtype_id.
            string query123 = string.Format(@"select title as rule_title, comment as rule_comment, smart_control_rule_id as kpi_value , (select reward_type_group_id from mywallet_reward_type where id = rewardtype_id) as rewardtype_group_id
                                           from mywallet_smart_control_rule 
                                           left outer join (select distinct smart_control_rule_id from mywallet_smart_control_rule_conditions 
                                           where parameter_id in({1},{2},{3}) and is_deleted = false) as KPI_value 
                                           on KPI_value.smart_control_rule_id = mywallet_smart_control_rule.id where id = {0};", id, Convert.ToInt32(MyWalletRuleConditionParameterValue.Storekpi), Convert.ToInt32(MyWalletRuleConditionParameterValue.ScoreCard), Convert.ToInt32(MyWalletRuleConditionParameterValue.ScorecardKpi));
            ScorecardRewards reward = QueryContext<ScorecardRewards>(query123).FirstOrDefault();

            // Maps the group id to an enum name. Only the four listed groups get a name; any other
            // positive id, and a zero or null id, leave rewardtype_group_name unset.
            if (reward.rewardtype_group_id > 0) {

                if (reward.rewardtype_group_id == Convert.ToInt32(Reward_Type_Group.Finantial)) {
                    reward.rewardtype_group_name = Reward_Type_Group.Finantial.ToString();
                }
                else if (reward.rewardtype_group_id == Convert.ToInt32(Reward_Type_Group.Recognition)) {
                    reward.rewardtype_group_name = Reward_Type_Group.Recognition.ToString();
                }
                else if (reward.rewardtype_group_id == Convert.ToInt32(Reward_Type_Group.Work_Schedules)) {
                    reward.rewardtype_group_name = Reward_Type_Group.Work_Schedules.ToString();
                }
                else if (reward.rewardtype_group_id == Convert.ToInt32(Reward_Type_Group.Holidays)) {
                    reward.rewardtype_group_name = Reward_Type_Group.Holidays.ToString();
                }
            }

            return reward;

        }

        /// <summary>
        /// Copies a scorecard and its rankings, targets, periods with items, KPIs with scale items,
        /// and rules with items under a new scorecard id. There is no transaction, so if any step
        /// throws, the rows already inserted remain and the method returns false.
        /// </summary>
        public bool DuplicateScorecardManagement(ScorecardManagement scorecard_management, int company_id, int person_id)
        {
            try {
                // A missing, deleted or other-company source gives null here. The next line then
                // throws, and the catch turns that into false.
                ScorecardManagement scorecard = GetScorecardBasicInfoById(scorecard_management.id, company_id);
                // id 0 lets Insert create a new row. For example, title "Sales Q1" and code "SQ1"
                // become "Copy of Sales Q1" and "SQ1copy". The copy starts as Draft, whatever the
                // source status was.
                scorecard.id = 0;/*Id zero to insert*/
                scorecard.title = "Copy of "+scorecard.title;
                scorecard.code = scorecard.code + "copy";
                scorecard.create_user = person_id;
                scorecard.create_date = System.DateTime.Now;
                scorecard.last_user = person_id;
                scorecard.last_update = System.DateTime.Now;
                scorecard.status = (int)ScorecardStatus.Draft;
                scorecard = Insert(scorecard);

                // From here on, children are read with the source id (scorecard_management.id),
                // because the local scorecard now refers to the new copy.
                List<ScorecardRanking> rankingList = scorecardRankingRepository.GetScorecardRanking(company_id, scorecard_management.id);
                foreach (var scorecard_ranking in rankingList)
                {
                    scorecard_ranking.id = 0;/*Id zero to insert*/
                    scorecard_ranking.scorecard_id = scorecard.id;
                    scorecard_ranking.create_user = person_id;
                    scorecard_ranking.create_date = System.DateTime.Now;
                    scorecard_ranking.last_user = person_id;
                    scorecard_ranking.last_update = System.DateTime.Now;
                    scorecardRankingRepository.Insert(scorecard_ranking);
                }


                // Target rows are copied with their entity and watcher type unchanged, so the copy
                // reaches the same users, roles, stores, groups and areas.
                List<ScorecardTargets> targetsList = scorecardTargetsRepository.GetAllScorecardTargets(company_id, scorecard_management.id);
                foreach (var scorecard_target in targetsList)
                {
                    scorecard_target.scorecard_id = scorecard.id;
                    scorecard_target.id = 0;/*Id zero to insert*/
                    scorecard_target.create_user = person_id;
                    scorecard_target.create_date = System.DateTime.Now;
                    scorecard_target.last_user = person_id;
                    scorecard_target.last_update = System.DateTime.Now;
                    scorecardTargetsRepository.Insert(scorecard_target);
                }

                List<ScorecardPeriodsQuartals> perQuarList = scorecardPeriodsQuartalsRepository.GetAllScorecardPeriodsQuartals(company_id, scorecard_management.id);
                foreach (var scorecard_perqua in perQuarList)
                {
                    // The source period id is kept before id is zeroed, because the item lookup
                    // below needs it. The inserted period's new id then becomes each copied item's
                    // parent.
                    var old_perqua_id = scorecard_perqua.id;
                    scorecard_perqua.scorecard_id = scorecard.id;
                    scorecard_perqua.id = 0;/*Id zero to insert*/
                    scorecard_perqua.create_user = person_id;
                    scorecard_perqua.create_date = System.DateTime.Now;
                    scorecard_perqua.last_user = person_id;
                    scorecard_perqua.last_update = System.DateTime.Now;
                    var sc_pq = scorecardPeriodsQuartalsRepository.Insert(scorecard_perqua);

                    List<ScorecardPeriodItem> perItemList = scorecardPeriodItemRepository.GetAllScorecardPeriodItem(company_id, scorecard_management.id, old_perqua_id);
                    foreach (var scorecard_peritem in perItemList)
                    {
                        scorecard_peritem.id = 0;/*Id zero to insert*/
                        scorecard_peritem.scorecard_id = scorecard.id;
                        scorecard_peritem.periods_quartals_id = sc_pq.id;
                        // Copied period items are always unlocked, whatever the state of the
                        // source item.
                        scorecard_peritem.locked = false;
                        scorecard_peritem.create_user = person_id;
                        scorecard_peritem.create_date = System.DateTime.Now;
                        scorecard_peritem.last_user = person_id;
                        scorecard_peritem.last_update = System.DateTime.Now;
                        scorecardPeriodItemRepository.Insert(scorecard_peritem);
                    }
                }

                // Maps each source KPI id to its new copy. Rule items refer to KPIs by id and are
                // remapped through this list after all KPIs exist.
                List<ScorecardTempKpiIds> kpi_temp_ids_list = new List<ScorecardTempKpiIds>();

                List<ScorecardKpi> kpi_list = scorecardKpiRepository.GetAllScorecardKpis(company_id,scorecard_management.id);
                foreach (var scorecard_kpi in kpi_list)
                {
                    ScorecardTempKpiIds temp_kpi = new ScorecardTempKpiIds();
                    temp_kpi.old_kpi = scorecard_kpi.id;
                    scorecard_kpi.scorecard_id = scorecard.id;
                    scorecard_kpi.id = 0;/*Id zero to insert*/
                    scorecard_kpi.create_user = person_id;
                    scorecard_kpi.create_date = System.DateTime.Now;
                    scorecard_kpi.last_user = person_id;
                    scorecard_kpi.last_update = System.DateTime.Now;
                    var k = scorecardKpiRepository.Insert(scorecard_kpi);
                    temp_kpi.new_kpi = k.id;
                    kpi_temp_ids_list.Add(temp_kpi);

                    //kpi scale items copy

                    List<ScorecardKpiScaleItem> kpi_scl_list = scorecardKpiScaleItemRepository.GetAllScorecardKpiScaleItem(company_id, temp_kpi.old_kpi);
                    // Scale items are read by the source KPI id and reattached to the new KPI id.
                    foreach (var scorecard_kpiscl in kpi_scl_list)
                    {
                        scorecard_kpiscl.id = 0;/*Id zero to insert*/
                        scorecard_kpiscl.scorecard_kpi_id = temp_kpi.new_kpi;
                        scorecard_kpiscl.create_user = person_id;
                        scorecard_kpiscl.create_date = System.DateTime.Now;
                        scorecard_kpiscl.last_user = person_id;
                        scorecard_kpiscl.last_update = System.DateTime.Now;
                        scorecardKpiScaleItemRepository.Insert(scorecard_kpiscl);
                    }
                }

                // Rules are copied after the KPIs so that the id map is complete before any rule
                // item is processed.
                List<ScorecardRules> rules_list = scorecardRulesRepository.GetAllScorecardRules(company_id, scorecard_management.id);
                foreach (var scorecard_rule in rules_list)
                {
                    var old_rule_id = scorecard_rule.id;
                    scorecard_rule.scorecard_id = scorecard.id;
                    scorecard_rule.id = 0;/*Id zero to insert*/
                    scorecard_rule.create_user = person_id;
                    scorecard_rule.create_date = System.DateTime.Now;
                    scorecard_rule.last_user = person_id;
                    scorecard_rule.last_update = System.DateTime.Now;
                    var sc_rule = scorecardRulesRepository.Insert(scorecard_rule);

                    List<ScorecardRuleItem> rules_childlist = scorecardRuleItemRepository.GetAllScorecardRuleItem(company_id, scorecard_management.id, old_rule_id);
                    foreach (var child_item in rules_childlist)
                    {
                        child_item.id = 0;/*Id zero to insert*/
                        child_item.scorecard_id = scorecard.id;
                        child_item.rule_id = sc_rule.id;

                        // If a rule item points at a KPI that GetAllScorecardKpis did not return,
                        // temp is null and the next line throws. That ends the copy with false,
                        // leaving the rows inserted so far.
                        ScorecardTempKpiIds temp = kpi_temp_ids_list.Where(x => x.old_kpi == child_item.kpi_id).FirstOrDefault();
                        child_item.kpi_id = temp.new_kpi;

                        child_item.create_user = person_id;
                        child_item.create_date = System.DateTime.Now;
                        child_item.last_user = person_id;
                        child_item.last_update = System.DateTime.Now;
                        scorecardRuleItemRepository.Insert(child_item);
                    }

                }
                
                return true;
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:DuplicateScorecardManagement", "CompanyID: " + company_id + " |Scorecard ID: " + scorecard_management.id);
                return false;
            }
        }

        /// <summary>
        /// Inserts or updates each rule and its items for SaveScorecardDeepTransaction, and is
        /// called once for hyper-achievement rules and once for incremental rules. The same list
        /// object is returned. A null list or null RuleItems throws, which rolls back the
        /// surrounding transaction.
        /// </summary>
        private List<ScorecardRules> insertRuleItem(int scorecard_id, int company_id, int person_id, List<ScorecardRules> rulesList, List<ScorecardKpi> kpiList)
        {
            for (int i = 0; i < rulesList.Count; i++)
            {
                var rule = rulesList[i];
                if (rule.id == 0)
                {
                    rule.scorecard_id = scorecard_id;
                    rule.company_id = company_id;
                    rule.create_user = person_id;
                    rule.create_date = System.DateTime.Now;
                    rule.last_user = person_id;
                    rule.last_update = System.DateTime.Now;

                    rule = scorecardRulesRepository.Insert(rule);
                }
                else
                {
                    rule.last_user = person_id;
                    rule.last_update = System.DateTime.Now;

                    rule = scorecardRulesRepository.Update(rule);
                }

                for (int j = 0; j < rule.RuleItems.Count; j++)
                {
                    var itemChild = rule.RuleItems[j];

                    // The KPI is looked up by id in the list being saved, not in the database.
                    ScorecardKpi kpi = kpiList.Where(x => x.id == itemChild.kpi_id).FirstOrDefault();

                    //deleted-disabled exceptions
                    bool tmp = itemChild.is_deleted;
                    // An item can only be switched to deleted here, never back. It becomes deleted
                    // when its KPI is missing from kpiList or that KPI is marked deleted;
                    // otherwise it keeps its own flag. For example, an item on a deleted KPI is
                    // stored as deleted even if the client sent false.
                    if (kpi != null)
                    {
                        if (kpi.is_deleted) tmp = true;
                    }
                    else
                    {
                        tmp = true;
                    }
                    itemChild.is_deleted = tmp;

                    if (itemChild.id == 0)
                    {
                        itemChild.scorecard_id = scorecard_id;
                        // rule.id comes from the rule saved just above, so new items attach to a
                        // newly inserted rule as well.
                        itemChild.rule_id = rule.id;
                        itemChild.company_id = company_id;
                        itemChild.create_user = person_id;
                        itemChild.create_date = System.DateTime.Now;
                        itemChild.last_user = person_id;
                        itemChild.last_update = System.DateTime.Now;

                        itemChild = scorecardRuleItemRepository.Insert(itemChild);
                    }
                    else
                    {
                        itemChild.last_user = person_id;
                        itemChild.last_update = System.DateTime.Now;

                        itemChild = scorecardRuleItemRepository.Update(itemChild);
                    }
                }
            }

            return rulesList;

        }

        /// <summary>
        /// Each entry has the form type_id, for example "u_42", which becomes entity_type "u" and
        /// entity_id 42. Entries that do not split into exactly two parts, such as "u42" or
        /// "u_4_2", are skipped silently. A non-numeric id throws inside the try, so the method
        /// logs and returns false, keeping the entries already written.
        /// </summary>
        private bool insertScorecardTarget(int scorecard_id, int company_id, int person_id, string[] list, int target_watcher_type)
        {
            try
            {
                for (int i = 0; i < list.Length; i++)
                {
                    string[] tmp = list[i].Split('_');
                    if (tmp.Length == 2)
                    {
                        int entity_id = Convert.ToInt32(tmp[1]);
                        string entity_type = tmp[0];

                        // The lookup includes the watcher type, so the same entity can hold one
                        // target row and one watcher row.
                        ScorecardTargets target = scorecardTargetsRepository.getScorecardTarget(company_id, scorecard_id, entity_id, entity_type, target_watcher_type);
                        if (target == null)
                        {
                            target = new ScorecardTargets();
                            target.scorecard_id = scorecard_id;
                            target.entity_id = entity_id;
                            target.entity_type = entity_type;
                            target.target_watcher_type = target_watcher_type;
                            target.comment = target.comment != null ? target.comment : "";
                            target.company_id = company_id;
                            target.create_user = person_id;
                            target.create_date = System.DateTime.Now;
                            target.last_user = person_id;
                            target.last_update = System.DateTime.Now;

                            target.is_deleted = false;

                            target = scorecardTargetsRepository.Insert(target);
                        }
                        else
                        {
                            target.target_watcher_type = target_watcher_type;
                            target.is_deleted = false;
                            target.last_user = person_id;
                            target.last_update = System.DateTime.Now;

                            target = scorecardTargetsRepository.Update(target);
                        }

                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:insertScorecardTarget", "CompanyID: " + company_id + " |Scorecard ID: " + scorecard_id);
                return false;
            }
        }

        public List<ScorecardPeriodItem> GetScorecardPeriodItemsByScorecardId(int company_id, int scorecard_id, bool keepDbConnectionOpen = false)
        {
            try
            {                
                // Lists every non-deleted item of the scorecard ordered by title, without checking
                // whether the parent period is deleted; the unlocked variant below does check it.
                string query = string.Format(@"SELECT * FROM scn_scorecard_period_item WHERE is_deleted = false AND company_id = {0} AND scorecard_id = {1} ORDER BY title", company_id, scorecard_id);
                return QueryContext<ScorecardPeriodItem>(query).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardPeriodItemsByScorecardId", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<ScorecardListDTO> GetScorecardsByScorecardIdByTarget(int company_id,int target_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                // Matches entity_id alone, without entity_type, so an id equal to a user, store or
                // role id of any type matches. Only scorecards whose status column equals 2 are
                // returned.
                string query = string.Format(@"SELECT scorecard_id,scn_scorecard.scorecard_template_id FROM scn_scorecard_targets inner join scn_scorecard on scn_scorecard.id=scn_scorecard_targets.scorecard_id WHERE scn_scorecard_targets.is_deleted = false AND scn_scorecard.company_id = {0} AND entity_id = {1} and scn_scorecard.status=2", company_id, target_id);
                return QueryContext<ScorecardListDTO>(query).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardPeriodItemsByScorecardId", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<ScorecardPeriodItem> GetUnclockedScorecardPeriodItemsByScorecardId(int company_id, int scorecard_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                // Keeps only unlocked items whose parent period is also not deleted.
                string query = string.Format(@"SELECT  sspi.* 
                                                FROM scn_scorecard_period_item sspi 
                                                join scn_scorecard_periods_quartals sspq on sspi.periods_quartals_id =sspq.id 
                                                WHERE sspi.is_deleted = false
                                                AND sspi.company_id = {0} AND sspi.scorecard_id = {1} and sspq.is_deleted = false
                                                AND sspi.locked = false ORDER BY sspi.title", company_id, scorecard_id);
                
                return QueryContext<ScorecardPeriodItem>(query).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetUnclockedScorecardPeriodItemsByScorecardId", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<Person> GetAllPersonsByScorecardTarget(int company_id, int scorecard_id)
        {
            try {
                // Unions four branches, which removes duplicates: users targeted directly ('u'),
                // users of targeted stores ('s'), users of every company group's stores who are
                // targeted directly or whose store role is targeted ('r'), and users of targeted
                // areas ('a'). Rows are sorted by person_id.
                string query = string.Format(@"SELECT DISTINCT p.person_id, p.first_name, p.last_name FROM person p INNER JOIN company_people c ON p.person_id = c.person_id WHERE c.company_id = {0} AND p.person_id in (SELECT entity_id FROM scn_scorecard_targets WHERE company_id = c.company_id AND scorecard_id = {1} AND entity_type = 'u' AND is_deleted = false) UNION SELECT DISTINCT p.person_id, p.first_name, p.last_name FROM company_stores s INNER JOIN company_store_users su ON su.store_id = s.store_id AND su.company_id = s.company_id INNER JOIN person p ON p.person_id = su.user_id INNER JOIN company_people c ON p.person_id = c.person_id AND c.company_id = s.company_id WHERE s.company_id = {0} AND s.store_id in (SELECT entity_id FROM scn_scorecard_targets WHERE company_id = c.company_id AND scorecard_id = {1} AND entity_type = 's' AND is_deleted = false) UNION SELECT DISTINCT p.person_id, p.first_name, p.last_name FROM company_store_group g INNER JOIN company_store_group_stores sg ON sg.store_group_id = g.store_group_id INNER JOIN company_stores s ON s.store_id = sg.store_id AND s.company_id = g.company_id INNER JOIN company_store_users su ON su.store_id = s.store_id AND su.company_id = g.company_id INNER JOIN person p ON p.person_id = su.user_id INNER JOIN company_people c ON p.person_id = c.person_id AND c.company_id = g.company_id WHERE g.company_id = {0}  AND ( p.person_id in (SELECT entity_id FROM scn_scorecard_targets WHERE company_id = c.company_id AND scorecard_id = {1} AND entity_type = 'u' AND is_deleted = false) OR su.role_id in (SELECT entity_id FROM scn_scorecard_targets WHERE company_id = c.company_id AND scorecard_id = {1} AND entity_type = 'r' AND is_deleted = false) ) UNION SELECT DISTINCT p.person_id, p.first_name, p.last_name FROM company_store_area a INNER JOIN company_store_area_stores sa ON sa.store_area_id = a.store_area_id INNER JOIN company_stores s ON s.store_id = sa.store_id AND s.company_id = a.company_id INNER JOIN company_store_users su ON su.store_id = s.store_id AND su.company_id = a.company_id INNER JOIN person p ON p.person_id = su.user_id INNER JOIN company_people c ON p.person_id = c.person_id AND c.company_id = a.company_id WHERE a.company_id = {0} AND a.store_area_id in (SELECT entity_id FROM scn_scorecard_targets WHERE company_id = c.company_id AND scorecard_id = {1} AND entity_type = 'a' AND is_deleted = false) ORDER BY person_id", company_id, scorecard_id);
                return QueryContext<Person>(query).ToList();
            } catch (Exception ex) {

                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetAllPersonsByScorecardTarget", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<CompanyStore> GetAllStoresByScorecardTarget(int company_id, int scorecard_id)
        {
            try
            {
                // Stores reached through a direct store target, a targeted group or a targeted
                // area. UNION removes stores that are reached more than one way.
                string query = string.Format(@"SELECT DISTINCT s.store_id, s.description FROM company_stores s WHERE s.company_id = {0} AND s.store_id in (SELECT entity_id FROM scn_scorecard_targets WHERE company_id = s.company_id AND scorecard_id = {1} AND entity_type = 's' AND is_deleted = false) UNION SELECT DISTINCT s.store_id, s.description FROM company_store_group g INNER JOIN company_store_group_stores sg ON sg.store_group_id = g.store_group_id INNER JOIN company_stores s ON s.store_id = sg.store_id AND s.company_id = g.company_id WHERE g.company_id = {0} AND g.store_group_id in (SELECT entity_id FROM scn_scorecard_targets WHERE company_id = g.company_id AND scorecard_id = {1} AND entity_type = 'g' AND is_deleted = false) UNION SELECT DISTINCT s.store_id, s.description FROM company_store_area a INNER JOIN company_store_area_stores sa ON sa.store_area_id = a.store_area_id INNER JOIN company_stores s ON s.store_id = sa.store_id AND s.company_id = a.company_id WHERE a.company_id = {0} AND a.store_area_id in (SELECT entity_id FROM scn_scorecard_targets WHERE company_id = a.company_id AND scorecard_id = {1} AND entity_type = 'a' AND is_deleted = false) ORDER BY store_id", company_id, scorecard_id);
                return QueryContext<CompanyStore>(query).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetAllStoresByScorecardTarget", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<CompanyStoreArea> GetAllAreasByScorecardTarget(int company_id, int scorecard_id)
        {
            try
            {
                // Areas are included only when targeted directly; no other target type leads to an
                // area here.
                string query = string.Format(@"SELECT DISTINCT a.store_area_id, a.description FROM company_store_area a WHERE a.company_id = {0} AND a.store_area_id in (SELECT entity_id FROM scn_scorecard_targets WHERE company_id = a.company_id AND scorecard_id = {1} AND entity_type = 'a' AND is_deleted = false) ORDER BY store_area_id", company_id, scorecard_id);
                return QueryContext<CompanyStoreArea>(query).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetAllAreasByScorecardTarget", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<ScorecardTotalPointsDTO> GetAllPersonsTotalPoints(int company_id, int scorecard_id, int period_id)
        {
            try {
                // Inner joins to store membership and area mean a person in two stores, or a store
                // in two areas, appears once per combination, and a person with no store or area
                // membership is left out. The LEFT JOIN with CASE treats a missing exclusion row
                // as not excluded, so only rows explicitly marked excluded are dropped. Results
                // run from the lowest total_points up.
                string query = string.Format(@"SELECT  t.scorecard_id, t.entity_id, t.period_id, t.total_points_with_incremental_factor as total_points, p.first_name, p.last_name, su.store_id, s.description as store_name, sa.store_area_id, a.area_code, a.description as area_name FROM scn_scorecard_total_points t INNER JOIN person p ON p.person_id = t.entity_id INNER JOIN company_people c ON p.person_id = c.person_id AND c.company_id = t.company_id INNER JOIN company_store_users su ON su.user_id = p.person_id and su.company_id = c.company_id INNER JOIN company_stores s ON s.store_id = su.store_id AND s.company_id = c.company_id INNER JOIN company_store_area_stores sa ON sa.store_id = s.store_id INNER JOIN company_store_area a ON a.store_area_id = sa.store_area_id AND a.company_id = c.company_id LEFT JOIN scn_scorecard_data_exclusion e on e.scorecard_id = t.scorecard_id AND e.period_id = t.period_id AND e.entity_id = t.entity_id WHERE t.company_id = {0} AND t.scorecard_id = {1} AND t.period_id = {2} AND t.is_deleted = false AND CASE WHEN e.excluded IS NULL THEN false ELSE e.excluded END = false ORDER BY total_points", company_id, scorecard_id, period_id);
                return QueryContext<ScorecardTotalPointsDTO>(query).ToList();
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetAllPersonsTotalPoints", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<ScorecardTotalPointsDTO> GetAllCompanyTotalPoints(int company_id, int scorecard_id, int period_id)
        {
            try {
                // Same shape as the person version, but the entity is a store. The person fields
                // come back as empty strings so that both results fit ScorecardTotalPointsDTO.
                string query = string.Format(@"SELECT t.scorecard_id, t.entity_id, t.period_id, t.total_points_with_incremental_factor as total_points, '' as person_id, '' as first_name, '' as last_name, s.store_id, s.description as store_name, sa.store_area_id, a.area_code, a.description as area_name FROM scn_scorecard_total_points t INNER JOIN company_stores s ON s.store_id = t.entity_id AND s.company_id = t.company_id INNER JOIN company_store_area_stores sa ON sa.store_id = s.store_id INNER JOIN company_store_area a ON a.store_area_id = sa.store_area_id AND a.company_id = t.company_id LEFT JOIN scn_scorecard_data_exclusion e on e.scorecard_id = t.scorecard_id AND e.period_id = t.period_id AND e.entity_id = t.entity_id WHERE t.company_id = {0} AND t.scorecard_id = {1} AND t.period_id = {2} AND t.is_deleted = false AND CASE WHEN e.excluded IS NULL THEN false ELSE e.excluded END = false ORDER BY total_points", company_id, scorecard_id, period_id);
                return QueryContext<ScorecardTotalPointsDTO>(query).ToList();
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetAllCompanyTotalPoints", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<ScorecardRankingExclusionDTO> GetRankingExclusionData(int company_id, int scorecard_id, int period_id, int pageSize, int offsetRecord)
        {
            try
            {
                // Loads the full scorecard DTO only to read target_type_id. A null DTO or a
                // missing BasicInfo throws here, and the method returns null.
                ScorecardDTO scorecard = GetScorecardById(scorecard_id, company_id);
                string query = "";
                if (scorecard.BasicInfo.target_type_id == (int)ScorecardTargetType.Personal) {
                    // For a Personal scorecard the entity is a person. ranking_value is summed
                    // into company_ranking for parameter id 2 and into store_ranking for parameter
                    // id 1, and working_hours comes from the imported value mapped as
                    // 'TotalWorkHours'. RowsCount is taken after GROUP BY, so it counts entities.
                    query = string.Format("SELECT COUNT(r.scorecard_id) OVER() AS RowsCount, r.scorecard_id, r.period_id, r.entity_id, s.target_type_id, p.first_name || ' ' || p.last_name AS description, cs.description AS store_description, SUM(CASE r.ranking_parameter_id WHEN 2 THEN r.ranking_value ELSE 0 END) as company_ranking, SUM(CASE r.ranking_parameter_id WHEN 1 THEN r.ranking_value ELSE 0 END) as store_ranking, i.entity_value as working_hours, CASE WHEN e.excluded IS NULL THEN false ELSE e.excluded END AS excluded FROM scn_scorecard_data_ranking r INNER JOIN scn_scorecard s ON s.id = r.scorecard_id AND s.company_id = r.company_id AND s.is_deleted = false INNER JOIN person p ON p.person_id = r.entity_id INNER JOIN company_people c ON c.person_id = p.person_id AND c.company_id = r.company_id INNER JOIN company_store_users su ON su.user_id = p.person_id AND su.company_id = r.company_id INNER JOIN company_stores cs ON cs.store_id = su.store_id AND cs.company_id = r.company_id LEFT JOIN scn_scorecard_data_exclusion e on e.scorecard_id = r.scorecard_id AND e.period_id = r.period_id AND e.entity_id = r.entity_id AND e.is_deleted = false LEFT JOIN scn_scorecard_imported_values i ON i.scorecard_id = r.scorecard_id AND i.period_id = r.period_id AND mapping_name = 'TotalWorkHours' AND i.company_id = r.company_id AND i.entity_id = r.entity_id WHERE r.company_id = {0} AND r.scorecard_id = {1} AND r.period_id = {2} AND r.is_deleted = false GROUP BY r.scorecard_id, r.period_id, r.entity_id, s.target_type_id, p.first_name || ' ' || p.last_name, e.excluded, i.entity_value, cs.description ORDER BY company_ranking, store_description, store_ranking, working_hours LIMIT {3} OFFSET {4}", company_id, scorecard_id, period_id, pageSize, offsetRecord);
                } else {
                    // For other target types the entity is a store. store_ranking and
                    // working_hours are the constant 0, and the store description fills both
                    // description columns.
                    query = string.Format("SELECT COUNT(r.scorecard_id) OVER() AS RowsCount, r.scorecard_id, r.period_id, r.entity_id, s.target_type_id, c.description as description, c.description as store_description, SUM(CASE r.ranking_parameter_id WHEN 2 THEN r.ranking_value ELSE 0 END) as company_ranking, 0 as store_ranking, 0 as working_hours, CASE WHEN e.excluded IS NULL THEN false ELSE e.excluded END AS excluded FROM scn_scorecard_data_ranking r INNER JOIN scn_scorecard s ON s.id = r.scorecard_id AND s.company_id = r.company_id AND s.is_deleted = false INNER JOIN company_stores c ON c.store_id = r.entity_id AND c.company_id = r.company_id LEFT JOIN scn_scorecard_data_exclusion e on e.scorecard_id = r.scorecard_id AND e.period_id = r.period_id AND e.entity_id = r.entity_id AND e.is_deleted = false WHERE r.company_id = {0} AND r.scorecard_id = {1} AND r.period_id = {2} AND r.is_deleted = false GROUP BY r.scorecard_id, r.period_id, r.entity_id, s.target_type_id, c.description, e.excluded ORDER BY company_ranking, store_ranking, working_hours LIMIT {3} OFFSET {4}", company_id, scorecard_id, period_id, pageSize, offsetRecord);
                }
                

                return QueryContext<ScorecardRankingExclusionDTO>(query).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetRankingExclusion", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<ScorecardPreviewDTO> GetAllPersonsByScorecardTargetScorecardPreview(int company_id, int scorecard_id, int pageSize, int offsetRecord, string where)
        {
            try
            {
                // Restricts people to the union of five target routes: user, role through
                // person_company_role, store, group and area. The where fragment is pasted into
                // each branch and must begin with AND or be empty. last_update is the newest
                // imported value for the person, or NULL when nothing was imported. Pages are
                // ordered by employee code.
                string query = string.Format(@"SELECT COUNT(per.person_id) OVER() AS RowsCount, per.person_id as entity_id, per.employee_code as entity_code, per.last_name || ' ' || per.first_name as description, MAX(iv.last_update) as last_update FROM person per INNER JOIN company_people cper ON cper.person_id = per.person_id LEFT JOIN scn_scorecard_imported_values iv ON iv.scorecard_id = {1} AND iv.entity_id = per.person_id AND iv.is_deleted = false AND iv.company_id = {0} WHERE cper.company_id = {0} AND per.person_id in ( SELECT DISTINCT p.person_id as entity_id FROM person p INNER JOIN company_people c ON p.person_id = c.person_id WHERE c.company_id = {0} AND p.person_id in (SELECT entity_id FROM scn_scorecard_targets WHERE company_id = c.company_id AND scorecard_id = {1} AND entity_type = 'u' AND is_deleted = false) {4} UNION SELECT DISTINCT p.person_id as entity_id FROM company_role r INNER JOIN person_company_role pr ON pr.role_id = r.role_id AND pr.company_id = r.company_id INNER JOIN person p ON p.person_id = pr.person_id INNER JOIN company_people c ON p.person_id = c.person_id AND c.company_id = r.company_id WHERE r.company_id = {0} AND r.role_id in (SELECT entity_id FROM scn_scorecard_targets WHERE company_id = c.company_id AND scorecard_id = {1} AND entity_type = 'r' AND is_deleted = false) {4} UNION SELECT DISTINCT p.person_id as entity_id FROM company_stores s INNER JOIN company_store_users su ON su.store_id = s.store_id AND su.company_id = s.company_id INNER JOIN person p ON p.person_id = su.user_id INNER JOIN company_people c ON p.person_id = c.person_id AND c.company_id = s.company_id WHERE s.company_id = {0} AND s.store_id in (SELECT entity_id FROM scn_scorecard_targets WHERE company_id = c.company_id AND scorecard_id = {1} AND entity_type = 's' AND is_deleted = false) {4} UNION SELECT DISTINCT p.person_id as entity_id FROM company_store_group g INNER JOIN company_store_group_stores sg ON sg.store_group_id = g.store_group_id INNER JOIN company_stores s ON s.store_id = sg.store_id AND s.company_id = g.company_id INNER JOIN company_store_users su ON su.store_id = s.store_id AND su.company_id = g.company_id INNER JOIN person p ON p.person_id = su.user_id INNER JOIN company_people c ON p.person_id = c.person_id AND c.company_id = g.company_id WHERE g.company_id = {0} AND g.store_group_id in (SELECT entity_id FROM scn_scorecard_targets WHERE company_id = c.company_id AND scorecard_id = {1} AND entity_type = 'g' AND is_deleted = false) {4} UNION SELECT DISTINCT p.person_id as entity_id FROM company_store_area a INNER JOIN company_store_area_stores sa ON sa.store_area_id = a.store_area_id INNER JOIN company_stores s ON s.store_id = sa.store_id AND s.company_id = a.company_id INNER JOIN company_store_users su ON su.store_id = s.store_id AND su.company_id = a.company_id INNER JOIN person p ON p.person_id = su.user_id INNER JOIN company_people c ON p.person_id = c.person_id AND c.company_id = a.company_id WHERE a.company_id = {0} AND a.store_area_id in (SELECT entity_id FROM scn_scorecard_targets WHERE company_id = c.company_id AND scorecard_id = {1} AND entity_type = 'a' AND is_deleted = false) {4} ) GROUP BY per.person_id, per.employee_code, per.last_name || ' ' || per.first_name ORDER BY entity_code LIMIT {2} OFFSET {3}", company_id, scorecard_id, pageSize, offsetRecord, where);
                return QueryContext<ScorecardPreviewDTO>(query).ToList();
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetAllPersonsByScorecardTargetScorecardPreview", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<ScorecardPreviewDTO> GetAllStoresByScorecardTargetScorecardPreview(int company_id, int scorecard_id, int pageSize, int offsetRecord, string where)
        {
            try
            {
                // Stores reached through store, group or area targets, each branch filtered by the
                // same where fragment. last_update is the newest non-deleted imported value for
                // the store.
                string query = string.Format(@"SELECT COUNT(str.store_id) OVER() AS RowsCount, str.store_id as entity_id, str.store_code as entity_code, str.description as description, MAX(iv.last_update) as last_update FROM company_stores str LEFT JOIN scn_scorecard_imported_values iv ON iv.scorecard_id = {1} AND iv.entity_id = str.store_id AND iv.is_deleted = false AND iv.company_id = {0} WHERE str.company_id = {0} AND str.store_id in ( SELECT DISTINCT s.store_id FROM company_stores s WHERE s.company_id = {0} AND s.store_id in (SELECT entity_id FROM scn_scorecard_targets WHERE company_id = s.company_id AND scorecard_id = {1} AND entity_type = 's' AND is_deleted = false) {4} UNION SELECT DISTINCT s.store_id FROM company_store_group g INNER JOIN company_store_group_stores sg ON sg.store_group_id = g.store_group_id INNER JOIN company_stores s ON s.store_id = sg.store_id AND s.company_id = g.company_id WHERE g.company_id = {0} AND g.store_group_id in (SELECT entity_id FROM scn_scorecard_targets WHERE company_id = g.company_id AND scorecard_id = {1} AND entity_type = 'g' AND is_deleted = false) {4} UNION SELECT DISTINCT s.store_id FROM company_store_area a INNER JOIN company_store_area_stores sa ON sa.store_area_id = a.store_area_id INNER JOIN company_stores s ON s.store_id = sa.store_id AND s.company_id = a.company_id WHERE a.company_id = {0} AND a.store_area_id in (SELECT entity_id FROM scn_scorecard_targets WHERE company_id = a.company_id AND scorecard_id = {1} AND entity_type = 'a' AND is_deleted = false) {4} ) GROUP BY str.store_id, str.store_code, str.description ORDER BY entity_code LIMIT {2} OFFSET {3}", company_id, scorecard_id, pageSize, offsetRecord, where);
                return QueryContext<ScorecardPreviewDTO>(query).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetAllStoresByScorecardTargetScorecardPreview", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<ScorecardPreviewDTO> GetAllAreasByScorecardTargetScorecardPreview(int company_id, int scorecard_id, int pageSize, int offsetRecord, string where)
        {
            try {
                // Only areas targeted directly are listed; the where fragment filters the area
                // subquery.
                string query = string.Format(@"SELECT COUNT(are.store_area_id) OVER() AS RowsCount, are.store_area_id as entity_id, are.area_code as entity_code, are.description as description, MAX(iv.last_update) as last_update FROM company_store_area are LEFT JOIN scn_scorecard_imported_values iv ON iv.scorecard_id = {1} AND iv.entity_id = are.store_area_id AND iv.is_deleted = false AND iv.company_id = {0} WHERE are.company_id = {0} AND are.store_area_id in ( SELECT DISTINCT a.store_area_id FROM company_store_area a WHERE a.company_id = {0} AND a.store_area_id in (SELECT entity_id FROM scn_scorecard_targets WHERE company_id = a.company_id AND scorecard_id = {1} AND entity_type = 'a' AND is_deleted = false) {4} ) GROUP BY are.store_area_id, are.area_code, are.description ORDER BY entity_code LIMIT {2} OFFSET {3}", company_id, scorecard_id, pageSize, offsetRecord, where);
                return QueryContext<ScorecardPreviewDTO>(query).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetAllAreasByScorecardTargetScorecardPreview", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Returns an empty preview DTO when the scorecard is missing, and null only when an
        /// exception is caught.
        /// </summary>
        public ScorecardPreviewDTO GetScorecardPreviewById(int scorecard_id, int company_id)
        {
            try { 
                ScorecardPreviewDTO scorecardDto = new ScorecardPreviewDTO();

                string query = string.Format(@"SELECT * FROM scn_scorecard WHERE company_id = {0} AND id = {1} AND is_deleted = false ", company_id, scorecard_id);
                ScorecardManagement scorecard = QueryContext<ScorecardManagement>(query).FirstOrDefault();
                if (scorecard != null)
                {
                    scorecard.scorecardRankingList = scorecardRankingRepository.GetScorecardRanking(company_id, scorecard_id);
                    scorecardDto.BasicInfo = scorecard;
                    scorecardDto.Periods = scorecardPeriodItemRepository.GetAllScorecardPreviewPeriodItem(company_id, scorecard_id);
                }
                return scorecardDto;
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardPreviewById", "CompanyID: " + company_id + " |Scorecard ID: " + scorecard_id);
                return null;
            }
        }

        public ScorecardTotalPoints GetScorecardPreviewTotalPoints(int company_id, int scorecard_id, int period_id, int entity_id, bool keepDbConnectionOpen = false)
        {
            try
            {
                string query = string.Format(@"SELECT * FROM scn_scorecard_total_points WHERE company_id = {0} AND scorecard_id = {1} AND period_id = {2} AND entity_id = {3} AND is_deleted = false ", company_id, scorecard_id,period_id, entity_id);
                // Returns the single total-points row for one entity and period, or null when none
                // is stored.
                return QueryContext<ScorecardTotalPoints>(query).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardPreviewTotalPoints", "CompanyID: " + company_id + " |Scorecard ID: " + scorecard_id);
                return null;
            }
        }


        public List<ScorecardPreviewKpiDTO> GetScorecardPreviewKpis(int company_id, int scorecard_id, int period_id, int entity_id, bool keepDbConnectionOpen = false)
        {
            try {
                // The LEFT JOIN keeps KPIs that have no data row for this entity and period, with
                // 0 for points, target and coverage. calculated_points takes points_with_ha when
                // hyper_achievement_enabled is true and points otherwise: enabled with
                // points_with_ha 120 gives 120, disabled with points 80 gives 80, and no data
                // gives 0.
                string query = string.Format(@"SELECT k.id, k.title, k.description, k.category_management_id, c.title as category_title, c.description as category_description, d.points_spnp as points_spnp, k.symbol, k.color, c.color as category_color, CASE WHEN d.value IS NULL THEN 0 ELSE d.value END as points, CASE WHEN d.target IS NULL THEN 0 ELSE d.target END as target, CASE WHEN d.coverage IS NULL THEN 0 ELSE d.coverage END as coverage, CASE WHEN d.hyper_achievement_enabled = true THEN CASE WHEN d.points_with_ha IS NULL THEN 0 ELSE d.points_with_ha END ELSE CASE WHEN d.points IS NULL THEN 0 ELSE d.points END END AS calculated_points, k.lower_point_limit, k.upper_point_limit, k.calculation_type_id, k.incremental_type, k.per_item_ratio, k.malus_bonus, k.negative, k.hyper_achievement, d.hyper_achievement_enabled, k.order_no, c.order_no as category_order_no FROM scn_scorecard_kpi k LEFT JOIN scn_category_management c ON c.id = k.category_management_id AND c.company_id = k.company_id LEFT JOIN scn_scorecard_data d ON d.scorecard_id = k.scorecard_id AND d.kpi_id = k.id AND d.entity_id = {3} AND d.period_id = {2} AND d.company_id = k.company_id AND d.is_deleted = false WHERE k.company_id = {0} AND k.scorecard_id = {1} AND k.is_deleted = false ", company_id, scorecard_id, period_id, entity_id, (int)(KpiDisabled.enabled));
                List<ScorecardPreviewKpiDTO> kpis =QueryContext<ScorecardPreviewKpiDTO>(query).ToList();
                foreach (var item in kpis) {
                    if (item.calculation_type_id == (int)CalculationType.Scale) {
                        // Scale items are loaded only for Scale KPIs, with one query per KPI. The
                        // company filter here comes from CurrentProfile.LoginUser.company, not
                        // from the company_id parameter.
                        string queryItems = string.Format(@"SELECT * FROM scnf_scorecard_kpi_scale_item_view WHERE company_id = {0} AND scorecard_kpi_id = {1} AND is_deleted = false ORDER BY from_value ASC", CurrentProfile.LoginUser.company, item.id);
                        item.ScaleItems = QueryContext<ScorecardKpiScaleItem>(queryItems).ToList();
                    }
                    // The stored integers are cast to the enums to fill the display names shown
                    // with each KPI.
                    item.calculation_name = Enums.GetEnumDescription((CalculationType)item.calculation_type_id);
                    item.incremental_name = Enums.GetEnumDescription((IncrementalType)item.incremental_type);
                }

                return kpis;
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardPreviewKpis", "CompanyID: " + company_id + " |Scorecard ID: " + scorecard_id);
                return null;
            }
        }

        public List<ScorecardPreviewRankingDTO> GetScorecardPreviewRankings(int company_id, int scorecard_id, int period_id, int entity_id, bool is_ranking_calculated, bool keepDbConnectionOpen = false)
        {
            try
            {
                // Lists the scorecard's live ranking parameters with the imported value for this
                // entity and period, or 0 when none exists. A NULL calculation_id is returned as
                // 99. Sorting uses the raw rp.calculation_id column.
                string query = string.Format(@"SELECT r.ranking_parameter_id, rp.title, rp.mapping_name, CASE WHEN rp.calculation_id IS NULL THEN 99 ELSE rp.calculation_id END AS calculation_id, CASE WHEN i.entity_value IS NULL THEN 0 ELSE i.entity_value END AS ranking_value FROM scn_scorecard_ranking r INNER JOIN scn_ranking_parameters_management rp ON rp.id = r.ranking_parameter_id AND rp.company_id = r.company_id LEFT JOIN scn_scorecard_imported_values i ON i.scorecard_id = r.scorecard_id AND i.period_id = {2} AND i.entity_id = {3} AND i.mapping_name = rp.mapping_name AND i.is_deleted = false WHERE r.company_id = {0} AND r.scorecard_id = {1} AND r.is_deleted = false ORDER by rp.calculation_id", company_id, scorecard_id, period_id, entity_id);
                List<ScorecardPreviewRankingDTO> rankings = QueryContext<ScorecardPreviewRankingDTO>(query).ToList();

                // When ranking has been calculated, each parameter that has a calculated row takes
                // its stored ranking_value and total_ranking_no, and the entity's exclusion flag,
                // false when there is no exclusion row. Parameters without a calculated row keep
                // the imported value.
                if (is_ranking_calculated)
                {
                    string query_exclusion = string.Format(@"SELECT * FROM scn_scorecard_data_exclusion WHERE company_id = {0} AND scorecard_id = {1} AND period_id = {2} AND entity_id = {3} AND is_deleted = false", company_id, scorecard_id, period_id, entity_id);
                    ScorecardRankingExclusionDTO data = QueryContext<ScorecardRankingExclusionDTO>(query_exclusion).FirstOrDefault();

                    string query_ranking = string.Format(@"SELECT * FROM scn_scorecard_data_ranking WHERE company_id = {0} AND scorecard_id = {1} AND period_id = {2} AND entity_id = {3} AND is_deleted = false", company_id, scorecard_id, period_id, entity_id);
                    List<ScorecardCalculatedDataRanking> calc_ranking_data = QueryContext<ScorecardCalculatedDataRanking>(query_ranking).ToList();
                    foreach (var item in calc_ranking_data) {
                        var ranking = rankings.Where(x => x.ranking_parameter_id == item.ranking_parameter_id).FirstOrDefault();
                        if (ranking != null) {
                            ranking.ranking_value = item.ranking_value;
                            ranking.total_ranking_no = item.total_ranking_no;
                            ranking.excluded = (data != null) ? data.excluded : false;
                        }
                    }

                }
                return rankings;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardPreviewRankings", "CompanyID: " + company_id + " |Scorecard ID: " + scorecard_id);
                return null;
            }
        }

        public string GetScorecardPreviewTitle(int company_id, int scorecard_id, int period_id, int entity_id)
        {
            try
            {
                // Returns a custom title only when the scorecard's title_type_id is Custom;
                // otherwise no row matches and the result is null. LIMIT 1 without ORDER BY picks
                // one data row when the entity has several for the period.
                string query = string.Format(@"SELECT sd.comment from scn_scorecard_data sd join scn_scorecard ss on ss.id =sd.scorecard_id  where sd.scorecard_id = {0} and sd.entity_id = {1} and sd.company_id = {2} and ss.title_type_id = {3} and sd.is_deleted = false and sd.period_id={4} limit 1 ", scorecard_id, entity_id, company_id, (int)ScorecardTitleType.Custom,period_id);
                return QueryContext<string>(query).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardPreviewTitle", "CompanyID: " + company_id + " |Scorecard ID: " + scorecard_id);
                return null;
            }
        }

        /// <summary>
        /// Asks a database function to set the staging status. There is no try/catch, so failures
        /// reach the caller.
        /// </summary>
        public void TriggerScorecardStaging(int scorecardId) {
            string query = string.Format(@"SELECT scn_set_scorecard_staging_status({0})", scorecardId.ToString());
            QueryContext(query);
        }

        /// <summary>
        /// Same as the staging call but for draft status, and failures also propagate.
        /// </summary>
        public void TriggerScorecardDraft(int scorecardId) {
            string query = string.Format(@"SELECT scn_set_scorecard_draft_status({0})", scorecardId.ToString());
            QueryContext(query);
        }

        /// <summary>
        /// Runs the database import handler for the batch and then reads the batch's log row to
        /// report the outcome. The Guid is passed as quoted text, and -1 is the default data type.
        /// </summary>
        public ScorecardBatchImportResult CompleteBatchImport(Guid batchId, int scorecardDataTypeForImport = -1)
        {
            try
            {
                ScorecardBatchImportResult result = new ScorecardBatchImportResult();

                string query = string.Format(@"SELECT scnf_import_data_process_handler('{0}',{1})", batchId.ToString(), scorecardDataTypeForImport);

                QueryContext(query);

                // The result is read from the log row written by the handler. If no row exists,
                // batchInfo is null, the next line throws, and the method returns null.
                ScorecardImportedValuesBatchInfoLog batchInfo = batchInfoRepo.GetBatchInfoByBatchId(batchId);

                result.batch_guid = batchInfo.batch_id;
                result.invalid_row_count = batchInfo.invalid_row_count;
                result.response_msg = batchInfo.response_msg;
                // The integer status from the log row is cast directly to the enum; no range check
                // is made.
                result.status = (ScorecardBatchImportScenarioExecutionStatus)batchInfo.status;
                
                return result;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:CompleteBatchImport", "batchid: "+ batchId.ToString());
                return null;
            }
        }

        public object SetBatchRecordsForRecalculation(Guid batchId)
        {
            try
            {
                string query = string.Format(@"SELECT scn_set_imported_records_for_calculation('{0}')", batchId.ToString());

                // Returns whatever QueryContext gives for the function call, or null after a
                // logged failure.
                return QueryContext(query);                
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:SetBatchRecordsForRecalculation", "batchid: " + batchId.ToString());
                return null;
            }
        }

        public bool CalculateBatch(Guid batchId, int company_id, int person_id)
        {
            try
            {
                // true means only that the call returned without an exception; any result of the
                // function is not read.
                string query = string.Format(@"SELECT scn_calculate_batch('{0}', {1}, {2})", batchId, company_id, person_id);
               
                QueryContext(query);

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:CalculateBatch", "batchId: " + batchId.ToString());
                return false;
            }
        }

        public bool CalculateScorecardDataFunc(int scorecard_id, int period_id, int kpi_id, int company_id, int person_id)
        {
            try
            {
                // Recalculates data for one scorecard, period and KPI in the database. As with the
                // other calculation calls, the bool reports only whether an exception occurred.
                string query = string.Format(@"SELECT scn_scorecard_calculate_data({0}, {1}, {2}, {3}, {4})", scorecard_id, period_id, kpi_id, company_id, person_id);

                QueryContext(query);

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:CalculateScorecardDataFunc", "CompanyID: " + company_id );
                return false;
            }
        }

        public bool CalculateScorecardTotalPointsFunc(int scorecard_id, int period_id, int company_id, int person_id)
        {
            try
            {
                // Total points are a separate function from data calculation, and callers choose
                // the order in which to run them.
                string query = string.Format(@"SELECT scn_scorecard_calculate_total_points({0}, {1}, {2}, {3})", scorecard_id, period_id, company_id, person_id);

                QueryContext(query);

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:CalculateScorecardTotalPointsFunc", "CompanyID: " + company_id);
                return false;
            }
        }

        public bool CalculateScorecardRankingFunc(int scorecard_id, int period_id, int company_id, int person_id)
        {
            try
            {
                // Ranking is likewise a separate call, and failures are logged and reported as
                // false.
                string query = string.Format(@"SELECT scn_scorecard_calculate_ranking({0}, {1}, {2}, {3})", scorecard_id, period_id, company_id, person_id);

                QueryContext(query);

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:CalculateScorecardRankingFunc", "CompanyID: " + company_id);
                return false;
            }
        }

        public List<ScorecardPeriodItem> SearchScorecardPeriodItems(int company_id, int scorecard_id, int pageSize, int offsetRecord)
        {
            try {
                string query = "";
                // One page of the scorecard's live period items ordered by id, with the total
                // number of matching items repeated in RowsCount.
                query = string.Format(@"SELECT COUNT(id) OVER() AS RowsCount, * FROM scn_scorecard_period_item WHERE company_id = {0} AND scorecard_id = {1} AND is_deleted = false ORDER BY id LIMIT {2} OFFSET {3}", company_id, scorecard_id, pageSize, offsetRecord);
                return QueryContext<ScorecardPeriodItem>(query).ToList();
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:SearchScorecardPeriodItems", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<ScorecardListDTO> GetScorecardListOwnerWatcher(int company_id, int person_id, int target_watcher_type, int target_type)
        {
            try
            {
                // Finds scorecards in which the person is a target or watcher, per
                // target_watcher_type, through any of the five entity routes. Inner joins to area
                // and group membership mean a person whose store has no area or group link yields
                // no rows. Only scorecards whose status equals the Staging value and whose
                // earliest period item has started are kept.
                string query = string.Format(@"SELECT p.person_id as entity_id, p.first_name || ' ' || p.last_name as entity_name, s.id as scorecard_id, s.title as scorecard_title, s.target_type_id, {2} as target_watcher_type, s.scorecard_template_id FROM person p INNER JOIN company_people cp ON cp.person_id = p.person_id INNER JOIN company_store_users su ON su.user_id = p.person_id AND su.company_id = cp.company_id INNER JOIN company_stores cs ON cs.store_id = su.store_id AND cs.company_id = cp.company_id INNER JOIN company_store_area_stores sa ON sa.store_id = su.store_id INNER JOIN company_store_area aa ON aa.store_area_id = sa.store_area_id AND aa.company_id = cp.company_id INNER JOIN company_store_group_stores gs ON gs.store_id = cs.store_id INNER JOIN company_store_group sg ON sg.store_group_id = gs.store_group_id AND sg.company_id = cp.company_id INNER JOIN scn_scorecard_targets st ON st.company_id = cp.company_id AND st.is_deleted = false AND( (entity_type = 'u' and entity_id = p.person_id) OR (entity_type = 's' and entity_id = su.store_id) OR (entity_type = 'a' and entity_id = sa.store_area_id) OR (entity_type = 'g' and entity_id = sg.store_group_id) OR (entity_type = 'r' and entity_id = su.role_id) ) AND target_watcher_type = {2} INNER JOIN scn_scorecard s ON s.id = st.scorecard_id AND s.company_id = cp.company_id AND s.is_deleted = false AND s.target_type_id = {3} AND s.status = {4} INNER JOIN scn_scorecard_periods_quartals pq ON pq.scorecard_id = s.id AND pq.company_id = cp.company_id AND pq.is_deleted = false INNER JOIN scn_scorecard_period_item pi ON pi.scorecard_id = s.id AND pi.periods_quartals_id = pq.id AND pq.company_id = cp.company_id AND pq.is_deleted = false WHERE cp.company_id = {0} AND p.person_id = {1} GROUP BY p.person_id, p.first_name || ' ' || p.last_name, s.id, s.title, s.target_type_id HAVING MIN(pi.date_from) <= NOW() ORDER BY s.id", company_id, person_id, target_watcher_type, target_type, (int)ScorecardStatus.Staging);
                return QueryContext<ScorecardListDTO>(query).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardPeriodItemsByScorecardId", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<ScorecardListDTO> GetScorecardListManager(int company_id, int store_id, int target_watcher_type, int target_type)
        {
            try
            {
                // Same matching as the owner/watcher query, but grouped and filtered by store, so
                // each scorecard appears once for the store even when several of its users match.
                string query = string.Format(@"SELECT cs.store_id  as entity_id, cs.description  as entity_name, s.id as scorecard_id, s.title as scorecard_title, s.target_type_id, {2} as target_watcher_type, s.scorecard_template_id FROM person p INNER JOIN company_people cp ON cp.person_id = p.person_id INNER JOIN company_store_users su ON su.user_id = p.person_id AND su.company_id = cp.company_id INNER JOIN company_stores cs ON cs.store_id = su.store_id AND cs.company_id = cp.company_id INNER JOIN company_store_area_stores sa ON sa.store_id = su.store_id INNER JOIN company_store_area aa ON aa.store_area_id = sa.store_area_id AND aa.company_id = cp.company_id INNER JOIN company_store_group_stores gs ON gs.store_id = cs.store_id INNER JOIN company_store_group sg ON sg.store_group_id = gs.store_group_id AND sg.company_id = cp.company_id INNER JOIN scn_scorecard_targets st ON st.company_id = cp.company_id AND st.is_deleted = false AND( (entity_type = 'u' and entity_id = p.person_id) OR (entity_type = 's' and entity_id = su.store_id) OR (entity_type = 'a' and entity_id = sa.store_area_id) OR (entity_type = 'g' and entity_id = sg.store_group_id) OR (entity_type = 'r' and entity_id = su.role_id) ) AND target_watcher_type = {2} INNER JOIN scn_scorecard s ON s.id = st.scorecard_id AND s.company_id = cp.company_id AND s.is_deleted = false AND s.target_type_id = {3} AND s.status = {4} INNER JOIN scn_scorecard_periods_quartals pq ON pq.scorecard_id = s.id AND pq.company_id = cp.company_id AND pq.is_deleted = false INNER JOIN scn_scorecard_period_item pi ON pi.scorecard_id = s.id AND pi.periods_quartals_id = pq.id AND pq.company_id = cp.company_id AND pq.is_deleted = false WHERE cp.company_id = {0} AND cs.store_id = {1} GROUP BY cs.store_id, cs.description,s.id, s.title, s.target_type_id HAVING MIN(pi.date_from) <= NOW() ORDER BY s.id", company_id, store_id, target_watcher_type, target_type, (int)ScorecardStatus.Staging);
                return QueryContext<ScorecardListDTO>(query).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardPeriodItemsByScorecardId", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<ScorecardListDTO> GetScorecardListForManagers(int company_id, int person_id)
        {
            try
            {
                // The filtering lives in a database function that receives the company and person,
                // and its columns map straight onto ScorecardListDTO. Failures are logged under
                // the personal watchers tag.
                string query = string.Format(@"SELECT * FROM scn_scorecard_list_for_managers({0}, {1})", company_id, person_id);
                return QueryContext<ScorecardListDTO>(query).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardListForPersonalWatchers", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<ScorecardListDTO> GetScorecardListForDepartments(int company_id, int person_id)
        {
            try
            {
                string query = string.Format(@"SELECT * FROM scn_scorecard_list_for_departments({0}, {1})", company_id, person_id);
                return QueryContext<ScorecardListDTO>(query).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardListForPersonalWatchers", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<ScorecardListDTO> GetScorecardListForPersonalWatchers(int company_id, int person_id)
        {
            try
            {
                // Like the other list-for functions, this one passes only the company and person
                // ids and returns null after a logged failure.
                string query = string.Format(@"SELECT * FROM scn_scorecard_list_for_personal_watchers({0}, {1})", company_id, person_id);
                return QueryContext<ScorecardListDTO>(query).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardListForPersonalWatchers", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<ScorecardListDTO> GetScorecardListForStoreWatchers(int company_id, int person_id)
        {
            try {
                string query = string.Format(@"SELECT * FROM scn_scorecard_list_for_store_watchers({0}, {1})", company_id, person_id);
                return QueryContext<ScorecardListDTO>(query).ToList();
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardListForStoreWatchers", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<ScorecardListDTO> GetScorecardListForAreaWatchers(int company_id, int person_id)
        {
            try {
                string query = string.Format(@"SELECT * FROM scn_scorecard_list_for_area_watchers({0}, {1})", company_id, person_id);
                return QueryContext<ScorecardListDTO>(query).ToList();
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardListForAreaWatchers", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<ScorecardListDTO> GetScorecardListForStoreRoles(int company_id, int person_id)
        {
            try {
                string query = string.Format(@"SELECT * FROM scn_scorecard_list_for_store_roles({0}, {1})", company_id, person_id);
                return QueryContext<ScorecardListDTO>(query).ToList();
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardListForStoreRoles", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<ScorecardListDTO> GetScorecardListForAreaRoles(int company_id, int person_id)
        {
            try {
                string query = string.Format(@"SELECT * FROM scn_scorecard_list_for_area_roles({0}, {1})", company_id, person_id);
                return QueryContext<ScorecardListDTO>(query).ToList();
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardListForAreaRoles", "CompanyID: " + company_id);
                return null;
            }
        }

        public List<ScorecardListDTO> GetScorecardListForRoleRoles(int company_id, int person_id)
        {
            try {
                string query = string.Format(@"SELECT * FROM scn_scorecard_list_for_role_roles({0}, {1})", company_id, person_id);
                return QueryContext<ScorecardListDTO>(query).ToList();
            } catch (Exception ex) {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Repository:ScorecardManagementRepository:GetScorecardListForRoleRoles", "CompanyID: " + company_id);
                return null;
            }
        }

        /// <summary>
        /// Inserts when id is 0, stamping creator, editor and company; otherwise refreshes only the
        /// editor fields. Errors are not logged here but rethrown to the caller. The returned
        /// object carries the stored id after an insert.
        /// </summary>
        public ScorecardRewards SaveScorecardRulesRewads(ScorecardRewards scorecardDTO, int person_id, int company_id)
        {
            try {
                if (scorecardDTO.id == 0) {
                    //Insert
                    scorecardDTO.create_user = person_id;
                    scorecardDTO.create_date = System.DateTime.Now;
                    scorecardDTO.last_user = person_id;
                    scorecardDTO.last_update = System.DateTime.Now;
                    scorecardDTO.company_id = company_id;

                    scorecardDTO = rewardsRepo.Insert(scorecardDTO);
                } else {
                    scorecardDTO.last_user = person_id;
                    scorecardDTO.last_update = System.DateTime.Now;
                    rewardsRepo.Update(scorecardDTO);
                }
            } catch (Exception Ex) {
                throw Ex;
            }
            return scorecardDTO;
        }

        public List<ScorecardRewards> Getdata(int id, int rule_id)
        {
            // Passes straight through to the rewards repository without a try/catch, so its
            // exceptions reach the caller.
            return rewardsRepo.Getdata(id, rule_id);
        }

        public bool DeleteRuleByID(int id)
        {
            // Defers to the rewards repository, which decides both how the rule is removed and
            // what the returned bool means.
            return rewardsRepo.DeleteRuleByID(id);
        }
    }
}

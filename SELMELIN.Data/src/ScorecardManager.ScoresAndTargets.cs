/*
 * Reads score rows, works out which people, stores or store groups a scorecard applies to, and
 * deletes old preview rows. Queries are built as PagingExtender filter lists and run through
 * SQLExecute against Postgres. The scorecard head's target_type picks the Person, Store or Group
 * branch in each method. The head's target and target_stores strings hold comma-separated tokens
 * with "r_" (role), "s_" (store) and "g_" (group) prefixes. GetScorecardTargets builds the full
 * target list, and FilterScorecardTargets narrows such a list to one person and store. Most
 * methods catch every exception, log it, and return null or false.
 */
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using SELMELIN.Data;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Profile;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class ScorecardManager
    {
        /////////////////////////
        // BULK INSERT METHODS //
        /////////////////////////

        public bool CommitImportUpload(int scorecard_id, List<Guid> batchGuids)
        {
            // Starts true, so an empty list of batches counts as success.
            var retVal = true;
            foreach (var batch in batchGuids)
            {
                // The && short-circuits. Once any batch returns false, the single-batch overload
                // is no longer called for the batches after it. For example, with three batches
                // where the second fails, the third is never committed and the result is false.
                retVal = retVal && CommitImportUpload(scorecard_id, batch);
            }
            return retVal;
        }

        ///////////////////////////
        // POCO RELATED METHODS //
        /////////////////////////

        public List<Score> GetScores<T>(int scorecard_id, int company_id, int table_id = -1, int period_id = -1)
        {
            try
            {
                // Every query here is narrowed by scorecard and company. The table and period
                // filters below are added only when asked for.
                var pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                         new FilterNode("","","","")
                         {
                             key = "scorecard_id",
                             mark = "equals",
                             value = scorecard_id.ToString()
                         },
                         new FilterNode("","","","")
                         {
                             key = "company_id",
                             mark = "equals",
                             value = company_id.ToString()
                         }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                // table_id and period_id default to -1. Only a positive value adds a filter, so 0
                // or -1 returns rows for every table or every period.
                if (table_id > 0)
                {
                    pe.filter.Add(new FilterNode("", "", "", "")
                    {
                        key = "table_id",
                        mark = "equals",
                        value = table_id.ToString()
                    });
                }

                if (period_id > 0)
                {
                    pe.filter.Add(new FilterNode("", "", "", "")
                    {
                        key = "period_id",
                        mark = "equals",
                        value = period_id.ToString()
                    });
                }

                // The ExpandoObject is only a placeholder. It is replaced by the Select result
                // before it is read.
                dynamic retVal = new System.Dynamic.ExpandoObject();

                using (var ssw = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    retVal = ssw.Select<T>(pe.GetExtender<T>(dbType.Postgres), false);
                }

                // Each row is cast through object to Score, so T must be Score or a type derived
                // from it. Otherwise the cast throws, and the catch below returns null. If the
                // result is not a List<T>, the "as" yields null and the Select throws, which also
                // ends in null.
                return (retVal as List<T>).Select(item => (Score)(object)item).ToList();
            }
            catch (Exception e)
            {
                // Callers get null rather than an empty list on any failure, so they must check
                // for it.
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScores", scorecard_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Builds one response from several steps. It loads the head, KPIs, constraints and
        /// categories, then the score rows of the type named by target_type. It sets a display
        /// description and adds zero-valued rows for KPIs that have no score for this table. It
        /// then stamps each KPI's maximum points onto its rows and can compute the ranking. Any
        /// exception is logged and null is returned.
        /// </summary>
        public ScorecardResponse GetStoreScorecard(int scorecard_id, int table_id, int company_id, int period_id, bool preview_data = false, bool calculate_ranking = false)
        {
            try
            {
                var CS = new CompanyManager(db);
                var PS = new PersonManager(db);

                var retVal = new ScorecardResponse();
                retVal.sc_head = GetScorecardByID(scorecard_id, company_id);
                retVal.kpis = GetScorecardKPIs(scorecard_id);
                retVal.kpiconstr = GetKPIConstraintsByScorecardID(scorecard_id, company_id, "line_id");
                retVal.sc_categories = GetScorecardKPICategories(scorecard_id, company_id, "order_number");
                // target_type selects the row type, and preview_data swaps in the preview row type
                // of the same kind. An unmatched target_type leaves sc_score and Description as
                // the new response holds them.
                switch (retVal.sc_head.target_type)
                {
                    case (int)ScorecardType.Person:
                        if (preview_data)
                        {
                            retVal.sc_score = GetScores<PersonScorePreview>(scorecard_id, company_id, table_id, period_id);
                        }
                        else
                        {
                            retVal.sc_score = GetScores<PersonScore>(scorecard_id, company_id, table_id, period_id);
                        }
                        // For person scorecards the description is looked up with
                        // getPersonByUserID on table_id. When no person is found, both names
                        // become empty and the description is a single space.
                        var pers = PS.getPersonByUserID(table_id);
                        retVal.Description = String.Format("{0} {1}", pers == null ? "" : pers.first_name, pers == null ? "" : pers.last_name);
                        break;
                    case (int)ScorecardType.Store:
                        if (preview_data)
                        {
                            retVal.sc_score = GetScores<StoreScorePreview>(scorecard_id, company_id, table_id, period_id);
                        }
                        else
                        {
                            retVal.sc_score = GetScores<StoreScore>(scorecard_id, company_id, table_id, period_id);
                        }
                        var comp_store = CS.getCompanyStoreByID(table_id);
                        retVal.Description = comp_store.description;
                        break;
                    case (int)ScorecardType.Group:
                        if (preview_data)
                        {
                            retVal.sc_score = GetScores<GroupScorePreview>(scorecard_id, company_id, table_id, period_id);
                        }
                        else
                        {
                            retVal.sc_score = GetScores<GroupScore>(scorecard_id, company_id, table_id, period_id);
                        }
                        var group = CS.getStoreGroupByID(table_id);
                        retVal.Description = group.description;
                        break;
                    default:
                        break;
                }
                // lastUpdate is the newest last_update among the loaded rows. When there are no
                // rows, it falls back to the current time.
                retVal.lastUpdate = retVal.sc_score.Count() > 0 ? retVal.sc_score.Max(s => s.last_update) : DateTime.Now;

                #region missing KPIs scores

                // Fills gaps: every KPI of the scorecard should end up with a row for this
                // table_id, and every row gets the KPI's maximum points.
                foreach (var kpi in retVal.kpis)
                {
                    // When several constraints share a kpi_id, only the first in list order is
                    // used.
                    var kpi_constr = retVal.kpiconstr.FirstOrDefault(c => c.kpi_id == kpi.kpi_id);
                    // The check is for this table_id only. A score for the same KPI under another
                    // table does not count as present.
                    if (!retVal.sc_score.Any(s => s.table_id == table_id && s.kpi_id == kpi.kpi_id))
                    {
                        // The period and value type are fetched again for each missing KPI, inside
                        // the loop.
                        var period = GetScorecardPeriod(period_id);
                        var valType = GetScorecardValueType(kpi.valuetype);
                        // The placeholder has zero value, target, percentage and points.
                        // targetpoints comes from the KPI's constraint maxpoints, or 0 when the
                        // KPI has no constraint.
                        var x = new Score()
                        {
                            company_id = company_id,
                            kpi_id = kpi.kpi_id,
                            kpi_code = kpi.code,
                            kpititle = kpi.title,
                            valuetype = kpi.valuetype,
                            valuetypedescr = valType.type_description,
                            period_id = period.period_id,
                            period_code = period.code,
                            table_id = table_id,
                            table_code = String.Empty,
                            table_description = String.Empty,
                            scorecard_id = scorecard_id,
                            category_id = kpi.category_id,
                            categorytitle = kpi.kpi_category_descr,
                            value = 0.0M,
                            target = 0.0M,
                            percentage = 0.0M,
                            points = 0,
                            targetpoints = kpi_constr != null ? kpi_constr.maxpoints : 0
                        };

                        // Fills table_code and table_description with the same target_type switch
                        // used for loading the rows.
                        switch (retVal.sc_head.target_type)
                        {
                            case (int)ScorecardType.Person:
                                // This lookup uses GetPersonByID, while the description above used
                                // getPersonByUserID, both with table_id. A missing person leaves
                                // empty code and description.
                                var person = PS.GetPersonByID(table_id);
                                x.table_code = person == null ? "" : person.employee_code;
                                x.table_description = person == null ? "" : person.username;
                                break;
                            case (int)ScorecardType.Store:
                                var store = CS.getCompanyStoreByID(table_id);
                                x.table_code = store.store_code;
                                x.table_description = store.description;
                                break;
                            case (int)ScorecardType.Group:
                                // Group codes come from getCompanyStoreGroupByID here, while the
                                // description above used getStoreGroupByID.
                                var stgroup = CS.getCompanyStoreGroupByID(table_id);
                                x.table_code = stgroup.group_code;
                                x.table_description = stgroup.description;
                                break;
                            default:
                                break;
                        }
                        retVal.sc_score.Add(x);
                    }
                    // Runs for every KPI, not only the ones that were missing. Every row with this
                    // kpi_id gets the constraint's maxpoints; rows for other KPIs keep their
                    // value. For example, if KPI 7 has a constraint with maxpoints 20, each KPI 7
                    // row ends up with targetpoints 20, including rows loaded from the database.
                    retVal.sc_score.ForEach(s =>
                    {
                        s.targetpoints = s.kpi_id == kpi.kpi_id && kpi_constr != null ? kpi_constr.maxpoints : s.targetpoints;
                    });
                }

                #endregion missing KPIs scores

                // Ranking needs both the scorecard's show_ranking flag and the caller's
                // calculate_ranking flag.
                if (retVal.sc_head.show_ranking && calculate_ranking)
                {
                    CalculateRanking(retVal, table_id, period_id);
                }

                return retVal;
            }
            catch (Exception e)
            {
                // Logged under the label "GetScorecard", with the scorecard id as context.
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScorecard", scorecard_id.ToString());
                return null;
            }
        }

        #region Targets

        /// <summary>
        /// Expands the scorecard's configuration into concrete targets. Person scorecards use role
        /// tokens in target, and store and group scorecards use store and group tokens in
        /// target_stores. Each target starts with 0 points. The result is made unique by target_id,
        /// and any exception gives null.
        /// </summary>
        public List<ScorecardTarget> GetScorecardTargets(int scorecard_id, int company_id)
        {
            try
            {
                var targets = new List<ScorecardTarget>();
                var cM = new CompanyManager(db);
                var pM = new PersonManager(db);
                // The head supplies target_type and the token strings that decide which branch
                // runs.
                var scor = GetScorecardByID(scorecard_id, company_id);

                if (scor.target_type == (int)ScorecardType.Person)
                {
                    // A blank target means no role restriction, so every person the company
                    // returns becomes a target.
                    if (string.IsNullOrWhiteSpace(scor.target))
                    {
                        var persons = cM.GetPersonsByCompany(company_id);
                        // A person that is not found, or has person_id 0, maps to target_id -1 and
                        // an empty target_id_str. A null employee_code or username becomes an
                        // empty string.
                        targets.AddRange(
                            persons.Select(p => new fd<int, Person>(p, pM.GetPersonByID(p))).Select(a => new ScorecardTarget()
                            {
                                target_id = a._person == null ? -1 : a._person.person_id == 0 ? -1 : a._person.person_id,
                                target_id_str = a._person == null ? "" : (a._person.person_id == 0 ? "" : a._person.person_id.ToString()),
                                code = a._person == null ? "" : (a._person.employee_code == null ? "" : a._person.employee_code),
                                description = a._person == null ? "" : (a._person.username == null ? "" : a._person.username),
                                points = 0
                            })
                        );
                    }
                    else
                    {
                        // Each comma-separated token that contains "r_" names a role. All "r_"
                        // text is removed and the rest is parsed as the role id. For example,
                        // "r_3,r_5" gives roles 3 and 5, and tokens without "r_" are skipped. A
                        // remainder that is not a number makes Int32.Parse throw, and the method
                        // returns null.
                        foreach (var r in scor.target.Split(','))
                        {
                            if (r.Contains("r_"))
                            {
                                // Persons of the role are collected across the company's stores.
                                // The same person can come from several roles, and the final
                                // DistinctBy keeps only one.
                                var role_id = Int32.Parse(r.Replace("r_", ""));
                                var persons = cM.GetPersonsByRoleInStore(company_id, role_id);
                                targets.AddRange(
                                    persons.Select(p => new fd<int, Person>(p, pM.GetPersonByID(p))).Select(a => new ScorecardTarget()
                                    {
                                        target_id = a._person == null ? -1 : a._person.person_id == 0 ? -1 : a._person.person_id,
                                        target_id_str = a._person == null ? "" : (a._person.person_id == 0 ? "" : a._person.person_id.ToString()),
                                        code = a._person == null ? "" : (a._person.employee_code == null ? "" : a._person.employee_code),
                                        description = a._person == null ? "" : (a._person.username == null ? "" : a._person.username),
                                        points = 0
                                    })
                                );
                            }
                        }
                    }
                }
                else if (scor.target_type == (int)ScorecardType.Store)
                {
                    // Store scorecards read target_stores, not target. A blank value means every
                    // store of the company.
                    if (string.IsNullOrWhiteSpace(scor.target_stores))
                    {
                        var stores = cM.GetStoresByCompany(company_id);
                        targets.AddRange(
                            stores.Select(p => new fe<int, CompanyStore>(p, cM.getCompanyStoreByID(p))).Select(a => new ScorecardTarget()
                            {
                                target_id = a._store.store_id,
                                target_id_str = a._store.store_id.ToString(),
                                code = a._store.store_code,
                                description = a._store.description,
                                points = 0
                            })
                        );
                    }
                    else
                    {
                        // "s_" tokens add a single store, and "g_" tokens add every store of that
                        // group. For example, "s_4,g_2" gives store 4 plus all stores of group 2.
                        // If store 4 is also in group 2, it is added twice until the DistinctBy
                        // below.
                        foreach (var st in scor.target_stores.Split(','))
                        {
                            if (st.Contains("s_"))
                            {
                                var store_id = Int32.Parse(st.Replace("s_", ""));
                                var store = cM.getCompanyStoreByID(store_id);
                                targets.Add(new ScorecardTarget()
                                {
                                    target_id = store.store_id,
                                    target_id_str = store.store_id.ToString(),
                                    code = store.store_code,
                                    description = store.description,
                                    points = 0
                                });
                            }
                            // A separate if rather than an else, so one token is tested for both
                            // prefixes.
                            if (st.Contains("g_"))
                            {
                                var group_id = Int32.Parse(st.Replace("g_", ""));
                                var stores = cM.GetStoresByGroup(company_id, group_id);
                                foreach (var store_id in stores)
                                {
                                    var store = cM.getCompanyStoreByID(store_id);
                                    targets.Add(new ScorecardTarget()
                                    {
                                        target_id = store.store_id,
                                        target_id_str = store.store_id.ToString(),
                                        code = store.store_code,
                                        description = store.description,
                                        points = 0
                                    });
                                }
                            }
                        }
                    }
                }
                else if (scor.target_type == (int)ScorecardType.Group)
                {
                    // Group scorecards also read target_stores, but only "g_" tokens count here. A
                    // blank value means every store group of the company.
                    if (string.IsNullOrWhiteSpace(scor.target_stores))
                    {
                        var stgroups = cM.getCompanyStoreGroupsByCompany(company_id);
                        targets.AddRange(
                            stgroups.Select(_group => new ScorecardTarget()
                            {
                                target_id = _group.store_group_id,
                                target_id_str = _group.store_group_id.ToString(),
                                code = _group.group_code,
                                description = _group.description,
                                points = 0
                            })
                        );
                    }
                    else
                    {
                        foreach (var st in scor.target_stores.Split(','))
                        {
                            if (st.Contains("g_"))
                            {
                                var group_id = Int32.Parse(st.Replace("g_", ""));
                                var group = cM.getCompanyStoreGroupByID(group_id);
                                targets.Add(new ScorecardTarget()
                                {
                                    target_id = group.store_group_id,
                                    target_id_str = group.store_group_id.ToString(),
                                    code = group.group_code,
                                    description = group.description,
                                    points = 0
                                });
                            }
                        }
                    }
                }
                // DistinctBy keeps the first entry for each target_id. Persons that were missing
                // or had id 0 all share target_id -1, so they collapse into a single entry.
                targets = targets.DistinctBy(s => s.target_id).ToList();
                return targets;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScorecardTargets", scorecard_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Keeps only those entries of targets that apply to the given person and store, based on
        /// the same scorecard configuration. Kept entries are added as clones, so the input list's
        /// objects are not returned. The result is made unique by target_id, and any exception
        /// gives null.
        /// </summary>
        public List<ScorecardTarget> FilterScorecardTargets(List<ScorecardTarget> targets, int scorecard_id, int company_id, int person_id, int store_id)
        {
            try
            {
                var raw_targets = new List<ScorecardTarget>();
                var cM = new CompanyManager(db);
                var scor = GetScorecardByID(scorecard_id, company_id);

                // The scorecard head is loaded once, but its token strings are split again for
                // each entry.
                foreach (var entry in targets)
                {
                    if (scor.target_type == (int)ScorecardType.Person)
                    {
                        // With no role tokens, every entry is kept for a person scorecard.
                        if (string.IsNullOrWhiteSpace(scor.target))
                        {
                            raw_targets.Add(entry.Clone());
                        }
                        else
                        {
                            // The role lookup uses the store_id argument, not the entry, so every
                            // entry gets the same answer. Either all entries are kept or none are.
                            foreach (var r in scor.target.Split(','))
                            {
                                if (r.Contains("r_"))
                                {
                                    var role_id = Int32.Parse(r.Replace("r_", ""));
                                    var persons = cM.GetPersonsByStoreByRole(company_id, store_id, role_id);
                                    if (persons.Contains(person_id))
                                    {
                                        raw_targets.Add(entry.Clone());
                                        // Stops at the first matching role so the entry is not
                                        // cloned once per role.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (scor.target_type == (int)ScorecardType.Store)
                    {
                        if (string.IsNullOrWhiteSpace(scor.target_stores))
                        {
                            // Store scorecard with no store list. If roles are given, the person
                            // must hold one of them in the entry's own store, with entry.target_id
                            // passed as the store. This test uses IsNullOrEmpty, so a target of
                            // only spaces enters the role loop, finds no "r_" token and keeps
                            // nothing.
                            if (!string.IsNullOrEmpty(scor.target))
                            {
                                foreach (var r in scor.target.Split(','))
                                {
                                    if (r.Contains("r_"))
                                    {
                                        var role_id = Int32.Parse(r.Replace("r_", ""));
                                        var persons = cM.GetPersonsByStoreByRole(company_id, entry.target_id, role_id);
                                        if (persons.Contains(person_id))
                                        {
                                            raw_targets.Add(entry.Clone());
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Every target is kept when the scorecard names no stores and
                                // no roles.
                                raw_targets.Add(entry.Clone());
                            }
                        }
                        else
                        {
                            // With a store list, the store_id argument must match an "s_" token or
                            // lie in a "g_" group before the entry is considered. The role check,
                            // if any, then runs against the entry's store.
                            foreach (var st in scor.target_stores.Split(','))
                            {
                                if (st.Contains("s_"))
                                {
                                    var target_store_id = Int32.Parse(st.Replace("s_", ""));
                                    if (store_id == target_store_id)
                                    {
                                        if (!string.IsNullOrEmpty(scor.target))
                                        {
                                            foreach (var r in scor.target.Split(','))
                                            {
                                                if (r.Contains("r_"))
                                                {
                                                    var role_id = Int32.Parse(r.Replace("r_", ""));
                                                    var persons = cM.GetPersonsByStoreByRole(company_id, entry.target_id, role_id);
                                                    if (persons.Contains(person_id))
                                                    {
                                                        raw_targets.Add(entry.Clone());
                                                        // This break only leaves the role loop, so a later
                                                        // token can add the same entry again. The final
                                                        // DistinctBy removes the repeat.
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            raw_targets.Add(entry.Clone());
                                            // Leaves the token loop once the entry is kept with no
                                            // role restriction, so later tokens are not tested.
                                            break;
                                        }
                                    }
                                }
                                if (st.Contains("g_"))
                                {
                                    var group_id = Int32.Parse(st.Replace("g_", ""));
                                    var stores = cM.GetStoresByGroup(company_id, group_id);
                                    // The store_id argument must be one of the group's stores. The
                                    // group's stores are fetched again for every entry.
                                    if (stores.Contains(store_id))
                                    {
                                        if (!string.IsNullOrEmpty(scor.target))
                                        {
                                            foreach (var r in scor.target.Split(','))
                                            {
                                                if (r.Contains("r_"))
                                                {
                                                    var role_id = Int32.Parse(r.Replace("r_", ""));
                                                    var persons = cM.GetPersonsByStoreByRole(company_id, entry.target_id, role_id);
                                                    if (persons.Contains(person_id))
                                                    {
                                                        raw_targets.Add(entry.Clone());
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            raw_targets.Add(entry.Clone());
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (scor.target_type == (int)ScorecardType.Group)
                    {
                        // Group scorecard with no store list. The role check passes
                        // entry.target_id as the store argument, and without roles every entry is
                        // kept.
                        if (string.IsNullOrWhiteSpace(scor.target_stores))
                        {
                            if (!string.IsNullOrEmpty(scor.target))
                            {
                                foreach (var r in scor.target.Split(','))
                                {
                                    if (r.Contains("r_"))
                                    {
                                        var role_id = Int32.Parse(r.Replace("r_", ""));
                                        var persons = cM.GetPersonsByStoreByRole(company_id, entry.target_id, role_id);
                                        if (persons.Contains(person_id))
                                        {
                                            raw_targets.Add(entry.Clone());
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                raw_targets.Add(entry.Clone());
                            }
                        }
                        else
                        {
                            // Only "g_" tokens count for group scorecards. Each is matched against
                            // the store_id argument in the same way as in the Store branch.
                            foreach (var st in scor.target_stores.Split(','))
                            {
                                if (st.Contains("g_"))
                                {
                                    var group_id = Int32.Parse(st.Replace("g_", ""));
                                    var stores = cM.GetStoresByGroup(company_id, group_id);
                                    if (stores.Contains(store_id))
                                    {
                                        if (!string.IsNullOrEmpty(scor.target))
                                        {
                                            foreach (var r in scor.target.Split(','))
                                            {
                                                if (r.Contains("r_"))
                                                {
                                                    var role_id = Int32.Parse(r.Replace("r_", ""));
                                                    var persons = cM.GetPersonsByStoreByRole(company_id, entry.target_id, role_id);
                                                    if (persons.Contains(person_id))
                                                    {
                                                        raw_targets.Add(entry.Clone());
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            raw_targets.Add(entry.Clone());
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Duplicates, whether from repeated entries in targets or from the repeat adds
                // above, are reduced to the first per target_id.
                return raw_targets.DistinctBy(t => t.target_id).ToList();
            }
            catch (Exception e)
            {
                // Logged under the label "GetScores", with the scorecard id as context.
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScores", scorecard_id.ToString());
                return null;
            }
        }

        #endregion Targets

        /// <summary>
        /// Finds preview rows whose create_date is on or before a cutoff, then deletes them one at
        /// a time on the same connection. It returns true when the whole run completes, including
        /// when nothing matched, and false after logging if anything throws.
        /// </summary>
        public bool CleanScorecardStoresPreview()
        {
            try
            {
                string oldDate = "";
                // The cutoff is two days before today's date, whatever the variable's name says.
                // Run on day D, it removes rows created on D minus two or earlier.
                var yesterday = DateTime.Now.Date.AddDays(-2);
                // The cutoff is sent as a yyyy-MM-dd string value in the "<=" filter.
                oldDate = yesterday.ToString("yyyy-MM-dd");

                var pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                         new FilterNode("","","","")
                         {
                             key = "create_date",
                             mark = "<=",
                             value = oldDate
                         }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                dynamic retVal = new System.Dynamic.ExpandoObject();

                using (var ssw = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // All matching rows are read first and then deleted in this loop. If a delete
                    // throws partway through, rows already deleted stay deleted and the method
                    // returns false.
                    retVal = ssw.Select<ScorecardStorePreviewtoDelete>(pe.GetExtender<ScorecardStorePreviewtoDelete>(dbType.Postgres), false);

                    foreach (ScorecardStorePreviewtoDelete item in retVal)
                    {
                        ssw.Delete<ScorecardStorePreviewtoDelete>(item);
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardStorePreview:ScorecardStoresPreviewGarbageCollect", "woops");
                return false;
            }
        }

        /// <summary>
        /// Derives targets from stored score rows of type T rather than from the scorecard
        /// configuration. Only tables that already have scores for this scorecard and company
        /// appear.
        /// </summary>
        public List<ScorecardTarget> GetScorecardTargets<T>(int scorecard_id, int company_id)
        {
            try
            {
                var pe = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                    {
                         new FilterNode("","","","")
                         {
                             key = "scorecard_id",
                             mark = "equals",
                             value = scorecard_id.ToString()
                         },
                         new FilterNode("","","","")
                         {
                             key = "company_id",
                             mark = "equals",
                             value = company_id.ToString()
                         }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                dynamic retVal = new System.Dynamic.ExpandoObject();

                using (var ssw = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    retVal = ssw.Select<T>(pe.GetExtender<T>(dbType.Postgres), false);
                }

                // The same cast rule as GetScores applies: T must be Score or derived from it, or
                // the catch returns null.
                var scores = (retVal as List<T>).Select(item => (Score)(object)item).ToList();
                // Only target_id, code and description are filled. target_id_str and points keep
                // whatever a new ScorecardTarget holds.
                var targets = scores.Select(s => new ScorecardTarget() { target_id = s.table_id, code = s.table_code, description = s.table_description }).ToList();
                // There is one target per table_id, taken from the first score row for that table.
                return targets.DistinctBy(t => t.target_id).ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ScorecardManager:GetScores", scorecard_id.ToString());
                return null;
            }
        }

        /// <summary>
        /// Copies each KPI's category title into kpi_category_descr, changing the KPI objects in
        /// place. A category_id of 0 or below, or one not in kpi_categories, gives an empty string.
        /// There is no try/catch, so null lists throw to the caller.
        /// </summary>
        public void SetKPIProperties(List<ScorecardKPI> kpis, List<ScorecardKPICategory> kpi_categories)
        {
            foreach (var kpi in kpis)
            {
                // The Count check ensures the FirstOrDefault below always finds a category, so its
                // title can be read without a null check. When two categories share an id, the
                // first one's title is used.
                if (kpi.category_id > 0 && kpi_categories.Count(kpi_category => kpi_category.category_id == kpi.category_id) > 0)
                {
                    kpi.kpi_category_descr = kpi_categories.FirstOrDefault(s => s.category_id == kpi.category_id).title;
                }
                else
                {
                    kpi.kpi_category_descr = String.Empty;
                }
            }
        }
    }
}

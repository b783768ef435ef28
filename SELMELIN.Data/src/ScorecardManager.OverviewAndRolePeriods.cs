/*
 * Reads and writes scorecard data for ScorecardManager and works out which active scorecards a
 * given person should see. Most reads build a PagingExtender holding filter nodes, open a
 * SQLExecute on ConnectionHelpers.GetConnectionInfo(), select typed rows, and then take the first
 * row or all of them. Failures are logged through ErrorHandler.ErrorLog with a method tag and
 * turned into null, false or an empty list. FilterScorecards is the one method with no catch of
 * its own. Overview lookups load scorecards with status 20, sort them by scorecard_id, and keep
 * clones of the cards whose role, store and store group tokens match the person through
 * CompanyManager lookups.
 */
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Dapper;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class ScorecardManager
    {
        /// <summary>
        /// Deletes each scorecard group preview row the select returns whose create_date is on or
        /// before the cutoff. It returns true once the loop finishes and false when any step
        /// throws. Rows are removed one Delete call at a time, so a failure part way stops at the
        /// failing row.
        /// </summary>
        public bool CleanScorecardGroupPreview()
        {
            try
            {
                string cutoffDate = "";
                var currentDate = DateTime.Now.Date;
                // The cutoff is two days before the current local date. DateTime.Now.Date drops
                // the time part, so the yyyy-MM-dd string built from it carries only year, month
                // and day. That string is the value compared against create_date with the <= mark.
                var past = currentDate.AddDays(-2);
                cutoffDate = past.ToString("yyyy-MM-dd");
                // The paging values here are the same fixed set used by every lookup in this file.
                // Only the filter list differs between methods, and sort and quickFilter are
                // always left empty.
                PagingExtender ext = new PagingExtender()
                {
                    pageIndex = 0,
                    pageSize = 10,
                    totalPages = 1,
                    totalRows = 1,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode()
                        {
                            key = "create_date",
                            mark = "<=",
                            value = cutoffDate
                        }
                    },
                    sort = new List<SortNode>()
                    {

                    },
                    quickFilter = new List<FilterNode>()
                    {
                    }
                };
                //Make the call
                dynamic result = new ExpandoObject();
                // The SQLExecute is disposed at the end of this using block, after both the select
                // and all the deletes have run through it.
                using (SQLExecute e = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = e.Select<ScorecardGroupPreviewtoDelete>(ext.GetExtender<ScorecardGroupPreviewtoDelete>(), false);
                    // result is declared dynamic, so this foreach binds at run time and converts
                    // each item to ScorecardGroupPreviewtoDelete. If the value cannot be
                    // enumerated that way, the runtime binder throws, and the catch returns false.
                    foreach (ScorecardGroupPreviewtoDelete k in result)
                        e.Delete<ScorecardGroupPreviewtoDelete>(k);
                }
                // True is also returned when the select found no rows and nothing was deleted.
                return true;
            }
            catch (Exception ex)
            {
                // The third argument is fixed text rather than an input value, so the log entry
                // carries no cutoff or row detail.
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardStorePreview:ScorecardGroupPreviewtoDelete", "woops");
                return false;
            }
        }
        /// <summary>
        /// Returns the KPI category message with the given message_id, or null when no row matches.
        /// If the select result is not a List of this type, the as cast yields null and
        /// FirstOrDefault throws ArgumentNullException. The catch logs that and also returns null,
        /// so callers cannot tell a missing row from a failure.
        /// </summary>
        public ScorecardKPICategoryMessage GetScorecardKPICategoryMessage(int message_id)
        {
            try
            {
                PagingExtender ext = new PagingExtender()
                {
                    pageIndex = 0,
                    pageSize = 10,
                    totalPages = 1,
                    totalRows = 1,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode()
                        {
                            // The id is sent as its decimal string with the equals mark; for
                            // example, 42 becomes "42".
                            key = "message_id",
                            mark = "equals",
                            value = message_id.ToString()
                        }
                    },
                    sort = new List<SortNode>()
                    {

                    },
                    quickFilter = new List<FilterNode>()
                    {
                    }
                };
                //Make the call
                dynamic result = new ExpandoObject();
                using (SQLExecute e = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                     // Only a List result is used below, and a List holds its rows in memory.
                     // Reading it after the using block has disposed the SQLExecute therefore does
                     // not touch the connection.
                     result = e.Select<ScorecardKPICategoryMessage>(ext.GetExtender<ScorecardKPICategoryMessage>(), false);
                }
                return (result as List<ScorecardKPICategoryMessage>).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:GetScorecardKPICategoryMessage", message_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns every KPI category message whose category_id equals the argument. It gives an
        /// empty list when none match and null when anything throws. A select result that is not a
        /// List of this type also gives null, because ToList on the null cast result throws
        /// ArgumentNullException.
        /// </summary>
        public List<ScorecardKPICategoryMessage> GetScorecardKPICategoryMessages(int category_id)
        {
            try
            {
                PagingExtender ext = new PagingExtender()
                {
                    pageIndex = 0,
                    pageSize = 10,
                    totalPages = 1,
                    totalRows = 1,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode()
                        {
                            key = "category_id",
                            mark = "equals",
                            value = category_id.ToString()
                        }
                    },
                    sort = new List<SortNode>()
                    {

                    },
                    quickFilter = new List<FilterNode>()
                    {
                    }
                };
                //Make the call
                dynamic result = new ExpandoObject();
                using (SQLExecute e = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = e.Select<ScorecardKPICategoryMessage>(ext.GetExtender<ScorecardKPICategoryMessage>(), false);
                }
                // ToList copies the rows into a new list, so the caller gets a list separate from
                // the one Select returned.
                return (result as List<ScorecardKPICategoryMessage>).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:GetScorecardKPICategoryMessages", category_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns the view status row for one person and one scorecard, sending both ids as equals
        /// filters. Indexing [0] throws ArgumentOutOfRangeException when no row comes back. An
        /// absent row and a database failure therefore both end in the catch, are logged, and
        /// return null.
        /// </summary>
        public ScorecardViewStatus GetScorecardViewStatus(int person_id,int scorecard_id)
        {
            try
            {
                PagingExtender ext = new PagingExtender()
                {
                    pageIndex = 0,
                    pageSize = 10,
                    totalPages = 1,
                    totalRows = 1,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode()
                        {
                            key = "scorecard_id",
                            mark = "equals",
                            value = scorecard_id.ToString()
                        },
                        new FilterNode()
                        {
                            key = "person_id",
                            mark = "equals",
                            value = person_id.ToString()
                        }
                    },
                    sort = new List<SortNode>()
                    {

                    },
                    quickFilter = new List<FilterNode>()
                    {
                    }
                };
                //Make the call
                dynamic result = new ExpandoObject();
                using (SQLExecute e = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                     result = e.Select<ScorecardViewStatus>(ext.GetExtender<ScorecardViewStatus>(), false);
                }
                // When several rows match, only the first in the order Select returns is used; no
                // sort is requested.
                return (result as List<ScorecardViewStatus>)[0];
            }
            catch (Exception ex)
            {
                // Only scorecard_id goes into the log entry; person_id is not recorded.
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:GetScorecardViewStatus", scorecard_id.ToString());
                return null;
            }
        }
        /// <summary>
        /// Returns clones of the status 20 scorecards that apply to this person at this store, with
        /// role membership checked company-wide through GetPersonsByRole. A call with exactly three
        /// arguments binds to this overload rather than the four-argument one, because C# prefers
        /// the candidate that needs no default argument filled in. Any exception is logged and
        /// yields an empty list, so one bad card hides every card. One example is a role or store
        /// token that int.Parse rejects.
        /// </summary>
        public List<Scorecard> GetScorecardOverview(int person_id, int company_id, int store_id)
        {
            try
            {
                PagingExtender ext = new PagingExtender()
                {
                    pageIndex = 0,
                    pageSize = 10,
                    totalPages = 1,
                    totalRows = 1,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode()
                        {
                            // Only scorecards whose status equals 20 are loaded. target_type is
                            // not filtered, so all three kinds are sorted out in memory below.
                            key = "status",
                            mark = "equals",
                            value = "20"
                        }
                    },
                    sort = new List<SortNode>()
                    {

                    },
                    quickFilter = new List<FilterNode>()
                    {
                    }
                };
                //Make the call
                dynamic result = new ExpandoObject();
                using (SQLExecute e = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = e.Select<Scorecard>(ext.GetExtender<Scorecard>(), false);
                }
                // Sorting by scorecard_id fixes the order of the returned clones, since they are
                // appended in this order. The as cast and OrderBy throw when the select result is
                // not a List of Scorecard, and the catch turns that into an empty list.
                List<Scorecard> scorecards = (result as List<Scorecard>).OrderBy(s => s.scorecard_id).ToList();
                // Callers receive the objects returned by Clone, not the instances loaded by the
                // select.
                List<Scorecard> clones = new List<Scorecard>();
                // One CompanyManager, built on this manager's db, serves every role and group
                // lookup below. Each role token checked causes its own GetPersonsByRole call, and
                // nothing is cached between cards.
                CompanyManager cMana = new CompanyManager(db);
                // A card whose target_type is none of Person, Store or Group is dropped, because
                // no branch adds it.
                foreach(Scorecard card in scorecards)
                {
                    //start
                    if (card.target_type == (int)ScorecardType.Person)
                    {
                        // A Person card with a null, empty or whitespace-only target is shown to
                        // everyone.
                        if (string.IsNullOrWhiteSpace(card.target))
                        {
                            clones.Add(card.Clone());
                        }
                        else
                        {
                            // target is a comma-separated list of tokens, and a token counts as a
                            // role only when it contains r_; other tokens are ignored. If no role
                            // token matches the person, or there are no role tokens, the card is
                            // left out.
                            string[] roles = card.target.Split(',');
                            foreach (string role in roles)
                            {
                                if (role.Contains("r_"))
                                {
                                    // Replace strips every r_ in the token and int.Parse reads the
                                    // rest, so "r_12" gives role 12. " r_12" also gives 12,
                                    // because int.Parse allows surrounding spaces. "r_x" throws
                                    // FormatException and ends the whole method in the catch.
                                    int r_id = int.Parse(role.Replace("r_", ""));
                                    List<int> people_IDs = cMana.GetPersonsByRole(company_id, r_id);
                                    if (people_IDs.Contains(person_id))
                                    {
                                        // The break stops after the first matching role, so the
                                        // card is added at most once however many of its roles the
                                        // person holds.
                                        clones.Add(card.Clone());
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if(card.target_type == (int)ScorecardType.Store)
                    {
                        // A Store card with no target_stores is not tied to any store, and roles
                        // alone decide it.
                        if (string.IsNullOrWhiteSpace(card.target_stores))
                        {
                            // Here target is tested with IsNullOrEmpty, not IsNullOrWhiteSpace as
                            // in the Person branch. A target of only spaces enters the role loop,
                            // finds no r_ token, and the card is left out.
                            if (!string.IsNullOrEmpty(card.target))
                            {
                                string[] roles = card.target.Split(',');
                                foreach (string role in roles)
                                {
                                    if (role.Contains("r_"))
                                    {
                                        int r_id = int.Parse(role.Replace("r_", ""));
                                        List<int> people_IDs = cMana.GetPersonsByRole(company_id, r_id);
                                        if (people_IDs.Contains(person_id))
                                        {
                                            clones.Add(card.Clone());
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With neither a store limit nor a role limit, every person sees
                                // the card.
                                clones.Add(card.Clone());
                            }
                        }
                        else
                        {
                            // target_stores lists store tokens s_N and store group tokens g_N. The
                            // person's store_id must equal an s_ id or belong to a g_ group, and
                            // if target is set the person must also hold one of its roles. For
                            // example, take s_4,g_7 with target r_2 and store_id 9. s_4 is skipped
                            // because 4 is not 9, then group 7 is looked up. If its stores include
                            // 9 and role 2 includes the person, the card is added.
                            string[] targetStores = card.target_stores.Split(',');
                            // count_before records the clone count before this card, so the check
                            // at the top of the loop can tell whether this card has already been
                            // added.
                            int count_before = clones.Count;
                            foreach (string store in targetStores)
                            {
                                // After a role match, the inner break leaves only the role loop.
                                // This check is what ends the store loop, so later tokens cannot
                                // add the same card again.
                                if (clones.Count > count_before)
                                    break;

                                if (store.Contains("s_"))
                                {
                                    // The id comes from removing every s_ in the token; a token
                                    // the parse rejects throws and ends the method in the catch.
                                    int s_id = int.Parse(store.Replace("s_", ""));
                                    // When the store matches but the person has none of the roles,
                                    // the loop carries on to the next store token. After a role
                                    // match, the count check at the top stops the store loop.
                                    if (store_id == s_id)
                                    {
                                        if (!string.IsNullOrEmpty(card.target))
                                        {
                                            string[] roles = card.target.Split(',');
                                            foreach (string role in roles)
                                            {
                                                if (role.Contains("r_"))
                                                {
                                                    int r_id = int.Parse(role.Replace("r_", ""));
                                                    List<int> people_IDs = cMana.GetPersonsByRole(company_id, r_id);
                                                    if (people_IDs.Contains(person_id))
                                                    {
                                                        clones.Add(card.Clone());
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // With no role limit, a store match is enough, and
                                            // this break leaves the store loop at once.
                                            clones.Add(card.Clone());
                                            break;
                                        }
                                    }
                                }
                                // Each token is tested for s_ and then for g_ in the same pass,
                                // and the two tests are independent of each other.
                                if (store.Contains("g_"))
                                {
                                    int g_id = int.Parse(store.Replace("g_", ""));
                                    // GetStoresByGroup is called for each g_ token reached, and
                                    // its ids are searched for store_id. The card therefore
                                    // applies when the person's store is among them.
                                    List<int> store_ids = cMana.GetStoresByGroup(company_id, g_id);
                                    if (store_ids.Contains(store_id))
                                    {
                                        if (!string.IsNullOrEmpty(card.target))
                                        {
                                            string[] roles = card.target.Split(',');
                                            foreach (string role in roles)
                                            {
                                                if (role.Contains("r_"))
                                                {
                                                    int r_id = int.Parse(role.Replace("r_", ""));
                                                    List<int> people_IDs = cMana.GetPersonsByRole(company_id, r_id);
                                                    if (people_IDs.Contains(person_id))
                                                    {
                                                        clones.Add(card.Clone());
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Without a role limit, a group containing the store
                                            // adds the card, and break ends the store loop.
                                            clones.Add(card.Clone());
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if(card.target_type == (int)ScorecardType.Group)
                    {
                        // A Group card without target_stores is handled like a Store card without
                        // target_stores. Roles decide if target is set; otherwise everyone sees
                        // it.
                        if (string.IsNullOrWhiteSpace(card.target_stores))
                        {
                            if (!string.IsNullOrEmpty(card.target))
                            {
                                string[] roles = card.target.Split(',');
                                foreach (string role in roles)
                                {
                                    if (role.Contains("r_"))
                                    {
                                        int r_id = int.Parse(role.Replace("r_", ""));
                                        List<int> people_IDs = cMana.GetPersonsByRole(company_id, r_id);
                                        if (people_IDs.Contains(person_id))
                                        {
                                            clones.Add(card.Clone());
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                clones.Add(card.Clone());
                            }
                        }
                        else
                        {
                            // Only g_ tokens count for a Group card; s_ tokens and others are
                            // ignored. Unlike the Store branch, there is no count_before check. A
                            // person whose store is in several listed groups, and who holds a
                            // listed role, therefore gets one clone per matching group.
                            string[] targetStores = card.target_stores.Split(',');
                            foreach (string store in targetStores)
                            {
                                if (store.Contains("g_"))
                                {
                                    int g_id = int.Parse(store.Replace("g_", ""));
                                    List<int> store_ids = cMana.GetStoresByGroup(company_id, g_id);
                                    if (store_ids.Contains(store_id))
                                    {
                                        if (!string.IsNullOrEmpty(card.target))
                                        {
                                            string[] roles = card.target.Split(',');
                                            foreach (string role in roles)
                                            {
                                                if (role.Contains("r_"))
                                                {
                                                    int r_id = int.Parse(role.Replace("r_", ""));
                                                    List<int> people_IDs = cMana.GetPersonsByRole(company_id, r_id);
                                                    if (people_IDs.Contains(person_id))
                                                    {
                                                        // store_group_id is written on the loaded card
                                                        // before cloning, so the clone made here is taken
                                                        // while the card holds this group's id. A later
                                                        // matching group overwrites the field on the loaded
                                                        // card before taking its own clone.
                                                        card.store_group_id = g_id;
                                                        clones.Add(card.Clone());
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Without a role limit, the first matching group adds
                                            // the card and ends the loop, and store_group_id is
                                            // left as loaded.
                                            clones.Add(card.Clone());
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //end
                }
                // Clones come back in scorecard_id order, and a card can appear more than once
                // only through the Group branch.
                return clones;
            }
            catch (Exception ex)
            {
                // The log records person_id only.
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:GetScorecardOverview", person_id.ToString());
                return new List<Scorecard>();
            }
        }
        /// <summary>
        /// Makes the same selection as the three-argument overload, but role checks go through
        /// FilterScorecards and so are limited to the given store. A target_type of -1 loads all
        /// kinds; any other value adds a target_type equals filter. A three-argument call binds to
        /// the other overload, so -1 takes effect here only when passed explicitly. Exceptions,
        /// including those thrown inside FilterScorecards, are logged here and give an empty list.
        /// </summary>
        public List<Scorecard> GetScorecardOverview(int person_id, int company_id, int store_id, int target_type = -1)
        {
            try
            {
                PagingExtender ext = new PagingExtender()
                {
                    pageIndex = 0,
                    pageSize = 10,
                    totalPages = 1,
                    totalRows = 1,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode()
                        {
                            key = "status",
                            mark = "equals",
                            value = "20"
                        }
                    },
                    sort = new List<SortNode>()
                    {

                    },
                    quickFilter = new List<FilterNode>()
                    {
                    }
                };
                // -1 is the marker for no target_type filter. Any other value, such as 2, adds a
                // second filter with value "2" alongside status 20.
                if (target_type != -1) {
                    ext.filter.Add(new FilterNode()
                    {
                        key = "target_type",
                        mark = "equals",
                        value = target_type.ToString()
                    });
                }
                //Make the call
                dynamic result = new ExpandoObject();
                using (SQLExecute e = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = e.Select<Scorecard>(ext.GetExtender<Scorecard>(), false);
                }
                // Sorting happens before FilterScorecards, which keeps input order, so the result
                // is in scorecard_id order.
                List<Scorecard> scorecards = (result as List<Scorecard>).OrderBy(s => s.scorecard_id).ToList();
                return FilterScorecards(scorecards, person_id, company_id, store_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:GetScorecardOverview", person_id.ToString());
                return new List<Scorecard>();
            }
        }
        /// <summary>
        /// Keeps clones of the cards that apply to person_id at store_id. It uses the same token
        /// rules as the three-argument GetScorecardOverview, but reads role membership with
        /// GetPersonsByRoleInStore for this store. It has no try/catch, so a token int.Parse
        /// rejects or a failing lookup throws to the caller. A null scorecards list throws at the
        /// foreach.
        /// </summary>
        public List<Scorecard> FilterScorecards(List<Scorecard> scorecards, int person_id, int company_id, int store_id)
        {
            List<Scorecard> clones = new List<Scorecard>();
            // One CompanyManager on db serves every lookup. Each role token checked costs a
            // GetPersonsByRoleInStore call, and each g_ token reached costs a GetStoresByGroup
            // call.
            CompanyManager cMana = new CompanyManager(db);
            foreach(Scorecard card in scorecards)
            {
                //start
                if (card.target_type == (int)ScorecardType.Person)
                {
                    // An empty or whitespace-only target means the card applies to everyone.
                    if (string.IsNullOrWhiteSpace(card.target))
                    {
                        clones.Add(card.Clone());
                    }
                    else
                    {
                        string[] roles = card.target.Split(',');
                        foreach (string role in roles)
                        {
                            if (role.Contains("r_"))
                            {
                                int r_id = int.Parse(role.Replace("r_", ""));
                                // Role holders are looked up within store_id, so a person who
                                // holds the role only at another store does not match.
                                List<int> people_IDs = cMana.GetPersonsByRoleInStore(company_id, store_id,r_id);
                                if (people_IDs.Contains(person_id))
                                {
                                    clones.Add(card.Clone());
                                    break;
                                }
                            }
                        }
                    }
                }
                else if(card.target_type == (int)ScorecardType.Store)
                {
                    if (string.IsNullOrWhiteSpace(card.target_stores))
                    {
                        // As in the other overload, a whitespace-only target reaches the role
                        // loop, finds no r_ token, and the card is left out.
                        if (!string.IsNullOrEmpty(card.target))
                        {
                            string[] roles = card.target.Split(',');
                            foreach (string role in roles)
                            {
                                if (role.Contains("r_"))
                                {
                                    int r_id = int.Parse(role.Replace("r_", ""));
                                    List<int> people_IDs = cMana.GetPersonsByRoleInStore(company_id, store_id, r_id);
                                    if (people_IDs.Contains(person_id))
                                    {
                                        clones.Add(card.Clone());
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With no store and no role limit, the card is added for everyone.
                            clones.Add(card.Clone());
                        }
                    }
                    else
                    {
                        // This uses the same store and group token rules as the three-argument
                        // overload. The count_before check ends the loop once this card has been
                        // added.
                        string[] targetStores = card.target_stores.Split(',');
                        int count_before = clones.Count;
                        foreach (string store in targetStores)
                        {
                            if (clones.Count > count_before)
                                break;

                            if (store.Contains("s_"))
                            {
                                int s_id = int.Parse(store.Replace("s_", ""));
                                // store_id is the person's store passed in, and an s_ token naming
                                // another store is passed over.
                                if (store_id == s_id)
                                {
                                    if (!string.IsNullOrEmpty(card.target))
                                    {
                                        string[] roles = card.target.Split(',');
                                        foreach (string role in roles)
                                        {
                                            if (role.Contains("r_"))
                                            {
                                                int r_id = int.Parse(role.Replace("r_", ""));
                                                List<int> people_IDs = cMana.GetPersonsByRoleInStore(company_id, store_id, r_id);
                                                if (people_IDs.Contains(person_id))
                                                {
                                                    clones.Add(card.Clone());
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        clones.Add(card.Clone());
                                        break;
                                    }
                                }
                            }
                            if (store.Contains("g_"))
                            {
                                int g_id = int.Parse(store.Replace("g_", ""));
                                List<int> store_ids = cMana.GetStoresByGroup(company_id, g_id);
                                if (store_ids.Contains(store_id))
                                {
                                    if (!string.IsNullOrEmpty(card.target))
                                    {
                                        string[] roles = card.target.Split(',');
                                        foreach (string role in roles)
                                        {
                                            if (role.Contains("r_"))
                                            {
                                                int r_id = int.Parse(role.Replace("r_", ""));
                                                // The role check still uses store_id, not the other
                                                // stores of the group that matched.
                                                List<int> people_IDs = cMana.GetPersonsByRoleInStore(company_id, store_id, r_id);
                                                if (people_IDs.Contains(person_id))
                                                {
                                                    clones.Add(card.Clone());
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        clones.Add(card.Clone());
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else if(card.target_type == (int)ScorecardType.Group)
                {
                    if (string.IsNullOrWhiteSpace(card.target_stores))
                    {
                        if (!string.IsNullOrEmpty(card.target))
                        {
                            string[] roles = card.target.Split(',');
                            foreach (string role in roles)
                            {
                                if (role.Contains("r_"))
                                {
                                    int r_id = int.Parse(role.Replace("r_", ""));
                                    List<int> people_IDs = cMana.GetPersonsByRoleInStore(company_id, store_id,r_id);
                                    if (people_IDs.Contains(person_id))
                                    {
                                        clones.Add(card.Clone());
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            clones.Add(card.Clone());
                        }
                    }
                    else
                    {
                        // There is no guard against repeats here either, so each matching group
                        // with a role match adds another clone.
                        string[] targetStores = card.target_stores.Split(',');
                        foreach (string store in targetStores)
                        {
                            if (store.Contains("g_"))
                            {
                                int g_id = int.Parse(store.Replace("g_", ""));
                                List<int> store_ids = cMana.GetStoresByGroup(company_id, g_id);
                                if (store_ids.Contains(store_id))
                                {
                                    if (!string.IsNullOrEmpty(card.target))
                                    {
                                        string[] roles = card.target.Split(',');
                                        foreach (string role in roles)
                                        {
                                            if (role.Contains("r_"))
                                            {
                                                int r_id = int.Parse(role.Replace("r_", ""));
                                                List<int> people_IDs = cMana.GetPersonsByRoleInStore(company_id, store_id, r_id);
                                                if (people_IDs.Contains(person_id))
                                                {
                                                    // Scorecard must be a class for this assignment to
                                                    // compile inside foreach. The caller's own card
                                                    // object therefore gets this group's id before it is
                                                    // cloned.
                                                    card.store_group_id = g_id;
                                                    clones.Add(card.Clone());
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With no role limit, the first group containing store_id
                                        // adds the card once and stops the token loop.
                                        clones.Add(card.Clone());
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                //end
            }
            // An empty input list gives an empty result.
            return clones;
        }
        /// <summary>
        /// Saves the message through SelmelinBaseEntity.UpSert with the person and company ids and
        /// returns the saved entity. On success, the saved message_id is also copied back onto the
        /// message passed in, so a caller holding that object sees the id. Null comes back when
        /// UpSert returns something other than a ScorecardKPICategoryMessage, or when anything
        /// throws.
        /// </summary>
        public ScorecardKPICategoryMessage SaveScorecardKPICategoryMessage(ScorecardKPICategoryMessage message,int company_id ,int person_id)
        {
            try
            {
                using (SQLExecute e = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    dynamic saved = null;
                    saved = SelmelinBaseEntity.UpSert<ScorecardKPICategoryMessage>(e, person_id, company_id, message, null);
                    // The as cast gives null for any other type, so such a result is reported the
                    // same way as a failure.
                    ScorecardKPICategoryMessage result = saved as ScorecardKPICategoryMessage;
                    if (result == null)
                        return null;
                    message.message_id = result.message_id;
                    return result;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:SaveScorecardKPICategoryMessage", "");
                return null;
            }
        }
        /// <summary>
        /// Returns the value type with the given type_id, or null when no row matches. A select
        /// result that is not a List of ScorecardValueType makes FirstOrDefault throw on the null
        /// cast, which is logged and also returns null.
        /// </summary>
        public ScorecardValueType GetScorecardValueType(int type_id)
        {
            try
            {
                PagingExtender ext = new PagingExtender()
                {
                    pageIndex = 0,
                    pageSize = 10,
                    totalPages = 1,
                    totalRows = 1,
                    filter = new List<FilterNode>()
                    {
                        new FilterNode()
                        {
                            key = "type_id",
                            mark = "equals",
                            value = type_id.ToString()
                        }
                    },
                    sort = new List<SortNode>()
                    {

                    },
                    quickFilter = new List<FilterNode>()
                    {
                    }
                };
                //Make the call
                dynamic result = new ExpandoObject();
                using (SQLExecute e = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    result = e.Select<ScorecardValueType>(ext.GetExtender<ScorecardValueType>(), false);
                }
                return (result as List<ScorecardValueType>).FirstOrDefault();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:GetScorecardValueType", type_id.ToString());
                return null;
            }
        }


        /// <summary>
        /// Adds an Update ScoreCardRolePeriod
        /// </summary>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        public ScoreScoreCardRolePeriod AddUpdateScoreCardRolePeriod(int personID, int companyID, ScoreScoreCardRolePeriod obj)
        {
            try
            {
                // The audit fields are written on the caller's object before the save, so they
                // stay changed even when the save throws and null is returned. A null obj throws
                // here with NullReferenceException and ends in the catch.
                obj.last_user = personID;
                obj.last_update = DateTime.Now;
                // company_id is always taken from companyID, replacing any value already on obj.
                obj.company_id = companyID;
                using (SQLExecute e = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // create_date and create_user are set only for new rows, so an update keeps
                    // whatever creation values obj already carries. create_date comes from a
                    // second DateTime.Now read and can differ slightly from last_update.
                    if (obj.isNew)
                    {
                        obj.create_date = DateTime.Now;
                        obj.create_user = personID;
                    }
                    // The result of UpSert is returned as is; only the catch path returns null.
                    return e.UpSert<ScoreScoreCardRolePeriod>(obj);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:ScorecardManager:AddUpdateScoreCardRolePeriod", "personID |" + personID.ToString() + " companyID |" + companyID.ToString());
                return null;
            }
        }
        /// <summary>
        /// Adds an Update List ScoreCardRolePeriod
        /// </summary>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        /// <param name="objs"></param>
        /// <returns></returns>
        public List<ScoreScoreCardRolePeriod> AddUpdateAllScoreCardRolePeriod(int personID, int companyID, List<ScoreScoreCardRolePeriod> objs)
        {
            try
            {

                // Each item goes through its own AddUpdateScoreCardRolePeriod call, which opens
                // its own SQLExecute. Items are not saved as one call, and a failing item does not
                // stop the rest.
                List<ScoreScoreCardRolePeriod> saved = new List<ScoreScoreCardRolePeriod>();
                foreach (ScoreScoreCardRolePeriod o in objs)
                {
                    ScoreScoreCardRolePeriod _s = AddUpdateScoreCardRolePeriod(personID, companyID, o);
                    // Items whose save returned null, including null entries, are skipped. The
                    // result can therefore be shorter than objs, and positions need not line up.
                    // For example, three items with the second failing give a list of two.
                    if (_s != null)
                        saved.Add(_s);
                }
                return saved;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateAllScoreCardRolePeriod", "personID |" + personID.ToString() + " companyID |" + companyID.ToString());
                // A null objs list throws at the foreach and ends here with null, while an empty
                // list returns an empty list.
                return null;
            }
        }
    }
}

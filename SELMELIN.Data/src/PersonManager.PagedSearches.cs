/*
 * Returns one page of people who belong to the logged-in user's company, in four variants: an
 * optional field filter, exclusion of people already in expense roles or messaging roles, and an
 * optional free-text search through raw SQL. Each method loads its whole matching set into memory
 * first, either through the db entity sets or through SQLExecute. It then works out the page count
 * as a rounded-up division by pageSize and cuts the page with Skip/Take using a 1-based pageIndex.
 * Results are anonymous objects carrying pageCount and pageData, and sometimes count and
 * pageIndex. On any exception the method logs through ErrorHandler with the company id and returns
 * null.
 */
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SELMELIN.POCOs.Profile;
using Binarytree.Data.Extenders;
using NpgsqlTypes;
using System.Data.Entity.Core.Objects;

namespace SELMELIN.Data
{
    public partial class PersonManager
    {

        #region People

        /// <summary>
        /// Filters by the keys first_name, username and email. The page count is first taken from
        /// the whole company list and then recomputed from the filtered list when a filter was
        /// applied.
        /// </summary>
        public object SearchPeoplePaged(PagingQuery Paging, LoginInfo LoginUser) 
        {

            try 
            {

                var searchNameExists = false;
                var searchUserNameExists = false;
                var searchEmailExists = false;
				string searchName = "";
				string searchUserName = "";
                string searchEmail = "";

                foreach (FilterNode f in Paging.filter)
                {
                    // Strips single quotes and surrounding spaces from the caller's own filter
                    // nodes, so " O'Neil " becomes "ONeil". A value that is empty after trimming
                    // is skipped by the IsNullOrEmpty check below.
                    f.value = f.value.Replace("'", "").TrimStart().TrimEnd();
                }



                // The inner join on person_id, limited to the login's company, yields one person
                // per matching company_people row. The list is materialized, so all later
                // filtering and paging happens in memory.
                var items = db.person.Join(db.company_people, o => o.person_id, c => c.person_id, (o, c) => new { o, c })
       .Where(h => LoginUser.company == h.c.company_id)
       .Select(h => h.o)
       .ToList();
                
                int pageCount = 0;
                List<person> itemsPaged = null;
                List<person> itemsFiltered = null;

                if (items != null)
                {

                    // This is a rounded-up division. For example, 23 people with pageSize 10 gives
                    // 23/10 = 2 with remainder 3, so pageCount becomes 3.
                    pageCount = items.Count() / Convert.ToInt32(Paging.pageSize);
                    int rest = 0;
                    Math.DivRem(items.Count(), Convert.ToInt32(Paging.pageSize), out rest);
                    if (rest > 0)
                    {
                        pageCount++;
                    }

                    // Only the three known keys are read and others are ignored. If a key repeats,
                    // the last non-empty value wins.
                    foreach (FilterNode f in Paging.filter)
                    {
                        if (!string.IsNullOrEmpty(f.value))
                        {
                            if (f.key == "first_name")
                            {
                                searchName = f.value;
                                searchNameExists = true;
                            }

                            if(f.key == "username")
                            {
                                searchUserName = f.value;
                                searchUserNameExists = true;
                            }

                            if (f.key == "email")
                            {
                                searchEmail = f.value;
                                searchEmailExists = true;
                            }
                        }
                    }

                    if (searchNameExists || searchUserNameExists || searchEmailExists)
                    {
                        // Each given field narrows the list on its own, so any combination of
                        // name, username and email is applied.
                        IEnumerable<person> matches = items;
                        if (searchNameExists)
                            matches = matches.Where(x => x.first_name.Contains(searchName) || x.last_name.Contains(searchName));
                        if (searchUserNameExists)
                            matches = matches.Where(x => x.username.Contains(searchUserName));
                        if (searchEmailExists)
                            matches = matches.Where(x => x.email.Contains(searchEmail));
                        itemsFiltered = matches.ToList();
                        // pageIndex is 1-based. For example, pageIndex 2 with pageSize 10 skips 10
                        // and takes the next 10.
                        itemsPaged = itemsFiltered.Skip(Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1)).Take(Convert.ToInt32(Paging.pageSize)).ToList();
                    }
					else
                    {
                        // With no recognized filter, the page is cut from the full company list
                        // and itemsFiltered stays null.
                        itemsPaged = items.Skip(Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1)).Take(Convert.ToInt32(Paging.pageSize)).ToList();
                    }

                }

                // The filtered we need, not the page size.
                if (Paging.filter.Count() > 0 && itemsFiltered != null)
                {
                    // For example, 7 matches with pageSize 5 gives 1 with remainder 2, so
                    // pageCount becomes 2.
                    pageCount = itemsFiltered.Count() / Convert.ToInt32(Paging.pageSize);
                    int rest = 0;
                    Math.DivRem(itemsFiltered.Count(), Convert.ToInt32(Paging.pageSize), out rest);
                    if (rest > 0)
                    {
                        pageCount++;
                    }
                }

                // When nothing was filtered, count reports the size of the whole company list.
                if(itemsFiltered == null)
                {
                    itemsFiltered = items;
                }

                // pageIndex is echoed back exactly as the caller sent it.
                return new { pageCount = pageCount, pageData = itemsPaged, count = itemsFiltered.Count(), Paging.pageIndex };

            }
            catch (Exception e)
            {
                // Callers receive null rather than an exception and must treat null as a failure.
                ErrorHandler.ErrorLog(e.Message, "Data:personManager:SearchPeoplePaged", LoginUser.company.ToString());
                return null;
            }

        }

        /// <summary>
        /// Lists company members who have no expense_roles_people row for this company.
        /// </summary>
        public object SearchPeopleNotInExpenseRolePaged(PagingQuery Paging, LoginInfo LoginUser, string query = "")
        {

            try
            {

                // The person ids are loaded first, and the list's Contains in the query below is
                // then translated by Entity Framework into an IN condition.
                var roles = db.expense_roles_people.Where(p => p.company_id == LoginUser.company).Select(p => p.person_id).ToList();

                var items = db.person.Join(db.company_people, o => o.person_id, c => c.person_id, (o, c) => new { o, c })
       .Where(h => LoginUser.company == h.c.company_id & !roles.Contains(h.o.person_id))
       .Select(h => h.o)
       .ToList();

                int pageCount = 0;
                List<person> itemsPaged = null;
                if (items != null)
                {
                    pageCount = items.Count() / Convert.ToInt32(Paging.pageSize);
                    int rest = 0;
                    Math.DivRem(items.Count(), Convert.ToInt32(Paging.pageSize), out rest);
                    if (rest > 0)
                    {
                        pageCount++;
                    }
                    itemsPaged = items.Skip(Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1)).Take(Convert.ToInt32(Paging.pageSize)).ToList();
                }
                // count is the size of the whole excluded-members list, not the size of the page.
                return new { pageCount = pageCount, pageData = itemsPaged, count = items.Count(), Paging.pageIndex };
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:personManager:SearchPeoplePaged", LoginUser.company.ToString());
                return null;
            }

        }

        /// <summary>
        /// Same shape as the expense-role search but uses messaging_roles_people, and it returns
        /// only pageCount and pageData.
        /// </summary>
        public object SearchPeopleNotInMessagesRolePaged(PagingQuery Paging, LoginInfo LoginUser, string query = "")
        {

            try
            {

                var roles = db.messaging_roles_people.Where(p => p.company_id == LoginUser.company).Select(p => p.person_id).ToList();

                var items = db.person.Join(db.company_people, o => o.person_id, c => c.person_id, (o, c) => new { o, c })
       .Where(h => LoginUser.company == h.c.company_id & !roles.Contains(h.o.person_id))
       .Select(h => h.o)
       .ToList();

                int pageCount = 0;
                List<person> itemsPaged = null;
                if (items != null)
                {
                    pageCount = items.Count() / Convert.ToInt32(Paging.pageSize);
                    int rest = 0;
                    Math.DivRem(items.Count(), Convert.ToInt32(Paging.pageSize), out rest);
                    if (rest > 0)
                    {
                        pageCount++;
                    }
                    itemsPaged = items.Skip(Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1)).Take(Convert.ToInt32(Paging.pageSize)).ToList();
                }
                return new { pageCount = pageCount, pageData = itemsPaged };
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:personManager:SearchPeopleNotInMessagesRolePaged", LoginUser.company.ToString());
                return null;
            }

        }

        /// <summary>
        /// Lists company members, optionally narrowed by a case-insensitive text search over first
        /// name, last name and username, built as raw SQL.
        /// </summary>
        public object SearchPeopleNotInCompanyStorePaged(PagingQuery Paging, LoginInfo LoginUser, string query = "")
        {

            try
            {

                // The ##QUERY## marker sits before the person_id condition, so a text condition
                // can be spliced in ending with AND.
                var selectQuery = string.Format("SELECT * FROM person WHERE ##QUERY## person_id IN (SELECT person_id FROM company_people WHERE company_id = {0}) ", LoginUser.company, LoginUser.company);
                
                // With an empty query the marker is removed, leaving only the company condition.
                if(query == "")
                {
                    selectQuery = selectQuery.Replace("##QUERY##", "");
                }
                else
                {
                    // The text is lowercased and single quotes are doubled for the SQL literal.
                    // For example, "O'Neil" becomes "o''neil" and is matched by lower(column) LIKE
                    // '%o''neil%'.
                    var safeQuery = query.ToLower().Replace("'", "''");
                    selectQuery = selectQuery.Replace("##QUERY##", " ( lower(first_name) LIKE '%" + safeQuery + "%' OR lower(last_name) LIKE '%" + safeQuery + "%' OR lower(username) LIKE '%" + safeQuery + "%' ) AND ");
                }

                // items is dynamic, so its conversion to List<Person> below is checked only at
                // runtime; a failed conversion throws and ends in the catch.
                dynamic items = new System.Dynamic.ExpandoObject();

                // The SQLExecute wrapper is disposed when the block ends, after the rows have been
                // read.
                using (var e = new Binarytree.Data.SQLExecute(Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    items = e.Query<Person>(selectQuery);
                }

                List<Person> people = items;

                int pageCount = 0;
                List<Person> itemsPaged = null;
                if (people != null)
                {
                    pageCount = people.Count() / Convert.ToInt32(Paging.pageSize);
                    int rest = 0;
                    Math.DivRem(people.Count(), Convert.ToInt32(Paging.pageSize), out rest);
                    if (rest > 0)
                    {
                        pageCount++;
                    }
                    itemsPaged = people.Skip(Convert.ToInt32(Paging.pageSize) * (Convert.ToInt32(Paging.pageIndex) - 1)).Take(Convert.ToInt32(Paging.pageSize)).ToList();
                }
                // pageData holds Person POCOs here, not person entities as in the other searches.
                return new { pageCount = pageCount, pageData = itemsPaged };
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:personManager:SearchPeopleNotInMessagesRolePaged", LoginUser.company.ToString());
                return null;
            }

        }

        #endregion

    }

}

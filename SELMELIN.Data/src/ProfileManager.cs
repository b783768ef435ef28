/*
 * Reads and rewrites a person's skills and degrees and the system-wide skill list. The read
 * methods build a PagingExtender asking for page index 0 with page size 1000, filtered on
 * person_id where a person is given, and pass it to SQLExecute.Select. The update methods call
 * those reads to get the stored rows, delete the stored rows missing from the incoming list and
 * upsert the rest, so that the stored rows match the caller's list. Every method catches
 * exceptions, logs them through ErrorHandler under a method tag and returns null or false instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Binarytree.Data.Extenders;

using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs.Profile;
using SELMELIN.POCOs;

using Dapper;

using System.Web;
using Binarytree.Data.Enums;
using System.Security.Cryptography;
using Binarytree.Data;

namespace SELMELIN.Data
{
    public class ProfileManager
    {
        // Person Skill Sets
        public List<PersonSkills> getSelectedPersonSkills(int person_id)
        {
            // The filter node is built with four empty constructor arguments and then keyed on
            // person_id with the "equals" mark and the id as text, so person_id 42 gives key
            // person_id and value "42". Only page index 0 of size 1000 is requested.
            Binarytree.Data.Extenders.PagingExtender paging = new Binarytree.Data.Extenders.PagingExtender()
            {
                totalPages = 1,
                totalRows = 0,
                pageIndex = 0,
                pageSize = 1000,
                filter = new List<FilterNode>() { new FilterNode("", "", "", "") { key = "person_id", mark = "equals", value = person_id.ToString() } },
                sort = new List<SortNode>(),
                quickFilter = new List<FilterNode>()
            };

            List<PersonSkills> skills = new List<PersonSkills>();

            try
            {
                using (Binarytree.Data.SQLExecute rexec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // On any exception the catch returns null, not the empty list created above,
                    // so callers must check for null.
                    skills = rexec.Select<PersonSkills>(paging.GetExtender<PersonSkills>(dbType.Standard), false);
                }

                return skills;
            }

            catch (Exception eX)
            {
                ErrorHandler.ErrorLog(eX.Message, "Data:ProfileManager:getSelectedPersonSkills", person_id.ToString());
                return null;
            }
        }

        public List<SystemPersonSkills> getAllSystemPersonSkills()
        {
            // An empty filter selects all system skill rows, in one page of size 1000.
            Binarytree.Data.Extenders.PagingExtender paging = new Binarytree.Data.Extenders.PagingExtender()
            {
                totalPages = 1,
                totalRows = 0,
                pageIndex = 0,
                pageSize = 1000,
                filter = new List<FilterNode>() { },
                sort = new List<SortNode>(),
                quickFilter = new List<FilterNode>()
            };

            List<SystemPersonSkills> skills = new List<SystemPersonSkills>();

            try
            {
                using (Binarytree.Data.SQLExecute rexec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    skills = rexec.Select<SystemPersonSkills>(paging.GetExtender<SystemPersonSkills>(dbType.Standard), false);
                }

                return skills;
            }

            catch (Exception eX)
            {
                ErrorHandler.ErrorLog(eX.Message, "Data:ProfileManager:getAllSystemPersonSkills", "");
                return null;
            }
        }

        public List<PersonSkills> getAllPersonSkills()
        {
            // Same query shape as getAllSystemPersonSkills, but over PersonSkills for every
            // person, with no person_id filter.
            Binarytree.Data.Extenders.PagingExtender paging = new Binarytree.Data.Extenders.PagingExtender()
            {
                totalPages = 1,
                totalRows = 0,
                pageIndex = 0,
                pageSize = 1000,
                filter = new List<FilterNode>() { },
                sort = new List<SortNode>(),
                quickFilter = new List<FilterNode>()
            };

            List<PersonSkills> skills = new List<PersonSkills>();

            try
            {
                using (Binarytree.Data.SQLExecute rexec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    skills = rexec.Select<PersonSkills>(paging.GetExtender<PersonSkills>(dbType.Standard), false);
                }

                return skills;
            }

            catch (Exception eX)
            {
                ErrorHandler.ErrorLog(eX.Message, "Data:ProfileManager:getAllPersonSkills", "");
                return null;
            }
        }

        public bool updatePersonSkills(int person_id, List<SystemPersonSkills> system_skills)
        {
            try
            {
                // Only skill_id is taken from the incoming objects and turned into strings. Both
                // later comparisons match on these strings.
                List<string> skills = system_skills.Select(ss => ss.skill_id.ToString()).ToList();

                using (Binarytree.Data.SQLExecute rexec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // This read opens its own connection, separate from rexec. If it fails it
                    // returns null, the Where below then throws, and this method logs the error
                    // and returns false.
                    List<PersonSkills> present = getSelectedPersonSkills(person_id);

                    List<PersonSkills> skillUpsertList = new List<PersonSkills>();

                    // Deletes each stored skill whose id is missing from the incoming list. ToList
                    // builds the selection before any delete runs. For example, stored {1, 2} and
                    // incoming {2, 3} delete 1.
                    foreach (PersonSkills es in present.Where(es => !skills.Any(s => s == es.skill_id.ToString())).ToList())
                    {
                        rexec.Delete<PersonSkills>(es);
                    }

                    foreach (string skill in skills)
                    {
                        // Only ids that are not already stored are queued, so in the example above
                        // just 3 is added, with person_id taken from the parameter. A repeated
                        // incoming id is queued once per repeat, because the check looks only at
                        // stored rows.
                        if (present.Where(es => es.skill_id.ToString() == skill).Count() <= 0)
                        {
                            skillUpsertList.Add(new PersonSkills() { skill_id = Int32.Parse(skill), person_id = person_id });
                        }
                    }

                    // All new rows go in one UpSert call after the deletes.
                    rexec.UpSert<PersonSkills>(skillUpsertList);
                }
                return true;
            }

            catch (Exception eX)
            {
                ErrorHandler.ErrorLog(eX.Message, "Data:ProfileManager:UpdatePersonSkills", "");
                return false;
            }
        }
        public bool modifySystemSkills(List<SystemPersonSkills> system_skills)
        {
            try
            {
                List<string> skills = system_skills.Select(ss => ss.skill_id.ToString()).ToList();

                using (Binarytree.Data.SQLExecute rexec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Unlike updatePersonSkills, this deletes the stored rows missing from the
                    // incoming list and then upserts the whole incoming list, including entries
                    // already stored. For example, stored {1, 2} and incoming {2, 3} delete 1 and
                    // upsert 2 and 3.
                    List<SystemPersonSkills> present = getAllSystemPersonSkills();

                    foreach (SystemPersonSkills es in present.Where(es => !skills.Any(s => s == es.skill_id.ToString())).ToList())
                    {
                        rexec.Delete<SystemPersonSkills>(es);
                   
                    }

                  rexec.UpSert<SystemPersonSkills>(system_skills);
                }
                return true;
            }

            catch (Exception eX)
            {
                ErrorHandler.ErrorLog(eX.Message, "Data:ProfileManager:ModifySystemSkills", "");
                return false;
            }
        }

        public List<PersonDegrees> getPersonDegrees(int person_id)
        {
            // Uses the same person_id filter and single page of size 1000 as
            // getSelectedPersonSkills, over PersonDegrees.
            Binarytree.Data.Extenders.PagingExtender paging = new Binarytree.Data.Extenders.PagingExtender()
            {
                totalPages = 1,
                totalRows = 0,
                pageIndex = 0,
                pageSize = 1000,
                filter = new List<FilterNode>() { new FilterNode("", "", "", "") { key = "person_id", mark = "equals", value = person_id.ToString() } },
                sort = new List<SortNode>(),
                quickFilter = new List<FilterNode>()
            };

            List<PersonDegrees> degrees = new List<PersonDegrees>();

            try
            {
                using (Binarytree.Data.SQLExecute rexec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    degrees = rexec.Select<PersonDegrees>(paging.GetExtender<PersonDegrees>(dbType.Standard), false);
                }

                return degrees;
            }

            catch (Exception eX)
            {
                ErrorHandler.ErrorLog(eX.Message, "Data:ProfileManager:getPersonDegrees", person_id.ToString());
                return null;
            }
        }

        public bool updatePersonDegrees(int person_id, List<PersonDegrees> degrees)
        {
            try
            {
                using (Binarytree.Data.SQLExecute rexec = new Binarytree.Data.SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    List<PersonDegrees> present = getPersonDegrees(person_id);

                    // Matches on degree_id as integers and deletes the stored degrees whose
                    // degree_id is absent from the incoming list. A null result from
                    // getPersonDegrees throws here and ends in the catch, which returns false.
                    foreach (PersonDegrees ed in present.Where(ed => !degrees.Any(d => d.degree_id == ed.degree_id)).ToList())
                    {
                        rexec.Delete<PersonDegrees>(ed);
                    }
                    foreach (PersonDegrees degree in degrees)
                    {
                        // Each incoming degree is given person_id before its own UpSert call, so
                        // the caller's objects are changed in place and the rows are written one
                        // at a time.
                        degree.person_id = person_id;
                        rexec.UpSert<PersonDegrees>(degree);
                    }
                    return true;
                }
            }

            catch (Exception eX)
            {
                ErrorHandler.ErrorLog(eX.Message, "Data:ProfileManager:UpdatePersonDegrees", "");
                return false;
            }
        }

    }
}

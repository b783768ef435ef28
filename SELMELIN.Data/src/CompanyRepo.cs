/*
 * Looks up companies and company format settings, either for the logged-in person or for a given
 * person or company id. Queries are built as SQL text and run through SQLExecute or DataManager.
 * Methods that take an id treat 0 as "use the session's company", so a call with no argument
 * answers for the current company.
 */
using Selmelin.Data.Services;
using SELMELIN.POCOs;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public static class CompanyRepo
    {
        /// <summary>
        /// Joins company to company_people and keeps only active companies linked to the person
        /// read from CurrentProfile.LoginUser at call time.
        /// </summary>
        public static List<Company> UserCompanies()
        {
            return SQLExecute.QueryList<Company>(
                @"select c.company_id, name, code, branch, description
                            from company c
                            inner join company_people cp
                                    on c.company_id=cp.company_id
                            where
                                    cp.person_id=" + CurrentProfile.LoginUser.person_id + @" and c.active=1").ToList();
        }
        /// <summary>
        /// Same query as the parameterless overload but for any person, e.g. 42 gives rows where
        /// cp.person_id=42 and c.active=1.
        /// </summary>
        public static List<Company> UserCompanies(int personID)
        {
            return SQLExecute.QueryList<Company>(
                @"select c.company_id, name, code, branch, description
                            from company c
                            inner join company_people cp
                                    on c.company_id=cp.company_id
                            where
                                    cp.person_id=" + personID + @" and c.active=1").ToList();
        }

        public static Company Company(int ID = 0)
        {
            if (ID == 0)
            {
                ID = SessionInfo.company_id;
            }
            // The active=1 condition means an inactive company is not returned even when its id
            // matches.
            return DataManager.SelectSingle<Company>("company_id=" + ID + " and active=1", "");
        }

        public static CompanyFormats Formats(int ID = 0)
        {
            if (ID == 0)
            {
                ID = SessionInfo.company_id;
            }
            // Unlike Company, no active filter is applied, so formats are returned for inactive
            // companies too.
            return DataManager.SelectSingle<CompanyFormats>("company_id=" + ID + " ", "");
        }
    }
    
}

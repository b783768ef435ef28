/*
 * Loads a person's record, picture, permissions and pending password-change flag through
 * DataManager. An empty username or a zero id falls back to the session's user or company.
 * Username matches ignore case because both sides are lower-cased. Permissions is the only method
 * that writes: when no row exists it inserts an inactive default row.
 */
using SELMELIN.POCOs;
using SELMELIN.POCOs.Profile;
using System;
using System.Linq;

namespace SELMELIN.Data
{
    public static class ProfileRepo
    {
        public static Person Person(string username)
        {
            if (String.IsNullOrEmpty(username))
            {
                username = SessionInfo.username;
            }
            // Only activated accounts match, e.g. "Ann" is compared as 'ann' against
            // Lower(username).
            return DataManager.SelectSingle<Person>(" Lower(username)='" + username.ToLower().Replace("'", "''") + "' and activated=1 ", "");
        }
        public static PersonImage PersonImage(string username)
        {
            if (String.IsNullOrEmpty(username))
            {
                username = SessionInfo.username;
            }
            // Unlike Person, there is no activated filter, so images load for deactivated users
            // too.
            return DataManager.SelectSingle<PersonImage>(" Lower(username)='" + username.ToLower().Replace("'", "''") + "'", "");
        }
        public static PersonImage PersonImage(int person_id)
        {
            if (person_id == 0)
            {
                person_id = SessionInfo.person_id;
            }
            return DataManager.SelectSingle<PersonImage>(" person_id=" + person_id + "", "");
        }
        public static PersonPermissions Permissions(int PersonID = 0, int CompanyID = 0)
        {
            try
            {
                if (PersonID == 0)
                {
                    PersonID = SessionInfo.person_id;
                }
                if (CompanyID == 0)
                {
                    CompanyID = SessionInfo.company_id;
                }
                PersonPermissions p = DataManager.SelectSingle<PersonPermissions>("company_id=" + CompanyID + " and person_id=" + PersonID + " ", "");
                // A missing permissions row is created rather than reported as null, so later
                // calls find it; the new row is inactive and every type and subscription id is 0.
                if (p != null)
                {
                    return p;
                }
                else
                {
                    p = new PersonPermissions();
                    p.company_id = CompanyID;
                    p.person_id = PersonID;
                    p.active = false;
                    p.license_type = 0;
                    p.user_type = 0;
                    p.company_subscription_id = 0;
                    DataManager.Insert<PersonPermissions>(p);
                    return p;
                }
            }
            catch (Exception ex)
            {
                // A failure in either the lookup or the insert is logged and gives null.
                ErrorLogger.ErrorLog(ex, "");
                return null;
            }
        }
        public static bool RequiredPasswordChange(int PersonID = 0)
        {
            if (PersonID == 0)
            {
                PersonID = SessionInfo.person_id;
            }
            // True when at least one request with changed = false exists for the person; for
            // example, 2 pending rows still give true.
            if (DataManager.SQLExecute.QueryInt("select count(*) from person_change_password where person_id=" + PersonID + " and changed = false") > 0)
            {
                return true;
            }
            return false;
        }
    }
}

/*
 * Stores and reads a person's role within a company through the person_company_role and
 * company_role tables, and turns two enums into dropdown lists. Each database method opens its own
 * SQLExecute from ConnectionHelpers.GetConnectionInfo() inside a using block and builds its SQL
 * text by string concatenation or String.Format. The methods share no state and need no call
 * order. On any exception a method logs through ErrorHandler.ErrorLog and returns a fallback
 * value: false, 0 or null.
 */
using Binarytree.Data;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Utilities;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Linq.Dynamic;
using SELMELIN.Utilities;
#region Company Certification Started
using SELMELIN.POCOs.Profile;
using System.Web.UI.WebControls;
#endregion

namespace SELMELIN.Data
{
    public partial class CompanyManager
    {
        /// <summary>
        /// company_role is the role id as a decimal string; a value int.Parse rejects is caught,
        /// logged and returns false. A non-null role updates the person's existing row for the
        /// company or inserts one. A null role sets role_id to 0 on an existing row and inserts
        /// nothing. The method returns true unless an exception occurs.
        /// </summary>
        public static bool SaveMagazineUserCompanyRole(string company_role, int person_id, int company_id, int current_user)
        {
            try
            {
                if(company_role!=null)
                {
                    int role_id = int.Parse(company_role);

                    using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        // EXISTS always yields one boolean row, so FirstOrDefault only falls back
                        // to false if no row comes back at all.
                        string qrStoreUserCheck = String.Format(@"SELECT EXISTS (SELECT true FROM person_company_role WHERE person_id = {0} AND company_id = {1});", person_id, company_id);

                        bool storeUserExists = sqlExecute.Query<bool>(qrStoreUserCheck).FirstOrDefault();

                        if (storeUserExists)
                        {
                            // The update also overwrites create_date and create_time, not only the
                            // last_* columns, and fills last_user from person_id.
                            string qrUpdateStoreUser = String.Format(@"UPDATE person_company_role SET role_id={0}, create_date=now(), create_time=now(), last_user={1}, last_update=now(), last_time=now() where person_id={2} and company_id={3};", role_id, person_id, person_id, company_id);

                            sqlExecute.NonQuery(qrUpdateStoreUser);
                        }
                        else
                        {
                            // {0} appears twice, so person_id fills both person_id and
                            // create_user, while current_user goes into last_user.
                            string qrInserUpdate = String.Format(@"INSERT INTO person_company_role (person_id, company_id, role_id, create_user, create_date, create_time, last_user, last_update, last_time) VALUES({0}, {1}, {2}, {0}, now(), now(), {3}, now(), now());", person_id, company_id, role_id, current_user);

                            sqlExecute.NonQuery(qrInserUpdate);
                        }
                    }
                }
                else
                {
                    using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        // When no row exists for this person and company, the update matches
                        // nothing and no row is created.
                        sqlExecute.NonQuery("Update person_company_role set role_id=0, create_date=now(), create_time=now(), last_user=" + current_user + ", last_update=now(), last_time=now() where person_id=" + person_id + " and company_id="+ company_id + ";");
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:SaveMagazineUserCompanyRole", "company_role:" + company_role + ", person_id:" + person_id);
                return false;
            }
        }


        /// <summary>
        /// Returns 0 both when the company has no default member role and when the query fails, so
        /// callers cannot tell these cases apart. If several rows are flagged as default, the query
        /// has no ORDER BY and the first row the database returns wins.
        /// </summary>
        public static int GetDefaultMagazineMemberRole(int company_id)
        {
            try
            {
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlExecute.Query<int>(@"SELECT role_id FROM company_role WHERE company_id = " + company_id + " AND is_default_member_role = true").FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:GetDefaultMagazineMemberRole", "Company Id:"+ company_id);

                return 0;
            }
        }

        /// <summary>
        /// The id is compared as quoted text against user_ids, and deleted rows are skipped. With
        /// no match, FirstOrDefault yields 0, the same value returned on error.
        /// </summary>
        public static int GetPharmacistRoleByUserId(int user_ids)
        {
            try
            {
                using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return sqlExecute.Query<int>(@"SELECT pharmacist_id FROM mobile_app_POI WHERE is_deleted = false and user_ids = '" + user_ids + "'").FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:GetPharmacistRoleByUserId", "user_ids : " + user_ids);

                return 0;
            }
        }

        /// <summary>
        /// A person_id of 0 or less skips the write but still returns true. Unlike
        /// SaveMagazineUserCompanyRole, it inserts without checking for an existing row. person_id
        /// fills create_user and last_user.
        /// </summary>
        public static bool SavePharmacistompanyRole(int role_id, int person_id, int company_id)
        {
            try
            {
                if(person_id>0)
                {
                    using (SQLExecute sqlExecute = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        string qrInserUpdate = String.Format(@"INSERT INTO person_company_role (person_id, company_id, role_id, create_user, create_date, create_time, last_user, last_update, last_time) VALUES({0}, {1}, {2}, {0}, now(), now(), {3}, now(), now());", person_id, company_id, role_id, person_id);

                        sqlExecute.NonQuery(qrInserUpdate);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CompanyManager:SavePharmacistompanyRole", "role_id:" + role_id + ", person_id:" + person_id);
                return false;
            }
        }

        /// <summary>
        /// Unlike the static methods above, this is an instance method. It builds one entry per
        /// SkinType member in the order Enum.GetValues returns them. Each entry's text comes from
        /// the member's description and its value from the integer cast, so a member whose
        /// underlying value is 2 gives value 2.
        /// </summary>
        public List<SELMELIN.POCOs.Generic_DropdownList> GetSkintype()
        {
            try
            {
                List<SELMELIN.POCOs.Generic_DropdownList> list = new List<SELMELIN.POCOs.Generic_DropdownList>();
                foreach (SELMELIN.POCOs.Enums.SkinType item in Enum.GetValues(typeof(SELMELIN.POCOs.Enums.SkinType)))
                {
                    SELMELIN.POCOs.Generic_DropdownList l = new SELMELIN.POCOs.Generic_DropdownList();

                    l.text = SELMELIN.POCOs.Enums.GetEnumDescription(item);
                    l.value = (int)item;
                    list.Add(l);
                }
                return list.ToList();
            }
            catch (Exception er)
            {
                ErrorHandler.ErrorLog(er.Message, "Data:companyManager:GetSkintype", "");
                // The only fallible step is the description lookup, and a failure there yields
                // null rather than an empty list.
                return null;
            }
        }

        /// <summary>
        /// Uses the same pattern as GetSkintype, applied to the Favorite enum.
        /// </summary>
        public List<SELMELIN.POCOs.Generic_DropdownList> Getfavorite()
        {
            try
            {
                List<SELMELIN.POCOs.Generic_DropdownList> list = new List<SELMELIN.POCOs.Generic_DropdownList>();
                foreach (SELMELIN.POCOs.Enums.Favorite item in Enum.GetValues(typeof(SELMELIN.POCOs.Enums.Favorite)))
                {
                    SELMELIN.POCOs.Generic_DropdownList l = new SELMELIN.POCOs.Generic_DropdownList();

                    l.text = SELMELIN.POCOs.Enums.GetEnumDescription(item);
                    l.value = (int)item;
                    list.Add(l);
                }
                return list.ToList();
            }
            catch (Exception er)
            {
                ErrorHandler.ErrorLog(er.Message, "Data:companyManager:Getfavorite", "");
                return null;
            }
        }

        
    }
}

/*
 * Reads and writes master list headers (master_list_header) and their items (master_list_item)
 * through SQLExecute, with a fresh connection per call. The general save methods stamp company and
 * last-change user and time from CurrentProfile.LoginUser. The Introductory methods insert the
 * object as given and let exceptions escape. The other methods log the exception message through
 * ErrorHandler and return 0 or null instead of throwing. Items are soft-deleted, and the item read
 * skips flagged rows.
 */
using Binarytree.Data;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Management
{
    public class MasterListManager
    {
        /// <summary>
        /// Removes the header through SQL.Delete. It returns 1 on success, or 0 after logging when
        /// any exception occurs.
        /// </summary>
        public int DeleteMasterList(MasterList obj)
        {
            try
            {
                using (SQLExecute SQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    SQL.Delete<MasterList>(obj);
                }
                return 1;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:{:DeleteMasterList", "");
                return 0;
            }

        }
        /// <summary>
        /// Returns the upserted header, or null after logging when any exception occurs.
        /// </summary>
        public MasterList SaveMasterItem(MasterList obj)
        {
            try
            {
            using (SQLExecute SQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Company and last-change fields are overwritten on every save, whatever the
                    // caller set.
                    obj.company_id = CurrentProfile.LoginUser.company;
                obj.last_update = DateTime.Now;
                obj.last_user = CurrentProfile.LoginUser.person_id;

                // An id of 0 marks a new header, so the creation stamp is set only here.
                if (obj.id == 0)
                {
                    obj.create_date = DateTime.Now;
                    obj.create_user = CurrentProfile.LoginUser.person_id;
                }
                else
                {

                    // On an update, the stored creation user and date are copied back so the
                    // caller's values cannot replace them. If no row has that id, the object's own
                    // values are kept.
                    var x = SQL.Query<MasterList>("select * from master_list_header where id=" + obj.id).FirstOrDefault();
                    if (x != null) {
                        obj.create_user = x.create_user;
                        obj.create_date = x.create_date;
                    }


                }

                    // The result of UpSert replaces obj, so the caller gets what the library
                    // returns.
                    obj = SQL.UpSert<MasterList>(obj);
                     
                }
                return obj;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:{:DeleteMasterList", "");
                return null;
            }

        }

        /// <summary>
        /// Saves the Back Office Master List. This specific method was created because it was created for the Intro Preset Creation Wizard, which was created on the front-end, to avoid having to do a Company_ID lookup first before saving the MasterList.
        /// </summary>
        public MasterList SaveIntroductoryMasterList(MasterList masterList)
        {
            // Nothing is stamped and no exception is caught here, so the caller must fill company
            // and audit fields and handle failures.
            using (SQLExecute SQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                return SQL.Insert(masterList);
            }
        }
      
        /// <summary>
        /// Like SaveIntroductoryMasterList, this inserts the item as given, with no stamping or
        /// catching.
        /// </summary>
        public MasterListItem SaveIntroductoryMasterListItem(MasterListItem item)
        {
            using (SQLExecute SQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
            {
                return SQL.Insert(item);
            }
        }

        public int DeleteMasterListItem(MasterListItem obj)
        {
            try
            {
                using (SQLExecute SQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // An item in use is never flagged deleted, but Update still writes the
                    // object's other fields, and 1 is still returned.
                    if (!obj.is_used)
                    {
                        obj.is_deleted = true;
                    }
                    SQL.Update(obj);
                }
                return 1;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:{:DeleteMasterListItem", "");
                return 0;
            }

        }
        /// <summary>
        /// Stamps company and last-change fields but never creation fields, then returns the
        /// upserted item. On any exception it returns null after logging.
        /// </summary>
        public MasterListItem SaveMasterListItem(MasterListItem obj)
        {
            try
            {
                using (SQLExecute SQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    obj.company_id = CurrentProfile.LoginUser.company;
                    obj.last_update = DateTime.Now;
                    obj.last_user = CurrentProfile.LoginUser.person_id;

                    obj = SQL.UpSert<MasterListItem>(obj);
                
                    
                }
                return obj;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:{:SaveMasterListItem", "");
                return null;
            }

        }
        /// <summary>
        /// Returns the first header with that id. It returns null when none matches, and also after
        /// logging an exception.
        /// </summary>
        public static MasterList GetMasterList(int id)
        {
            try
            {
                MasterList list = null;
                using (SQLExecute SQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    list = SQL.Query<MasterList>("select * from master_list_header where id = " + id).FirstOrDefault();
                }
                return list;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:{:GetMasterList", "");
                return null;
            }
        }
        public static List<MasterListItem> GetMasterListItemsByMasterListID(int id)
        {
            try
            {
                List<MasterListItem> listItems = null;
                using (SQLExecute SQL = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Leaves out soft-deleted items, so items flagged by DeleteMasterListItem no
                    // longer appear.
                    listItems = SQL.Query<MasterListItem>("select * from master_list_item where master_list_id = " + id + " and is_deleted = false");
                }
                return listItems;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:{:GetMasterList", "");
                return null;
            }
        }
    }
}

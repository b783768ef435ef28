/*
 * Builds the option lists that dropdowns and list screens use for SPIF setup, master lists, task
 * categories and task folders. Some lists are read from database tables through SQLExecute with
 * connection details from ConnectionHelpers, and each call opens and disposes its own connection.
 * Others are built in memory from enum members via Enums.GetEnumDescription, and the task folders
 * come from a fixed set of TaskStatus entries. The methods share no state and can be called in any
 * order. Each one catches any exception, records it through ErrorHandler.ErrorLog with a method
 * label and context text, and returns null, so callers must tell null (failure) apart from an
 * empty list (no rows).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Binarytree.Data.Configuration;
using System.Security.Cryptography;
using Binarytree.Data;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;

namespace SELMELIN.Data
{
    /// <summary>
    /// Lists Managger class
    /// </summary>
    public partial class listManager
    {
        /// <summary>
        /// Load SPIF Families
        /// </summary>
        /// <param name="company_id"></param>
        /// <returns></returns>
        public List<SELMELIN.POCOs.Generic_DropdownList> SPIFFamilies(int company_id)
        {
            // Any failure in connecting, querying or mapping falls into the catch below, which
            // turns it into a null result.
            try
            {
                // The connection lives only for this call, and the using block disposes it on
                // every path, including when the query throws.
                using (var con = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Rows are sorted by code. The code column is read but not copied into the
                    // option, so it only decides the order in which options appear.
                    var sql = string.Format(@"select x.id, 
                                                    x.code, 
                                                    x.description
                                                    from spf_spif_family x   order by code ");

                    // The LINQ projection is deferred, so ToList runs here inside the using block
                    // to build every option before the connection is disposed.
                    return (from o in con.Query<dynamic>(sql)
                            select new SELMELIN.POCOs.Generic_DropdownList
                            {
                                // Each row becomes one option, with the row id as its value and
                                // the description as its visible text. Both are read through
                                // dynamic, so a missing column fails only at run time and lands in
                                // the catch.
                                value = o.id,
                                text = o.description
                            }).ToList();
                }
            }
            catch (Exception ex)
            {

                //Log error in Data Base
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SPIFFamilies", "company_id: " + company_id);

                // The company id appears only in the logged error context. On failure the caller
                // gets null, not an empty list.
                return null;

            }


        }

        /// <summary>
        /// Load SPIF Groups
        /// </summary>
        /// <param name="company_id"></param>
        /// <returns></returns>
        public List<SELMELIN.POCOs.Generic_DropdownList> SPIFGroups(int company_id)
        {
            // Same pattern as SPIFFamilies, reading spf_spif_group instead.
            try
            {
                using (var con = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var sql = string.Format(@"select x.id, 
                                                    x.code, 
                                                    x.description
                                                    from spf_spif_group x   order by code ");

                    // Options are ordered by code, valued by id and labelled by description, as in
                    // the other SPIF tables.
                    return (from o in con.Query<dynamic>(sql)
                            select new SELMELIN.POCOs.Generic_DropdownList
                            {
                                value = o.id,
                                text = o.description
                            }).ToList();
                }
            }
            catch (Exception ex)
            {

                //Log error in Data Base
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SPIFGroups", "company_id: " + company_id);

                // A logged failure returns null, so an empty list here means the table had no
                // rows.
                return null;

            }

        }

        /// <summary>
        /// Load SPIF Scopes
        /// </summary>
        /// <param name="company_id"></param>
        /// <returns></returns>
        public List<SELMELIN.POCOs.Generic_DropdownList> SPIFScopes(int company_id)
        {
            try
            {
                // Reads spf_spif_scope with a connection that is opened and disposed within this
                // call.
                using (var con = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    var sql = string.Format(@"select x.id, 
                                                    x.code, 
                                                    x.description
                                                    from spf_spif_scope x   order by code ");

                    return (from o in con.Query<dynamic>(sql)
                            select new SELMELIN.POCOs.Generic_DropdownList
                            {
                                // The id becomes the value and the description becomes the text,
                                // while code only drives the ordering.
                                value = o.id,
                                text = o.description
                            }).ToList();
                }
            }
            catch (Exception ex)
            {

                //Log error in Data Base
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SPIFScopes", "company_id: " + company_id);

                return null;

            }

        }

        /// <summary>
        /// Load SPIF Types
        /// </summary>
        /// <param name="company_id"></param>
        /// <returns></returns>
        public List<SELMELIN.POCOs.Generic_DropdownList> SPIFTypes(int company_id)
        {
            try
            {
                using (var con = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Reads spf_spif_type in the same id, description and ordered-by-code form as
                    // the other SPIF lookups.
                    var sql = string.Format(@"select x.id, 
                                                    x.code, 
                                                    x.description
                                                    from spf_spif_type x   order by code ");

                    return (from o in con.Query<dynamic>(sql)
                            select new SELMELIN.POCOs.Generic_DropdownList
                            {
                                value = o.id,
                                text = o.description
                            }).ToList();
                }
            }
            catch (Exception ex)
            {

                //Log error in Data Base
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SPIFTypes", "company_id: " + company_id);

                return null;

            }


        }

        /// <summary>
        /// Get list of Target Types
        /// </summary>
        /// <returns></returns>
        public List<SELMELIN.POCOs.Generic_DropdownList> SpifTargetTypes()
        {
            try
            {
                List<SELMELIN.POCOs.Generic_DropdownList> list = new List<Generic_DropdownList>();
                // Enum.GetValues returns the members sorted by their numeric value, not by
                // declaration order. For example, members declared as B = 2 and then A = 1 come
                // out as A first.
                foreach (SELMELIN.POCOs.Enums.SpifTargetType tt in Enum.GetValues(typeof(SELMELIN.POCOs.Enums.SpifTargetType)))
                {
                    Generic_DropdownList item = new Generic_DropdownList();
                    // The text is whatever GetEnumDescription returns for the member. The value is
                    // the member's integer, so a stored selection maps back with a cast to
                    // SpifTargetType.
                    item.text = SELMELIN.POCOs.Enums.GetEnumDescription(tt);
                    item.value = (int)tt;
                    list.Add(item);
                }
                return list;
            }
            catch (Exception ex)
            {

                // Errors are logged under the label GetAllSpifTargetType, so log searches need
                // that label rather than the method's own name.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetAllSpifTargetType", "");

                return null;
            }
        }

        /// <summary>
        /// Get list of Reward Systems
        /// </summary>
        /// <returns></returns>
        public List<SELMELIN.POCOs.Generic_DropdownList> SpifRewardSystems()
        {
            try
            {
                List<SELMELIN.POCOs.Generic_DropdownList> list = new List<Generic_DropdownList>();

                // The empty list created above is replaced by the query result, so a database with
                // no rows still returns an empty list, not null.
                using (var con = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Here the option value comes from the code column, not from an id as in the
                    // SPIF tables. No ORDER BY is given, so the order is whatever the database
                    // returns.
                    var sql = string.Format(@"SELECT
	                                            code as value,
                                                description as text,
                                                comments 
                                                FROM
	                                            public.spf_sys_reward_system;");

                    // The aliases value and text let Query map each row onto Generic_DropdownList
                    // by column name.
                    list = con.Query<Generic_DropdownList>(sql).ToList();
                }
                return list;
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SpifRewardSystems", "");

                return null;
            }
        }

        /// <summary>
        /// Get list of Scale Types
        /// </summary>
        /// <returns></returns>
        public List<SELMELIN.POCOs.Generic_DropdownList> SpifScaleTypes()
        {
            try
            {
                List<SELMELIN.POCOs.Generic_DropdownList> list = new List<Generic_DropdownList>();
                // Scale types come from the SpifScaleType enum in numeric order, with the integer
                // as value and the enum description as text.
                foreach (SELMELIN.POCOs.Enums.SpifScaleType tt in Enum.GetValues(typeof(SELMELIN.POCOs.Enums.SpifScaleType)))
                {
                    Generic_DropdownList item = new Generic_DropdownList();
                    item.text = SELMELIN.POCOs.Enums.GetEnumDescription(tt);
                    item.value = (int)tt;
                    list.Add(item);
                }
                return list;
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SpifScaleTypes", "");

                return null;
            }
        }


        /// <summary>
        /// Get list of Reward Types
        /// </summary>
        /// <returns></returns>
        public List<SELMELIN.POCOs.Generic_DropdownList> SpifRewardTypes()
        {
            try
            {
                List<SELMELIN.POCOs.Generic_DropdownList> list = new List<Generic_DropdownList>();
                // Reward types follow the same enum-driven approach, so adding a SpifRewardType
                // member adds an option with no database change.
                foreach (SELMELIN.POCOs.Enums.SpifRewardType tt in Enum.GetValues(typeof(SELMELIN.POCOs.Enums.SpifRewardType)))
                {
                    Generic_DropdownList item = new Generic_DropdownList();
                    item.text = SELMELIN.POCOs.Enums.GetEnumDescription(tt);
                    item.value = (int)tt;
                    list.Add(item);
                }
                return list;
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SpifRewardTypes", "");

                return null;
            }
        }

        /// <summary>
        /// Get master lists by company id
        /// </summary>
        /// <param name="company_id"></param>
        /// <returns></returns>
        public List<Generic_ListItem> GetMasterListsDescription(int company_id)
        {
            try
            {
                // Only headers of the given company are listed. The description joins code and
                // title with the SQL || operator, so code MLA and title Regions give "MLA -
                // Regions". If either column is null, standard SQL concatenation makes the whole
                // description null.
                string sql = string.Format(@"select id,code||' - '||title as description from master_list_header where company_id={0};",company_id);

                using (var ctx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The query result is returned straight from inside the using block, with no
                    // ordering applied.
                    return ctx.Query<Generic_ListItem>(sql);
                }
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetMasterListsDescription", "company_id: " + company_id);

                return null;
            }
        }


        /// <summary>
        /// Get master list data by masterListId
        /// </summary>
        /// <param name="masterListId"></param>
        /// <returns></returns>
        public List<Generic_DropdownList> GetMasterListDataById(int masterListId,int company_id)
        {
            try
            {
                // Items must match both the master list id and the company, so a list id that
                // belongs to another company yields an empty result. The value is the item id, and
                // the text uses the same code - title form.
                string sql = string.Format(@"select id as value, code||' - '||title as text from master_list_item where master_list_id={0} and company_id={1} ;",masterListId,company_id);

                using (var ctx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return ctx.Query<Generic_DropdownList>(sql);
                }
            }
            catch (Exception ex)
            {

                // Only masterListId goes into the error context; company_id is not logged here.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetMasterListDataById", "masterListId: " + masterListId);

                return null;
            }
        }


        /// <summary>
        /// Search Task Categories
        /// </summary>
        /// <returns></returns>
        public List<POCOs.Generic_DropdownList> SearchTaskCategories(int companyID)
        {

            try
            {
                // Soft-deleted categories (is_deleted true) are excluded, and only rows of the
                // given company are returned, in database order.
                string sql = string.Format(@"select id as value,description as text from task_action_category where is_deleted=false AND company_id={0};",companyID);

                using (var ctx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return ctx.Query<Generic_DropdownList>(sql);
                }
            }
            catch (Exception ex)
            {

                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:SearchTaskCategories", "companyID: "+companyID);
                return null;
            }
        }

        /// <summary>
        /// Get task boards
        /// </summary>
        /// <returns></returns>
        public List<SELMELIN.POCOs.Generic_ListItem> GetTaskFolders()
        {
            try
            {
                // Built in memory with no database call: seven folders in a fixed order, ids taken
                // from TaskStatus, labels hard-coded in upper case and code left empty.
                var boards = new List<SELMELIN.POCOs.Generic_ListItem>()
                {
                    new SELMELIN.POCOs.Generic_ListItem{id=(int)SELMELIN.POCOs.Enums.TaskStatus.Draft,description="DRAFT",code=""},
                    new SELMELIN.POCOs.Generic_ListItem{id=(int)SELMELIN.POCOs.Enums.TaskStatus.Assigned,description="ASSIGNED",code=""},
                    new SELMELIN.POCOs.Generic_ListItem{id=(int)SELMELIN.POCOs.Enums.TaskStatus.InProgress,description="IN PROGRESS",code=""},
                    new SELMELIN.POCOs.Generic_ListItem{id=(int)SELMELIN.POCOs.Enums.TaskStatus.Cancelled,description="CANCELLED",code=""},
                    new SELMELIN.POCOs.Generic_ListItem{id=(int)SELMELIN.POCOs.Enums.TaskStatus.NotDoable,description="NOT DOABLE",code=""},
                    new SELMELIN.POCOs.Generic_ListItem{id=(int)SELMELIN.POCOs.Enums.TaskStatus.PendingReview,description="PENDING REVIEW",code=""},
                    new SELMELIN.POCOs.Generic_ListItem{id=(int)SELMELIN.POCOs.Enums.TaskStatus.Resolved,description="RESOLVED",code=""}
                };

                // ToList copies the freshly built list, so each call hands back its own instance
                // and one caller's changes never reach another.
                return boards.ToList();

            }
            catch (Exception ex)
            {
                // Keeps the same log-and-return-null contract as the other methods, with no
                // context text.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:GetTaskFolders", "");

                return null;
            }
        }

        

    }
}

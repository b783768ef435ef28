/*
 * Builds Excel workbooks of task actions for download, and returns stored material file bytes.
 * Each export builds a SQL WHERE text scoped to the login's company and loads action rows through
 * taskBuildRepo. It then derives task rows from those action rows and passes both sets to
 * ExcelReport as two named sheets. Any exception is logged through ErrorHandler and turned into a
 * fallback workbook, so the export methods return bytes instead of throwing.
 */
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Repositories;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Tasks;
using SELMELIN.Utilities.Reporting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Services
{
    public partial class MyTasksActionService
    {
        /// <summary>
        /// Picks a store filter from storeID and the login, exports one action's actions and tasks
        /// for that scope, and returns the workbook bytes.
        /// </summary>
        public byte[] GetExportFileFromSpecificActionFP(LoginInfo LoginUser, int TaskActionID, int storeID = 0)
        {
            try
            {
                string Where = string.Empty;
                bool hasWholeStores = false;
                var storeFilter = new List<int>();
                // A storeID of -2 asks for every store that PersonManager.getWholeStores returns
                // for this person and company. If that call returns null, storeFilter stays an
                // empty list.
                if (storeID == -2)
                {
                    hasWholeStores = true;
                    var PManager = new PersonManager(this.db);
                    List<CompanyStore> cStore = PManager.getWholeStores(LoginUser.person_id, LoginUser.company);
                    if (cStore != null)
                    {
                        storeFilter = cStore.Select(s => s.store_id).ToList();
                    }

                }

                // The checks run in order and the first match wins: the -2 store list, then an
                // explicit storeID, then the login's own store, then company-wide. For example,
                // storeID 0 with LoginUser.store 5 filters on store 5, while storeID 7 overrides
                // the login's store.
                if (hasWholeStores)
                {
                    Where = string.Format("WHERE ( header.company_id = {0} AND header.task_action_id = {1} AND \"StoreID\" in ({2}) )", LoginUser.company, TaskActionID.ToString(), string.Join(",", storeFilter));

                }
                else if (storeID > 0)
                {
                    Where = string.Format("WHERE ( header.company_id = {0} AND header.task_action_id = {1} AND \"StoreID\"= {2} )", LoginUser.company, TaskActionID.ToString(), storeID);
                }
                else if (LoginUser.store > 0)
                {
                    Where = string.Format("WHERE ( header.company_id = {0} AND header.task_action_id = {1} AND \"StoreID\"= {2} )", LoginUser.company, TaskActionID.ToString(), LoginUser.store);
                }
                else
                {
                    Where = string.Format("WHERE ( header.company_id = {0} AND header.task_action_id = {1} )", LoginUser.company, TaskActionID.ToString());
                }


                var DataQuery = this.taskBuildRepo.LoadActionsForExcel(Where);
                
                byte[] FilesQuery;

                // Checks -2 again so the task loader gets the whole list of store ids rather than
                // a single store.
                if (storeID == -2)
                {
                    var taskDataQuery = this.taskBuildRepo.LoadTaskActionsForExcel(DataQuery, storeFilter);

                    // The keys are the sheet names, and they are added in this order. Each tuple
                    // holds the row data, an empty string list and the row type for that sheet.
                    var items = new Dictionary<string, Tuple<Object, List<string>, Type>>();
                    items.Add("Actions With Store Data", new Tuple<Object, List<string>, Type>(DataQuery, new List<string>(), typeof(SELMELIN.POCOs.ActionStoreExcel)));
                    items.Add("Tasks", new Tuple<Object, List<string>, Type>(taskDataQuery, new List<string>(), typeof(SELMELIN.POCOs.Tasks.TaskStoreActionExcel)));
                    FilesQuery = (new ExcelReport<ActionFullExcel>()).ExportExcelWithMultipleSheets(items, true);

                }
                else
                {
                    // Uses the explicit store when it is positive, otherwise the login's store.
                    // For example, storeID 0 with LoginUser.store 0 passes 0.
                    var taskDataQuery = this.taskBuildRepo.LoadTaskActionsForExcel(DataQuery, storeID > 0 ? storeID : LoginUser.store);

                    var items = new Dictionary<string, Tuple<Object, List<string>, Type>>();
                    items.Add("Actions With Store Data", new Tuple<Object, List<string>, Type>(DataQuery, new List<string>(), typeof(SELMELIN.POCOs.ActionStoreExcel)));
                    items.Add("Tasks", new Tuple<Object, List<string>, Type>(taskDataQuery, new List<string>(), typeof(SELMELIN.POCOs.Tasks.TaskStoreActionExcel)));
                    FilesQuery = (new ExcelReport<ActionFullExcel>()).ExportExcelWithMultipleSheets(items, true);


                }
                return FilesQuery;
            }
            catch (Exception ex)
            {
                // Logs the message, then returns a workbook with an empty "Error" sheet so the
                // caller still gets file bytes.
                ErrorHandler.ErrorLog(ex.Message, "Data:MyTasksActionService:exportXLs", "");

                var rep = new ExcelReport<int>();

                return rep.ExportExcel(new List<int>(), "Error");
            }
        }


        /// <summary>
        /// Same two-sheet export, but the WHERE limits rows only by company and action, and the
        /// storeID argument is never read.
        /// </summary>
        public byte[] GetExportFileFromSpecificActionFPBackEnd(LoginInfo LoginUser, int TaskActionID, int storeID = 0)
        {
            try
            {
                string Where = string.Format("WHERE ( header.company_id = {0} AND header.task_action_id = {1} )", LoginUser.company, TaskActionID.ToString());

                var DataQuery = this.taskBuildRepo.LoadActionsForExcel(Where);

                // Passes 0 as the store, the same value the other export passes when neither
                // storeID nor the login has a store.
                var taskDataQuery = this.taskBuildRepo.LoadTaskActionsForExcel(DataQuery, 0);

                var items = new Dictionary<string, Tuple<Object, List<string>, Type>>();
                items.Add("Actions With Store Data", new Tuple<Object, List<string>, Type>(DataQuery, new List<string>(), typeof(SELMELIN.POCOs.ActionStoreExcel)));
                items.Add("Tasks", new Tuple<Object, List<string>, Type>(taskDataQuery, new List<string>(), typeof(SELMELIN.POCOs.Tasks.TaskStoreActionExcel)));
                return (new ExcelReport<ActionFullExcel>()).ExportExcelWithMultipleSheets(items, true);
                
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyTasksActionService:exportXLs", "");

                var rep = new ExcelReport<int>();

                return rep.ExportExcel(new List<int>(), "Error");
            }
        }




        /// <summary>
        /// Returns the stored bytes for one material file record. If the repository throws, it logs
        /// and returns null rather than a fallback workbook.
        /// </summary>
        public byte[] getMaterialFileByRecordID(int recordId)
        {
            try
            {
                return taskMaterialFileRepo.ReturnFileData(recordId);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MyTasksActionService:exportXLSFromActionFullData", string.Empty);
                return null;
                
            }
            
        }



        /// <summary>
        /// Exports the actions and tasks that match the caller's grid filters, limited to the
        /// login's company.
        /// </summary>
        public byte[] exportXls(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                // Sorts by "code" unless a sort field is given. Only a sortOrder equal to "DESC",
                // in any letter case, gives descending order; any other value gives ascending.
                var sortNodes = new List<Binarytree.Data.Extenders.SortNode>(){
                    new Binarytree.Data.Extenders.SortNode() { key = "code", order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.desc : dbSortDirection.asc }
                };
                if (Paging.sortField.ToString().Trim().Length > 0)
                {
                    sortNodes = new List<Binarytree.Data.Extenders.SortNode>() {
                        new Binarytree.Data.Extenders.SortNode() { key = Paging.sortField, order = Paging.sortOrder.ToUpper() == "DESC" ? dbSortDirection.desc : dbSortDirection.asc }
                    };
                }

                // Adds the company filter to the caller's own Paging.filter list, so the WHERE
                // built below always includes it.
                Paging.filter.Add(new FilterNode(LoginUser.company.ToString(), "company_id", "equals", ""));

                // int.Parse throws on non-numeric paging text, which sends control to the catch
                // below. A totalPages of zero or less becomes 1.
                var paging = new Binarytree.Data.Extenders.PagingExtender()
                {
                    totalPages = int.Parse(Paging.totalPages) > 0 ? int.Parse(Paging.totalPages) : 1,
                    totalRows = int.Parse(Paging.totalRows),
                    pageIndex = int.Parse(Paging.pageIndex),
                    pageSize = 0,
                    filter = Paging.filter.Select(f => new Binarytree.Data.Extenders.FilterNode() { key = f.key, mark = f.mark, value = f.value }).ToList(),
                    sort = sortNodes,
                    quickFilter = new List<Binarytree.Data.Extenders.FilterNode>()
                };
                // Builds the WHERE from Paging, which now includes the company filter added above.
                string Where = ConstructWhereForExcelFilters(Paging);

                var DataQuery = this.taskBuildRepo.LoadActionsForExcel(Where);
                // Uses the overload without a store argument, so task rows are derived from the
                // filtered action rows alone.
                var taskDataQuery = this.taskBuildRepo.LoadTaskActionsForExcel(DataQuery);

                var items = new Dictionary<string, Tuple<Object, List<string>, Type>>();
                items.Add("Actions With Store Data", new Tuple<Object, List<string>, Type>(DataQuery, new List<string>(), typeof(SELMELIN.POCOs.ActionStoreExcel)));
                items.Add("Tasks", new Tuple<Object, List<string>, Type>(taskDataQuery, new List<string>(), typeof(SELMELIN.POCOs.Tasks.TaskStoreActionExcel)));
                return (new ExcelReport<ActionFullExcel>()).ExportExcelWithMultipleSheets(items, true);
            }
            catch (Exception ex)
            {
                // Uses the same log source text as the single-action exports, so log entries do
                // not show which export failed.
                ErrorHandler.ErrorLog(ex.Message, "Data:MyTasksActionService:exportXLs", "");

                var rep = new ExcelReport<int>();

                return rep.ExportExcel(new List<int>(), "Error");
            }
        }


    }
}

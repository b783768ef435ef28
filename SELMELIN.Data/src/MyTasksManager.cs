/*
 * Saves and loads task actions, the approval records people attach to them, and task action
 * categories. It goes through SQLExecute, with a connection from ConnectionHelpers opened for each
 * call. Reads build a PagingExtender of "equals" filters, usually including company_id, and let
 * GetExtender turn it into the query. Writes stamp the company and audit fields, then UpSert the
 * object and return what the store gives back. ChangeTaskBuildStatus loads a header, sets the new
 * status, saves it and compares the stored status with the target; ApproveTask first records an
 * approval row and only then moves the header to Published. Most methods log failures through
 * ErrorHandler and return null (false for the delete) instead of throwing, so callers must test
 * the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using Binarytree.Data;
using Binarytree.Data.Extenders;
using Binarytree.Data.Enums;
using SELMELIN.POCOs;
using SELMELIN.Data;
using SELMELIN.Utilities;
using SELMELIN.Data.Data_Helpers;
using log4net;
using static SELMELIN.POCOs.Enums;
using Dapper;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Tasks;

namespace SELMELIN.Data
{
    /// <summary>
    /// Has no fields. Each database call opens and disposes its own connection inside a using
    /// block, so instances can be created freely and the methods called in any order.
    /// </summary>
    public class MyTasksManager
    {

        /// <summary>
        /// A task_action_id of 0 marks a new record, so create_date and create_user are set only
        /// then. company_id, last_update and last_user are overwritten on every save. The passed
        /// object is changed before saving, so the caller keeps these stamps even when the save
        /// fails and null is returned.
        /// </summary>
        public TaskAction SaveTaskAction(TaskAction header, int personID, int companyID)
        {
            try
            {
                if (header.task_action_id == 0)
                {
                    header.create_date = DateTime.Now;
                    header.create_user = personID;
                }
                header.company_id = companyID;
                header.last_update = DateTime.Now;
                header.last_user = personID;

                // The connection lives only for this UpSert. The returned object is where
                // ChangeTaskBuildStatus reads the stored status from.
                using (var dbx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return dbx.UpSert(header);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Management:MyTasksManager:SaveTaskBuildHeader");
                return null;
            }
        }
        /// <summary>
        /// approval_date is filled only for a new record (record_id 0), keeping the date of an
        /// existing one. company_id is overwritten with the given company on every save.
        /// </summary>
        public TaskActionHeaderPersonApproval SaveTaskBuildHeaderPersonApproval(TaskActionHeaderPersonApproval data, int personID, int companyID)
        {
            try
            {
                if (data.record_id == 0)
                {
                    data.approval_date = DateTime.Now;
                }

                data.company_id = companyID;
                using (var dbx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return dbx.UpSert(data);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Management:MyTasksManager:SaveTaskBuildHeaderPersonApproval");
                return null;
            }
        }
        /// <summary>
        /// With the default companyID of 0 the company filter is left out and the lookup matches
        /// task_action_id in any company; otherwise both filters must match. The true flag asks
        /// Select for one record, not a list, which matches how the result is typed here.
        /// </summary>
        public TaskAction GetTaskBuildHeader(int headerID, int companyID = 0)
        {
            try
            {
                PagingExtender pagingExt = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> {
                        new FilterNode {
                            key = "task_action_id",
                            mark = "equals",
                            value = headerID.ToString()
                        }
                    },
                    quickFilter = new List<FilterNode>()
                };

                // Zero means no company restriction. ChangeTaskBuildStatus rejects companyID below
                // 1 first, so its lookups are always scoped to a company.
                if (companyID != 0)
                {
                    pagingExt.filter.Add(new FilterNode
                    {
                        key = "company_id",
                        mark = "equals",
                        value = companyID.ToString()
                    });
                }

                using (var dbx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return dbx.Select<TaskAction>(pagingExt.GetExtender<TaskAction>(), true);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Management:MyTasksManager:GetTaskBuildHeader");
                return null;
            }
        }

        /// <summary>
        /// Returns one company's approval view rows sorted by task_action_id ascending. The false
        /// flag asks Select for a list.
        /// </summary>
        public List<TaskActionHeaderApprovalView> GetTaskApprovalHeaders(int companyID)
        {
            try
            {
                var Items = new List<TaskActionHeaderApprovalView>();
                PagingExtender pagingExt = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    sort = new List<SortNode> {
                        new SortNode {
                            key = "task_action_id",
                            order = dbSortDirection.ASC
                        }
                    },
                    filter = new List<FilterNode> {
                        new FilterNode {
                            key = "company_id",
                            mark = "equals",
                            value = companyID.ToString()
                        }
                    },
                    quickFilter = new List<FilterNode>()
                };

                using (var dbx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    Items = dbx.Select<TaskActionHeaderApprovalView>(pagingExt.GetExtender<TaskActionHeaderApprovalView>(), false);
                }
                return Items;
            }
            catch (Exception ex)
            {
                // The company id is logged as extra context so a failure can be tied to the
                // company it concerned.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Management:MyTasksManager:GetTaskApprovalHeaders", "CompanyID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// The result reports what the stored record says, not what was asked. Example with
        /// previous status PendingApproval and target Published: if the save returns Published, it
        /// succeeds with no messages. If the save returns PendingApproval, it fails with "Status
        /// not Changed". Any third value fails with "Status changed from PendingApproval to" that
        /// value.
        /// </summary>
        public RequestStatusChangeResult ChangeTaskBuildStatus(int headerID, int companyID, TaskActionStatus targetStatus, int personID = 0)
        {
            try
            {
                // The argument checks throw inside the try, so they are logged and turned into a
                // null result instead of reaching the caller.
                if (headerID < 1)
                {
                    throw new ArgumentException("headerID must be greater than 0");
                }
                if (companyID < 1)
                {
                    throw new ArgumentException("companyID must be greater than 0");
                }

                // When no header matches, or the save returns null, reading status throws into the
                // catch and the caller gets null. ApproveTask checks for that null.
                TaskAction header = GetTaskBuildHeader(headerID, companyID);

                // The old status is kept before it is overwritten so the outcome messages can tell
                // "unchanged" apart from "changed to something else".
                int previousStatus = header.status;
                header.status = (int)targetStatus;

                header = SaveTaskAction(header, personID, companyID);

                if (header.status == (int)targetStatus)
                {
                    return new RequestStatusChangeResult
                    {
                        requestSuccess = true,
                        resultStatus = header.status,
                        messages = new List<string>()
                    };
                }
                else
                {
                    if (header.status == previousStatus)
                    {
                        return new RequestStatusChangeResult
                        {
                            requestSuccess = false,
                            resultStatus = header.status,
                            messages = new List<string> { "Status not Changed" }
                        };
                    }
                    else
                    {
                        return new RequestStatusChangeResult
                        {
                            requestSuccess = false,
                            resultStatus = header.status,
                            messages = new List<string> { "Status changed from " + ((TaskActionStatus)previousStatus).ToString() + " to " + ((TaskActionStatus)header.status).ToString() }
                        };
                    }
                }

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Management:MyTasksManager:ChangeTaskBuildStatus", "headerID: " + headerID + " |CompanyID" + companyID + " |TargetStatus" + targetStatus.ToString());
                return null;
            }
        }

        /// <summary>
        /// Moves a header to PendingApproval, passing personID through so the save stamps last_user
        /// with it.
        /// </summary>
        public RequestStatusChangeResult RequestApproval(int headerID, int personID, int companyID)
        {
            return ChangeTaskBuildStatus(headerID, companyID, TaskActionStatus.PendingApproval, personID);
        }

        /// <summary>
        /// Stores an Approved entry for the person first, then publishes the header. The status
        /// result is mapped to an ApprovalActionResponse: "Approval Confirmed" replaces the
        /// messages on success, and failure messages pass through unchanged.
        /// </summary>
        public ApprovalActionResponse ApproveTask(int taskActionID, int personID, int companyID)
        {
            TaskActionHeaderPersonApproval approvalEntry = new TaskActionHeaderPersonApproval()
            {
                approval_result = (int)Data_POCOS.MyTasks.ApprovalResult.Approved,
                approval_date = DateTime.Now,
                rejection_comment = "",
                task_action_id = taskActionID,
                approval_user = personID,
                company_id = companyID
            };

            approvalEntry = SaveTaskBuildHeaderPersonApproval(approvalEntry, personID, companyID);

            // A positive record_id is taken as proof that the approval row was stored. The header
            // is only moved to Published after that.
            if (approvalEntry.record_id > 0)
            {
                RequestStatusChangeResult requestStatus = ChangeTaskBuildStatus(taskActionID, companyID, TaskActionStatus.Published, personID);
                // requestStatus is null when ChangeTaskBuildStatus failed; that is reported as a
                // failed approval.
                if (requestStatus == null)
                {
                    return new ApprovalActionResponse
                    {
                        requestSuccess = false,
                        messages = new List<string> { "Status not Changed" }
                    };
                }
                if (requestStatus.requestSuccess)
                {
                    return new ApprovalActionResponse
                    {
                        requestSuccess = true,
                        resultStatus = requestStatus.resultStatus,
                        messages = new List<string> { "Approval Confirmed" }
                    };
                }
                else
                {
                    return new ApprovalActionResponse
                    {
                        requestSuccess = false,
                        resultStatus = requestStatus.resultStatus,
                        messages = requestStatus.messages,
                    };
                }
            }
            else
            {
                return new ApprovalActionResponse
                {
                    requestSuccess = false,
                    messages = new List<string> { "Failed to register approval" }
                };
            }
        }



        /// <summary>
        /// Inserts a new category (id below 1), or updates one only when the lookup by company and id
        /// finds exactly that same id, so a row with this id in another company is not saved over.
        /// Returns null when the rule blocks the save or on error.
        /// </summary>
        public TaskActionCategory AddUpdateTaskActionCategory(int currentUser, int companyID, TaskActionCategory cdep)
        {
            try
            {
                // Ids below 1 mean a new category, and only then are the create fields set.
                // last_user, last_update and company_id are set on every call before the lookup,
                // so the passed object carries them even when the save is refused.
                if (cdep.id < 1)
                {
                    cdep.create_date = DateTime.Now;
                    cdep.create_user = currentUser;
                }
                cdep.last_user = currentUser;
                cdep.last_update = DateTime.Now;
                cdep.company_id = companyID;

                // Looks up the row with this id in this company. For a new category the id filter
                // uses the id itself (for example 0), so the lookup normally finds nothing.
                PagingExtender pagingExt = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<Binarytree.Data.Extenders.FilterNode> {
                        new FilterNode {
                            key = "company_id",
                            mark = "equals",
                            value = companyID.ToString()
                        },
                        new FilterNode {
                            key = "id",
                            mark = "equals",
                            value = cdep.id.ToString()
                        }
                    },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (var dbx = new Binarytree.Data.SQLExecute(SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo()))
                {
                    List<TaskActionCategory> TaskActionCategoryOld = dbx.Select<TaskActionCategory>(pagingExt.GetExtender<TaskActionCategory>(), false);
                    // Worked cases: id 0 with no row found inserts. Id 5 with one row of id 5 in
                    // this company updates. Id 5 with no row in this company returns null, and so
                    // does a new id whose lookup finds rows.
                    if ((cdep.id < 1 && TaskActionCategoryOld.Count == 0) || (TaskActionCategoryOld.Count == 1 && cdep.id == TaskActionCategoryOld[0].id))
                    {
                        return dbx.UpSert(cdep);
                    }
                    return null;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateTaskActionCategory");
                return null;
            }
        }
        /// <summary>
        /// Saves each category in order and keeps only those that came back saved. The result can
        /// be shorter than the input and does not show which entries were dropped. A null list ends
        /// in the catch and returns null.
        /// </summary>
        public List<TaskActionCategory> AddUpdateTaskActionCategories(int currentUser, int companyID, List<TaskActionCategory> cdeps)
        {
            try
            {
                var Items = new List<TaskActionCategory>();
                foreach (TaskActionCategory cdep in cdeps)
                {
                    TaskActionCategory it = AddUpdateTaskActionCategory(currentUser, companyID, cdep);
                    if (it != null)
                    {
                        Items.Add(it);
                    }
                }
                return Items;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateTaskActionCategories");
                return null;
            }
        }

        /// <summary>
        /// Soft delete: sets is_deleted instead of removing the row. Only a row of the signed-in
        /// user's company is marked, and it returns true only when a row matched.
        /// </summary>
        public Boolean DeleteTaskActionCategory(TaskActionCategory cdep)
        {
            try
            {
                // The id and the signed-in user's company are passed as parameters.
                var delQuery = @"UPDATE task_action_category
                                                    SET is_deleted = 'true'
                                                    where id = @id and company_id = @company_id";
                // The using block disposes the connection. Dapper's Execute returns the affected
                // row count, which is compared with zero. The company value comes from
                // CurrentProfile, not from cdep.company_id, so the category's own company field
                // has no effect here.
                using (var conn = SELMELIN.Data.Data_Helpers.ConnectionHelpers.GetConnectionInfo().Connection)
                {
                    return conn.Execute(delQuery, new { cdep.id, company_id = CurrentProfile.LoginUser.company }) > 0;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:DeleteTaskActionCategory");
                return false;
            }
        }

        /// <summary>
        /// Returns one company's GKApprovalsView rows as a list, with no sort order set.
        /// </summary>
        public List<GKApprovalsView> GetApprovalDetails(int companyID)
        {
            try
            {
                PagingExtender pagingExt = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode> {
                        new FilterNode {
                            key = "company_id",
                            mark = "equals",
                            value = companyID.ToString()
                        }
                    },
                    quickFilter = new List<FilterNode>()
                };

                using (var dbx = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return dbx.Select<GKApprovalsView>(pagingExt.GetExtender<GKApprovalsView>(), false);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Management:MyTasksManager:GetApprovalDetails", "CompanyID: " + companyID);
                return null;
            }
        }
    }

    /// <summary>
    /// Outcome of ChangeTaskBuildStatus. requestSuccess is true only when the stored status equals
    /// the target, and resultStatus holds the stored status as an int. messages is empty on success
    /// and holds one explanation otherwise.
    /// </summary>
    public class RequestStatusChangeResult
    {
        public Boolean requestSuccess { get; set; }
        public List<String> messages { get; set; }
        public int resultStatus { get; set; }

    }

    /// <summary>
    /// Outcome of ApproveTask. resultStatus stays at 0 when the approval row could not be stored or
    /// the status change returned null.
    /// </summary>
    public class ApprovalActionResponse
    {
        public Boolean requestSuccess { get; set; }
        public List<String> messages { get; set; }
        public int resultStatus { get; set; }
        public string reason_rejected { get; set; }
    }
}

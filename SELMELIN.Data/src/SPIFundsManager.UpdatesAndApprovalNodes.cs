/*
 * Handles the data side of a SPIF's life cycle: cancelling it, moving it to finalization, changing
 * its dates with an audit log entry, running the publish function, and setting up and reading its
 * approval entries from a company chart. Each method opens its own SQLExecute connection for the
 * call and disposes it with a using block. Each method catches every exception, writes it to
 * ErrorHandler with a method tag, and returns false, null or a failed SpifDateChangeResult instead
 * of throwing. The date change runs UpdateSPIFHeader, then UpdateSPIFLog to validate and log, then
 * the header upsert. For approvals, InitializeApprovalPlaceholders writes the per-person entries,
 * GetCompanyChartNodeByPhase maps a phase to a chart depth, and GetSPIFPersonApprovalByNode reads
 * those entries back.
 */
using Binarytree.Data;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Repositories;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Spif;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Dynamic;
using System.Web;


namespace SELMELIN.Data
{
    public partial class SPIFundsManager
    {
        /// <summary>
        /// This method is specifically use to cancel a SPIF. If a reason is specified, we need to add
        /// it to the log.
        /// </summary>
        /// <param name="spif">SPIF's global IDs</param>
        /// <param name="personID">User's who made the action</param>
        /// <param name="reason">Reason of the cancellation</param>
        /// <returns></returns>
        public bool CancelSPIF(SELMELIN.POCOs.SPIFHeader spif, int personID = 0, string reason = "" )
        {
            // The passed header is changed in place before saving, so the caller's object shows
            // Cancelled even when the update fails and false comes back. A personID of zero or
            // less leaves last_user as it was, and an empty reason keeps any existing
            // reason_finished.
            try
            {
                spif.status = (int)Enums.SPIFStatusDescr.Cancelled;
                spif.last_update = DateTime.Now;
                if(personID > 0 ) { spif.last_user = personID; }
                if (!string.IsNullOrEmpty(reason)) { spif.reason_finished = reason; }
                // Cancelling raises the recalculate flag, as the date-change path does.
                // UpdateToFinalizationStatus does not set it.
                spif.recalculate = true;
                using (var executer = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // Success means Update returned a non-null object. Any exception goes to the
                    // catch and yields false.
                    return executer.Update(spif) != null ;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:CloseSPIF", "SpifID: " + spif.spif_id.ToString());
                return false;
            }
        }

        /// <summary>
        /// This method is to update specific fields in Spif
        /// </summary>
        /// <param name="data">Model with the new data</param>
        /// <param name="companyID">company for the spif ID</param>
        /// <returns></returns>
        public bool UpdateSpifFields(SELMELIN.POCOs.SPIFUpdateFieldsDTO data, int companyID)
        {
            // Only one date is applied per call. The checks run start, then end, then finalize, so
            // when several are set only the first present one is copied. When none is set, the
            // header is written back unchanged. Unlike UpdateSPIFLog, this method checks no order
            // between the dates.
            try
            {
                // The header is loaded first, so its other fields go back to the database with the
                // values just read. A failed lookup that throws ends in the catch and returns
                // false.
                SELMELIN.POCOs.SPIFHeader spif = GetSPIFHeader(data.spif_id, companyID);

                if (data.new_start_date.HasValue)
                {
                    spif.start_date = data.new_start_date.Value;
                }
                else if (data.new_end_date.HasValue)
                {
                    spif.end_date = data.new_end_date.Value;

                }
                else if (data.new_finalize_date.HasValue)
                {
                    spif.finalize_date = data.new_finalize_date.Value;
                }
                using (var executer = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The result counts as success only when UpSert returns a non-null object.
                    return executer.UpSert<SELMELIN.POCOs.SPIFHeader>(spif) != null;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:UpdateSpifFields", "CompanyID: " + companyID.ToString());
                return false;
            }
        }

        /// <summary>
        /// This method is used to Create a SPIF LOG entry based in the Change date request.
        /// In this method a series of validations are do it, the SPIF Changes not have any status
        /// just are stored in the log. And after the Supervisor approval, will be executed and will
        /// be stored in the SPIFHeaders part of the data.
        /// The validations do it in this method, allow to change dates only backwards not forward only in
        /// ChangeStatus cases this will be allowed.
        /// </summary>
        /// <param name="spif_dates_log"></param>
        /// <param name="spif_header"></param>
        /// <returns></returns>
        public SpifDateChangeResult UpdateSPIFLog(SELMELIN.POCOs.SPIFDatesChangeLog spif_dates_log, SELMELIN.POCOs.SPIFHeader spif_header)
        {
            // Validation collects every failing rule before it returns, so the caller gets all
            // messages at once rather than only the first.
            try
            {
                SpifDateChangeResult result = new SpifDateChangeResult();
                #region validations

                if (string.IsNullOrWhiteSpace(spif_dates_log.change_dates_reason))
                {
                    result.response = false;
                    result.error_message.Add("Change Dates Reason is mandatory");
                }

                // A missing date and DateTime.MinValue both count as not provided. All three dates
                // are required, so the comparisons in the else branch run only when every one is
                // present.
                if (!spif_dates_log.new_start_date.HasValue || spif_dates_log.new_start_date == DateTime.MinValue ||
                    !spif_dates_log.new_end_date.HasValue || spif_dates_log.new_end_date == DateTime.MinValue ||
                    !spif_dates_log.new_finalize_date.HasValue || spif_dates_log.new_finalize_date == DateTime.MinValue)
                {
                    result.response = false;
                    result.error_message.Add("Date fields is mandatory");
                }
                else
                {
                    // These comparisons use only the Date part, so times of day are ignored. Start
                    // must be at least one day before end, end may fall on the finalize day, and
                    // start must be at least one day before finalize. Example: a start and an end
                    // on the same day fail the first rule, even when the end time is later.
                    if (spif_dates_log.new_start_date.Value.Date >= spif_dates_log.new_end_date.Value.Date)
                    {
                        result.response = false;
                        result.error_message.Add("Start date cannot be after or equal to end date");
                    }
                    if (spif_dates_log.new_end_date.Value.Date > spif_dates_log.new_finalize_date.Value.Date)
                    {
                        result.response = false;
                        result.error_message.Add("End date cannot be after from finalization date");
                    }
                    if (spif_dates_log.new_start_date.Value.Date >= spif_dates_log.new_finalize_date.Value.Date)
                    {
                        result.response = false;
                        result.error_message.Add("Start date cannot be after finalization date");
                    }
                }

                // Any message means failure, and the log entry is not written.
                if(result.error_message.Count > 0){ return result; }

                #endregion validations
                // next_status compares full date-times with the current time. End before now and
                // finalize after now gives PendingFinalization. Both after now gives Published,
                // and both before now gives Closed. Example: an end that has passed and a finalize
                // next week give PendingFinalization. If no rule matches, for instance a date
                // equal to the moment checked, next_status keeps whatever the caller set.
                if (spif_dates_log.new_finalize_date > DateTime.Now &&
                  spif_dates_log.new_end_date < DateTime.Now)
                {
                    //En Finalizacion
                    spif_dates_log.next_status = (int)Enums.SPIFStatusDescr.PendingFinalization;
                }
                else if (spif_dates_log.new_finalize_date > DateTime.Now &&
                    spif_dates_log.new_end_date > DateTime.Now)
                {
                    //En Curso
                    spif_dates_log.next_status = (int)Enums.SPIFStatusDescr.Published;

                }
                else if (spif_dates_log.new_finalize_date < DateTime.Now &&
                    spif_dates_log.new_end_date < DateTime.Now)
                {
                    //Finalizado
                    spif_dates_log.next_status = (int)Enums.SPIFStatusDescr.Closed;

                }
                

                #region maintenance
                // The previous_* fields are read from the header as passed in, so it must still
                // hold the old dates and status. UpdateSPIFHeader calls this before it applies the
                // new dates for that reason.
                spif_dates_log.create_date = DateTime.Now;
                spif_dates_log.previous_start_date = spif_header.start_date;
                spif_dates_log.previous_end_date = spif_header.end_date;
                spif_dates_log.previous_finalize_date = spif_header.finalize_date;
                spif_dates_log.previous_status = spif_header.status;


                #endregion maintenance
                using (var executer = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The upsert's return value is not checked. Only an exception turns this call
                    // into a failure.
                    executer.UpSert<SELMELIN.POCOs.SPIFDatesChangeLog>(spif_dates_log);
                }

                // A fresh result replaces the validation one, so a success carries no messages.
                result = new SpifDateChangeResult() { response = true };
                return result;

            }
            catch (Exception ex)
            {
                // Any exception produces the generic "Unknown Error" message. The details go only
                // to the error log.
                SpifDateChangeResult result = new SpifDateChangeResult();
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:UpdateSPIFLog", "SpifID: " + spif_dates_log.spif_id.ToString());
                result.response = false;
                result.error_message.Add("Unknown Error");
                return result;
            }

        }

        /// <summary>
        /// Is the method to update the data in the header table, from the data sent in the 
        /// Spif POCO. This POCO is send from the CHANGEDATES modal, but there are cases when
        /// the object is not sent and only certain specific are updated. Depending of the
        /// update applied some recalculation are going to be trigger and the recalculate
        /// flag will be sent.
        /// </summary>
        /// <param name="spif">all log data to be saved</param>
        /// <param name="personID"> to know who did the change </param>
        /// <returns></returns>
        public SpifDateChangeResult UpdateSPIFHeader(SELMELIN.POCOs.SPIFDatesChangeLog spif, int personID, int companyID)
        {
            try
            {
                SpifDateChangeResult result = new SpifDateChangeResult();
                List<string> validations = new List<string>();
                // The acting person and company are stamped on the log entry, which is the object
                // UpdateSPIFLog upserts.
                spif.last_user = personID;
                spif.company_id = companyID;

                // The header is fetched with the logged-in profile's company. The companyID
                // argument is only stored on the log entry.
                SELMELIN.POCOs.SPIFHeader spif_header = GetSPIFHeader(spif.spif_id, CurrentProfile.LoginUser.company);
                //we need to set the new date ranges in the Log Entity, to save it properly and move
                // the old data to previous entity.
                result = UpdateSPIFLog(spif, spif_header);


                // A validation failure or a logging exception stops here, so the header changes
                // only after the log entry with the previous values has been saved. If the header
                // save below fails, that log entry stays.
                if (!result.response) { return result; }



                // UpdateSPIFLog has already required all three dates by this point, so all three
                // are copied onto the header.
                if (spif.new_start_date.HasValue)
                {
                    spif_header.start_date = spif.new_start_date.Value;
                }
                if (spif.new_end_date.HasValue)
                {
                    spif_header.end_date = spif.new_end_date.Value;
                }

                if (spif.new_finalize_date.HasValue)
                {
                    spif_header.finalize_date = spif.new_finalize_date.Value;
                }

                // Status follows the same three rules as next_status in UpdateSPIFLog, now applied
                // to the header's updated dates. If no rule matches, the header keeps its current
                // status.
                if (spif_header.finalize_date > DateTime.Now &&
                    spif_header.end_date < DateTime.Now)
                {
                    //En Finalizacion
                    spif_header.status = (int)Enums.SPIFStatusDescr.PendingFinalization;
                }
                else if (spif_header.finalize_date > DateTime.Now &&
                    spif_header.end_date > DateTime.Now)
                {
                    //En Curso
                    spif_header.status = (int)Enums.SPIFStatusDescr.Published;

                }
                else if (spif_header.finalize_date < DateTime.Now &&
                    spif_header.end_date < DateTime.Now)
                {
                    //Finalizado
                    spif_header.status = (int)Enums.SPIFStatusDescr.Closed;

                }

                // recalculate and last_update are set on every date change that gets this far,
                // whether or not the status moved.
                spif_header.recalculate = true;
                spif_header.last_update = DateTime.Now;

                SELMELIN.POCOs.SPIFHeader changed_spif = null;
                using (var executer = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    changed_spif = executer.UpSert<SELMELIN.POCOs.SPIFHeader>(spif_header);
                }

                // The saved header returns in dataObject so the caller sees the stored values. A
                // null upsert result is reported as "Unknown Error".
                if (changed_spif != null)
                {
                    result = new SpifDateChangeResult() { response = true, dataObject = changed_spif };
                    return result;
                }
                else
                {
                    result.response = false;
                    result.error_message.Add("Unknown Error");
                    return result;
                }

            }

            catch (Exception ex)
            {
                // The catch also covers a failed header lookup and any exception raised while the
                // header is being saved.
                SpifDateChangeResult result = new SpifDateChangeResult();
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:UpdateSPIFHeader", "SpifID: " + spif.spif_id.ToString());
                result.response = false;
                result.error_message.Add("Unknown Error");
                return result;
            }
        }


        /// <summary>
        /// Moves the header to PendingFinalization in place and saves it with Update. It does not
        /// touch recalculate or last_user. It returns false when Update returns null or an
        /// exception is thrown.
        /// </summary>
        public bool UpdateToFinalizationStatus(SELMELIN.POCOs.SPIFHeader spif )
        {
            try
            {
                spif.status = (int)Enums.SPIFStatusDescr.PendingFinalization;
                spif.last_update = DateTime.Now;
                using (var executer = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return executer.Update(spif) != null;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:UpdateToFinalizationStatus", "SpifID: " + spif.spif_id.ToString());
                return false;
            }
        }
        
        /// <summary>
        ///     Run the postgress procedure that puts in Published status
        ///     all the SPIFS that reach the start date
        /// </summary>
        /// <returns></returns>
        public bool ExecutePublishProcedure()
        {
            try
            {
                using (var executer = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    // The database function is called through a SELECT run with NonQuery, so any
                    // value it returns is discarded. A true result only means no exception was
                    // thrown.
                    executer.NonQuery("SELECT spif_publish_spifs();");
                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:ExecutePublishProcedure", "");
                return false;
            }
        }

        /// <summary>
        /// Creates one approval entry per person per non-root node of the given chart, then sets
        /// the header's approval_phase to 1. A defaultChartID of zero returns false before any
        /// database work.
        /// </summary>
        public bool InitializeApprovalPlaceholders(SELMELIN.POCOs.SPIFHeader spif, int defaultChartID = 0)
        
        {
            try
            {
                if (defaultChartID == 0)
                {
                    return false;
                }
                {
                    List<SPIFPersonApproval> savedApprovals = new List<SPIFPersonApproval>();
                    List<SELMELIN.POCOs.Company.CompanyChartNode> chart;

                    List<person> nodeApprovers = new List<person>();
                    // The filters limit the node query to the spif's company and the given chart.
                    // The paging values are the same ones every query in this file passes.
                    PagingExtender pageExtender = new PagingExtender()
                    {
                        totalPages = 1,
                        totalRows = 1,
                        pageIndex = 0,
                        pageSize = 10,
                        filter = new List<FilterNode>()
                        {
                               new FilterNode(){
                                   key = "company_id",
                                   mark = "equals",
                                   value = spif.company_id.ToString()
                               },
                               new FilterNode(){
                                   key = "chart_id",
                                   mark = "equals",
                                   value = defaultChartID.ToString()
                               }
                        },
                        sort = new List<SortNode>(),
                        quickFilter = new List<FilterNode>()

                    };

                    using (var exc = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        chart = exc.Select<SELMELIN.POCOs.Company.CompanyChartNode>(pageExtender.GetExtender<SELMELIN.POCOs.Company.CompanyChartNode>(dbType.PostGresSQL), false);
                    }
                    // The administration manager shares this manager's db context and supplies the
                    // approvers of each node's approval stage.
                    var adminMng = new AdmininistrationManager(this.db);

                    // Nodes with a parent_node_id of zero or less are skipped, so the root node
                    // gets no entries. The shared nodeApprovers list is cleared for each node, so
                    // people from an earlier node are not saved again.
                    chart.FindAll(n => n.parent_node_id > 0).ForEach(n =>
                    {
                        nodeApprovers.Clear();
                        nodeApprovers.AddRange(adminMng.getPersonsByApprovalStageID(n.approval_stage_id, n.company_id));
                        nodeApprovers.ForEach(x =>
                        {
                            // Each entry gets a new GUID and the WaitingForPhase status. Every
                            // save result is kept, and a null result counts as a failed save in
                            // the check below. Entries already saved are not removed if a later
                            // save fails.
                            savedApprovals.Add(this.SaveSPIFPersonApproval(
                                new SPIFPersonApproval()
                                {
                                    approval_chart_id = n.chart_id,
                                    approval_guid = System.Guid.NewGuid().ToString(),
                                    node_id = n.node_id,
                                    spif_id = spif.spif_id,
                                    person_id = x.person_id,
                                    status = (int)Enums.SPIFPersonApprovalStatus.WaitingForPhase
                                }, spif.company_id));
                        });
                    });

                    // The phase is advanced only when every entry attempted was saved.
                    if (!savedApprovals.Contains(null))
                    {
                        //if no saved approval is null
                        spif.approval_phase = 1;
                        // An empty list also passes the check, which happens when the chart has no
                        // non-root nodes or no approvers. In that case phase 1 is still saved.
                        using (var exc = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                        {
                            // Reassigning spif only changes the local reference. The caller's
                            // object keeps approval_phase 1 whatever the upsert returns.
                            spif = exc.UpSert<SELMELIN.POCOs.SPIFHeader>(spif);
                            return spif != null;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:InitializeApprovalPlaceholders", "SpifID: " + spif.spif_id.ToString());
            }

            // Reached after a null save result or an exception. Any approval entries written
            // before that point remain stored.
            return false;
        }

        /// <summary>
        /// Get all chartNodes by Depth
        /// </summary>
        /// <returns>List of Company Chart Nodes</returns>
        public List<CompanyChartNode> GetChartNodesByDepth(int chartID, int depth, int companyID)
        {
            // Returns one chart's nodes at a single node_depth for a company. An exception is
            // logged and gives null, so callers must tell null apart from an empty list.
            try
            {
                PagingExtender pageExtender = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode(){
                                key = "company_id",
                                mark = "equals",
                                value = companyID.ToString()
                            },new FilterNode(){
                                key= "chart_id", 
                                mark= "equals",
                                value= chartID.ToString()
                            },new FilterNode(){
                                key= "node_depth", 
                                mark= "equals",
                                value = depth.ToString()
                            }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()

                };

                using (var exc = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return exc.Select<SELMELIN.POCOs.Company.CompanyChartNode>(pageExtender.GetExtender<SELMELIN.POCOs.Company.CompanyChartNode>(dbType.PostGresSQL), false);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:GetChartNodesByDepth", "ChartID: " + chartID + " |Depth: " + depth + "  |CompanyID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// This method will get a list of Company Chart Nodes based on to get the approvers to validate a
        /// specific phase (depth in the node data)
        /// </summary>
        /// <param name="chartID"> The Chart ID to compare what the structure are created for the company</param>
        /// <param name="phase">Phase to retrieve the approvers </param>
        /// <returns></returns>
        public List<CompanyChartNode> GetCompanyChartNodeByPhase(int spifID, int chartID, int phase, int companyID)
        {
            try
            {
                // Phases count upward from the deepest level: the node_depth queried is chartDepth
                // - (phase - 1). With a chart depth of 3, phase 1 reads depth 3, phase 2 reads
                // depth 2 and phase 3 reads depth 1. A phase greater than the depth skips the
                // query.
                var adminMng = new AdmininistrationManager(this.db);
                var result = new List<int>();
                //we need get the depth of each company chart, becayse the phase
                //that we are looking is not dependent of the depth, is apposite
                //is related to the amount of phases that exist in spif, but with the 
                //parameter "1" fot he current we calculate the actual elements to find out
                int chartDepth = adminMng.GetCompanyChartDepth(chartID);
                
                //we validate that the requested phase is not bigger than the chart depth
                if (chartDepth > 0 && chartDepth >= phase )
                {

                    PagingExtender pageExtender = new PagingExtender()
                    {
                        totalPages = 1,
                        totalRows = 1,
                        pageIndex = 0,
                        pageSize = 10,
                        filter = new List<FilterNode>()
                        {
                            new FilterNode(){
                                // The company filter keeps the depth lookup within the requesting
                                // company's nodes of this chart.
                                key = "company_id",
                                mark = "equals",
                                value = companyID.ToString()
                            },new FilterNode(){
                                key= "chart_id", 
                                mark= "equals",
                                value= chartID.ToString()
                            },new FilterNode(){
                                key= "node_depth", 
                                mark= "equals",
                                value= (chartDepth - (phase-1)).ToString() 
                            }
                        },
                        sort = new List<SortNode>(),
                        quickFilter = new List<FilterNode>()

                    };

                    using (var exc = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    {
                        return exc.Select<SELMELIN.POCOs.Company.CompanyChartNode>(pageExtender.GetExtender<SELMELIN.POCOs.Company.CompanyChartNode>(dbType.PostGresSQL), false);
                    }
                }
                // A chart with no positive depth, or a phase beyond the depth, gives an empty
                // list. Null is returned only when an exception occurs.
                return new List<CompanyChartNode>();
                
                
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:GetApproversByApprovalPhase", "ChartID: " + chartID + " | Phase: " + phase + " |CompanyID: " + companyID);
                return null;
            }
        }

        /// <summary>
        /// Reads the approval entries that InitializeApprovalPlaceholders stored for one node,
        /// chart and spif. The chart filter uses approval_chart_id, the column those entries are
        /// saved under. There is no company filter, and an exception returns null.
        /// </summary>
        public List<SPIFPersonApproval> GetSPIFPersonApprovalByNode(int nodeID, int spifID, int chartID)
        {
            try
            {

                PagingExtender pageExtender = new PagingExtender()
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>()
                        {
                            new FilterNode(){
                                key = "node_id",
                                mark = "equals",
                                value = nodeID.ToString()
                            },new FilterNode(){
                                key= "approval_chart_id", 
                                mark= "equals",
                                value= chartID.ToString()
                            },new FilterNode(){
                                key= "spif_id", 
                                mark= "equals",
                                value = spifID.ToString()
                            }
                        },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()

                };

                using (var exc = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                {
                    return exc.Select<SELMELIN.POCOs.Spif.SPIFPersonApproval>(pageExtender.GetExtender<SELMELIN.POCOs.Spif.SPIFPersonApproval>(dbType.PostGresSQL), false);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:SPIFundsManager:GetSPIFPersonAPprovalByApprovalStageID", "SpifID: " + spifID + "ChartID: " + chartID + " |NodeID: " + nodeID);
                return null;
            }
        }

    }
}

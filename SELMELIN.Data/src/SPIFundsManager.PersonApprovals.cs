/*
 * Runs the per-person approval workflow for SPIF headers and stores each company's SPIF settings.
 * HandleSPIFApprovalPhase walks the chart nodes of the header's current approval phase, copies
 * each node's approval records into new pending records with fresh guids, and emails each person
 * links that carry the guid. HandleSPIFApprovalResponse later finds a record by that guid, saves
 * the person's answer and either moves the header one phase up or marks it rejected. Most methods
 * open a new SQLExecute per call, log any exception through ErrorHandler and return null or false
 * instead of throwing.
 */
using Binarytree.Data;
using Binarytree.Data.Configuration;
using Binarytree.Data.Enums;
using Binarytree.Data.Extenders;

using SELMELIN.Data.Data_Helpers;
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.POCOs.Spif;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Security.Claims;
using System.Linq;
using System.Web.Hosting;

namespace SELMELIN.Data
{
    public partial class SPIFundsManager
    {
        /// <summary>
        /// Builds a paging extender whose only condition is an equals filter on approval_guid and
        /// returns the matched record. On any exception it logs and returns null, which
        /// HandleSPIFApprovalResponse reports as a failed retrieval.
        /// </summary>
        public SPIFPersonApproval GetSPIFPersonApprovalByGuid(string guid)
        {
            try
            {
                // The page and row counts are fixed values; only the filter decides which record
                // comes back.
                PagingExtender pg = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() { key = "approval_guid", mark = "equals", value = guid } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };

                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    return ex.Select<SPIFPersonApproval>(pg.GetExtender<SPIFPersonApproval>(dbType.Postgres), true);
            }

            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SPIFundsManager:GetSPIFPersonApprovalByGuid", $"Approval Guid: {guid}");
                return null;
            }
        }


        /// <summary>
        /// Returns the approvals on every node that shares a parent with nodeID, including nodeID's
        /// own. For example, if nodes 7 and 8 both have parent 3, asking for node 7 returns the
        /// approvals of both 7 and 8. If nodeID has a null parent, the SQL equality with NULL
        /// matches nothing and the result is empty.
        /// </summary>
        public List<SPIFPersonApproval> GetSiblingSPIFPersonApprovalsByChartNodeID(int nodeID)
        {
            try
            {
                string query = $@"select * from spif_person_approval where node_id in
                                                (select node_id from company_chart_node
                                                    where parent_node_id = (select parent_node_id from company_chart_node where node_id = {nodeID} ));";

                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    return ex.Query<SPIFPersonApproval>(query);
            }

            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SPIFundsManager:GetSiblingSPIFPersonApprovalsByChartNodeID", $"NodeID: {nodeID}");
                return null;
            }
        }

        /// <summary>
        /// True only when every condition has the Scorecard criteria type; All over an empty list
        /// is true, so a SPIF with no conditions also counts.
        /// </summary>
        public bool AreSpifConditionScorecard(int spifID, int companyID)
        {
            var spifListCondition = GetSPIFConditions(spifID, companyID);
            return spifListCondition.All(x => x.criteria_type == (int)Enums.SPIFConditionCriteria.Scorecard);

        }



        /// <summary>
        /// Stamps the record before the upsert: create_date only when record_id is 0 (a new row),
        /// last_update on every save, and company_id always from the parameter. Returns the stored
        /// record, or null after logging a failure.
        /// </summary>
        public SPIFPersonApproval SaveSPIFPersonApproval(SPIFPersonApproval data, int companyID)
        {
            try
            {
                if (data.record_id == 0)
                    data.create_date = DateTime.Now;
                data.last_update = DateTime.Now;
                data.company_id = companyID;


                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    return ex.UpSert<SPIFPersonApproval>(data); //upsert
            }

            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SPIFundsManager:SaveSPIFApprovalResponse", $"SpifID: {data.spif_id} |NodeID: {data.node_id} |PersonID: {data.person_id} |Comments: {data.approver_comments}");
                return null;
            }
        }

        /// <summary>
        /// Moves a SPIF through one approval phase and returns false on any failure. Phase 0 first
        /// needs placeholder records. A phase past the chart depth finishes approval. Any other
        /// phase issues pending records and emails for its nodes.
        /// </summary>
        public bool HandleSPIFApprovalPhase(SPIFHeader spif, int defaultChartID, EmailSettings mailSetts)
        {
            try
            {
                if(spif.status == (int)Enums.SPIFStatusDescr.PendingApproval && spif.approval_phase == 0)
                {
                    // The recursive call gets the same header. It skips this branch only if the
                    // placeholder step changed the status or approval_phase; otherwise it would
                    // re-enter this branch.
                    if(InitializeApprovalPlaceholders(spif, defaultChartID))
                        return HandleSPIFApprovalPhase(spif, defaultChartID, mailSetts); //Start procedure from beginning
                    return false;
                }

                var manager = new AdmininistrationManager(db);
                var chartDepth = manager.GetCompanyChartDepth(defaultChartID);
                // With a chart depth of 3, phase 4 marks the header approved and saves it, while
                // phase 3 still sends requests to its nodes.
                if(spif.approval_phase > chartDepth)
                {
                    spif.is_approved = true;
                    return SaveSPIFHeader(spif, spif.last_user, spif.company_id) != null;
                }

                //GET CURRENT APPROVAL PHASE NODES
                var nodes = GetCompanyChartNodeByPhase(spif.spif_id, defaultChartID, spif.approval_phase, spif.company_id);

                // Both lists are reused across nodes and cleared at the start of each node. Each
                // node's emails then go only to that node's persons.
                var relativeApprovals = new List<SPIFPersonApproval>();
                var targetPersonsWithGuid = new List<Tuple<int,string>>();
                if (nodes != null)
                {
                    nodes.ForEach(node => {
                        relativeApprovals.Clear();
                        targetPersonsWithGuid.Clear();
                        // The sibling query is narrowed back to this node's own records. These
                        // existing rows supply the person and node for the new pending records.
                        relativeApprovals.AddRange( GetSiblingSPIFPersonApprovalsByChartNodeID(node.node_id).FindAll(a => a.node_id == node.node_id) );

                        //GET NEW APPROVAL PERSONS CURRENT PHASE NODES
                        relativeApprovals.ForEach(personID => {
                            // Each new record gets its own guid, so every emailed link points to
                            // exactly one approval record.
                            var guid = Guid.NewGuid().ToString();
                            var result = SaveSPIFPersonApproval(new SPIFPersonApproval()
                            {
                                approval_guid = guid,
                                spif_id = spif.spif_id,
                                person_id = personID.person_id,
                                node_id = personID.node_id,
                                create_date = personID.create_date,
                                status = (int)Enums.SPIFPersonApprovalStatus.PendingAnswer
                            }, spif.company_id);

                            if (result != null)
                                targetPersonsWithGuid.Add(new Tuple<int, string>(personID.person_id, guid));
                            else
                                throw new Exception($"Failed to elevate SPIF to next Approval Phase. personID: {personID.person_id} |guid: {guid}");
                        });

                        //SEND AN EMAIL PER PERSON
                        foreach(var target in targetPersonsWithGuid)
                        { 
                            // Sends one templated email per person. The approve and reject links
                            // differ only in their trailing true or false after the guid. Each
                            // date keeps only the text before the first space, which drops the
                            // time part when the culture prints it after a space.
                            var emailResult = new Postmark(mailSetts.senderEmail, mailSetts.senderDisplayName, mailSetts.serviceToken, mailSetts.baseUrl)
                                .SendTemplatedEmail(mailSetts.templateAlias,target.Item1, new
                                {
                                    spif_title = spif.title,
                                    spif_start = spif.start_date.Date.ToString().Split(' ')[0],
                                    spif_end = spif.end_date.Date.ToString().Split(' ')[0],
                                    spif_description = spif.description,
                                    approval_url = $"{mailSetts.approvalUrl}/{target.Item2}/true",
                                    rejection_url = $"{mailSetts.approvalUrl}/{target.Item2}/false"
                                });
                        }
                    });

                    // True whenever the node list is not null, even if it was empty and no email
                    // went out.
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SPIFundsManager:HandleSPIFApprovalStage", $"SpifID: {spif.spif_id}");
                return false;
            }

        }

        /// <summary>
        /// Applies one person's answer, identified by the emailed guid, to its approval record and
        /// to the SPIF header. It returns a response with user-facing messages rather than
        /// throwing.
        /// </summary>
        public SPIFApprovalResponse HandleSPIFApprovalResponse(string guid, bool accepted, string rejectReason = "")
        {
            try
            {
                var isFinal = false;
                var response = new SPIFApprovalResponse();

               

                //Fetch necessary objects
                var currentApproval = GetSPIFPersonApprovalByGuid(guid);
                if(currentApproval == null)
                {
                    response.messages.Add("Failed to retrieve your Approval record.");
                    return response;
                }
                else if(currentApproval.status > (int)Enums.SPIFPersonApprovalStatus.PendingAnswer)
                {
                    response.operationSuccess = true;
                    switch ((Enums.SPIFPersonApprovalStatus)currentApproval.status)
                    {
                        case Enums.SPIFPersonApprovalStatus.Approved:
                            response.messages.Add("You have already Approved this SPIF!");
                            break;
                        case Enums.SPIFPersonApprovalStatus.Rejected:
                            response.messages.Add("You have already Rejected this SPIF!");
                            break;
                    }
                    return response;
                }

                var spif = GetSPIFHeader(currentApproval.spif_id, currentApproval.company_id);
                if(spif == null)
                {
                    response.messages.Add("Failed to retrieve the SPIFund related to this approval.");
                    return response;
                }

                var relativeApproval = new List<SPIFPersonApproval>(GetSiblingSPIFPersonApprovalsByChartNodeID(currentApproval.node_id));
                if (relativeApproval == null)
                {
                    response.messages.Add("Failed to retrieve relative Approvals.");
                    return response;
                }

                else if(relativeApproval.Any(a => a.approval_guid != currentApproval.approval_guid && a.status == (int)SELMELIN.POCOs.Enums.SPIFPersonApprovalStatus.Rejected))
                {
                    response.messages.Add("This SPIF has already been Rejected.<br>You can find more information from SPIF Administration Panel.");
                    return response;
                }


                //Save statuses
                if (accepted) //The action was ACCEPT
                {
                    currentApproval.status = (int)Enums.SPIFPersonApprovalStatus.Approved;
                    currentApproval = SaveSPIFPersonApproval(currentApproval, currentApproval.company_id);
                }
                else if (!accepted && !string.IsNullOrEmpty(rejectReason)) //The action was REJECT with a reason
                {
                    currentApproval.approver_comments = rejectReason;
                    currentApproval.status = (int)Enums.SPIFPersonApprovalStatus.Rejected;
                    currentApproval = SaveSPIFPersonApproval(currentApproval, currentApproval.company_id);
                }
                else if(!accepted && string.IsNullOrEmpty(rejectReason)) //The action was REJECT without a reason
                {
                    response.pendingRejectionReason = true;
                    response.operationSuccess = true;
                }
                
                // SaveSPIFPersonApproval returns null when the upsert fails, so this catches a
                // failed save from either branch above.
                if(currentApproval == null)
                {
                    response.messages.Add("An Error occured while saving your Approval.<br>Please try again or contact an Administrator.");
                    return response;
                }
                


                // An acceptance only raises the header's approval_phase by one. The next phase's
                // records and emails come from HandleSPIFApprovalPhase, not from here.
                if (accepted)
                {
                    spif.approval_phase += 1;
                    isFinal = true;
                }
                //If SPIF is rejected
                else if (!accepted && !string.IsNullOrEmpty(rejectReason))
                {
                    spif.status = (int)Enums.SPIFStatusDescr.Rejected;
                    spif.reason_finished = "Rejected";
                    isFinal = true;
                }

                //Proceed to update SPIF-Header
                if(isFinal
                    && SaveSPIFHeader(spif, currentApproval.person_id, spif.company_id) != null)
                {
                    if(accepted)
                        response.messages.Add($"SPIF: {spif.title} has ben successfully Approved.");
                    else
                        response.messages.Add($"SPIF: {spif.title} has ben successfully Rejected.");
                    response.operationSuccess = true;
                    return response;
                }
                else if (isFinal)
                {
                    response.messages.Add("An Error occured while updating SPIF Approval Status.<br>Please try again or contact an Administrator.");
                }

                return response;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SPIFundsManager:HandleSPIFApprovalResponse", $"Guid: {guid} |Action: {(accepted?"Accepted":"Rejected")} |RejectionReason: {rejectReason}");
                return new SPIFApprovalResponse {
                        operationSuccess = false,
                        pendingRejectionReason = false,
                        messages = new List<string> { "Uknown Error Occured.<br>Contact an Administrator."}
                    }
                ;
            }
        }

        /// <summary>
        /// Compares the deepest node_depth in the company's default approval chart with the current
        /// phase. The result is true only when the phase is greater: with a deepest level of 3,
        /// phase 4 gives true and phase 3 gives false. Exceptions are not caught here and reach the
        /// caller.
        /// </summary>
        public bool? allowFinalizePublish(int spifID, int currentApprovalPhase, int companyID)
        {
            string query = $@"select (select max(node_depth) from company_chart_node
                                where chart_id = ( select default_approval_chart_id from spif_company_settings where company_id={companyID})) < {currentApprovalPhase} as is_allowed;";
            bool? result = null;
            using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                result = ex.Query<bool>(query).FirstOrDefault();

            return result;
        }

        /// <summary>
        /// Returns null when the header can't be loaded, the check yields no value or an exception
        /// occurs. It returns true when the header was marked approved and upserted, and false when
        /// approval phases remain.
        /// </summary>
        public bool? FinalizeSubmitSPIF(int spifID, int personID, int companyID)
        {
            bool? returnVal = null;
            try
            {
                var spif = GetSPIFHeader(spifID, companyID);
                if (spif == null)
                    return returnVal;

                var allow = allowFinalizePublish(spif.spif_id, spif.approval_phase, companyID);
                if (!allow.HasValue)
                    return returnVal;

                if (allow.Value)
                {
                    spif.is_approved = true;
                    // The header is upserted directly here rather than through SaveSPIFHeader.
                    using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                        spif = ex.UpSert<SPIFHeader>(spif); //upsert

                    returnVal = true;
                }
                else
                {
                    returnVal = false;
                }

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SPIFundsManager:FinalizeSubmitSPIF", $"SpifID: {spifID} |PersonID: {personID} |CompanyID: {companyID}");
                return returnVal;
            }

            return returnVal;
        }

        /// <summary>
        /// Overwrites company_id, last_user and last_update from the parameters before the upsert.
        /// Returns the stored settings, or null after logging a failure.
        /// </summary>
        public CompanySPIFSettings SaveSPIFSettings(CompanySPIFSettings settings, int personID, int companyID)
        {
            try
            {
                settings.company_id = companyID;
                settings.last_user = personID;
                settings.last_update = DateTime.Now;

                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    return ex.UpSert<CompanySPIFSettings>(settings);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SPIFundsManager:SaveSPIFSettings", $"CompanyID: {settings.company_id}");
                return null;
            }
        }

        /// <summary>
        /// Looks up the company's settings by company_id. When none exist it inserts and returns a
        /// default row with chart id 0 and an empty distributor, so the first read for a company
        /// writes to the database.
        /// </summary>
        public CompanySPIFSettings GetCompanySPIFSettings(int companyID)
        {
            try
            {
                PagingExtender pg = new PagingExtender
                {
                    totalPages = 1,
                    totalRows = 1,
                    pageIndex = 0,
                    pageSize = 10,
                    filter = new List<FilterNode>() { new FilterNode() { key = "company_id", mark = "equals", value = companyID.ToString() } },
                    sort = new List<SortNode>(),
                    quickFilter = new List<FilterNode>()
                };
                CompanySPIFSettings result = null;
                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    result = ex.Select<CompanySPIFSettings>(pg.GetExtender<CompanySPIFSettings>(dbType.Postgres), true);

                if (result != null)
                    return result;

                // A second connection is opened for the insert because the first one was disposed
                // after the select.
                using (SQLExecute ex = new SQLExecute(ConnectionHelpers.GetConnectionInfo()))
                    return ex.UpSert<CompanySPIFSettings>(new CompanySPIFSettings
                    {
                        company_id = companyID,
                        default_approval_chart_id = 0,
                        default_rewards_distributor = "",
                        default_rewards_distributor_id = 0
                    });
            }
            catch(Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SPIFundsManager:GetCompanySPIFSettings", $"CompanyID: {companyID}");
                return null;
            }

        }
    }
}

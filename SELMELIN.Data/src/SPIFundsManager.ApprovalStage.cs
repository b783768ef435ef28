/*
 * Moves a SPIF into its next approval stage and mails the people whose approval is now due.
 * HandleSPIFApprovalStage reads the company's email settings and takes the chart nodes from
 * GetOrgBySPIF. For each node it mails every approval still waiting for its phase. When the send
 * reports success, those approvals are set to pending answer and saved; otherwise an error is
 * logged. GetOrgBySPIF finds the nodes through the company's default approval chart.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;

using Binarytree.Data.Extenders;
using Binarytree.Data;
using SELMELIN.POCOs;
using System.Dynamic;
using Binarytree.Data.Enums;
using SELMELIN.POCOs.Company;
using SELMELIN.Utilities;
using Newtonsoft.Json;
using Task = System.Threading.Tasks.Task;
using Dapper;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs.Spif;
using static SELMELIN.POCOs.Enums;

namespace SELMELIN.Data
{
    public partial class SPIFundsManager
    {
        #region SPIFApproval
        /// <summary>
        /// Handles the progress of a SPIF across approval stages. Collects the pending approvals of every node of the SPIF's organisation and sends out emails to the relevant persons.
        /// Approvals whose emails were sent are marked as sent.
        /// </summary>
        /// <param name="spif">Given SPIF</param>
        /// <param name="company_id">Company</param>
        /// <param name="defaultChartID">Default Chart</param>
        public void HandleSPIFApprovalStage(SPIFHeader spif, int company_id, int defaultChartID)
        {
            // Read once and reused for every node's mailing; it sits outside the try, so a failure
            // here is not caught by this method's handler.
            var mailSetts = SELMELIN.POCOs.Global_POCOs.Base_Objects.Managers.SettingsManager.GetEmailSettings(company_id);
            try
            {
                // Both lists are shared across iterations of the lambda below; they are created on
                // first use and cleared at the start of each node, so a mailing only carries that
                // node's approvals.
                List<SPIFPersonApproval> relativeApprovals = null;
                List<Tuple<int, string>> targetPersonsWithGuid = null;

                // If GetOrgBySPIF returns null after an error, the ForEach call throws and the
                // catch below logs it.
                var org = GetOrgBySPIF(spif);

                org.ForEach(x =>
                {
                    if (relativeApprovals == null) relativeApprovals = new List<SPIFPersonApproval>();
                    if (relativeApprovals.Count > 0) relativeApprovals.Clear();

                    if (targetPersonsWithGuid == null) targetPersonsWithGuid = new List<Tuple<int, string>>();
                    if (targetPersonsWithGuid.Count > 0) targetPersonsWithGuid.Clear();

                    relativeApprovals.AddRange(GetSPIFPersonApprovalByNode(x.node_id, spif.spif_id, defaultChartID));
                    // Only approvals in WaitingForPhase are mailed; approvals already pending an
                    // answer or in any other status are left alone.
                    List<SPIFPersonApproval> waitingApprovals = relativeApprovals.FindAll(a => a.status == (int)SPIFPersonApprovalStatus.WaitingForPhase);

                    targetPersonsWithGuid.AddRange(
                        waitingApprovals
                        .Select(a =>
                        new Tuple<int, string>(a.person_id, a.approval_guid))
                        .ToList());

                    // Nodes with no waiting approvals send no mail and change nothing.
                    if (targetPersonsWithGuid.Count > 0)
                    {
                        // The status change below runs only when the send returns true, so after a
                        // failed send the approvals stay WaitingForPhase and a later call picks
                        // them up again.
                        if (Messaging.OldMessenger.SendSPIFApprovalMails(targetPersonsWithGuid, spif.spif_id, spif.company_id, mailSetts, this))
                        {
                            waitingApprovals.ForEach(a =>
                            {
                                // Each approval is saved on its own; an exception partway through
                                // skips the remaining approvals and nodes, because the catch is
                                // outside the loop.
                                a.status = (int)SPIFPersonApprovalStatus.PendingAnswer;
                                SaveSPIFPersonApproval(a, spif.company_id);
                            });
                        }
                        else
                        {
                            ErrorHandler.ErrorLog("SendSPIFApprovalMails encountered an Exception.", "Data:SPIFundsManager:HandleSPIFApprovalStage",
                                "SpifID: " + spif.spif_id +" |ChartID: "+ defaultChartID
                                );
                        }
                    }
                });

            }
            catch (Exception e)
            {
                // Nothing is rethrown and the method returns void, so errors show only in the log.
                ErrorHandler.ErrorLog(e.Message, "Data:SPIFundsManager:HandleSPIFApprovalStage", spif.ToString());
            }
        }

        /// <summary>
        /// The chart nodes of the SPIF's organisation: the nodes of its company's default approval
        /// chart (spif_company_settings). Null after an error.
        /// </summary>
        public List<CompanyChartNode> GetOrgBySPIF(SPIFHeader spif)
        {
            try
            {
                // The chart ID comes from the company's SPIF settings; a new
                // AdmininistrationManager on the same db loads that chart's nodes for the SPIF's
                // company.
                var settings = GetCompanySPIFSettings(spif.company_id);
                return new AdmininistrationManager(this.db).GetCompanyChartNodes(settings.default_approval_chart_id, spif.company_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:SPIFundsManager:GetOrgBySPIF", "SpifID: " + spif.spif_id);
                // Null rather than an empty list marks a failed lookup.
                return null;
            }
        }
        #endregion
    }
}

using BTInfra.Data;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Receipts;
using SELMELIN.Utilities.Reporting;
using System;
using System.Collections.Generic;
using System.Linq;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services
{
    /// <summary>
    /// The repo-only constructor leaves the connection string and provider null, so exportXls needs
    /// the string-based constructor to build its search engine.
    /// </summary>
    public class EReceiptService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private EreceiptsRepo receiptsRepo { get; set; }

        public EReceiptService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            receiptsRepo = new EreceiptsRepo(dbconnstr, dbprovider, "e_receipt_id");
        }

        public EReceiptService(EreceiptsRepo repo)
        {
            receiptsRepo = repo;
        }


        /// <summary>
        /// Sends and archives specific E-Receipt Record.
        /// </summary>
        /// <param name="receipt">Receipt we wish to Send</param>
        /// <param name="personID">Person sending the Receipt</param>
        /// <returns>A value indicating whether the sending process was successful.</returns>
        public bool sendReceipt(ReceiptDTO receipt, int personID, int companyID)
        {
            // Exceptions are logged and turned into false, so a false result does not tell whether
            // sending failed or threw.
            bool _status = false;

            try
            {
                _status = receiptsRepo.sendReceipt(receipt, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:EReceiptService:sendReceipt", string.Empty);
            }

            return _status;
        }

        /// <summary>
        /// Used to return the Targeted Receipt. (Used To Edit Target Email <b>PRIOR</b>>> to Archivation)
        /// </summary>
        /// <param name="id">ID Of the Receipt To Get</param>
        /// <param name="companyID">Company Making The Request</param>
        /// <returns>E-Receipt to Return</returns>
        public ReceiptEmail GetReceiptEmailTemplateByID(int id, int companyID)
        {
            try
            {
                return receiptsRepo.GetReceiptEmailTemplateByID(id, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:EReceiptService:GetReceiptEmailTemplateByID", $"ID: {id}  ||  CompanyID: {companyID}");
                return null;
            }
        }

        /// <summary>
        /// Updates the Target Email of an E-Receipt
        /// </summary>
        /// <param name="data">ReceiptDTO that contains the email to be updated</param>
        /// <returns>ReceiptDTO with update data</returns>
        public UpdateReceiptEmailResponse UpdateReceiptTargetEmail(ReceiptDTO data)
        {
            try
            {
                // The null checks throw into the catch below, so a missing email becomes an
                // "Internal Server Error" response rather than an exception for the caller.
                if (data == null || data.target_email == null)
                    throw new ArgumentNullException();
                ReceiptDTO res = receiptsRepo.UpdateReceiptTargetEmail(data);
                // The update only counts as successful when the stored email comes back equal to
                // the requested one, compared case-sensitively.
                if (res.target_email == data.target_email)
                    return new UpdateReceiptEmailResponse(true, res);
                return new UpdateReceiptEmailResponse(false,"Update failed.Please contact an Administrator!");
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:EReceiptService:UpdateReceiptTargetEmail", $"ReceiptID: {data?.e_receipt_id}  ||  TargetEmail: {data?.target_email}");
                return new UpdateReceiptEmailResponse(false,"Internal Server Error");
            }
        }

        /// <summary>
        /// Validates that all placeholders appear in both subject and content
        /// </summary>
        /// <param name="template">ReceiptEmail object containing the template</param>
        /// <returns>List with error messages or null in case of an error</returns>
        public List<string> ValidateReceiptEmail(ReceiptEmail template)
        {
            try
            {
                List<string> errorMsgs = new List<string>();
                string subjectPlaceholder = "[DOCNUM]";
                string[] contentPlaceholders = {"[DOCNUM]","[STORE]"};
                // Each flag lines up by index with contentPlaceholders, so both arrays must keep
                // the same order and length.
                bool[] placeholderContentBools = { template.placeholder_content_docnum, template.placeholder_content_store };
                string content = template.content;
                string subject = template.subject;
                // A null subject or content throws here and the method returns null instead of a
                // list, so callers must tell null apart from an empty list meaning valid.
                if (template.placeholder_subject_docnum && !subject.Contains(subjectPlaceholder))
                    errorMsgs.Add("Placeholder " + subjectPlaceholder + " must appear in subject!");
                if (template.placeholder_content_docnum || template.placeholder_content_store)
                {
                    for (int i = 0; i < contentPlaceholders.Length; i++)
                        if (!content.Contains(contentPlaceholders[i]) &&placeholderContentBools[i])
                            errorMsgs.Add("Placeholder " + contentPlaceholders[i] + " must appear in content!");
                }
                return errorMsgs;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:EReceiptService:ValidateReceiptEmail", "");
                return null;
            }
        }

        /// <summary>
        /// Updates a ReceiptEmail template in the database based on its ID or add a new one.
        /// if the template ID is 0 then a new one will be created
        /// </summary>
        /// <param name="template">ReceiptEmail object to be added/updated</param>
        /// <param name="personID">The ID of the person that sent the request</param>
        /// <returns>ReceiptEmail with updated or added data</returns>
        public ReceiptEmail AddUpdateReceiptEmail(ReceiptEmail template, int personID, int companyID)
        {
            try
            {
                template.last_user = personID;
                // Creator and company are set only on insert; on update the stored creator and
                // company come from the incoming template as sent.
                if (template.template_id == 0)
                {
                    template.create_user = personID;
                    template.company_id = companyID;
                }
                return receiptsRepo.AddUpdateReceiptEmail(template);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:EReceiptService:AddUpdateReceiptEmail", $"Template: {template}");
                return null;
            }
        }

        public ReceiptDTO UpdateTargetEmail(ReceiptDTO ereceipt)
        {
            try
            {
                return receiptsRepo.UpdateReceiptTargetEmail(ereceipt);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN:EReceiptService:UpdateTargetEmail", $"E-Receipt ID: {ereceipt.e_receipt_id}");
                return null;
            }
        }

        /// <summary>
        /// Extracts and exports a specific type of E-Receipts
        /// </summary>
        /// <param name="LoginUser">The Person Making The Request</param>
        /// <param name="Paging">A query about what type of Receipts to extract.</param>
        /// <param name="language">Language for Errors</param>
        /// <returns>Byte Array for .XLS file.</returns>
        public byte[] exportXls(LoginInfo LoginUser, PagingQuery Paging, string language = "en")
        {
            try
            {
                SearchEngine SearchEngine = new SearchEngine(dbconnstr, dbprovider);

                /*
                 * In order to export ALL the data we must SHOW ALL the records by change the paging query to have a higher page size
                 */
                Paging.pageIndex = "1";
                Paging.pageSize = "9999999";
                FilterNode fold = Paging.filter.Where(f => f.key == "folder").FirstOrDefault();
                string datatitle = string.Empty;
                // The folder filter is required: with no folder filter fold is null and the export
                // fails to null. Values outside -1 to 2 leave the title empty, giving names like
                // "eReceipt__2024-01-31".
                switch (Convert.ToInt32(fold.value))
                {
                    case -1: datatitle = "All";
                        break;
                    case 0: datatitle = "Pending";
                        break;
                    case 1: datatitle = "Sent";
                        break;
                    case 2: datatitle = "Failed";
                        break;
                    default: break;
                }
                string filename = $"eReceipt_{datatitle}_{DateTime.Now.Date.ToString("yyyy-MM-dd")}";
                // The search always runs with "en", whatever language was passed.
                PagingResult<ReceiptDTO> model = SearchEngine.SearchReceipts(LoginUser, Paging, "en");

                ExcelReport<ReceiptDTO> rpt = new ExcelReport<ReceiptDTO>();
                return rpt.ExportExcel(model.Data.ToList(), filename, true);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:EReceiptService:exportXls", "");
                return null;
            }
        }
    }
}

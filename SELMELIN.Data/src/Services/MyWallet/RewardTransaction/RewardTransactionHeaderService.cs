/*
 * Wraps the reward-transaction repositories behind service methods that log failures through
 * ErrorHandler and return null, false or 0 instead of throwing, except in the search and
 * temp-clear methods, which have no catch. Most methods pass their arguments straight to
 * RewardTransactionHeaderRepository. SearcRewardTransaction appends company and deletion filters
 * to the caller's paging query and derives a page count. ImportTransactionDetail reads the DATA
 * sheet of an uploaded Excel workbook and checks its header and six columns, writing each problem
 * to a CSV error file. Only when no problem was found does it clear the temp detail table and
 * upsert one temp row per resolved wallet for each spreadsheet row.
 */
using BTInfra.Data;
using C1.C1Excel;
using SELMELIN.Data.Repositories.Classes.MyWallet.RewardTransaction;
using SELMELIN.Data.Services.CAT;
using SELMELIN.POCOs;
using static SELMELIN.POCOs.Enums;
using SELMELIN.POCOs.MyWallet.RewardTransaction;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Linq.Dynamic;
using System.Text;
using System.Web;
using Binarytree.Data.Extenders;

namespace SELMELIN.Data.Services.MyWallet.RewardTransaction
{
    /// <summary>
    /// Each instance owns its three repositories, and every method shares them. Which constructor
    /// was used decides which of the other fields are set.
    /// </summary>
    public class RewardTransactionHeaderService
    {
        /// <summary>
        /// Set only by the two string-based constructors. It stays null when repositories are
        /// injected.
        /// </summary>
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Assigned only by the four-argument constructor. The other two constructors leave it
        /// null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }
        private RewardTransactionHeaderRepository rewardTransactionHeaderRepo { get; set; }
        private RewardTransactionDetailRepository rewardTransactionDetailRepo { get; set; }
        private RewardTransactionDetail_Temp_Repository rewardTransactionDetail_Temp_Repo { get; set; }
        /// <summary>
        /// The main connection string and provider feed all three repositories, while the separate
        /// files connection is used only for the NotificationService. Each repository receives the
        /// same literal "id" as its third argument.
        /// </summary>
        public RewardTransactionHeaderService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            rewardTransactionHeaderRepo = new RewardTransactionHeaderRepository(dbconnstr, dbprovider, "id");
            rewardTransactionDetailRepo = new RewardTransactionDetailRepository(dbconnstr, dbprovider, "id");
            rewardTransactionDetail_Temp_Repo = new RewardTransactionDetail_Temp_Repository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }
        /// <summary>
        /// Same repository setup as the four-argument constructor, but no NotificationService is
        /// created.
        /// </summary>
        public RewardTransactionHeaderService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            rewardTransactionHeaderRepo = new RewardTransactionHeaderRepository(dbconnstr, dbprovider, "id");
            rewardTransactionDetailRepo = new RewardTransactionDetailRepository(dbconnstr, dbprovider, "id");
            rewardTransactionDetail_Temp_Repo = new RewardTransactionDetail_Temp_Repository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes ready-made repositories, which lets callers share or substitute them. The
        /// connection fields and notificationsSrv stay null on this path.
        /// </summary>
        public RewardTransactionHeaderService(RewardTransactionHeaderRepository rewardTransactionHeaderRepo, RewardTransactionDetailRepository rewardTransactionDetailRepo, RewardTransactionDetail_Temp_Repository rewardTransactionDetail_Temp_Repo)
        {
            this.rewardTransactionHeaderRepo = rewardTransactionHeaderRepo;
            this.rewardTransactionDetailRepo = rewardTransactionDetailRepo;
            this.rewardTransactionDetail_Temp_Repo = rewardTransactionDetail_Temp_Repo;
        }


        /// <summary>
        /// Returns whatever the repository upsert returns. On an exception the message is logged
        /// with the company id and null is returned, so callers must treat null as a failed save.
        /// </summary>
        public RewardTransactionHeaderDetail UpsertRewardTransactionHeader(RewardTransactionHeaderDetail data, int personID, int companyID)
        {
            try
            {
                return rewardTransactionHeaderRepo.UpsertRewardTransactionHeader(data, personID, companyID);
            }
            catch (Exception ex)
            {
                // log error.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTransactionHeaderService:" + "UpsertRewardTransactionHeader", "Company ID |" + companyID);
                return null;
            }
        }
        /// <summary>
        /// Reports whether another non-deleted header already uses this title, comparing
        /// case-insensitively. The row with the given id is excluded, so re-saving a record under
        /// its own title is not a duplicate. Any exception, including one from a null title, is
        /// logged and answered with false, the same result as "not found".
        /// </summary>
        public bool IsExist_Item(string title, int id)
        {
            try
            {
                // The where text is built inline. Single quotes are doubled and the title is
                // lower-cased to match lower(title). Example: title "Bob's Bonus" with id 5 gives
                // lower(title) = 'bob''s bonus' and is_deleted = false and id != 5. Only the first
                // match matters.
                var obj = rewardTransactionHeaderRepo.GetData("lower(title) = '" + title.ToLower().Replace("'", "''") + "' and is_deleted = false and id != " + id).FirstOrDefault();

                if (obj == null)
                    // doesn't exist.
                    return false;
                else
                    // already exists.
                    return true;
            }
            catch (Exception ex)
            {
                // log error.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTransactionHeaderService:" + "IsExist_List", "title | " + title);
                return false;
            }
        }

        /// <summary>
        /// Passes through the repository's integer result. A failure is logged and returns 0, which
        /// callers cannot tell apart from a delete that affected nothing.
        /// </summary>
        public int DeleteRewardTransactionHeader(int id)
        {
            try
            {
                return rewardTransactionHeaderRepo.DeleteRewardTransactionHeader(id);
            }
            catch (Exception ex)
            {
                // log error.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTransactionHeaderService:" + "DeleteRewardTransactionHeader", "id | " + id);
                return 0;
            }
        }
        /// <summary>
        /// Dropdown source of team targets for one company. Returns null, not an empty list, when
        /// the repository throws.
        /// </summary>
        public List<Generic_DropdownListString> Get_Teams_Target_List(int company_id)
        {
            try
            {
                return rewardTransactionHeaderRepo.Get_Teams_Target_List(company_id);
            }
            catch (Exception ex)
            {
                // log error.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTransactionHeaderService:" + "Get_Teams_Target_List", "Company ID : " + company_id);
                return null;
            }
        }
        /// <summary>
        /// Dropdown source of user targets for one company. Returns null on failure, like the team
        /// list.
        /// </summary>
        public List<Generic_DropdownListString> Get_Users_Target_List(int company_id)
        {
            try
            {
                return rewardTransactionHeaderRepo.Get_Users_Targer_List(company_id);
            }
            catch (Exception ex)
            {
                // log error.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTransactionHeaderService:" + "Get_Users_Target_List", "Company ID : " + company_id);
                return null;
            }
        }
        /// <summary>
        /// Makes two repository calls in order: the header for id and companyID first, then its
        /// detail rows, which are attached to Detail. If the header lookup returns null, assigning
        /// Detail throws, and the catch turns that into a null result. The loginInfo argument does
        /// not affect the query.
        /// </summary>
        public RewardTransactionHeaderDetail GetTransaction(int id, int companyID, LoginInfo loginInfo)
        {
            try
            {
                RewardTransactionHeaderDetail data = new RewardTransactionHeaderDetail();
                data = rewardTransactionHeaderRepo.GetTransaction(id, companyID);
                // Details are fetched by id alone, so the company check rests on the header query
                // above.
                data.Detail = rewardTransactionHeaderRepo.GetTransactionDetails(id);
                return data;
            }
            catch (Exception ex)
            {
                // log error.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTransactionHeaderService:" + "GetTransaction", "Company ID : " + companyID);
                return null;
            }
        }
        /// <summary>
        /// Builds one page of non-deleted headers for a company and returns it with the total count
        /// and page count. The filters are appended to the caller's Paging.filter list, so reusing
        /// the same PagingQuery for a second call adds them again. There is no try/catch, so parse
        /// or repository errors reach the caller.
        /// </summary>
        public dynamic SearcRewardTransaction(PagingQuery Paging, int companyID, string iddata)
        {
            string where = string.Empty;

            dynamic records = 0;
            dynamic data = new ExpandoObject();
            var TotalCount = 0;

            Paging.filter.Add(new FilterNode(companyID.ToString(), "company_id", "equals", ""));
            Paging.filter.Add(new FilterNode("false", "is_deleted", "equals", ""));
            // iddata is passed through as the value of an "in" filter on id. When it is null, no
            // id restriction is applied.
            if (iddata != null)
            {
                Paging.filter.Add(new FilterNode(iddata.ToString(), "id", "in", ""));
            }

            // pageIndex and pageSize are strings parsed with Int32.Parse, which throws
            // FormatException on text such as "" or "ten". Sorting is descending when sortOrder is
            // null, empty or exactly "DESC". "ASC" or lower-case "desc" both give ascending.
            PagingParams<string> pagingParams = new PagingParams<string>
            {
                pageIndex = Int32.Parse(Paging.pageIndex),
                pageSize = Int32.Parse(Paging.pageSize),
                orderByColumns = new List<string> { Paging.SortFieldOr("id") },
                orderByDesc = string.IsNullOrEmpty(Paging.sortOrder) ? true : Paging.sortOrder == "DESC" ? true : false
            };

            if (Paging.filter.Count > 0)
            {
                // Fills the parameter object and the where text by reference. The same pair then
                // goes to both GetData and GetTotalCount, so the page and the total use identical
                // filtering.
                CATFilterAndWhere.FiltersAndWhere(ref data, ref where, Paging);

                records = rewardTransactionHeaderRepo.GetData(data, where, pagingParams: pagingParams);
                TotalCount = rewardTransactionHeaderRepo.GetTotalCount(data, where, pagingParams: pagingParams);
            }
            else
            {
                TotalCount = rewardTransactionHeaderRepo.GetTotalCount(null, pagingParams);
                records = rewardTransactionHeaderRepo.GetData(null, pagingParams).ToList();
            }

            // Ceiling division of the total by the page size. Example: 45 records with pageSize 20
            // gives (45 + 19) / 20 = 3 pages. 40 records gives 59 / 20 = 2, and 0 records gives 0.
            // A pageSize of 0 throws DivideByZeroException.
            var TotalPage = (TotalCount + Int32.Parse(Paging.pageSize) - 1) / Int32.Parse(Paging.pageSize);

            // An anonymous object is returned through the dynamic return type, so callers read
            // TotalPage, TotalCount and data by name.
            return new { TotalPage, TotalCount, data = records };
        }


        //Transaction Detail Import......

        public TransactionDetailExcelImportResult ImportTransactionDetail(int company_id, int person_id, HttpPostedFile currentFile)
        {
            // Imports reward detail rows from the uploaded workbook in two phases. First every
            // check runs and each failure is appended to a CSV error file. Only if the error count
            // is still zero is the temp table cleared and each row expanded to wallets and
            // upserted. Any exception that escapes is logged and yields null rather than a result
            // object.
            TransactionDetailExcelImportResult result = new TransactionDetailExcelImportResult();

            try
            {
                // A fresh identifier per call. It is returned in every result object this call
                // builds.
                Guid batch_guid = Guid.NewGuid();
                // Counts every header and cell error across all checks. It decides between import
                // and rejection, and it is reported back as updated_rows.
                int RowErrorCount = 0;
                int inserted_rows = 0;
                string message = "";

                // Reading Excel Import File.

                C1XLBook book = new C1XLBook();
                // The stream is read directly from the posted file. The format is chosen from the
                // file name, not the content.
                var fileStream = currentFile.InputStream;

                // EndsWith here is case-sensitive, so "Rewards.XLSX" matches neither branch and is
                // rejected as a non-Excel file. ".xlsx" does not end with ".xls", so the two tests
                // cannot both match.
                if (currentFile.FileName.EndsWith(".xlsx"))
                {
                    book.Load(fileStream, FileFormat.OpenXml);
                }
                else if (currentFile.FileName.EndsWith(".xls"))
                {
                    book.Load(fileStream);
                }
                else
                {
                    // Returned before any error file is created.
                    return new TransactionDetailExcelImportResult { batch_guid = batch_guid, inserted_rows = 0, updated_rows = 0, response = "Fail", message = "Required Upload File type: Excel" };
                }

                XLSheet sheet = null;
                // Picks the sheet whose upper-cased name is "DATA". The loop does not stop at a
                // match, so with several matching sheets the last one wins. With none, sheet stays
                // null and control falls to the final Success return.
                for (int i = 0; i < book.Sheets.Count; i++)
                {
                    if (book.Sheets[i].Name.ToUpper() == "DATA")
                        sheet = book.Sheets[i];
                }

                if (sheet != null)
                {
                    // Row 0 holds the headers, so data rows run from 1 to rowCnt - 1.
                    int rowCnt = sheet.Rows.Count;
                    int cellCnt = sheet.Columns.Count;


                    #region Fields Name

                    // Expected header texts for columns 0 to 5, in order. Column 6 is later read
                    // as a comment but has no header check.
                    string[] columns = new string[]
                    {
                        "User Target",
                        "Teams Target",
                        "Reward Type",
                        "Reward Type Value",
                        "Transaction Status",
                        "Approval Status"
                    };
                    #endregion

                    // Needs HttpContext.Current, so this only works inside an ASP.NET request. The
                    // name joins day, month, year, hour, minute and second without padding or
                    // separators, so it changes at most once per second.
                    string FileName = HttpContext.Current.Request.MapPath("/Files/ErrorListFiles/ImportDetailErrorList_" + DateTime.Now.Day + DateTime.Now.Month + DateTime.Now.Year + "_" + DateTime.Now.TimeOfDay.Hours + DateTime.Now.TimeOfDay.Minutes + DateTime.Now.TimeOfDay.Seconds + ".csv");

                    // Only the bare file name is kept. It is sent back as the message when
                    // validation fails.
                    var pName = Path.GetFileName(FileName);
                    try
                    {
                        try
                        {
                            // Any older file with the same name is removed first, so OpenWrite
                            // below starts from an empty file. A failed delete is logged and the
                            // import continues.
                            if (System.IO.File.Exists(FileName))
                                System.IO.File.Delete(FileName);
                        }
                        catch (Exception b)
                        {
                            ErrorHandler.ErrorLog(b.Message, "Data:RewardTransactionHeaderService:ImportTransactionDetail", "Company ID |" + company_id);
                        }
                    }
                    catch (Exception b)
                    {
                        ErrorHandler.ErrorLog(b.Message, "Data:RewardTransactionHeaderService:ImportTransactionDetail", "Company ID |" + company_id);
                    }



                    // The error file is created on every validated import, even one with no
                    // errors. The using block closes it before the insert phase starts.
                    using (System.IO.FileStream fs = System.IO.File.OpenWrite(FileName))
                    {
                        // The earlier match ignores case, so a sheet named "Data" gets here and is
                        // rejected. Example: "data".ToUpper() equals "DATA" and is selected, but
                        // "data" != "DATA", so "Wrong Template!" is returned. An empty error file
                        // is left behind.
                        if (sheet.Name != "DATA")
                        {
                            return new TransactionDetailExcelImportResult { batch_guid = batch_guid, inserted_rows = 0, updated_rows = 0, response = "ErrorTemplate", message = "Wrong Template!" };
                        }
                        // Validate Headers

                        for (int c = 0; c < columns.Count(); c++)
                        {
                            // Header text must match exactly, including case and spaces. A missing
                            // cell gives null, which never matches, and its error line shows empty
                            // parentheses. Each mismatch counts one error and is reported against
                            // row 1.
                            if (sheet.GetCell(0, c)?.Text != columns[c].ToString())
                            {
                                RowErrorCount++;
                                Byte[] info = new UTF8Encoding(true).GetBytes("(" + RowErrorCount + ")" + " Error at Row(s):" + "1" + " and Column(s):" + columns[c].ToString() + " - Invalid column name" + " - (" + sheet.GetCell(0, c)?.Text + ")" + Environment.NewLine);
                                fs.Write(info, 0, info.Length);
                            }
                        }
                        // Each column is checked in its own pass over all rows, so the error file
                        // lists problems grouped by column, not by row. Row numbers are written as
                        // rIndex + 1 to match Excel's 1-based numbering.
                        for (int rIndex = 1; rIndex < rowCnt; rIndex++)
                        {
                            // A blank user target is allowed. A non-blank one must be found by at
                            // least one of the two lookups.
                            if (string.IsNullOrEmpty(sheet.GetCell(rIndex, 0)?.Text) == false)
                            {

                                RewardTransactionDetail user_id = rewardTransactionHeaderRepo.GetSingleUser_ForExcelImport(sheet.GetCell(rIndex, 0).Text);
                                RewardTransactionDetail persons_users_id = rewardTransactionHeaderRepo.Getperson_company_role_ForExcelImport(sheet.GetCell(rIndex, 0).Text);
                                if (user_id == null && persons_users_id == null)
                                {
                                    RowErrorCount++;
                                    Byte[] info = new UTF8Encoding(true).GetBytes("(" + RowErrorCount + ")" + " Error at Row(s): " + (rIndex + 1) + " and Column(s):" + columns[0].ToString() + " - Invalid column value" + " (" + sheet.GetCell(rIndex, 0).Text + ")" + Environment.NewLine);
                                    fs.Write(info, 0, info.Length);
                                }

                            }
                        }
                        for (int rIndex = 1; rIndex < rowCnt; rIndex++)
                        {
                            // A blank team target is allowed. A non-blank one must be found by
                            // either the store lookup or the store-group lookup.
                            if (string.IsNullOrEmpty(sheet.GetCell(rIndex, 1)?.Text) == false)
                            {
                                RewardTransactionDetail team_id = rewardTransactionHeaderRepo.Getcompany_store_users_ForExcelImport(sheet.GetCell(rIndex, 1).Text);

                                RewardTransactionDetail store_group_id = rewardTransactionHeaderRepo.Getcompany_store_group_users_ForExcelImport(sheet.GetCell(rIndex, 1).Text);
                                if (team_id == null && store_group_id == null)
                                {
                                    RowErrorCount++;
                                    Byte[] info = new UTF8Encoding(true).GetBytes("(" + RowErrorCount + ")" + " Error at Row(s): " + (rIndex + 1) + " and Column(s):" + columns[1].ToString() + " - Invalid column value" + " (" + sheet.GetCell(rIndex, 1).Text + ")" + Environment.NewLine);
                                    fs.Write(info, 0, info.Length);
                                }
                            }
                        }
                        for (int rIndex = 1; rIndex < rowCnt; rIndex++)
                        {
                            // A blank reward type passes. A non-blank one must resolve through
                            // GetRewardType_ForExcelImport.
                            if (string.IsNullOrEmpty(sheet.GetCell(rIndex, 2)?.Text) == false)
                            {
                                RewardTransactionDetail isCompanyExist = rewardTransactionHeaderRepo.GetRewardType_ForExcelImport(sheet.GetCell(rIndex, 2).Text);
                                if (isCompanyExist == null)
                                {
                                    RowErrorCount++;
                                    Byte[] info = new UTF8Encoding(true).GetBytes("(" + RowErrorCount + ")" + " Error at Row(s): " + (rIndex + 1) + " and Column(s):" + columns[2].ToString() + " - Invalid column value" + " (" + sheet.GetCell(rIndex, 2).Text + ")" + Environment.NewLine);
                                    fs.Write(info, 0, info.Length);
                                }
                            }
                        }
                        for (int rIndex = 1; rIndex < rowCnt; rIndex++)
                        {

                            // Unlike the other columns, a blank value here is an error on every
                            // row up to rowCnt. That includes a row whose other cells are all
                            // empty.
                            if (string.IsNullOrEmpty(sheet.GetCell(rIndex, 3)?.Text) == true)
                            {
                                RowErrorCount++;
                                Byte[] info = new UTF8Encoding(true).GetBytes("(" + RowErrorCount + ")" + " Error at Row(s): " + (rIndex + 1) + " and Column(s):" + columns[3].ToString() + " - (Reward Value must be required.)" + Environment.NewLine);
                                fs.Write(info, 0, info.Length);
                            }
                            else
                            {
                                try
                                {
                                    // Convert.ToInt32 accepts surrounding spaces but not decimals
                                    // or out-of-range values. Example: " 25 " passes, while "12.5"
                                    // and "3000000000" each add one error. The parsed value is
                                    // discarded; only the exception matters.
                                    var val = Convert.ToInt32(sheet.GetCell(rIndex, 3).Text);
                                }
                                catch (Exception b)
                                {
                                    RowErrorCount++;
                                    Byte[] info = new UTF8Encoding(true).GetBytes("(" + RowErrorCount + ")" + " Error at Row(s): " + (rIndex + 1) + " and Column(s):" + columns[3].ToString() + " - (Reward Value must be numeric.)" + Environment.NewLine);
                                    fs.Write(info, 0, info.Length);

                                }
                            }
                        }

                        for (int rIndex = 1; rIndex < rowCnt; rIndex++)
                        {
                            if (string.IsNullOrEmpty(sheet.GetCell(rIndex, 4)?.Text) == false)
                            {

                                // The three nested tests amount to "matches none of Initiate,
                                // Pending or Cancelled", compared case-insensitively against the
                                // enum names. "PENDING" passes, while "Pending " with a trailing
                                // space is an error. A blank status is allowed.
                                if (sheet.GetCell(rIndex, 4).Text.ToLower() != TransactionStatus.Initiate.ToString().ToLower())
                                {
                                    if (sheet.GetCell(rIndex, 4).Text.ToLower() != TransactionStatus.Pending.ToString().ToLower())
                                    {
                                        if (sheet.GetCell(rIndex, 4).Text.ToLower() != TransactionStatus.Cancelled.ToString().ToLower())
                                        {
                                            RowErrorCount++;
                                            Byte[] info = new UTF8Encoding(true).GetBytes("(" + RowErrorCount + ")" + " Error at Row(s): " + (rIndex + 1) + " and Column(s):" + columns[4].ToString() + " - Invalid column value" + " (" + sheet.GetCell(rIndex, 4).Text + ")" + Environment.NewLine);
                                            fs.Write(info, 0, info.Length);
                                        }
                                    }
                                }
                            }

                        }
                        for (int rIndex = 1; rIndex < rowCnt; rIndex++)
                        {
                            if (string.IsNullOrEmpty(sheet.GetCell(rIndex, 5)?.Text) == false)
                            {

                                // Checked against the enum member names, so "pendingapproval"
                                // passes but "Pending Approval" with a space does not. A blank
                                // approval status is allowed.
                                if (sheet.GetCell(rIndex, 5).Text.ToLower() != ApprovalStatus.Approved.ToString().ToLower())
                                {
                                    if (sheet.GetCell(rIndex, 5).Text.ToLower() != ApprovalStatus.PendingApproval.ToString().ToLower())
                                    {
                                        if (sheet.GetCell(rIndex, 5).Text.ToLower() != ApprovalStatus.Rejected.ToString().ToLower())
                                        {
                                            RowErrorCount++;
                                            Byte[] info = new UTF8Encoding(true).GetBytes("(" + RowErrorCount + ")" + " Error at Row(s): " + (rIndex + 1) + " and Column(s):" + columns[5].ToString() + " - Invalid column value" + " (" + sheet.GetCell(rIndex, 5).Text + ")" + Environment.NewLine);
                                            fs.Write(info, 0, info.Length);
                                        }
                                    }
                                }
                            }

                        }

                    }
                    // A single error anywhere blocks the whole import, and the database is not
                    // touched on that path.
                    if (RowErrorCount == 0)
                    {

                        // The temp table is cleared once, before the first row is inserted. The
                        // boolean result is not checked.
                        rewardTransactionDetail_Temp_Repo.DeleteRewardTransactionDetail();
                        for (int rIndex = 1; rIndex < rowCnt; rIndex++)
                        {


                            // Code to Insert Excel Rows to Database

                            try
                            {
                                // Collects the temp rows to upsert for this one spreadsheet row.
                                // The wallet targets resolved for the row are gathered in
                                // TransactionHeaderDetail_user_id_list below.
                                List<RewardTransactionDetail_TempDetail> dBContext = new List<RewardTransactionDetail_TempDetail>();
                                RewardTransactionDetail_TempDetail TransactionHeaderDetail_user_id = new RewardTransactionDetail_TempDetail();
                                List<RewardTransactionDetail_TempDetail> TransactionHeaderDetail_user_id_list = new List<RewardTransactionDetail_TempDetail>();

                                // Gathers person_id strings from up to four lookups. Both
                                // user-column lookups and both team-column lookups can contribute,
                                // so one cell may yield two entries. A row with blank user and
                                // team columns yields none and inserts nothing.
                                List<String> user = new List<String>();
                                var cell = sheet.GetCell(rIndex, 0);

                                if (string.IsNullOrEmpty(sheet[rIndex, 0].Text) == false)
                                {
                                    RewardTransactionDetail isUserExist = rewardTransactionHeaderRepo.GetSingleUser_ForExcelImport(sheet[rIndex, 0].Text);
                                    RewardTransactionDetail ispersons_company_roleExist = rewardTransactionHeaderRepo.Getperson_company_role_ForExcelImport(sheet[rIndex, 0].Text);
                                    if (isUserExist != null)
                                    {
                                        user.Add(isUserExist.person_id);
                                    }
                                    if (ispersons_company_roleExist != null)
                                    {
                                        user.Add(ispersons_company_roleExist.person_id);
                                    }
                                }
                                if (string.IsNullOrEmpty(sheet[rIndex, 1].Text) == false)
                                {
                                    RewardTransactionDetail isCompanyExist = rewardTransactionHeaderRepo.Getcompany_store_users_ForExcelImport(sheet[rIndex, 1].Text);
                                    RewardTransactionDetail isCompanyExist1 = rewardTransactionHeaderRepo.Getcompany_store_group_users_ForExcelImport(sheet[rIndex, 1].Text);
                                    if (isCompanyExist != null)
                                    {
                                        user.Add(isCompanyExist.person_id);
                                    }
                                    if (isCompanyExist1 != null)
                                    {
                                        user.Add(isCompanyExist1.person_id);
                                    }
                                }
                                if (user.Count > 0)
                                {
                                    // Each collected id is expanded by its prefix. Ids from the
                                    // user column come first, so when two sources reach the same
                                    // wallet, the entry added first keeps its type. An id with
                                    // none of the four prefixes is ignored.
                                    for (int i = 0; i < user.Count; i++)
                                    {
                                        if (user[i].StartsWith("u_"))
                                        {
                                            List<RewardTransactionDetail> TransactionHeaderDetail_user_list = new List<RewardTransactionDetail>();
                                            // For "u_" ids the repository returns a single
                                            // integer, used as both entity_id and wallet_id, and
                                            // only values above 0 are added. This branch adds
                                            // without the wallet_id check that the other branches
                                            // apply.
                                            int getUserList = rewardTransactionDetailRepo.GetSingleUserList(user[i]);
                                            if (getUserList > 0)
                                            {
                                                RewardTransactionDetail_TempDetail TransactionHeaderDetail = new RewardTransactionDetail_TempDetail();
                                                TransactionHeaderDetail.entity_id = getUserList;
                                                TransactionHeaderDetail.wallet_id = getUserList;
                                                TransactionHeaderDetail.type = 10;
                                                TransactionHeaderDetail_user_id_list.Add(TransactionHeaderDetail);
                                            }

                                        }
                                        else if (user[i].StartsWith("r_"))
                                        {
                                            List<RewardTransactionDetail> TransactionHeaderDetail_user_list = new List<RewardTransactionDetail>();
                                            // Role ids expand to several wallets. Each is added
                                            // with type 20 only if its wallet_id is not already in
                                            // the target list. Example: if wallet 7 came from a
                                            // "u_" id and the role lists wallets 7 and 9, only 9
                                            // is added.
                                            TransactionHeaderDetail_user_list = rewardTransactionDetailRepo.Getperson_company_roleList(user[i]);
                                            if (TransactionHeaderDetail_user_list.Count > 0)
                                            {
                                                for (int j = 0; j < TransactionHeaderDetail_user_list.Count; j++)
                                                {
                                                    RewardTransactionDetail_TempDetail TransactionHeaderDetail = new RewardTransactionDetail_TempDetail();
                                                    TransactionHeaderDetail.entity_id = TransactionHeaderDetail_user_list[j].entity_id;
                                                    TransactionHeaderDetail.wallet_id = TransactionHeaderDetail_user_list[j].wallet_id;
                                                    TransactionHeaderDetail.type = 20;
                                                    Int32 same_rows = 0;
                                                    for (int k = 0; k < TransactionHeaderDetail_user_id_list.Count; k++)
                                                    {
                                                        if (TransactionHeaderDetail_user_id_list[k].wallet_id == TransactionHeaderDetail.wallet_id)
                                                        {
                                                            same_rows++;
                                                        }
                                                    }
                                                    if (same_rows == 0)
                                                    {
                                                        TransactionHeaderDetail_user_id_list.Add(TransactionHeaderDetail);
                                                    }

                                                }

                                            }

                                        }
                                        else if (user[i].StartsWith("s_"))
                                        {
                                            List<RewardTransactionDetail> TransactionHeaderDetail_user_list = new List<RewardTransactionDetail>();
                                            // Store ids expand to their users' wallets with type
                                            // 30, using the same skip-if-wallet-present check.
                                            TransactionHeaderDetail_user_list = rewardTransactionDetailRepo.Getcompany_store_usersList(user[i]);
                                            if (TransactionHeaderDetail_user_list.Count > 0)
                                            {
                                                for (int j = 0; j < TransactionHeaderDetail_user_list.Count; j++)
                                                {
                                                    RewardTransactionDetail_TempDetail TransactionHeaderDetail = new RewardTransactionDetail_TempDetail();
                                                    TransactionHeaderDetail.entity_id = TransactionHeaderDetail_user_list[j].entity_id;
                                                    TransactionHeaderDetail.wallet_id = TransactionHeaderDetail_user_list[j].wallet_id;
                                                    TransactionHeaderDetail.type = 30;
                                                    Int32 same_rows = 0;
                                                    for (int k = 0; k < TransactionHeaderDetail_user_id_list.Count; k++)
                                                    {
                                                        if (TransactionHeaderDetail_user_id_list[k].wallet_id == TransactionHeaderDetail.wallet_id)
                                                        {
                                                            same_rows++;
                                                        }
                                                    }
                                                    if (same_rows == 0)
                                                    {
                                                        TransactionHeaderDetail_user_id_list.Add(TransactionHeaderDetail);
                                                    }
                                                }

                                            }

                                        }
                                        else if (user[i].StartsWith("d_"))
                                        {
                                            List<RewardTransactionDetail> TransactionHeaderDetail_user_list = new List<RewardTransactionDetail>();
                                            // Group ids expand the same way with type 40, again
                                            // skipping wallets already present.
                                            TransactionHeaderDetail_user_list = rewardTransactionDetailRepo.Getcompany_store_group_usersList(user[i]);
                                            if (TransactionHeaderDetail_user_list.Count > 0)
                                            {
                                                for (int g = 0; g < TransactionHeaderDetail_user_list.Count; g++)
                                                {
                                                    RewardTransactionDetail_TempDetail TransactionHeaderDetail = new RewardTransactionDetail_TempDetail();
                                                    TransactionHeaderDetail.entity_id = TransactionHeaderDetail_user_list[g].entity_id;
                                                    TransactionHeaderDetail.wallet_id = TransactionHeaderDetail_user_list[g].wallet_id;
                                                    TransactionHeaderDetail.type = 40;
                                                    Int32 same_rows = 0;
                                                    for (int h = 0; h < TransactionHeaderDetail_user_id_list.Count; h++)
                                                    {
                                                        if (TransactionHeaderDetail_user_id_list[h].wallet_id == TransactionHeaderDetail.wallet_id)
                                                        {
                                                            same_rows++;
                                                        }
                                                    }
                                                    if (same_rows == 0)
                                                    {
                                                        TransactionHeaderDetail_user_id_list.Add(TransactionHeaderDetail);
                                                    }
                                                }

                                            }

                                        }
                                    }
                                }



                                // Builds one temp row per resolved wallet. Each row copies the
                                // spreadsheet row's value, comment, reward type and statuses, plus
                                // that wallet's entity_id and type.
                                if (TransactionHeaderDetail_user_id_list.Count > 0)
                                {

                                    for (int j = 0; j < TransactionHeaderDetail_user_id_list.Count; j++)
                                    {
                                        RewardTransactionDetail_TempDetail TransactionHeaderDetail = new RewardTransactionDetail_TempDetail();
                                        // Header, rule and module-transaction ids are set to 0 for
                                        // imported rows.
                                        TransactionHeaderDetail.mywallet_reward_trans_header_id = 0;
                                        TransactionHeaderDetail.rule_id = 0;
                                        TransactionHeaderDetail.module_transaction_id = 0;
                                        // Parsed again from the cell. The validation pass already
                                        // proved it converts, so this does not throw for rows that
                                        // got here.
                                        TransactionHeaderDetail.reward_value = Convert.ToInt32(sheet.GetCell(rIndex, 3).Text);
                                        // Column 6 is read without validation and is null when the
                                        // cell is missing.
                                        TransactionHeaderDetail.comment = sheet.GetCell(rIndex, 6)?.Text;
                                        TransactionHeaderDetail.wallet_id = TransactionHeaderDetail_user_id_list[j].wallet_id;
                                        TransactionHeaderDetail.entity_id = TransactionHeaderDetail_user_id_list[j].entity_id;
                                        TransactionHeaderDetail.type = TransactionHeaderDetail_user_id_list[j].type;
                                        if (string.IsNullOrEmpty(sheet.GetCell(rIndex, 2)?.Text) == false)
                                        {
                                            // The reward type is looked up again for every target
                                            // of the row. A blank cell leaves reward_type_id at
                                            // its default.
                                            RewardTransactionDetail rewardType = rewardTransactionHeaderRepo.GetRewardType_ForExcelImport(sheet.GetCell(rIndex, 2).Text);
                                            if (rewardType != null)
                                            {
                                                TransactionHeaderDetail.reward_type_id = rewardType.id;
                                            }
                                        }

                                        if (string.IsNullOrEmpty(sheet.GetCell(rIndex, 4)?.Text) == false)
                                        {
                                            // Maps the validated text to the enum's integer value
                                            // using the same case-insensitive comparison as the
                                            // check. A blank cell leaves transaction_status_id at
                                            // its default.
                                            if (sheet.GetCell(rIndex, 4).Text.ToLower() == TransactionStatus.Initiate.ToString().ToLower())
                                            {
                                                TransactionHeaderDetail.transaction_status_id = Convert.ToInt32(TransactionStatus.Initiate);
                                            }
                                            else if (sheet.GetCell(rIndex, 4).Text.ToLower() == TransactionStatus.Pending.ToString().ToLower())
                                            {
                                                TransactionHeaderDetail.transaction_status_id = Convert.ToInt32(TransactionStatus.Pending);
                                            }
                                            else if (sheet.GetCell(rIndex, 4).Text.ToLower() == TransactionStatus.Cancelled.ToString().ToLower())
                                            {
                                                TransactionHeaderDetail.transaction_status_id = Convert.ToInt32(TransactionStatus.Cancelled);
                                            }
                                        }
                                        if (string.IsNullOrEmpty(sheet.GetCell(rIndex, 5)?.Text) == false)
                                        {
                                            // Same mapping for approval status. A blank cell
                                            // leaves approval_status_id at its default.
                                            if (sheet.GetCell(rIndex, 5).Text.ToLower() == ApprovalStatus.Approved.ToString().ToLower())
                                            {
                                                TransactionHeaderDetail.approval_status_id = Convert.ToInt32(ApprovalStatus.Approved);
                                            }
                                            else if (sheet.GetCell(rIndex, 5).Text.ToLower() == ApprovalStatus.Rejected.ToString().ToLower())
                                            {
                                                TransactionHeaderDetail.approval_status_id = Convert.ToInt32(ApprovalStatus.Rejected);
                                            }
                                            else if (sheet.GetCell(rIndex, 5).Text.ToLower() == ApprovalStatus.PendingApproval.ToString().ToLower())
                                            {
                                                TransactionHeaderDetail.approval_status_id = Convert.ToInt32(ApprovalStatus.PendingApproval);
                                            }
                                        }

                                        dBContext.Add(TransactionHeaderDetail);
                                    }

                                }

                                if (dBContext.Count > 0)
                                {
                                    for (int k = 0; k < dBContext.Count; k++)
                                    {
                                        RewardTransactionDetail_TempDetail excel_DBContext = new RewardTransactionDetail_TempDetail();
                                        // The person and company passed to the upsert come from
                                        // CurrentProfile.LoginUser, not from this method's
                                        // person_id and company_id parameters. The upsert result
                                        // is not checked.
                                        rewardTransactionDetail_Temp_Repo.UpsertRewardTransactionDetail_Temp(dBContext[k],
                                                                                                             CurrentProfile.LoginUser.person_id,
                                                                                                             CurrentProfile.LoginUser.company);

                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                string Err = ex.ToString();
                                // The rethrow leaves the row loop, and the outer catch logs it and
                                // returns null. Rows already upserted for earlier spreadsheet rows
                                // stay in the temp table.
                                throw;
                            }

                        }

                        // On this path inserted_rows is returned as initialized, and updated_rows
                        // carries RowErrorCount, which is 0 here.
                        return new TransactionDetailExcelImportResult { batch_guid = batch_guid, inserted_rows = inserted_rows, updated_rows = RowErrorCount, response = "Success", message = message };
                    }

                    else
                    {

                        // Rejection result. updated_rows holds the error count, and message holds
                        // the error file's name under /Files/ErrorListFiles, so the caller can
                        // offer that list.
                        return new TransactionDetailExcelImportResult { batch_guid = batch_guid, inserted_rows = inserted_rows, updated_rows = RowErrorCount, response = "ErrorTemplate", message = pName };

                    }
                }
                // Reached only when no sheet name matched "DATA" case-insensitively. It reports
                // "Success" with zero counts, and no error file is written.
                return new TransactionDetailExcelImportResult { batch_guid = batch_guid, inserted_rows = inserted_rows, updated_rows = RowErrorCount, response = "Success", message = message };

            }
            catch (Exception ex)
            {
                // Catches failures from workbook loading, path mapping, repository calls and the
                // rethrow above. All of them end as a logged message and a null result.
                ErrorHandler.ErrorLog(ex.Message, "Data:RewardTransactionHeaderService:ImportTransactionDetail", "Company ID |" + company_id);
                return null;
            }
        }
        /// <summary>
        /// Exposes the temp-table clear on its own. There is no try/catch, so repository exceptions
        /// reach the caller.
        /// </summary>
        public bool DeleteRewardTransactionDetail()
        {
            return rewardTransactionDetail_Temp_Repo.DeleteRewardTransactionDetail();

        }
        /// <summary>
        /// Looks up detail ids by the two string keys. companyID is used only in the error log
        /// entry, and failures return null.
        /// </summary>
        public List<idDTO> GetTransactiondetailByuseridandrewaedId(string id, string rewardid, int companyID)
        {
            try
            {
                return rewardTransactionHeaderRepo.GetTransactionDetailsbyuseridandrewardid(id, rewardid);
            }
            catch (Exception ex)
            {
                // log error.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:RewardTransactionHeaderService:" + "GetTransaction", "Company ID : " + companyID);
                return null;
            }
        }

    }
}

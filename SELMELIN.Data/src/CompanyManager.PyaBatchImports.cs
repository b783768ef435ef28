/*
 * Manages company departments, looks up team members, and runs the lifecycle of a PYA batch
 * import. Department rows and batch records are read and written in PostgreSQL through SQLExecute.
 * Customer rows, the Loans_Scoring procedure and scoring results live in SQL Server, reached
 * through the "MSSQLServices_SRV_BI" connection string. A batch must first exist for the login
 * company, because GetPYABatchImportByID returning null makes the import and update paths stop.
 * After that, customer ids are imported from Excel, scoring runs on a separate thread that marks
 * the batch with status 20 and then back to 10, and results are exported as Excel bytes. Most
 * methods log failures through ErrorHandler.ErrorLog and return null, false or a "Fail" result
 * instead of throwing.
 */
using Binarytree.Data;
using Binarytree.Data.Extenders;
using SELMELIN.Data.Data_Helpers;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.Utilities;
using SELMELIN.Utilities.Reporting;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;

namespace SELMELIN.Data
{
    public partial class CompanyManager
    {
        /// <summary>
        /// Saves a department only when it is new or already belongs to the login user's company,
        /// and returns the saved row or null. Example: a department with id 7 that is owned by
        /// another company gives no lookup rows while its id is above 0, so the method returns null
        /// and writes nothing.
        /// </summary>
        public CompanyDepartments AddUpdateCompanyDepartment(CompanyDepartments cdep)
        {
            try
            {
                // A create_user of 0 or below means the record was never saved, so the creation
                // stamps are set only once and kept on later updates.
                if (cdep.create_user <= 0)
                {
                    cdep.create_date = System.DateTime.Now;
                    cdep.create_user = CurrentProfile.LoginUser.person_id;
                }

                // Filters on the login user's company and on cdep.id, so the check below can tell
                // a new record from an existing one in the same company.
                PagingExtender pagingExtender = new PagingExtender { totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10
                                                                    , filter = new List<FilterNode>() {
                                                                            new FilterNode() { key = "company_id", mark = "equals", value = CurrentProfile.LoginUser.company.ToString() },
                                                                            new FilterNode() { key = "id", mark = "equals", value = cdep.id.ToString() }
                                                                        }
                                                                    , sort = new List<SortNode>()
                                                                    , quickFilter = new List<FilterNode>() };

                using (SQLExecute pgExec = new SQLExecute(connectionInfo: ConnectionHelpers.GetConnectionInfo()))
                {
                    List<CompanyDepartments> cd = pgExec.Select<CompanyDepartments>(queryExtender: pagingExtender.GetExtender<CompanyDepartments>(type: Binarytree.Data.Enums.dbType.PostgreSQL), false);
                    // Two cases pass. The first is no match with id 0 or below, which is an
                    // insert. The second is exactly one match with the same id, which is an
                    // update. Anything else, such as a positive id with no match, is rejected.
                    if ((cd.Count == 0 && cdep.id <= 0) || (cd.Count == 1 && cdep.id == cd[0].id))
                    {
                        cdep.last_update = System.DateTime.Now;
                        cdep.last_user = CurrentProfile.LoginUser.person_id;
                        return pgExec.UpSert<CompanyDepartments>(cdep);
                    }
                    else
                    {
                        // Null marks a rejected save, and AddUpdateCompanyDepartments leaves such
                        // items out of its result.
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateCompanyDepartment", "");
                return null;
            }
        }

        /// <summary>
        /// Saves each department in turn through AddUpdateCompanyDepartment. Rejected items are
        /// dropped, so the result can be shorter than the input and positions may not line up. Each
        /// save uses its own connection, so saves made before an exception stay in place while the
        /// method returns null.
        /// </summary>
        public List<CompanyDepartments> AddUpdateCompanyDepartments(List<CompanyDepartments> cdeps)
        {
            try
            {
                List<CompanyDepartments> cdepsUpdated = new List<CompanyDepartments>();
                foreach(CompanyDepartments cdep in cdeps)
                {
                    CompanyDepartments cdepTest = AddUpdateCompanyDepartment(cdep);
                    if(cdepTest != null)
                    {
                        cdepsUpdated.Add(cdepTest);
                    }
                }
                return cdepsUpdated;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AddUpdateCompanyDepartments", "");
                return null;
            }
        }

        /// <summary>
        /// Soft-deletes by setting is_deleted on the row that matches cdep.id alone. It returns
        /// true whenever no exception is thrown, even if no row matched.
        /// </summary>
        public bool DeleteCompanyDepartments(CompanyDepartments cdep)
        {
            try
            {
                string query = string.Format(@"UPDATE company_department
                                                    SET is_deleted = 'true'
                                                    where id = {0}", cdep.id);

                using (SQLExecute pgExec = new SQLExecute(connectionInfo: ConnectionHelpers.GetConnectionInfo()))
                {
                    pgExec.Query<CompanyDepartments>(query);
                }

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:DeleteCompanyDepartments", "");
                return false;
            }
        }

        /// <summary>
        /// Returns active members of store teamID for companyID. A null or empty roleIDsFilter
        /// means all roles are included. Example: roles [3, 5] add "csu.role_id in (3,5)". This
        /// method has no try/catch, so database errors reach the caller.
        /// </summary>
        public List<TeamMember> GetCurrentTeamMembers(int teamID, int companyID, List<int> roleIDsFilter = null)
        {
            string getCurrentTeamMembersQuery = string.Empty;
            if (roleIDsFilter == null || roleIDsFilter.Count == 0)
            {
                getCurrentTeamMembersQuery = string.Format(@" SELECT p.person_id, p.employee_code, p.first_name, p.last_name, csu.role_id
										FROM person p
										JOIN company_store_users csu ON p.person_id = csu.user_id
										JOIN person_permissions pp ON p.person_id = pp.person_id AND pp.company_id={1}
										WHERE csu.store_id = {0} AND pp.active=true", teamID, companyID);
            }
            else
            {
                // String.Join turns the role list into the comma-separated IN list.
                getCurrentTeamMembersQuery = string.Format(@" SELECT p.person_id, p.employee_code, p.first_name, p.last_name, csu.role_id
										FROM person p
										JOIN company_store_users csu ON p.person_id = csu.user_id
										JOIN person_permissions pp ON p.person_id = pp.person_id AND pp.company_id={2}
										WHERE csu.store_id = {0} AND pp.active=true AND csu.role_id in ({1});", teamID, String.Join(",", roleIDsFilter), companyID);
            }
            using (SQLExecute service_exec = new SQLExecute(connectionInfo: ConnectionHelpers.GetConnectionInfo()))
            {
                return service_exec.Query<TeamMember>(getCurrentTeamMembersQuery);
            }
        }

        /// <summary>
        /// Loads a non-deleted batch by id within the company. Select with true returns a single
        /// object, and callers treat null as not found. Exceptions are not caught here.
        /// </summary>
        public PYABatchImport GetPYABatchImportByID(int batch_id, int companyID)
        {
            PYABatchImport pyaBI = new PYABatchImport();
            PagingExtender pagingExtender = new PagingExtender { totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10
                                                                , filter = new List<FilterNode>() {
                                                                        new FilterNode() { key = "batch_id", mark = "equals", value = batch_id.ToString() },
                                                                        new FilterNode() { key = "company_id", mark = "equals", value = companyID.ToString() },
                                                                        new FilterNode() { key = "is_deleted", mark = "equals", value = "false" }
                                                                    }
                                                                , sort = new List<SortNode>()
                                                                , quickFilter = new List<FilterNode>() };
            using (SQLExecute pgExec = new SQLExecute(connectionInfo: ConnectionHelpers.GetConnectionInfo()))
            {
                pyaBI = pgExec.Select<PYABatchImport>(queryExtender: pagingExtender.GetExtender<PYABatchImport>(type: Binarytree.Data.Enums.dbType.PostgreSQL), true);
            }
            return pyaBI;

        }

        /// <summary>
        /// Creates a batch when batch_id is 0, with status 10 and all stamps set. Otherwise it
        /// updates only description, is_deleted, status and the last-update stamps of an existing
        /// non-deleted batch of the company. The PostgreSQL write finishes before the SQL Server
        /// description update, so if the SQL Server step throws, the batch change stays saved while
        /// null is returned.
        /// </summary>
        public PYABatchImport UpsertPYABatchImport(PYABatchImport data, int personID, int companyID)
        {
            try
            {

                bool isUpdateSQLServer = false;
                // Because of the is_deleted filter, a batch that is already deleted is not found,
                // and the update path returns null.
                PagingExtender pagingExtender = new PagingExtender { totalPages = 1, totalRows = 1, pageIndex = 0, pageSize = 10
                                                                    , filter = new List<FilterNode>() {
                                                                            new FilterNode() { key = "batch_id", mark = "equals", value = data.batch_id.ToString() },
                                                                            new FilterNode() { key = "company_id", mark = "equals", value = companyID.ToString() },
                                                                            new FilterNode() { key = "is_deleted", mark = "equals", value = "false" }
                                                                        }
                                                                    , sort = new List<SortNode>()
                                                                    , quickFilter = new List<FilterNode>() };
                using (SQLExecute pgExec = new SQLExecute(connectionInfo: ConnectionHelpers.GetConnectionInfo()))
                {
                    if (data.batch_id == 0)
                    {
                        data.company_id = companyID;
                        data.create_date = System.DateTime.Now;
                        data.create_user = personID;
                        data.last_update = System.DateTime.Now;
                        data.last_user = personID;
                        // Status 10 is the value AsyncRunPYABatchImportCustomer restores after
                        // scoring, and 20 is the value it sets while the procedure runs.
                        data.status = 10;
                        data = pgExec.UpSert<PYABatchImport>(data);
                    }
                    else
                    {
                        PYABatchImport pyaBI = pgExec.Select<PYABatchImport>(queryExtender: pagingExtender.GetExtender<PYABatchImport>(type: Binarytree.Data.Enums.dbType.PostgreSQL), true);
                        if (pyaBI == null)
                        {
                            return null;
                        }
                        // The SQL Server customer rows are touched only when the description
                        // actually changes.
                        if (pyaBI.description != data.description)
                        {
                            isUpdateSQLServer = true;
                        }
                        pyaBI.description = data.description;
                        // DeletePYABatchImport relies on this copy to set the flag. Callers that
                        // build a fresh PYABatchImport pass the default false here.
                        pyaBI.is_deleted = data.is_deleted;
                        pyaBI.last_update = System.DateTime.Now;
                        pyaBI.last_user = personID;
                        pyaBI.status = data.status;
                        data = pgExec.UpSert<PYABatchImport>(pyaBI);
                    }

                }
                if (isUpdateSQLServer)
                {
                    // Runs after the PostgreSQL connection is disposed, using the batch_id and
                    // last_user returned by the upsert.
                    using (SqlConnection sqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["MSSQLServices_SRV_BI"].ToString()))
                    {
                        sqlConnection.Open();
                        // Keeps the description stored on every customer row of this batch in line
                        // with the batch, because PYABatchImportCustomersProcess copies it there
                        // at insert time.
                        using (System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand("UPDATE [pya_batch_import_customer] SET description=@description, last_update=getdate(), last_user=@last_user WHERE batch_id=@batch_id", sqlConnection))
                        {
                            sqlCommand.Parameters.Clear();
                            sqlCommand.Parameters.Add("@batch_id", SqlDbType.Int).Value = data.batch_id;
                            sqlCommand.Parameters.Add("@description", SqlDbType.VarChar).Value = data.description;
                            sqlCommand.Parameters.Add("@last_user", SqlDbType.Int).Value = data.last_user;
                            sqlCommand.ExecuteNonQuery();
                        }
                    }
                }
                return data;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:UpsertPYABatchImport", "");
                return null;
            }
        }

        /// <summary>
        /// Upserts each batch in order. A failed item comes back as a null entry in the same
        /// position, not removed.
        /// </summary>
        public List<PYABatchImport> UpsertPYABatchImports(List<PYABatchImport> data, int personID, int companyID)
        {
            try
            {
                data = data.Select(x => UpsertPYABatchImport(x, personID, companyID)).ToList();
                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:UpsertPYABatchImports", "");
                return null;
            }
        }

        /// <summary>
        /// Soft-deletes by setting is_deleted on the caller's object and saving it through
        /// UpsertPYABatchImport. It returns false when the batch is not found or the save fails.
        /// </summary>
        public bool DeletePYABatchImport(PYABatchImport data, int personID, int companyID)
        {
            try
            {
                data.is_deleted = true;
                PYABatchImport rsl = UpsertPYABatchImport(data, personID, companyID);
                return rsl != null;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:DeletePYABatchImport", "");
                return false;
            }
        }

        /// <summary>
        /// Validates the batch and file, then reads customer ids from column 1 of every sheet,
        /// skipping the header row. Any empty or duplicate id ends the run with a Fail result
        /// before anything is inserted. It then inserts each id into SQL Server, marks the batch
        /// excel_upload, and reports the count.
        /// </summary>
        public PYABatchExcelImportResult PYABatchImportCustomersProcess(HttpPostedFile file, int batch_id, int personID, int companyID)
        {
            try
            {
                // This runs before the null check below, so a lookup exception lands in the outer
                // catch with "Unknown error".
                PYABatchImport pyaBatchImport = GetPYABatchImportByID(batch_id, companyID);
                PYABatchExcelImportResult pyaBatchExcelImportResult = new PYABatchExcelImportResult();
                List<PYABatchImportCustomer> importCustomer = new List<PYABatchImportCustomer>();
                C1.C1Excel.C1XLBook excelBook = new C1.C1Excel.C1XLBook();
                Stream stream = file.InputStream;
                // Set just before each throw inside the sheet loop and read back by the inner
                // catch.
                string error_message = "Unknown error";
                int numRows = 0;
                if (pyaBatchImport == null)
                {
                    return new PYABatchExcelImportResult { batch_id = batch_id, inserted_rows = 0, updated_rows = 0, response = "Fail", message = "Unmatching batch ID" };
                }
                // The extension test is case-sensitive, so "DATA.XLSX" is rejected as not Excel.
                if (file.FileName.EndsWith(".xlsx") || file.FileName.EndsWith(".xls"))
                {
                    try
                    {
                        // ".xlsx" does not end with ".xls", so only .xls files load as Biff8, and
                        // everything else loads as OpenXml.
                        excelBook.Load(stream, file.FileName.EndsWith(".xls") ? C1.C1Excel.FileFormat.Biff8 : C1.C1Excel.FileFormat.OpenXml);
                    }
                    catch(Exception e)
                    {
                        return new PYABatchExcelImportResult { batch_id = batch_id, inserted_rows = 0, updated_rows = 0, response = "Fail", message = "Failed to open Excel file!" };
                    }
                }
                else
                {
                    return new PYABatchExcelImportResult { batch_id = batch_id, inserted_rows = 0, updated_rows = 0, response = "Fail", message = "Required type: Excel"};
                }
                // importCustomer is shared across sheets, so a customer id repeated on a second
                // sheet is also rejected as a duplicate.
                foreach (C1.C1Excel.XLSheet sheet in excelBook.Sheets)
                {
                    numRows = sheet.Rows.Count;
                    // Starts at index 1 to skip the header row. Messages add 1 to give a 1-based
                    // line, so index 4 is reported as "line:5".
                    int rowCounter = 1;
                    // The cell is fetched ahead of the loop and fetched again after each
                    // increment.
                    C1.C1Excel.XLCell row = sheet.GetCell(rowCounter, 0);
                    try
                    {
                        while (rowCounter < numRows)
                        {
                            if (row == null)
                            {
                                error_message = "Empty row at line:" + (rowCounter + 1).ToString();
                                // The empty exception carries no text; the catch below returns the
                                // error_message set just before it.
                                throw new Exception();
                            }
                            if (sheet[rowCounter, 0].Value == null)
                            {
                                error_message = "Empty field at line:" + (rowCounter + 1).ToString() + ", column: 1";
                                throw new Exception();
                            }
                            if(sheet[rowCounter, 0].Value != null)
                            {
                                // Compares the string form of each cell against the ids collected
                                // so far. Example: "A1" at indexes 1 and 2 makes the second row
                                // return "Duplicate Customer ID at line3".
                                if (!importCustomer.Any(x => x.customer_id == sheet[rowCounter, 0].Value.ToString()))
                                {
                                    importCustomer.Add(new PYABatchImportCustomer
                                    {
                                        batch_id = batch_id,
                                        customer_id = sheet[rowCounter, 0].Value.ToString(),
                                        company_id = companyID,
                                        create_date = System.DateTime.Now,
                                        last_update = System.DateTime.Now,
                                        create_user = personID,
                                        last_user = personID
                                    });
                                    rowCounter++;
                                    row = sheet.GetCell(rowCounter, 0);
                                    continue;
                                }else if(sheet[rowCounter, 0].Value != null)
                                {
                                    pyaBatchExcelImportResult = new PYABatchExcelImportResult { batch_id = batch_id, inserted_rows = 0, updated_rows = 0, response = "Fail" };
                                    pyaBatchExcelImportResult.message = "Duplicate Customer ID at line" + (rowCounter + 1).ToString() + ", column: 1";
                                    return pyaBatchExcelImportResult;
                                }
                            }
                            pyaBatchExcelImportResult = new PYABatchExcelImportResult { batch_id = batch_id, inserted_rows = 0, updated_rows = 0, response = "Fail" };
                            pyaBatchExcelImportResult.message = "Empty cell at line" + (rowCounter + 1).ToString() + ", column: 1";
                            return pyaBatchExcelImportResult;
                        }
                    }
                    catch (Exception ex)
                    {
                        return new PYABatchExcelImportResult { batch_id = batch_id, inserted_rows = 0, updated_rows = 0, response = "Fail", message = error_message };
                    }
                }

                // Inserts one row per collected id by reusing one command with fresh parameters.
                // Each insert runs on its own, so if one throws, rows already inserted remain and
                // the outer catch reports Fail.
                using (SqlConnection sqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["MSSQLServices_SRV_BI"].ToString()))
                {
                    sqlConnection.Open();
                    using (System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand("INSERT INTO [pya_batch_import_customer] (batch_id,description,customer_id,create_date,last_update,create_user,last_user,company_id) " +
                        " VALUES (@batch_id,@description,@customer_id,getdate(),getdate(),@create_user,@last_user,@company_id)", sqlConnection))
                    {
                        foreach (PYABatchImportCustomer data in importCustomer)
                        {
                            sqlCommand.Parameters.Clear();
                            sqlCommand.Parameters.Add("@batch_id", SqlDbType.Int).Value = data.batch_id;
                            sqlCommand.Parameters.Add("@customer_id", SqlDbType.VarChar).Value = data.customer_id;
                            // Every customer row takes the batch description, which
                            // UpsertPYABatchImport later keeps in step.
                            sqlCommand.Parameters.Add("@description", SqlDbType.VarChar).Value = pyaBatchImport.description;
                            sqlCommand.Parameters.Add("@create_user", SqlDbType.Int).Value = data.create_user;
                            sqlCommand.Parameters.Add("@last_user", SqlDbType.Int).Value = data.last_user;
                            sqlCommand.Parameters.Add("@company_id", SqlDbType.Int).Value = data.company_id;
                            sqlCommand.ExecuteNonQuery();
                        }
                    }
                }
                using (SQLExecute pgExec = new SQLExecute(connectionInfo: ConnectionHelpers.GetConnectionInfo()))
                {
                    // Records on the batch that its customers have been uploaded.
                    pyaBatchImport.excel_upload = true;
                    pyaBatchImport = pgExec.UpSert<PYABatchImport>(pyaBatchImport);
                }

                // inserted_rows counts the distinct ids collected; updated_rows is always 0 on
                // this path.
                pyaBatchExcelImportResult = new PYABatchExcelImportResult { batch_id = batch_id, inserted_rows = importCustomer.Count(), updated_rows = 0, response = "Success", message = "" };
                return pyaBatchExcelImportResult;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:PYABatchImportCustomersProcess", "");
                return new PYABatchExcelImportResult { batch_id = batch_id, inserted_rows = 0, updated_rows = 0, response = "Fail", message = "Unknown error" };
            }
        }


        /// <summary>
        /// Starts a dedicated thread for the scoring run and returns true as soon as it starts, not
        /// when scoring ends. Errors inside the thread are only logged by
        /// AsyncRunPYABatchImportCustomer. A new Thread is a foreground thread by default, so it
        /// keeps the process alive until it finishes.
        /// </summary>
        public bool RunPYABatchImportCustomer(int batch_id, int personID, int companyID)
        {
            try
            {
                Thread newThread = new Thread(() => {
                    AsyncRunPYABatchImportCustomer(batch_id, personID, companyID);
                });
                newThread.Start();
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:RunPYABatchImportCustomer", "");
                return false;
            }
        }

        /// <summary>
        /// Sets the batch to status 20, runs Loans_Scoring for it, then sets status 10. On an
        /// exception it logs the error and restores status 10 only if the batch was loaded.
        /// </summary>
        public void AsyncRunPYABatchImportCustomer(int batch_id, int personID, int companyID)
        {
            PYABatchImport pyaBatchImport = null;
            try
            {
                pyaBatchImport = GetPYABatchImportByID(batch_id, companyID);
                // The current description is passed through so the upsert neither blanks it nor
                // starts the SQL Server description update. If the batch was not found, the upsert
                // finds nothing and returns null.
                UpsertPYABatchImport(new PYABatchImport { batch_id = batch_id, status = 20, description = pyaBatchImport != null ? pyaBatchImport.description : null }, personID, companyID);
                // Declares a variable, runs the procedure with the batch id, and selects its
                // return value. ExecuteScalar reads that value, and the method discards it.
                string query = @"DECLARE	@return_value int
                                                   EXEC	@return_value = [dbo].[Loans_Scoring]
                                                   		@batch_id = @batch_id_value
                                                   SELECT	'Return Value' = @return_value";

                using (SqlConnection sqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["MSSQLServices_SRV_BI"].ToString()))
                {
                    sqlConnection.Open();
                    using (System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand(query, sqlConnection))
                    {
                        // A timeout of 0 lets the command wait with no limit, so a long scoring
                        // run is not cut off.
                        sqlCommand.CommandTimeout = 0;
                        sqlCommand.CommandType = CommandType.Text;
                        // The batch id is sent as its text form, as a VarChar parameter.
                        sqlCommand.Parameters.Add("@batch_id_value", SqlDbType.VarChar).Value = batch_id.ToString();
                        sqlCommand.ExecuteScalar();
                    }
                    sqlConnection.Close();
                }

                UpsertPYABatchImport(new PYABatchImport { batch_id = batch_id, status = 10, description = pyaBatchImport != null ? pyaBatchImport.description : null }, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:AsyncRunPYABatchImportCustomer", "");
                // When the failure happened while loading the batch, pyaBatchImport is still null
                // and the status is left as it was.
                if (pyaBatchImport != null)
                {
                    UpsertPYABatchImport(new PYABatchImport { batch_id = batch_id, status = 10, description = pyaBatchImport.description }, personID, companyID);
                }

            }
        }

        /// <summary>
        /// Reads every result row for the batch from PYA_Batch_Results and turns the list into
        /// Excel bytes through ExcelReport. It returns null on any error.
        /// </summary>
        public byte[] ExportPYABatchExcel(int batchID)
        {
            try
            {
                List<PYABatchExportRow> pyaBatchExport = new List<PYABatchExportRow>();
                using (SqlConnection sqlConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["MSSQLServices_SRV_BI"].ToString()))
                {
                    sqlConnection.Open();
                    using (System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand("SELECT BATCH_ID, SCORE_ID, SCORE_RUN_DATE, CUSTOMER_CODE, HEADER_SCORE_VALUE, SCORE_BASE_VALUE, DESCRIPTION, SCORE_FINDING, SCORE_VALUE FROM [Customer_Scoring_CustomList].[dbo].[PYA_Batch_Results] WHERE BATCH_ID = @batch_id;", sqlConnection))
                    {
                        sqlCommand.CommandTimeout = 0;
                        sqlCommand.CommandType = CommandType.Text;
                        sqlCommand.Parameters.Add("@batch_id", SqlDbType.Int).Value = batchID;
                        using (SqlDataReader sqlDataReader = sqlCommand.ExecuteReader())
                        {
                            while (sqlDataReader.Read())
                            {
                                // NULL checks use column ordinals that match the SELECT order,
                                // while values are read by name. NULL becomes 0, an empty string
                                // or default(DateTime). A column of another type makes the cast
                                // throw, and the catch then returns null.
                                pyaBatchExport.Add(new PYABatchExportRow
                                {
                                    batch_id = (sqlDataReader.IsDBNull(0) ? 0 : (int)sqlDataReader["BATCH_ID"]),
                                    score_id = (sqlDataReader.IsDBNull(1) ? 0 : (int)sqlDataReader["SCORE_ID"]),
                                    score_run_date = (sqlDataReader.IsDBNull(2) ? new DateTime() : (DateTime)sqlDataReader["SCORE_RUN_DATE"]),
                                    customer_code = (sqlDataReader.IsDBNull(3) ? "" : (string)sqlDataReader["CUSTOMER_CODE"]),
                                    header_score_value = (sqlDataReader.IsDBNull(4) ? 0 : (decimal)sqlDataReader["HEADER_SCORE_VALUE"]),
                                    score_base_value = (sqlDataReader.IsDBNull(5) ? 0 : (decimal)sqlDataReader["SCORE_BASE_VALUE"]),
                                    description = (sqlDataReader.IsDBNull(6) ? "" : (string)sqlDataReader["DESCRIPTION"]),
                                    score_finding = (sqlDataReader.IsDBNull(7) ? "" : (string)sqlDataReader["SCORE_FINDING"]),
                                    score_value = (sqlDataReader.IsDBNull(8) ? 0 : (decimal)sqlDataReader["SCORE_VALUE"])
                                });
                            }
                        }
                    }
                    sqlConnection.Close();
                }
                ExcelReport<PYABatchExportRow> report = new ExcelReport<PYABatchExportRow>();
                // Passes the collected rows with "Exported Data", true and null to
                // ExcelReport.ExportExcel and returns its bytes. An empty batch still produces a
                // workbook from an empty list.
                return report.ExportExcel(pyaBatchExport, "Exported Data", true, null);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CompanyManager:ExportPYABatchExcel", "");
                return null;
            }
        }
    }
}

using System.Collections.Generic;
using System.Data;
using SELMELIN.POCOs;

namespace SELMELIN.Data.DataImport
{
    /// <summary>
    /// An implementation keeps state between calls through request, response and template, so the
    /// steps must run on the same instance.
    /// </summary>
    public interface IDataImportService
	{
        /// <summary>
        /// Contains the Result of the last operation performed. The interface wil  always return this to calling program
        /// </summary>
        DataImportResponse response { get; set; }

        /// <summary>
        /// Contains all the params that the program calling the interface will pass. This interface will work with these mostly
        /// </summary>
        DataImportRequest request { get; set; }

        /// <summary>
        /// Contains the definition of the template, for the respective data source interface, and version of template 
        /// Definition is determined based on request.data_type for which interface is creates, and request.template_version_id
        /// </summary>
        ExcelImportTemplate template { get; set; }

        /// <summary>
        /// The user that is logged in at time of data import and is importing the data
        /// </summary>
        int requestingPersonID { get; set; }
        /// <summary>
        /// The company the user is logged in at time of data import.
        /// </summary>
        int companyID { get; set; }

        /// <summary>
        /// Called after reading and loading data files, prior to saving as intermediate table of Excel Row/columns
        /// Does data validation as per requirements.
        /// Update row status field in request.ImportRows list, to denote if data is Valid or not valid
        /// </summary>
        /// <returns></returns>
        bool ValidateImportData();

        /// <summary>
        /// Creates the StagingTable name if it doesn't exist. 
        /// This is used to save the data regardless of further success with any other step.
        /// This will be logged within the DataImportHeader record
        /// </summary>
        /// <returns></returns>
        bool SaveImportDataAsTempFile();
		#region Database Functions
        /// <summary>
        /// Save a new Data Import Log record for this data import
        /// </summary>
        /// <returns></returns>
        bool LogDataImportHeader(DataImportHeader header);

        /// <summary>
        /// Saves the Validated Data into the Intermediate table.
        /// Without calling Save_BeginTransaction, Save_Rollback, etc...
        /// If called without other operations (which is the norm) 
        /// Each function call until 'end' will use a different DB connection and auto-commit
        ///  request: has:
        ///       - request.ImportRows (header and data records, with is_valid flag and no validation errors)
        ///       - request.current_admin_user.id
        ///  response: to save
        ///       - response.RowsImported
        /// </summary>
        /// <returns></returns>
        bool InsertToIntermediate();

        /// <summary>
        /// Definition will differ for each instance of this Interface.
        /// Will create and open a database connection, and create a command.
        /// Then add paramters to call command with and execute it. 
        /// Stored Procedures name and paramter list is what can change for each interface.
        /// This function depends on the interface to
        ///     - Call IDatabaseManager.Open() to open database connection
        ///     - Call IDatabaseManager.CreateCommand()
        ///     - call Add***Parameter as required
        ///     - and finally call ExecuteNonQuery()
        /// Do NOT attempt any procedures if request.pass_validations == false;
        /// </summary>
        /// <returns></returns>
        bool ExecuteImportProcedure(bool update_used = false);

        /// <summary>
        /// This returns the same response object that the response property holds.
        /// </summary>
        DataImportResponse HandleDataImport(bool deleteAll, bool update_used = false);
        /// <summary>
        /// Each command in the list runs a batch of inserts into the intermediate table, so the
        /// caller can run them inside one shared transaction.
        /// </summary>
        List<IDbCommand> GetIntermediateInsertCommand();
        #endregion
	}
}

/*
 * Runs the database routine database_sync_actions() through the shared Dapper repository base. All
 * five standard SQL properties throw, so the class works only through its one explicit method. No
 * code here reads the EmployeeWorkingHours type argument.
 */
using SELMELIN.POCOs.RalreTroManagement.DapperRepoModels;
namespace SELMELIN.Data.Repositories.Classes
{
    using BTInfra.Data.Dapper;
    using System;

    public class DatabaseMaintanceRepo : DapperRepository<EmployeeWorkingHours>
    {
        public DatabaseMaintanceRepo(string connstr, string providerName, string keyColumn)
        : base(connstr, providerName, keyColumn) { }

        public DatabaseMaintanceRepo(DapperContext ctx, string keyColumn)
            : base(ctx, keyColumn) { }

        /// <summary>
        /// Reading this property, or any of the other four SQL properties, throws
        /// NotSupportedException. Any base operation that needs one of them fails instead of
        /// running a query.
        /// </summary>
        public override string selectSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string insertSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string updateSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string deleteSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override string countSql
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public void Execute_database_sync_actions()
        {
            try
            {
                // The routine is called with SELECT, so it runs as a plain query, and any rows it
                // returns are not read.
                string query = string.Format(@"SELECT * FROM database_sync_actions();");
                base.ExecuteQuery(query);
                return;
            }
            catch (Exception e)
            {
                // The message is logged with a location tag, then the bare throw rethrows the same
                // exception with its stack trace, so callers still see the failure.
                ErrorHandler.ErrorLog(e.Message, "Selmelin.Data.Repositories:DatabaseMaintanceRepo:Execute_database_sync_actions", string.Empty);
                throw;
            }
        }


    }
}

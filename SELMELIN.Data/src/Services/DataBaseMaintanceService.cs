/*
 * Thin service that runs the database sync actions by forwarding the call to a
 * DatabaseMaintanceRepo, which it either builds from a connection string and provider or receives
 * ready-made.
 */
using Npgsql;
using SELMELIN.Data.Repositories.Classes;

namespace SELMELIN.Data.Services
{
    public class DatabaseMaintanceService
    {
        #region PROPERTIES

        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private DatabaseMaintanceRepo dbRepo { get; set; }


        #endregion

        #region CONSTRUCTORS

        public DatabaseMaintanceService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            dbRepo = new DatabaseMaintanceRepo(dbconnstr, dbprovider, "record_id");
        }
        /// <summary>
        /// When the repository is passed in, dbconnstr and dbprovider stay unset; only dbRepo is
        /// used by the method below.
        /// </summary>
        public DatabaseMaintanceService(DatabaseMaintanceRepo repo)
        {
            this.dbRepo = repo;
        }
        #endregion

        #region METHODS

        public void Execute_database_sync_actions()
        {
            this.dbRepo.Execute_database_sync_actions();
        }

        #endregion


    }
}

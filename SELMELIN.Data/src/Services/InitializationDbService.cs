/*
 * Installs module permission records by passing a list of SysModulePermission entries straight to
 * an InitializationDbRepository. The repository is either built from a connection string and
 * provider or received ready-made.
 */
using System.Collections.Generic;
using SELMELIN.Data.Repositories.Classes;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using SELMELIN.Utilities;

namespace SELMELIN.Data.Services
{
    public class InitializationDbService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private InitializationDbRepository dbRepo { get; set; }

        public InitializationDbService(string dbConnString, string DbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            dbRepo = new InitializationDbRepository(dbconnstr, dbprovider, "id");
        }


        /// <summary>
        /// Takes an existing repository and leaves the connection string and provider fields unset.
        /// </summary>
        public InitializationDbService(InitializationDbRepository dbRepo)
        {
            this.dbRepo = dbRepo;
        }

        public bool DbInstallationPermissions(List<SysModulePermission> data)
        {
            return dbRepo.DbInstallationPermissions(data);
        }
    }
}

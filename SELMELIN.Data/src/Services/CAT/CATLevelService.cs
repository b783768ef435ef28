/*
 * Wraps a CATLevelRepository to save CAT levels and to list them by company or by a set of ids.
 * Upserts and id lookups log exceptions through ErrorHandler and return null; the company listing
 * lets exceptions propagate.
 */
using SynoTo.Data;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs.CAT;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Services.CAT
{
    public class CATLevelService
    {
        #region Properties
        private string dbconnstr { get; set; }

        private string dbprovider { get; set; }

        private NotificationService notificationsSrv { get; set; }

        private CATLevelRepository catLevelRepo { get; set; }
        #endregion

        #region Constructor
        public CATLevelService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            catLevelRepo = new CATLevelRepository(dbconnstr, dbprovider, "id");
            notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public CATLevelService(string dbConnString, string dbProvider)
        {
            dbconnstr = dbConnString;
            dbprovider = dbProvider;
            catLevelRepo = new CATLevelRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Takes a ready-made repository instead of building one from a connection string.
        /// </summary>
        public CATLevelService(CATLevelRepository catLevelRepo)
        {
            this.catLevelRepo = catLevelRepo;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Any repository exception is logged with the company id and turned into a null result.
        /// </summary>
        public CATLevelDetail UpsertCATLevel(CATLevelDetail data, int personID, int companyID)
        {
            try
            {
                return catLevelRepo.UpsertCATLevel(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATLevelService:UpsertCATLevel", "Company ID |" + companyID);
                return null;
            }
        }

        /// <summary>
        /// Has no exception handling, so repository errors reach the caller.
        /// </summary>
        public List<CATLevelDetail> GetGetCATLevel(int companyID)
        {
            return catLevelRepo.GetGetCATLevel(companyID);
        }

        public List<CATLevelDetail> GetCATLevelByIds(List<int> data, int personID, int companyID)
        {
            try
            {
                // The ids are passed as one comma-separated string, so [3, 7] becomes "3,7" and an
                // empty list becomes an empty string.
                string strIds = String.Join(",", data);
                return catLevelRepo.GetCATLevelByIds(strIds, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATLevelService:GetCATLevelByIds", "Company ID |" + companyID);
                return null;
            }
        }
        #endregion
    }
}

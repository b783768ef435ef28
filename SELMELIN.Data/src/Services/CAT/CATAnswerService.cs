/*
 * Saves one answer and loads one answer by its ID through the answer repository. Each exception is
 * logged with the company ID, and null is returned instead of rethrowing. The connection-string
 * constructors create the repository, while the third constructor accepts an existing one.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs.CAT;
using System;
using System.Linq;

namespace SELMELIN.Data.Services.CAT
{
    public class CATAnswerService
    {
        private String dbconnstr { get; set; }

        private String dbprovider { get; set; }

        NotificationService notificationsSrv { get; set; }

        #region Repositories
        CATAnswerRepository catAnswerRepo { get; set; }

        #endregion Repositories


        #region Constructors
        public CATAnswerService(string dbConnString, string DbProvider, String dbConnStringFiles, string dbProviderFiles)
        {

            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.catAnswerRepo = new CATAnswerRepository(dbconnstr, dbprovider, "id");
        }

        public CATAnswerService(String dbConnString, String dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.catAnswerRepo = new CATAnswerRepository(dbconnstr, dbprovider, "id");

        }

        /// <summary>
        /// Only the repository is set, so the connection fields remain null.
        /// </summary>
        public CATAnswerService(CATAnswerRepository catAnswerRepo)
        {
            this.catAnswerRepo = catAnswerRepo;
        }
        #endregion Constructors


        public CATAnswerDetail UpsertCATAnswer(CATAnswerDetail data, int personID, int companyID)
        {
            try
            {

                return catAnswerRepo.UpsertCATAnswer(data, personID, companyID);

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CATAnswerService:UpsertCATAnswer", "Company ID |" + companyID);
                return null;
            }
        }


        public CATAnswerDetail GetCATAnswer(int answer_id, int personID, int companyID)
        {
            try
            {

                // IDs of zero or below are turned away before any query, so GetCATAnswer returns
                // null for them without touching the database.
                if (answer_id > 0)
                {
                    // Filters on the id column. SingleOrDefault throws when more than one row
                    // matches, and that exception is caught below, so the caller receives null.
                    return new CATAnswerDetail(catAnswerRepo.GetData("id = " + answer_id).SingleOrDefault());
                }

                return null;

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CATAnswerService:UpsertCATAnswer", "Company ID |" + companyID);
                return null;
            }
        }
    }
}

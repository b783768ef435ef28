/*
 * Saves one answer-detail row and counts the rows linked to an answer, both through the
 * answer-details-table repository. Any repository exception is caught and logged with the company
 * ID. The caller then gets a fallback value (null or 0) instead of the exception. The
 * connection-string constructors build the repository themselves, and the third constructor takes
 * one that already exists.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs.CAT;
using System;

namespace SELMELIN.Data.Services.CAT
{
    public class CATAnswerDetailsTableService
    {
        private String dbconnstr { get; set; }

        private String dbprovider { get; set; }

        NotificationService notificationsSrv { get; set; }

        #region Repositories
        CATAnswerDetailsTableRepository catAnswerDetailsTableRepo { get; set; }

        #endregion Repositories


        #region Constructors
        public CATAnswerDetailsTableService(string dbConnString, string DbProvider, String dbConnStringFiles, string dbProviderFiles)
        {

            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.catAnswerDetailsTableRepo = new CATAnswerDetailsTableRepository(dbconnstr, dbprovider, "id");
        }

        public CATAnswerDetailsTableService(String dbConnString, String dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.catAnswerDetailsTableRepo = new CATAnswerDetailsTableRepository(dbconnstr, dbprovider, "id");

        }

        /// <summary>
        /// Only the supplied repository is stored here, so the connection-string fields stay null.
        /// </summary>
        public CATAnswerDetailsTableService(CATAnswerDetailsTableRepository catAnswerDetailsTableRepo)
        {
            this.catAnswerDetailsTableRepo = catAnswerDetailsTableRepo;
        }
        #endregion Constructors


        public CATAnswerDetailsTableDetail UpsertCATAnswer(CATAnswerDetailsTableDetail data, int personID, int companyID)
        {
            // A null result can mean the repository threw; in that case the message has already
            // been logged with the company ID.
            try
            {

                return catAnswerDetailsTableRepo.UpsertCATAnswer(data, personID, companyID);

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CATAnswerService:UpsertCATAnswer", "Company ID |" + companyID);
                return null;
            }
        }

        public int GetTotalAnsweredCount(int cat_answer_id, int personID, int companyID)
        {
            try
            {
                // Counts rows whose cat_answer_id equals the argument; for 17 the condition is
                // cat_answer_id=17.
                return catAnswerDetailsTableRepo.GetTotalCount("cat_answer_id=" + cat_answer_id);
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:CATAnswerService:GetTotalAnsweredCount", "Company ID |" + companyID + " Cat Answer ID |" + cat_answer_id);
                // A failure also yields 0, so callers cannot tell it apart from an answer with no
                // detail rows.
                return 0;
            }
        }

    }
}

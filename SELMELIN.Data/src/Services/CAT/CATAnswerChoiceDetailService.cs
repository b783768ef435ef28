/*
 * Passes upserts of CAT answer choice detail records to a CATAnswerChoiceDetailRepository. The
 * service either builds that repository from a connection string and provider, with "id" as its
 * key column, or takes one already built. Failures are logged against the company and reported to
 * the caller as a null result instead of an exception.
 */
namespace SELMELIN.Data.Services.CAT
{
    #region using

    using SELMELIN.POCOs;
    using SELMELIN.POCOs.CAT;
    using System.Net.Mail;
    using SELMELIN.Data.Repositories.Classes.CAT;
    using System;

    #endregion using

    /// <summary>
    /// The CATAnswerChoiceDetailService
    /// </summary>
    public class CATAnswerChoiceDetailService
    {
        #region [services]

        /// <summary>
        /// To get DB connection string,
        /// </summary>
        private string dbconnstr { get; set; }
        /// <summary>
        /// To get DB provider,
        /// </summary>
        private string dbprovider { get; set; }

        /// <summary>
        /// notifications.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        /// <summary>
        /// repository.
        /// </summary>
        private CATAnswerChoiceDetailRepository catAnswerChoiceDetailRepo { get; set; }

        #endregion [services]

        #region [constructor]
        /// <summary>
        /// Constructor with essential parameters
        /// </summary>
        /// <param name="dbConnString"></param>
        /// <param name="DbProvider"></param>
        /// <param name="dbConnStringFiles"></param>
        /// <param name="dbProviderFiles"></param>
        public CATAnswerChoiceDetailService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            // The file-store connection and provider parameters are accepted but not used here,
            // and notificationsSrv is not assigned by any constructor in this class.
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            // The repository is keyed on the "id" column, as in the two-argument constructor, so
            // both string-based constructors build the same repository.
            this.catAnswerChoiceDetailRepo = new CATAnswerChoiceDetailRepository(dbconnstr, dbprovider, "id");
        }

        public CATAnswerChoiceDetailService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;

            this.catAnswerChoiceDetailRepo = new CATAnswerChoiceDetailRepository(dbconnstr, dbprovider, "id");
        }

        /// <summary>
        /// Only the repository is stored; dbconnstr and dbprovider stay unset, and the upsert does
        /// not read them.
        /// </summary>
        public CATAnswerChoiceDetailService(CATAnswerChoiceDetailRepository catAnswerChoiceDetailRepo)
        {
            this.catAnswerChoiceDetailRepo = catAnswerChoiceDetailRepo;
        }

        #endregion [constructor]

        /// <summary>
        /// To create CATAnswerChoiceDetail
        /// </summary>
        /// <param name="data"></param>
        /// <param name="personID"></param>
        /// <param name="companyID"></param>
        /// <returns></returns>
        public CATAnswerChoiceDetailDetail UpsertCATAnswerChoiceDetail(CATAnswerChoiceDetailDetail data, int personID, int companyID)
        {
            try
            {
                // personID and companyID go to the repository together with the record.
                return this.catAnswerChoiceDetailRepo.UpsertCATAnswerChoiceDetail(data, personID, companyID);
            }
            catch (Exception exc)
            {
                // Any exception is logged with its message and the company id. The method then
                // returns null, so callers have to check the result for null rather than catch.
                ErrorHandler.ErrorLog(exc.Message, "Data:CATAnswerChoiceDetailService:UpsertCATAnswerChoiceDetail", "Company ID |" + companyID);

                return null;
            }
        }
    }
}

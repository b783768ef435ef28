/*
 * Forwards create, update and read calls for level question choices to
 * CATLevelQuestionChoiceRepository. Each method catches any exception, logs it via ErrorHandler
 * and returns null, so callers receive null rather than an exception.
 */
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs.CAT;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data.Services.CAT
{
    public class CATLevelQuestionChoiceService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private NotificationService notificationsSrv { get; set; }

        private CATLevelQuestionChoiceRepository catLevelQuestionChoiceRepo { get; set; }

        /// <summary>
        /// Also creates a NotificationService on the files connection; the two-argument overload
        /// leaves it null.
        /// </summary>
        public CATLevelQuestionChoiceService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            catLevelQuestionChoiceRepo = new CATLevelQuestionChoiceRepository(this.dbconnstr, this.dbprovider, "id");
            notificationsSrv = new Services.NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public CATLevelQuestionChoiceService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            catLevelQuestionChoiceRepo = new CATLevelQuestionChoiceRepository(this.dbconnstr, this.dbprovider, "id");
        }

        /// <summary>
        /// With an injected repository, dbconnstr and dbprovider remain null.
        /// </summary>
        public CATLevelQuestionChoiceService(CATLevelQuestionChoiceRepository catLevelQuestionChoiceRepo)
        {
            this.catLevelQuestionChoiceRepo = catLevelQuestionChoiceRepo;
        }

        /// <summary>
        /// Logs the error with the company ID and returns null if the repository throws.
        /// </summary>
        public POCOs.CAT.CATLevelQuestionChoiceDetail UpsertCATLevelQuestionChoice(POCOs.CAT.CATLevelQuestionChoiceDetail data, int personID, int companyID)
        {
            try
            {
                return catLevelQuestionChoiceRepo.UpsertCATLevelQuestionChoice(data, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATLevelQuestionChoiceService:UpsertCATLevelQuestionChoice", "Company ID |" + companyID);
                return null;
            }
        }
        public POCOs.CAT.CATLevelQuestionChoiceDetail GetCATLevelQuestionChoice(int id)
        {
            try
            {
                // id is an int, so the where text is just "id = " and a number, for example "id =
                // 42". The first matching row, or null when none matches, is passed to the
                // CATLevelQuestionChoiceDetail constructor.
                return new POCOs.CAT.CATLevelQuestionChoiceDetail (catLevelQuestionChoiceRepo.GetData("id = " + id).FirstOrDefault());
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATLevelQuestionChoiceService:UpsertCATLevelQuestionChoice", "CAT Level Question Choice ID |" + id);
                return null;
            }
        }
        /// <summary>
        /// sortby and order are passed to the repository as given, with no column check here; any
        /// exception is logged with the company ID and turns into a null list.
        /// </summary>
        public List<CATLevelQuestionChoiceDTO> GetCATLevelQuestionChoices(int question_id,int cat_level_question_id, string sortby, string order, int personID, int companyID)
        {
            try
            {
                return catLevelQuestionChoiceRepo.GetCATLevelQuestionChoices(question_id, cat_level_question_id, sortby, order, personID, companyID);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:CATLevelQuestionChoiceService:GetCATLevelQuestionChoices", "Company ID |" + companyID);
                return null;

            }

        }
    }
}

/*
 * Wraps three company-scoped reads of the CAT question repository so each returns either the
 * repository's list or null. The constructor builds one CATQuestionRepository from the first
 * connection string and provider, with "id" as its third argument. Every method passes the company
 * id straight through, and a failure is logged under the method's own name with the company id,
 * then turned into null.
 */
using System;
using System.Collections.Generic;
using SELMELIN.Data.Repositories.Classes.CAT;
using SELMELIN.POCOs;

namespace SELMELIN.Data.Services.CAT
{
    /// <summary>
    /// Drop-down lists of the question bank (libraries, questions, task-list libraries), read
    /// through the CAT question repository on the first connection; the files connection is not
    /// used by these lists.
    /// </summary>
    public class QuestionService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        /// <summary>
        /// Created once per service and shared by all three lists, so every call goes through the
        /// same connection settings.
        /// </summary>
        private CATQuestionRepository questionRepo { get; set; }

        public QuestionService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            dbconnstr = dbConnString;
            dbprovider = DbProvider;
            questionRepo = new CATQuestionRepository(dbconnstr, dbprovider, "id");
        }

        public List<Generic_DropdownList> GetLibraryList(int company_id)
        {
            try
            {
                return questionRepo.GetLibraryList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionService:GetLibraryList", "Company ID : " + company_id);
                // Callers get null, not an empty list, when the read fails, so they must tell a
                // failure apart from a company with no entries.
                return null;
            }
        }

        public List<Generic_DropdownList> GetQuestionList(int company_id)
        {
            try
            {
                return questionRepo.GetQuestionList(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionService:GetQuestionList", "Company ID : " + company_id);
                return null;
            }
        }

        public List<Generic_DropdownList> GetTasklistLibraryList(int company_id)
        {
            try
            {
                return questionRepo.GetTasklistLibrary(company_id);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:QuestionService:GetTasklistLibraryList", "Company ID : " + company_id);
                return null;
            }
        }
    }
}

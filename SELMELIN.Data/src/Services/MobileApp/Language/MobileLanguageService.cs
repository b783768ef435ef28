/*
 * Serves the list of mobile-app languages and, per company, their translation labels grouped by
 * language. Single-language reads and saves hand off to MobileLanguageRepository. Failures are
 * logged through ErrorHandler and turned into a null result. The translation method pulls every
 * label for a company and sync date in one repository call, then walks the language list. Each
 * language gets the labels carrying its own id plus any with language_id 0.
 */
using BTInfra.Data;
using SELMELIN.Data.Repositories.Classes.MobileApp.Language;
using SELMELIN.POCOs.MobileApp.Language;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace SELMELIN.Data.Services.MobileApp.Language
{
    public class MobileLanguageService
    {
        private string dbconnstr { get; set; }
        private string dbprovider { get; set; }
        private MobileLanguageRepository mobileLanguageRepo { get; set; }
        /// <summary>
        /// Set only by the four-argument constructor; otherwise null.
        /// </summary>
        private NotificationService notificationsSrv { get; set; }

        public MobileLanguageService(string dbConnString, string DbProvider, string dbConnStringFiles, string dbProviderFiles)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = DbProvider;
            this.mobileLanguageRepo = new MobileLanguageRepository(this.dbconnstr, this.dbprovider, "language_id");
            this.notificationsSrv = new NotificationService(dbConnStringFiles, dbProviderFiles);
        }

        public MobileLanguageService(string dbConnString, string dbProvider)
        {
            this.dbconnstr = dbConnString;
            this.dbprovider = dbProvider;
            this.mobileLanguageRepo = new MobileLanguageRepository(this.dbconnstr, this.dbprovider, "language_id");
        }
        public MobileLanguageService(MobileLanguageRepository mobileLanguageRepo)
        {
            this.mobileLanguageRepo = mobileLanguageRepo;
        }

        /// <summary>
        /// Returns the repository list as is, or null on an exception.
        /// </summary>
        public List<MobileLanguageDetail> GetMobileLanguages()
        {
            try
            {
                return mobileLanguageRepo.GetMobileLanguages();
            }
            catch (Exception ex)
            {
                // Logs under the GetMobileLanguage label, the same one the single-language read
                // uses.
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MobileLanguageService:GetMobileLanguage", "");
                return null;
            }
        }

        /// <summary>
        /// An id of 0 or below yields an empty MobileLanguageDetail, not null; a null from the
        /// repository is passed through.
        /// </summary>
        public MobileLanguageDetail GetMobileLanguage(int language_id)
        {
            try
            {
                MobileLanguageDetail data = new MobileLanguageDetail();
                if (language_id > 0)
                {
                    data = this.mobileLanguageRepo.GetMobileLanguage(language_id);
                }
                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MobileLanguageService:GetMobileLanguage", "Language ID: " + language_id + "");
                return null;
            }
        }
        /// <summary>
        /// Hands the record to the repository's save method and returns whatever it gives back.
        /// </summary>
        public MobileLanguageDetail UpsertMobileLanguage(MobileLanguageDetail data)
        {
            try
            {
                return mobileLanguageRepo.UpserLanguageStaticText(data);
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:MobileLanguageService:UpsertMobileLanguage", "");
                return null;
            }
        }

        /// <summary>
        /// sync_date is passed to the repository as an unchanged string.
        /// </summary>
        public List<MobileLanguageTranslationDetailDTO> GetMobileLanguageTranslations(int company_id, string sync_date)
        {
            try
            {
                List<MobileLanguageTranslationDetailDTO> data = new List<MobileLanguageTranslationDetailDTO>();
                // One query fetches labels for all languages, which are then split in memory
                // instead of being queried per language.
                List<MobleLanaguageTranslationKeyValueDetailDTO> allLabelTranslations = this.mobileLanguageRepo.GetMobileLanguageTranslations(company_id, sync_date);

                // If GetMobileLanguages returned null after its own failure, the foreach throws,
                // and the catch below makes this method return null too.
                foreach (MobileLanguageDetail language in this.GetMobileLanguages())
                {
                    // Labels with language_id 0 join every language's group. For example, with
                    // languages 1 and 2 and labels tagged 1, 0 and 2, language 1 gets the labels
                    // tagged 1 and 0, and language 2 gets those tagged 2 and 0.
                    List<MobleLanaguageTranslationKeyValueDetailDTO> languageWiseTranslations = allLabelTranslations.Where(x => x.language_id == language.language_id || x.language_id == 0).ToList();
                    // ToList never yields null, so the Count test decides; a language with no
                    // matching labels is left out of the result.
                    if (languageWiseTranslations != null && languageWiseTranslations.Count() > 0)
                    {
                        MobileLanguageTranslationDetailDTO translation = new MobileLanguageTranslationDetailDTO()
                        {
                            language_id = language.language_id,
                            language_code = language.language_code,
                            language_detail = languageWiseTranslations
                        };
                        data.Add(translation);
                    }
                }

                return data;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "SELMELIN.Data.Services:MobileLanguageService:GetMobileLanguageTranslations", "Company Id : " + company_id + "");
                return null;
            }
        }
    }
}

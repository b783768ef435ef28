/*
 * Reads and writes one person's general settings row (unit, currency, languages, date format,
 * decimal mark, timezone, request timing) through the Entity Framework context, and lists
 * languages and currencies to choose from. Both getters look the row up by person id, insert and
 * save a default row when none exists, and convert the stored date format to the client form
 * before returning it; the updater converts it back to the server form. Every public method
 * catches exceptions, logs them with ErrorHandler.ErrorLog, and returns null or false instead of
 * throwing.
 */
using Npgsql;
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

using Dapper;
using SELMELIN.Utilities;
using Newtonsoft.Json;
using log4net;
using System.Linq.Dynamic;

namespace SELMELIN.Data
{
    public class ProfileSettingsManager
    {
        /// <summary>
        /// The same context instance is passed to the PersonManager built in the constructor.
        /// </summary>
        ApplicationDbContext db { get; set; }
        PersonManager personMng { get; set; }

        public ProfileSettingsManager(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
            personMng = new PersonManager(db);
        }

        public person_general_setting getProfileCompanySettings(int userID)
        {
            try
            {
                person_general_setting personGeneralSetting = db.person_general_setting.Where(o => o.person_id == userID).FirstOrDefault<person_general_setting>();
                // When no row exists, a default row is inserted and saved at once, so later calls
                // for the same person find it instead of creating another.
                if (personGeneralSetting == null)
                {
                    personGeneralSetting = new person_general_setting();
                    personGeneralSetting.person_id = userID;
                    personGeneralSetting.uom = 6;
                    personGeneralSetting.currency = 100;
                    personGeneralSetting.date_format_string = "dd/mm/yy";
                    personGeneralSetting.ui_language = "EN";
                    personGeneralSetting.wr_language = "EN";
                    personGeneralSetting.decimalMark = ".";
                    personGeneralSetting.timezone = TimeZoneInfo.Local.Id;
                    personGeneralSetting.request_duration = 3;
                    personGeneralSetting.request_delivery_offset = 3;
                    db.person_general_setting.Add(personGeneralSetting);
                    db.SaveChanges();
                }
                // The conversion is applied to the entity itself, so the returned object holds the
                // client form of the date format, not the stored one.
                personGeneralSetting.date_format_string = languagefunctions.convertDateFormat_SrvToCln(personGeneralSetting.date_format_string);
                return personGeneralSetting;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:profileGeneralSettingsManager:getAllCurrencies", userID.ToString());
                return null;
            }

        }

        public IEnumerable<object> getAllLanguages()
        {
            try
            {
                // ToList runs the query inside the try, so database errors are caught and logged
                // here rather than surfacing when the caller enumerates.
                return db.sys_language.Select(o => new { language_title = o.language_title, language_code = o.language_code }).ToList();

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:profileGeneralSettingsManager:getAllLanguages", "");
                return null;
            }

        }

        public IEnumerable<object> getAllCurrencies(string id)
        {
            try
            {
                string language = id;

                // Inner join of currencies to their translations, keeping only translations whose
                // language equals id ignoring case (for example "en" matches "EN"); a currency
                // with no translation in that language does not appear at all.
                var query = db.sys_currency
                    .Join(
                    db.sys_currency_translation,
                    o => o.currency_id,
                    t => t.currency_id,
                    (o, t) => new { o, t }).Where(h => h.t.language.ToLower() == language.ToLower())
                    .Select(h => new { currency_id = h.t.currency_id, currency_name = h.t.currency_name, currency_code = h.o.currency_code })
                    .ToList();

                return query;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:profileGeneralSettingsManager:getAllCurrencies", id);
                return null;
            }

        }



        public person_general_setting getCurrentCompanySettings(string username)
        {
            // Declared outside the try so the catch can log it; it stays 0 if the username lookup
            // throws.
            int personID = 0;

            try
            {
                personID = personMng.GetIDfromUsername(username);
                person_general_setting personGeneralSetting = db.person_general_setting.Where(o => o.person_id == personID).FirstOrDefault<person_general_setting>();

                if (personGeneralSetting == null)
                {
                    personGeneralSetting = new person_general_setting();
                    personGeneralSetting.person_id = personID;
                    personGeneralSetting.uom = 6;
                    personGeneralSetting.currency = 100;
                    // The default date format written here is MM-dd-yy, while
                    // getProfileCompanySettings writes dd/mm/yy for the same case.
                    personGeneralSetting.date_format_string = "MM-dd-yy";
                    personGeneralSetting.ui_language = "EN";
                    personGeneralSetting.wr_language = "EN";
                    personGeneralSetting.decimalMark = ".";
                    personGeneralSetting.timezone = TimeZoneInfo.Local.Id;
                    personGeneralSetting.request_duration = 3;
                    personGeneralSetting.request_delivery_offset = 3;
                    db.person_general_setting.Add(personGeneralSetting);
                    db.SaveChanges();
                }
                personGeneralSetting.date_format_string = languagefunctions.convertDateFormat_SrvToCln(personGeneralSetting.date_format_string);
                return personGeneralSetting;

            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:profileGeneralSettingsManager:getAllCurrencies", personID.ToString());
                return null;
            }

        }

        /// <summary>
        /// Returns true whenever no exception occurs, including when the person has no settings
        /// row; in that case nothing is inserted or written.
        /// </summary>
        public bool updateCurrentCompanySettings(person_general_setting newCompanySettings, LoginInfo LoginUser)
        {
            try
            {
                int personID = LoginUser.person_id;
                // The row to update is chosen by the logged-in user's id, not by
                // newCompanySettings.person_id, so callers cannot target another person's row
                // through the submitted object.
                person_general_setting personGeneralSettingOld = db.person_general_setting.Where(o => o.person_id == personID).FirstOrDefault<person_general_setting>();

                // Null strings are replaced by empty ones so the later ToUpper calls and column
                // assignments do not fail on null.
                if (newCompanySettings.ui_language == null)
                {
                    newCompanySettings.ui_language = ""; ;
                }

                if (newCompanySettings.wr_language == null)
                {
                    newCompanySettings.wr_language = ""; ;
                }



                if (newCompanySettings.date_format_string == null)
                {
                    newCompanySettings.date_format_string = ""; ;
                }
                else
                {
                    // Only a non-null format is converted from client to server form, then
                    // stripped of surrounding whitespace before storage.
                    newCompanySettings.date_format_string = languagefunctions.convertDateFormat_ClnToSrv(newCompanySettings.date_format_string).Trim();
                }


                if (newCompanySettings.decimalMark == null)
                {
                    newCompanySettings.decimalMark = ""; ;
                }

                if (personGeneralSettingOld != null)
                {
                    personGeneralSettingOld.currency = newCompanySettings.currency;
                    personGeneralSettingOld.uom = newCompanySettings.uom;
                    // Languages are stored uppercase, so "en" is saved as "EN", matching the form
                    // used by the default rows.
                    personGeneralSettingOld.ui_language = newCompanySettings.ui_language.ToUpper();
                    personGeneralSettingOld.wr_language = newCompanySettings.wr_language.ToUpper();
                    personGeneralSettingOld.date_format_string = newCompanySettings.date_format_string;
                    personGeneralSettingOld.decimalMark = newCompanySettings.decimalMark;
                    personGeneralSettingOld.timezone = newCompanySettings.timezone;
                    personGeneralSettingOld.request_duration = newCompanySettings.request_duration;
                    personGeneralSettingOld.request_delivery_offset = newCompanySettings.request_delivery_offset;
                    // One SaveChanges writes all the changed columns of the tracked row together.
                    db.SaveChanges();
                }
                return true;

            }
            catch (Exception ex)
            {
                // The id in the log comes from the submitted object, which may differ from the
                // logged-in user's id used for the lookup.
                ErrorHandler.ErrorLog(ex.Message, "Data:profileGeneralSettingsManager:updateCurrentCompanySettings", newCompanySettings.person_id.ToString());
                return false;
            }
        }




    }//End of Class



}

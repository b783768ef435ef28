/*
 * Reads and maintains a company's certification lists through the shared db context. Two readers
 * join the active system certifications with their translations, split them by whether the
 * company's company_certification rows reference them, and build company_custom_certification
 * items. Each item's title and description fall back from the requested language to English and
 * then to the untranslated text. The other methods list, save and delete the company's own custom
 * certifications, always filtered by a company id. Every method catches any exception, logs its
 * message and returns null or false instead of throwing.
 */
using System;
using System.Linq;
using System.Data.Entity;
using System.Collections.Generic;
using SELMELIN.Data.EntityModels;
using SELMELIN.Data.Entity;
using System.Security.Cryptography.X509Certificates;
using System.Linq.Dynamic;
using System.Transactions;
using SELMELIN.Utilities;
using System.Net.Mail;
using System.Web;
using BarcodeLib;


namespace SELMELIN.Data
{
    public partial class CompanyManager
    {
       /// <summary>
       /// Returns the active system certifications the company has not picked, each localized to
       /// lang, or null if any step fails. An empty list means every eligible certification is
       /// already selected.
       /// </summary>
       public List<company_custom_certification> getCompanyNonSelectedPredefCertifications(int companyID, string lang)
        {
            try
            {
                // get IDs of company's current certification selection
                var companyPredefCertsIDs = db.company_certification
                    .Where(cc => cc.company_id == companyID)
                    .Select(cc => cc.certification_id).ToList();

                // get the translations
                var certifications = from ct in db.sys_company_certification
                                     where (ct.active == true)
                                     join tr in db.sys_company_certification_translation on ct.certification_id equals tr.certification_id into gtr
                                     where gtr.Select(t => t.language.ToLower()).Contains(lang.ToLower()) || gtr.Select(t => t.language.ToLower()).Contains("en")
                                     where (!companyPredefCertsIDs.Contains(ct.certification_id))
                                     select new
                                     {
                                         // The group join keeps all translation rows per
                                         // certification in trans, so the language choice below
                                         // happens in memory rather than in the query.
                                         id = ct.certification_id,
                                         origtitle = ct.title,
                                         origdescr = ct.description,
                                         trans = gtr
                                     };

                // transform outcome to translation aware dto list
                List<company_custom_certification> list = new List<company_custom_certification>();
                // Enumerating here is what runs the database query. A certification appears only
                // if it has a translation in lang or in English; one with neither is left out
                // entirely.
                foreach (var cert in certifications)
                {
                    var item = new company_custom_certification();
                    // The system certification id is stored in custom_certification_id, so callers
                    // cannot tell from the id alone whether an item is predefined or custom.
                    item.custom_certification_id = cert.id;
                    // Matches on lower-cased stored language against lower-cased lang, as the
                    // query filter does.
                    item.title = cert.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.title).FirstOrDefault();
                    // Example: lang "fr" with translations ("EN","Organic") and ("de","Bio") finds
                    // no French title, so this falls to the English one and sets "Organic".
                    if (item.title == null)
                    {
                        item.title = cert.trans.Where(o => o.language.ToLower() == "en").Select(o => o.title).FirstOrDefault();
                    }
                    // The query only guarantees that a matching translation row exists, not that
                    // its title is filled. A null title in both the lang and English rows
                    // therefore ends up using the base title.
                    if (item.title == null)
                    {
                        item.title = cert.origtitle;
                    }
                    item.description = cert.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.description).FirstOrDefault();
                    if (item.description == null)
                    {
                        item.description = cert.trans.Where(o => o.language.ToLower() == "en").Select(o => o.description).FirstOrDefault();
                    }
                    if (item.description == null)
                    {
                        item.description = cert.origdescr;
                    }
                    if (companyPredefCertsIDs.Contains(cert.id)) //is company has selected, set active
                    {
                        item.active = true;
                    } else
                    {
                        item.active = false;
                    }

                    list.Add(item);
                }

                return list;
            }
            catch (Exception e)
            {
                // Returning null rather than an empty list lets callers tell a failure apart from
                // "nothing left to select".
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:getCompanyPredefCertifications", "");
                return null;
            }
        }

        /// <summary>
        /// Mirrors the non-selected reader with the ID filter inverted. It returns the company's
        /// chosen active certifications, localized with the same lang, English, base-text fallback.
        /// A selected certification that lacks both a lang and an English translation, or that is
        /// inactive, is not returned.
        /// </summary>
        public List<company_custom_certification> getCompanySelectedPredefCertifications(int companyID, string lang)
        {
            try
            {
                // get IDs of company's current certification selection
                var companyPredefCertsIDs = db.company_certification
                    .Where(cc => cc.company_id == companyID)
                    .Select(cc => cc.certification_id).ToList();

                // get the translations
                var certifications = from ct in db.sys_company_certification
                                     where (ct.active == true)
                                     join tr in db.sys_company_certification_translation on ct.certification_id equals tr.certification_id into gtr
                                     where gtr.Select(t => t.language.ToLower()).Contains(lang.ToLower()) || gtr.Select(t => t.language.ToLower()).Contains("en")
                                     where (companyPredefCertsIDs.Contains(ct.certification_id))
                                     select new
                                     {
                                         id = ct.certification_id,
                                         origtitle = ct.title,
                                         origdescr = ct.description,
                                         trans = gtr
                                     };

                // transform outcome to translation aware dto list
                List<company_custom_certification> list = new List<company_custom_certification>();
                foreach (var cert in certifications)
                {
                    var item = new company_custom_certification();
                    item.custom_certification_id = cert.id;
                    // Same lookup as in the non-selected list: lang is lower-cased and compared
                    // against the lower-cased stored language.
                    item.title = cert.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.title).FirstOrDefault();
                    if (item.title == null)
                    {
                        item.title = cert.trans.Where(o => o.language.ToLower() == "en").Select(o => o.title).FirstOrDefault();
                    }
                    if (item.title == null)
                    {
                        item.title = cert.origtitle;
                    }
                    item.description = cert.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.description).FirstOrDefault();
                    if (item.description == null)
                    {
                        item.description = cert.trans.Where(o => o.language.ToLower() == "en").Select(o => o.description).FirstOrDefault();
                    }
                    if (item.description == null)
                    {
                        item.description = cert.origdescr;
                    }
                    if (companyPredefCertsIDs.Contains(cert.id)) //company has selected, set active
                    {
                        item.active = true;
                    }
                    else
                    {
                        item.active = false;
                    }

                    list.Add(item);
                }

                return list;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:getCompanyPredefCertifications", "");
                return null;
            }
        }

        /// <summary>
        /// Returns every custom row of the company, active or not, unsorted and untranslated. It
        /// returns an empty list when there are none, and null on error.
        /// </summary>
        public List<company_custom_certification> getCompanyCustomCertifications(int companyID)
        {
            try
            {
                return db.company_custom_certification
                    .Where(ccc => ccc.company_id == companyID)
                    .ToList();
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:getCompanyCustomCertifications", "");
                return null;
            }
        }

        /// <summary>
        /// Upserts a custom certification for the logged-in user's company, using only title,
        /// description and id from cert. It returns the tracked row, or null on failure.
        /// </summary>
        public company_custom_certification SaveCompanyCustomCertification(company_custom_certification cert, LoginInfo loginUser)
        {
            try
            {
                // Matching on both company and id means an id belonging to another company finds
                // nothing. That case falls into the insert branch instead of editing the other
                // company's row.
                var certification = db.company_custom_certification.Where(c => c.company_id == loginUser.company & c.custom_certification_id == cert.custom_certification_id).FirstOrDefault();
                if (certification == null)
                {
                    // A new row takes neither the id nor the active flag from cert. It always
                    // starts active, and the id is left to the database.
                    certification = new company_custom_certification();
                    certification.active = true;
                    certification.title = cert.title;
                    certification.description = cert.description;
                    certification.company_id = loginUser.company;

                    //save to table
                    db.company_custom_certification.Add(certification);
                }
                else
                {
                    //edit existing certification
                    certification.title = cert.title;
                    // Editing only overwrites title and description. The existing active flag and
                    // company_id are left untouched.
                    certification.description = cert.description;
                }
                // This one SaveChanges call commits either the Add or the in-place edit. If it
                // throws, the catch returns null even though the entity may remain added or
                // modified in the shared context.
                db.SaveChanges();

                return certification;

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:SaveCompanyCustomCertification", "");
                return null;
            }
        }

        /// <summary>
        /// Removes one custom certification owned by the logged-in user's company. It returns true
        /// only after the deletion has been saved.
        /// </summary>
        public bool DeleteCompanyCustomCertification(int cert_id, LoginInfo loginUser)
        {
            try
            {
                // The company filter is what stops a caller from deleting another company's
                // certification by passing its id.
                var certification = db.company_custom_certification.Where(c => c.company_id == loginUser.company & c.custom_certification_id == cert_id).FirstOrDefault();
                if (certification != null)
                {
                    //delete custom certification
                    db.company_custom_certification.Remove(certification);
                }
                else
                {
                    // Not found, including an id owned by a different company, is reported the
                    // same way as a failure, with false and nothing logged.
                    return false;
                }

                // Remove only marks the row; it is deleted from the database only when this call
                // succeeds.
                db.SaveChanges();

                return true;

            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:SaveCompanyCustomCertification", "");
                return false;
            }
        }
    }

}

/*
 * Builds lists of company business types with a translated code and description, using the
 * requested language and falling back to English for each field separately. Both methods join
 * active system business types to their translation rows and keep only types that have a
 * translation in the requested language or in English. Each item is flagged active when its type
 * ID appears in the company's rows of company_business_type. The first method returns every
 * qualifying system type with that flag. The second returns only the types the company has linked,
 * so each item it returns is flagged active. On any exception, both log the message and return
 * null instead of throwing.
 */
using SELMELIN.Data.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Dynamic;
using System.Web;
using SELMELIN.Data.EntityModels;
using Newtonsoft.Json;
using BTInfra.Data;
using System.Data.Entity;
using Binarytree.Data;
using SELMELIN.Utilities;

namespace SELMELIN.Data
{
    public partial class CompanyManager
    {
        /// <summary>
        /// Lists every active system business type that has a usable translation, each flagged by
        /// whether companyID has linked it. A companyID of 0 checks the links of all companies
        /// instead.
        /// </summary>
        public List<CompanyBusinessType> getCompanyBusinessTypes(int companyID, string lang)
        {
            try
            {
                // The group join gathers all translation rows of a type into gtr, so one row is
                // produced per type rather than per translation. The query is deferred and runs
                // only when the foreach below enumerates it.
                var companyBusinessTypesTranslationsQuery = (from cb in db.sys_company_business_type
                                                             where cb.active == true
                                                             join tr in db.sys_company_business_type_translation
                                                             on cb.business_type_id equals tr.business_type_id
                                                             into gtr
                                                             where gtr.Select(t => t.language.ToLower()).Contains(lang.ToLower()) ||
                                                             gtr.Select(t => t.language.ToLower()).Contains("en")
                                                             select new
                                                             {
                                                                 id = cb.business_type_id,
                                                                 trans = gtr
                                                             });

                List<company_business_type> companyBusinessTypes = new List<company_business_type>();
                // With 0, links from every company are loaded, so a type counts as active if any
                // company has linked it.
                if (companyID == 0)
                {
                    companyBusinessTypes = (from bt in db.company_business_type
                                            select bt).ToList();
                }
                else
                {
                    companyBusinessTypes = (from bt in db.company_business_type
                                            where bt.company_id == companyID
                                            select bt).ToList();
                }

                List<CompanyBusinessType> result = new List<CompanyBusinessType>();

                foreach (var business in companyBusinessTypesTranslationsQuery)
                {
                    CompanyBusinessType item = new CompanyBusinessType();

                    item.business_type_id = business.id;
                    // As in the query filter, lang is compared here in lower case, so a lang of
                    // "DE" matches a "de" translation.
                    item.code = business.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.code).FirstOrDefault();
                    // The code and description fall back separately. For lang "fr", if the "fr"
                    // row has a null code and a description, the code comes from the "en" row and
                    // the description from "fr". Either field stays null when neither row supplies
                    // it.
                    if (item.code == null)
                    {
                        item.code = business.trans.Where(o => o.language.ToLower() == "en").Select(o => o.code).FirstOrDefault();
                    }
                    item.description = business.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.description).FirstOrDefault();
                    if (item.description == null)
                    {
                        item.description = business.trans.Where(o => o.language.ToLower() == "en").Select(o => o.description).FirstOrDefault();
                    }

                    // Each check scans the whole in-memory link list for this type ID.
                    if (companyBusinessTypes.Select(bt => bt.business_type_id).Contains(business.id))
                    {
                        item.active = true;
                    }
                    else
                    {
                        item.active = false;
                    }

                    result.Add(item);
                }

                return result;
            }
            catch (Exception ex)
            {
                // Logging the message alone drops the stack trace; the caller only sees a null
                // result.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:getCompanyBusinessTypes", "");
                return null;
            }
        }

        /// <summary>
        /// Lists only the active system business types that companyID has linked, with translations
        /// resolved the same way as in getCompanyBusinessTypes.
        /// </summary>
        public List<CompanyBusinessType> getCompanySelectedBusinessTypes(int companyID, string lang)
        {
            try
            {
                // The IDs are loaded first so that the query below can use them as a local list,
                // which Entity Framework turns into an IN condition. If the company has no links,
                // the list is empty and the method returns an empty list.
                List<int> selectedBusinessTypesIDs = (from bt in db.company_business_type
                                                      where bt.company_id == companyID
                                                      select bt.business_type_id).ToList();

                // The language condition is in parentheses so that the ID filter applies to both
                // the lang match and the English match.
                var companyBusinessTypesTranslationsQuery = (from cb in db.sys_company_business_type
                                                             where cb.active == true
                                                             join tr in db.sys_company_business_type_translation
                                                             on cb.business_type_id equals tr.business_type_id
                                                             into gtr
                                                             where (gtr.Select(t => t.language.ToLower()).Contains(lang.ToLower()) ||
                                                             gtr.Select(t => t.language.ToLower()).Contains("en")) && selectedBusinessTypesIDs.Contains(cb.business_type_id)
                                                             select new
                                                             {
                                                                 id = cb.business_type_id,
                                                                 trans = gtr
                                                             });

                List<CompanyBusinessType> result = new List<CompanyBusinessType>();

                foreach (var business in companyBusinessTypesTranslationsQuery)
                {
                    CompanyBusinessType item = new CompanyBusinessType();

                    item.business_type_id = business.id;
                    // The lang comparison is case-insensitive, and if no lang code is found, the
                    // English code is used instead.
                    item.code = business.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.code).FirstOrDefault();
                    if (item.code == null)
                    {
                        item.code = business.trans.Where(o => o.language.ToLower() == "en").Select(o => o.code).FirstOrDefault();
                    }
                    item.description = business.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.description).FirstOrDefault();
                    if (item.description == null)
                    {
                        item.description = business.trans.Where(o => o.language.ToLower() == "en").Select(o => o.description).FirstOrDefault();
                    }

                    if (selectedBusinessTypesIDs.Contains(business.id))
                    {
                        item.active = true;
                    }
                    else
                    {
                        item.active = false;
                    }

                    result.Add(item);
                }

                return result;
            }
            catch (Exception ex)
            {
                // This logs under the same label as getCompanyBusinessTypes, so entries from the
                // two methods cannot be told apart by label.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:getCompanyBusinessTypes", "");
                return null;
            }
        }
    }
}

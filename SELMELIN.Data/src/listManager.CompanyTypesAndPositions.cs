/*
 * Builds lookup lists of Generic_ListItem for the partial listManager class, reading through the
 * shared db context. Company types and annual revenue bands are system-wide active rows, and each
 * item takes its code and description from the translation in the requested language, then from
 * English, then from the base row. Tax categories and positions are active rows of the logged-in
 * user's company, returned untranslated. Each method catches any exception, logs its message with
 * a method tag and returns null, so callers must handle null as well as an empty list.
 */
using SELMELIN.Data.Entity;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.Entity;
using Newtonsoft.Json.Linq;

namespace SELMELIN.Data
{
    public partial class listManager
    {
        public List<Generic_ListItem> CompanyTypes(string lang)
        {
            try
            {
                // The group join gives every active type all its translation rows, or an empty
                // group if it has none. The Where then drops types with no translation in lang or
                // in "en", compared case-insensitively. For example, a type translated only into
                // "fr" is left out when lang is "de", even though it has a base code and
                // description.
                var result1 = (from ct in this.db.sys_company_type.Where(ct => ct.active == true)
                               join tr in db.sys_company_type_translation on ct.type_id equals tr.type_id into gtr

                               select new
                               {
                                   ct,
                                   gtr,
                               })
                              .Where(h => h.gtr.Select(t => t.language.ToLower()).Contains(lang.ToLower()) || h.gtr.Select(t => t.language.ToLower()).Contains("en"));

                // The whole translation group is kept in the projection so the fallback below can
                // choose a language per field.
                var result2 = (from h in result1
                               select new
                               {
                                   id = h.ct.type_id,
                                   origcode = h.ct.code,
                                   origdescription = h.ct.description,
                                   trans = h.gtr
                               });

                List<Generic_ListItem> result3 = new List<Generic_ListItem>();

                // Enumerating result2 runs the query; any database error surfaces here and goes to
                // the catch block.
                foreach (var res in result2)
                {
                    var item = new Generic_ListItem();

                    item.id = res.id;
                    // The lookup returns null both when there is no row for lang and when that
                    // row's code is null, and either case falls through to English. For example,
                    // with lang "DE" and translations "de" and "en", the "de" code is used; if
                    // only "en" exists, the "en" code is used.
                    item.code = res.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.code).FirstOrDefault();
                    if (item.code == null)
                    {
                        item.code = res.trans.Where(o => o.language.ToLower() == "en").Select(o => o.code).FirstOrDefault();
                    }
                    if (item.code == null)
                    {
                        // Reached only when neither the requested language nor English gave a
                        // non-null code.
                        item.code = res.origcode;
                    }

                    // The description falls back separately from the code, so one item can have a
                    // code in the requested language and an English or base description.
                    item.description = res.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.description).FirstOrDefault();
                    if (item.description == null)
                    {
                        item.description = res.trans.Where(o => o.language.ToLower() == "en").Select(o => o.description).FirstOrDefault();
                    }
                    if (item.description == null)
                    {
                        item.description = res.origdescription;
                    }

                    result3.Add(item);
                }

                return result3;
            }
            catch (Exception ex)
            {
                // Returns null rather than a partial list, so items already built are discarded.
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CompanyTypes", "");
                return null;
            }
        }
        /// <summary>
        /// Same translate-and-fall-back steps as CompanyTypes, keyed on revenue_id, with the same
        /// rule that rows lacking both a lang and an "en" translation are dropped.
        /// </summary>
        public List<Generic_ListItem> AnnualRevenueTypes(string lang)
        {
            try
            {
                // As in CompanyTypes, only active rows that have a translation in lang or "en"
                // survive this filter.
                var result1 = (from ct in this.db.sys_company_annual_revenue.Where(ct => ct.active == true)
                               join tr in db.sys_company_annual_revenue_translation on ct.revenue_id equals tr.revenue_id into gtr

                               select new
                               {
                                   ct,
                                   gtr,
                               })
                              .Where(h => h.gtr.Select(t => t.language.ToLower()).Contains(lang.ToLower()) || h.gtr.Select(t => t.language.ToLower()).Contains("en"));

                var result2 = (from h in result1
                               select new
                               {
                                   id = h.ct.revenue_id,
                                   origcode = h.ct.code,
                                   origdescription = h.ct.description,
                                   trans = h.gtr
                               });

                List<Generic_ListItem> result3 = new List<Generic_ListItem>();

                foreach (var res in result2)
                {
                    var item = new Generic_ListItem();

                    item.id = res.id;
                    // Code and description each fall back from lang to "en" to the base row, on
                    // their own.
                    item.code = res.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.code).FirstOrDefault();
                    if (item.code == null)
                    {
                        item.code = res.trans.Where(o => o.language.ToLower() == "en").Select(o => o.code).FirstOrDefault();
                    }
                    if (item.code == null)
                    {
                        item.code = res.origcode;
                    }

                    item.description = res.trans.Where(o => o.language.ToLower() == lang.ToLower()).Select(o => o.description).FirstOrDefault();
                    if (item.description == null)
                    {
                        item.description = res.trans.Where(o => o.language.ToLower() == "en").Select(o => o.description).FirstOrDefault();
                    }
                    if (item.description == null)
                    {
                        item.description = res.origdescription;
                    }
                    result3.Add(item);
                }

                return result3;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:AnnualRevenueTypes", "");
                return null;
            }
       }
       /// <summary>
       /// Scoped to loginUser.company and not translated, so code and description come straight
       /// from the company's own rows.
       /// </summary>
       public List<Generic_ListItem> CompanyTaxCategories(LoginInfo loginUser)
        {
            try
            {
                // ToList runs the query inside the try, so database failures are logged and turn
                // into a null result.
                List<Generic_ListItem> categories = db.company_tax_category
                    .Where(p => p.active == true && p.company_id == loginUser.company)
                    .Select(p => new Generic_ListItem
                    {
                        id = p.category_id,
                        code = p.code,
                        description = p.description
                    }).ToList();

                return categories;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CompanyTaxCategories", "");
                return null;
            }
        }

       /// <summary>
       /// Same company-scoped, active-only pattern as CompanyTaxCategories, applied to positions.
       /// </summary>
       public List<Generic_ListItem> CompanyPositions(LoginInfo loginUser)
        {
            try
            {
                // The query is materialised here within the try, so a failed load returns null
                // rather than throwing to the caller.
                List<Generic_ListItem> positions = db.company_position
                                                     .Where(p => p.active == true && p.company_id == loginUser.company)
                                                     .Select(p => new Generic_ListItem
                                                     {
                                                         id = p.position_id,
                                                         code = p.code,
                                                         description = p.description
                                                     }).ToList();

                return positions;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:CompanyPositions", "");
                return null;
            }
        }
    }
}

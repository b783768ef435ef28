/*
 * Builds selectable lists of Generic_ListItem from lookup tables in db: user types and license
 * types localized to a requested language, and the spoken languages. Both type lists follow one
 * pattern: keep active rows, group each with its translations, drop types that have neither a
 * requested-language nor an English translation, then pick a description in memory. Every method
 * catches any exception, logs its message with a method tag through ErrorHandler.ErrorLog and
 * returns null, so callers must handle null as well as an empty list.
 */
using SELMELIN.Data.Entity;
using SELMELIN.POCOs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELMELIN.Data
{
    public partial class listManager
    {

        /// <summary>
        /// Language matching is case-insensitive on both sides. For "DE", a type with "de" and "en"
        /// translations gets the "de" text, one with only "en" gets the English text, and one with
        /// neither is left out of the list.
        /// </summary>
        public List<Generic_ListItem> UserTypes(string language)
        {
            try
            {
                // Filtering and grouping run in the database query; AsEnumerable moves the ??
                // description fallback into memory. The last fallback, type_description, is
                // reached only when a matching translation's text is null, because the earlier
                // Where already requires such a translation. code is always left empty.
                return db.sys_user_type.Where(c => c.active == 1)
                                        .GroupJoin(db.sys_user_type_translation, c => c.type_id, tr => tr.type_id, (c, gtr) => new { c, gtr })
                                        .Where(h => h.gtr.Select(t => t.language.ToLower()).Contains(language.ToLower()) || h.gtr.Select(t => t.language.ToLower()).Contains("en"))
                                        .Select(h => new { id = h.c.type_id, origdescription = h.c.type_description, trans = h.gtr })
                                        .AsEnumerable()
                                        .Select(cst => new Generic_ListItem()
                                        {
                                            code = "",
                                            id = cst.id,
                                            description = cst.trans.Where(o => o.language.ToLower() == language.ToLower())
                                                                   .Select(o => o.type_description)
                                                                   .FirstOrDefault()
                                                          ?? cst.trans.Where(o => o.language.ToLower() == "en")
                                                                   .Select(o => o.type_description)
                                                                   .FirstOrDefault()
                                                          ?? cst.origdescription,
                                        }).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:UserTypes", language);
                return null;
            }
        }

        /// <summary>
        /// Works like UserTypes, but against the license type tables, with the same language filter
        /// and description fallback order.
        /// </summary>
        public List<Generic_ListItem> LicenseTypes(string language)
        {
            try
            {
                return db.sys_user_licensetype.Where(c => c.active == 1)
                                        .GroupJoin(db.sys_user_licensetype_translation, c => c.type_id, t => t.type_id, (c, gtr) => new { c, gtr })
                                        .Where(h => h.gtr.Select(t => t.language.ToLower()).Contains(language.ToLower()) || h.gtr.Select(t => t.language.ToLower()).Contains("en"))
                                        .Select(h => new { id = h.c.type_id, origcode = h.c.type_id, origdescription = h.c.type_description, trans = h.gtr })
                                        .AsEnumerable()
                                        .Select(cst => new Generic_ListItem()
                                        {
                                            id = cst.id,
                                            code = "",
                                            description = cst.trans.Where(o => o.language.ToLower() == language.ToLower())
                                                                   .Select(o => o.type_description)
                                                                   .FirstOrDefault()
                                                          ?? cst.trans.Where(o => o.language.ToLower() == "en")
                                                                   .Select(o => o.type_description)
                                                                   .FirstOrDefault()
                                                          ?? cst.origdescription,
                                        }).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:listManager:LicenseTypes", language);
                return null;
            }
        }

        /// <summary>
        /// Takes no language; every active spoken language comes back with id 0, so code
        /// (language_code) is the only field that tells items apart. description joins the English
        /// and native names, so "German" and "Deutsch" give "German (Deutsch)".
        /// </summary>
        public List<Generic_ListItem> SpokenLanguages()
        {
            try
            {
                return db.sys_spoken_language.Where(sl => sl.active == 1)
                                    .Select(sl => new Generic_ListItem()
                                    {
                                        id = 0,
                                        code = sl.language_code,
                                        description = sl.language_english + " (" + sl.language_native + ")"
                                    }).ToList();
            }
            catch (Exception e)
            {

                // The third argument is empty because this method has no language parameter to
                // log.
                ErrorHandler.ErrorLog(e.Message, "Data:listManager:SpokenLanguages", "");
                return null;
            }
        }
    }
}

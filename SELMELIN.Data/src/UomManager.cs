/*
 * Looks up units of measure whose names start with a typed prefix, returning each match's name in
 * the requested language with its id and code. The constructor keeps the given database context,
 * which the search query reads from.
 */
using SELMELIN.Data.EntityModels;
using System;
using System.Collections.Generic;
using System.Linq;
using SELMELIN.Data.Entity;
using Dapper;
using BTInfra.Data;
using SELMELIN.POCOs;
using SELMELIN.POCOs.Company;
using Newtonsoft.Json.Linq;
using SELMELIN.Utilities;
using Newtonsoft.Json;
using System.Dynamic;
using System.Data.Entity;

namespace SELMELIN.Data
{
    public class UomManager
    {
        ApplicationDbContext db { get; set; }

        PersonManager ProfileManager { get; set; }

        public UomManager(ApplicationDbContext dbCtx)
        {
            db = dbCtx;
            ProfileManager = new PersonManager(db);
        }

        public IEnumerable<dynamic> uomSearch(string username, string searchTerm, string language)
        {
            try
            {
            // A row matches only when the translated name starts with the term and either the
            // description or the code does too, all compared lowercased; e.g. the term "kg"
            // matches code "KG", but a unit whose translated name is "Kilogram" is still dropped.
            var itm =
            from o in db.sys_uom
            join uomtranslation in db.sys_uom_translation on o.uom_id equals uomtranslation.uom_id
            where (o.uom_description.ToLower().StartsWith(searchTerm.ToLower()) || o.uom_code.ToLower().StartsWith(searchTerm.ToLower())) && uomtranslation.uom_name.ToLower().StartsWith(searchTerm.ToLower()) && uomtranslation.language.ToLower() == language.ToLower()
            select new { uomtranslation.uom_name, o.uom_id, o.uom_code };

            return itm.ToList();

            }

            catch (Exception ex)
            {
                // Any failure is logged with the user and term, and the caller gets null instead
                // of a list.
                ErrorHandler.ErrorLog(ex.Message, "Data:ItemsManager:ItemSearch", username + " " + "Search:" + searchTerm);
                return null;
            }

        }

    }
}

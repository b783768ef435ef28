/*
 * Searches units of measure and lists global product types with their translated names, both
 * through the Entity Framework context passed to the constructor. Each method runs a LINQ join
 * between a base table and its translation table and returns the rows it gets. If a query throws,
 * the method logs the message through ErrorHandler and returns null.
 */
using BTInfra.Data;
using SELMELIN.Data.EntityModels;
using SELMELIN.POCOs;
using SELMELIN.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using SELMELIN.Data.Entity;
using SELMELIN.Data.Mobile.Objects;
using Dapper;

namespace SELMELIN.Data

{
    public class globalproducttypesManager
    {
        private ApplicationDbContext db { get; set; }
        private PersonManager ProfileManager { get; set; }
        public globalproducttypesManager(SELMELIN.Data.Entity.ApplicationDbContext dbCtx)
        {
            db = dbCtx;
            ProfileManager = new PersonManager(db);
        }

        public IEnumerable<dynamic> typesSearch(string username, string searchTerm, string language)
        {
            try
            {
                // A unit is kept only if the term is a prefix twice: of its description or code,
                // and of its translated name in the requested language. For example, the term "kg"
                // with language "EN" keeps a unit coded "KG" only if its English name also starts
                // with "kg". Lowercasing both sides makes each comparison case-insensitive.
                var res = db.sys_uom.Where(o => o.uom_description.ToLower().StartsWith(searchTerm.ToLower()) || o.uom_code.ToLower().StartsWith(searchTerm.ToLower()))
               .Join(db.sys_uom_translation, o => o.uom_id, uomtranslation => uomtranslation.uom_id, (o, uomtranslation) => new { o, uomtranslation })
               .Where(h => h.uomtranslation.uom_name.ToLower().StartsWith(searchTerm.ToLower()) && h.uomtranslation.language.ToLower() == language.ToLower())
               .Select(h => new { uom_name = h.uomtranslation.uom_name, uom_id = h.o.uom_id, uom_code = h.o.uom_code })
               .ToList();
                return res;
            }
            catch (Exception e)
            {
                ErrorHandler.ErrorLog(e.Message, "Data:ItemsManager:ItemSearch", username + " Search:" + searchTerm);
                // On failure, callers get null rather than an empty list.
                return null;
            }

        }
        #region master data list

        public List<object> getAlltypes(string language)
        {
            try
            {
                // This inner join has no language filter, so a type appears once per translation,
                // and types without a translation are left out.
                var res = db.sys_global_product_types
                                .Join(db.sys_global_product_types_translation, o => o.type_id, t => t.type_id, (o, t) => new
                                {
                                    code = o.type_code,
                                    id = o.type_id,
                                    description = t.type_name

                                }).ToList<dynamic>();

                return res;
            }
            catch (Exception ex)
            {
                ErrorHandler.ErrorLog(ex.Message, "Data:uomManager:getAllUoms", language);
                return null;
            }

        }
        #endregion
    }
}
